/*
 * Binds one channel's low-pass bypass, gain and frequency to slots of that channel's Peq element
 * in the DspProcessor singleton. The constructor wires each ViewProperty to its setter, then
 * LoadValues copies the element's current values in. Each setter writes its value back to the same
 * slot and calls Update with FilterParameter.LP.
 */
using brareTro.Device.DspElements;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    public class LowPassDataView : ChannelBase
    {
        public LowPassDataView(int channel)
            :base (channel)
        {
            Bypass = new ViewProperty<bool>(SetBypass);
            Gain = new ViewProperty<double>(SetGain);
            Frequency = new ViewProperty<double>(SetFrequency);

            LoadValues();
        }

        public virtual ViewProperty<bool> Bypass
        {
            get;
            private set;
        }

        public virtual ViewProperty<double> Gain
        {
            get;
            private set;
        }

        public virtual ViewProperty<double> Frequency
        {
            get;
            private set;
        }

        private void LoadValues()
        {
            // ChannelIndex is the channel number minus one, so channel 1 reads Peq[0].
            var dspElement = DspProcessor.GetInstance().Peq[ChannelIndex];

            // Bypass uses eByp slot 1, while gain and frequency use slot 9; the setters below
            // write the same slots, so changing an index here must be matched there.
            Bypass.UpdateValue = dspElement.eByp[1];
            Gain.UpdateValue = dspElement.eGain[9];
            Frequency.UpdateValue = dspElement.eFreq[9];
        }

        private void SetDefaults()
        {
            Bypass.UpdateValue = false;
            Gain.UpdateValue = 0.0;
            Frequency.UpdateValue = 16000.0;
        }

        private void SetBypass()
        {
            var dspElement = DspProcessor.GetInstance().Peq[ChannelIndex];
            dspElement.eByp[1] = Bypass.Value;
            dspElement.Update(FilterParameter.LP, true);
        }

        private void SetGain()
        {
            // Update the data from the GUI.
            var dspElement = DspProcessor.GetInstance().Peq[ChannelIndex];
            dspElement.eGain[9] = Gain.Value;
            dspElement.Update(FilterParameter.LP, true);
        }

        private void SetFrequency()
        {
            // Update the data from the GUI.
            var dspElement = DspProcessor.GetInstance().Peq[ChannelIndex];
            dspElement.eFreq[9] = Frequency.Value;
            dspElement.Update(FilterParameter.LP, true);
        }
    }
}
