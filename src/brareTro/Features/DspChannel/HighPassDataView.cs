/*
 * Exposes the high-pass filter of one DSP channel as three view properties. The constructor seeds
 * them from the DspProcessor singleton's Peq entry for the channel. Each property's setter
 * callback writes its Value back into that entry and calls Update with FilterParameter.HP.
 */
using brareTro.Device.DspElements;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    public class HighPassDataView :ChannelBase
    {
        public HighPassDataView(int channel)
            : base(channel)
        {
            Bypass = new ViewProperty<bool>(SetBypass);
            Gain = new ViewProperty<double>(SetGain);
            Frequency = new ViewProperty<double>(SetFrequency);

            LoadValues();
        }

        public virtual ViewProperty<bool> Bypass { get; private set; }
        public virtual ViewProperty<double> Gain { get; private set; }
        public virtual ViewProperty<double> Frequency { get; private set; }

        void LoadValues()
        {
            // Bypass is read from slot 0 of eByp, while gain and frequency use slot 8 of eGain and
            // eFreq. The setters write the same slots.
            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            Bypass.UpdateValue = peq.eByp[0];
            Gain.UpdateValue = peq.eGain[8];
            Frequency.UpdateValue = peq.eFreq[8];
        }

        void SetDefaults()
        {
            Bypass.UpdateValue = false;
            Gain.UpdateValue = 0.0;
            Frequency.UpdateValue = 40.0;
        }

        void SetBypass()
        {
            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            peq.eByp[0] = Bypass.Value;
            // Each setter changes only its own field before requesting the HP update.
            peq.Update(FilterParameter.HP, true);
        }

        void SetGain()
        {
            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            peq.eGain[8] = Gain.Value;
            peq.Update(FilterParameter.HP, true);
        }

        void SetFrequency()
        {
            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            peq.eFreq[8] = Frequency.Value;
            peq.Update(FilterParameter.HP, true);
        }
    }
}
