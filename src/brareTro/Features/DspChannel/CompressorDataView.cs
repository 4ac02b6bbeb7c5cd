/*
 * A per-channel view model that binds compressor controls to that channel's compressor element in
 * the shared DspProcessor. The constructor wires each editable ViewProperty to a setter and then
 * LoadValues copies the element's current values in through UpdateValue. Later edits call the
 * setters, which write the value to the element and call Update naming the changed parameter.
 * Above, Knee and Below are display-only indicators driven by SetRegion.
 */
using brareTro.Device;
using brareTro.Device.DspElements;
using brareTro.Infrastructure;
using brareTro.Device.Commands;
using brareTro.Model;
using System;



namespace brareTro.Features.DspChannel
{
    public class CompressorDataView : brareTro.Features.DspChannel.ChannelBase
    {
        #region Ctor

        public CompressorDataView(int channel)
            : base(channel)
        {
            Bypass = new ViewProperty<bool>(SetBypass);
            Threshold = new ViewProperty<double>(SetThreshold);
            Ratio = new ViewProperty<double>(SetRatio);
            Attack = new ViewProperty<double>(SetAttack);
            Release = new ViewProperty<double>(SetRelease);
            Status = new ViewProperty<double>();
            Above = new ViewProperty<TriStateEnum>();
            Knee = new ViewProperty<TriStateEnum>();
            Below = new ViewProperty<TriStateEnum>();

            // LoadValues writes into the properties, so it must run after they are all
            // constructed.
            LoadValues();
        }
        #endregion //Ctor

        #region ViewProperty properties

        /// <summary>
        /// Captured once from the element's Region offset during LoadValues and not refreshed in
        /// this class.
        /// </summary>
        public int RegionOffset { get; private set; }

        public virtual ViewProperty<Boolean> Bypass { get; private set; }
        public virtual ViewProperty<Double> Threshold { get; private set; }
        public virtual ViewProperty<Double> Ratio { get; private set; }
        public virtual ViewProperty<Double> Attack { get; private set; }
        public virtual ViewProperty<Double> Release { get; private set; }
        public virtual ViewProperty<Double> Status { get; private set; }
        public virtual ViewProperty<TriStateEnum> Above { get; private set; }
        public virtual ViewProperty<TriStateEnum> Knee { get; private set; }
        public virtual ViewProperty<TriStateEnum> Below { get; private set; }


        #endregion //ViewProperty properties

        #region Methods

        private void LoadValues()
        {
            // ChannelIndex comes from ChannelBase and selects this channel's element in the
            // processor's compressor collection.
            var element    = DspProcessor.GetInstance().Compressor[ChannelIndex];

            Bypass.UpdateValue = element.EBypass;
            Threshold.UpdateValue = element.EThreshold;
            Ratio.UpdateValue = element.ERatio;
            Attack.UpdateValue = element.EAttack;
            Release.UpdateValue = element.ERelease;
            RegionOffset = element.Region.offset;

        }

        /// <summary>
        /// Writes only the view properties and leaves the DSP element untouched.
        /// </summary>
        private void SetDefaults()
        {
                Bypass.UpdateValue = false;
                Threshold.UpdateValue = 0;
                Ratio.UpdateValue = 2;
                Attack.UpdateValue = 10;
                Release.UpdateValue = 100;
         }
         
        #region Set RX1588 values
        private void SetBypass()
        {
             // Each setter fetches the element again, stores the new value, then calls Update with
             // the matching CompressorParameter so the change is identified by field.
             var element = DspProcessor.GetInstance().Compressor[ChannelIndex];
             element.EBypass = Bypass.Value;
             element.Update(CompressorParameter.Bypass);
        }

        private void SetThreshold()
        {
             var element = DspProcessor.GetInstance().Compressor[ChannelIndex];
             element.EThreshold = Threshold.Value;
             element.Update(CompressorParameter.Threshold);
        }
        private void SetRatio()
        {
            var element = DspProcessor.GetInstance().Compressor[ChannelIndex];
             element.ERatio = Ratio.Value;
             element.Update(CompressorParameter.Ratio);
        }

        private void SetAttack()
        {
            var element = DspProcessor.GetInstance().Compressor[ChannelIndex];
            element.EAttack = Attack.Value;
            element.Update(CompressorParameter.Attack);

        }

        private void SetRelease()
        {
            var element = DspProcessor.GetInstance().Compressor[ChannelIndex];
            element.ERelease = Release.Value;
            element.Update(CompressorParameter.Release);

        }

        public void SetRegion(int value)
        {
            // 0 lights Below, 1 lights Knee, and 2 lights Above; any other value leaves all three
            // indicators unchanged.
            switch (value)
            {
                case 0: SetBelow(); break;
                case 1: SetKnee(); break;
                case 2: SetAbove(); break;
            }
        }

        private void SetAbove()
        {
            // Exactly one indicator is Green and the other two are Off, and the same holds for
            // SetKnee and SetBelow.
            Above.UpdateValue = TriStateEnum.Green;
            Knee.UpdateValue = TriStateEnum.Off;
            Below.UpdateValue = TriStateEnum.Off;
        }

        private void SetKnee()
        {
            Above.UpdateValue = TriStateEnum.Off;
            Knee.UpdateValue = TriStateEnum.Green;
            Below.UpdateValue = TriStateEnum.Off;
        }

        private void SetBelow()
        {
            Above.UpdateValue = TriStateEnum.Off;
            Knee.UpdateValue = TriStateEnum.Off;
            Below.UpdateValue = TriStateEnum.Green;

        }

        #endregion // Set RX1588 values  
 
        #endregion //Methods
    }
}
