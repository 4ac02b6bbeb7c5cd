/*
 * Exposes one parametric EQ band of one DSP channel as bandwidth, gain and frequency view
 * properties. Band is 1-based: each load and setter subtracts one to index the eBW, eGain and
 * eFreq arrays of the channel's Peq entry in the DspProcessor singleton. The constructor loads the
 * current values. Each setter callback writes all three values into the band slot, then asks for
 * an update of the parameter that changed.
 */
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    public class ParametricDataView : ChannelBase
    {
        /// <summary>
        /// Nine default frequencies, one per array position.
        /// </summary>
        readonly double[] mDefaultFreq = { 20.0, 60.0, 120.0, 500.0, 1000.0, 2500.0, 4000.0, 6000.0, 10000.0 };

        public ParametricDataView(int channel, int band)
            : base(channel)
        {
            Bandwidth = new ViewProperty<double>(SetBandwidth);
            Gain = new ViewProperty<double>(SetGain);
            Frequency = new ViewProperty<double>(SetFrequency);

            Band = band;
            LoadValues();
        }

        /// <summary>
        /// 1-based, so Band 3 reads and writes array index 2.
        /// </summary>
        public virtual int Band { get; private set; }
        /// <summary>
        /// Toggled between 0 and 1 by a double-click on the band's view.
        /// </summary>
        public virtual int Enabled { get; set; }
        public virtual ViewProperty<double> Bandwidth { get; private set; }
        public virtual ViewProperty<double> Gain { get; private set; }
        public virtual ViewProperty<double> Frequency { get; private set; }

        void LoadValues()
        {
            int band = Band - 1;

            Bandwidth.UpdateValue = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex].eBW[band];
            Gain.UpdateValue = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex].eGain[band];
            Frequency.UpdateValue = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex].eFreq[band];
        }

        void SetDefaults()
        {
            Bandwidth.UpdateValue = 1.0;
            Gain.UpdateValue = 0.0;
            Frequency.UpdateValue = mDefaultFreq[Band];
        }

        void SetBandwidth()
        {
            var band = Band - 1;

            // Writing all three values keeps the stored band in step with the view even when only
            // the bandwidth changed.
            SetValues(band);

            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            // Only the changed parameter is named in the update.
            peq.Update(Device.DspElements.ParametricParameter.Bandwidth, band, true);
        }

        void SetGain()
        {
            var band = Band - 1;
            SetValues(band);

            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            peq.Update(Device.DspElements.ParametricParameter.Gain, band, true);
        }

        void SetFrequency()
        {
            var band = Band - 1;

            SetValues(band);

            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            peq.Update(Device.DspElements.ParametricParameter.Frequency, band, true);
        }

        void SetValues(int eqBand)
        {
            Device.DspElements.ParametricEQ peq = Device.DspElements.DspProcessor.GetInstance().Peq[ChannelIndex];
            peq.eBW[eqBand] = Bandwidth.Value;
            peq.eFreq[eqBand] = Frequency.Value;
            peq.eGain[eqBand] = Gain.Value;
        }
    }
}
