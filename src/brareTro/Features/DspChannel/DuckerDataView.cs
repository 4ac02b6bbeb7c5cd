/*
 * A per-channel view model for ducker controls, bound to that channel's ducker element in the
 * shared DspProcessor. The constructor wires editable properties to setters and loads current
 * values through UpdateValue. Each setter writes one value back and calls Update with its
 * DuckerParameter. SetInputMeter and SetKeyMeter turn raw meter readings into a four-state
 * indicator through GetGainState. The meter offsets are captured from the element once, at load.
 */
using brareTro.Device;
using brareTro.Device.DspElements;
using brareTro.Infrastructure;
using brareTro.Model;
using System;

namespace brareTro.Features.DspChannel
{
    public class DuckerDataView : ChannelBase
    {
        #region Fields

        /// <summary>
        /// Added in dB to each uncrunched meter gain before thresholding; for example, -20 dB
        /// becomes -6.5, which shows Yellow.
        /// </summary>
        private readonly double mMeterOffset = 13.5;

        #endregion //Fields

        #region Ctor

        public DuckerDataView(int channel)
            : base(channel)
        {
            Bypass = new ViewProperty<bool>(SetBypass);
            Threshold = new ViewProperty<double>(SetThreshold);
            Depth = new ViewProperty<double>(SetDepth);
            Attack = new ViewProperty<double>(SetAttack);
            Release = new ViewProperty<double>(SetRelease);
            HoldTime = new ViewProperty<double>(SetHoldTime);
            InputMeter = new ViewProperty<TriStateEnum>();
            KeyMeter = new ViewProperty<TriStateEnum>();
            
            // LoadValues needs every property above to exist already.
            LoadValues();
        }
        #endregion //Ctor

        #region static ViewProperty properties
        /// <summary>
        /// These are instance values, read from the element's meter_input and meter_key offsets
        /// during LoadValues.
        /// </summary>
        public int InputMeterOffset { get; private set; }
        public int KeyMeterOffset { get; private set; }
        #endregion //static ViewProperty properties

        #region ViewProperty properties

        public virtual ViewProperty<Boolean> Bypass { get; private set; }
        public virtual ViewProperty<Double> Threshold { get; private set; }
        public virtual ViewProperty<Double> Depth { get; private set; }
        public virtual ViewProperty<Double> Attack { get; private set; }
        public virtual ViewProperty<Double> Release { get; private set; }
        public virtual ViewProperty<Double> HoldTime { get; private set; }
        public virtual ViewProperty<TriStateEnum> InputMeter { get; private set; }
        public virtual ViewProperty<TriStateEnum> KeyMeter { get; private set; }

        #endregion //ViewProperty properties

        #region Methods

        private void LoadValues()
        {
            // The element is looked up by ChannelIndex from ChannelBase, the same way as in every
            // setter below.
            var element = DspProcessor.GetInstance().Ducker[ChannelIndex];

            Bypass.UpdateValue = element.eBypass;
            Threshold.UpdateValue = element.eThreshold;
            Depth.UpdateValue = element.eDepth;
            Attack.UpdateValue = element.eAttack;
            Release.UpdateValue = element.eRelease;
            HoldTime.UpdateValue = element.eHoldTime;
            InputMeterOffset = element.meter_input.offset;
            KeyMeterOffset = element.meter_key.offset;
        }

        #region Set RX1588 values

        private void SetBypass()
        {
            // The value is stored on the element before Update is called with the parameter that
            // changed; the other setters follow this order too.
            var element         = DspProcessor.GetInstance().Ducker[ChannelIndex];
            element.eBypass     = Bypass.Value;
            element.Update(DuckerParameter.Bypass);
        }

        private void SetThreshold()
        {
            var element         = DspProcessor.GetInstance().Ducker[ChannelIndex];
            element.eThreshold  = Threshold.Value;
            element.Update(DuckerParameter.Threshold);
        }

        private void SetDepth()
        {
            var element         = DspProcessor.GetInstance().Ducker[ChannelIndex];
            element.eDepth      = Depth.Value;
            element.Update(DuckerParameter.Depth);
        }

        private void SetAttack()
        {
            var element         = DspProcessor.GetInstance().Ducker[ChannelIndex];
            element.eAttack     = Attack.Value;
            element.Update(DuckerParameter.Attack);
        }

        private void SetRelease()
        {
            var element         = DspProcessor.GetInstance().Ducker[ChannelIndex];
            element.eRelease    = Release.Value;
            element.Update(DuckerParameter.Release);
        }

        private void SetHoldTime()
        {
            var element         = DspProcessor.GetInstance().Ducker[ChannelIndex];
            element.eHoldTime   = HoldTime.Value;
            element.Update(DuckerParameter.HoldTime);
        }

        public void SetInputMeter(int gain)
        {
            // Updates only the indicator; nothing is written to the DSP element.
            InputMeter.UpdateValue = GetGainState(gain);
        }

        public void SetKeyMeter(int gain)
        {
            KeyMeter.UpdateValue = GetGainState(gain);
        }

        private TriStateEnum GetGainState(int valueToConvert)
        {
            // The raw value goes through the shared Cruncher's UNCRUNCH_Gain and is then shifted
            // by mMeterOffset.
            double gain = Cruncher.GetInstance().UNCRUNCH_Gain(valueToConvert) + mMeterOffset;

            // Bands are inclusive at their upper bound: up to -32 is Off, above -32 to -7 is
            // Green, above -7 to -1 is Yellow, and above -1 is Red, so exactly -7 shows Green.
            if (gain <= -32) return TriStateEnum.Off;
            if (gain <= -7) return TriStateEnum.Green;
            if (gain <= -1) return TriStateEnum.Yellow;
            return TriStateEnum.Red;
        }
        #endregion //Set RX1588 values

        #endregion //Methods
    }
}
