/*
 * Binds one zone mixer's two input channels and its master mix to view properties, and sends edits
 * to the DSP device. The constructor wires each ViewProperty to a setter and then LoadValues
 * copies the current mixer entry for ChannelIndex from the DspProcessor singleton into them. Each
 * setter fetches that same mixer entry, writes one field and calls Update for the mixer parameter
 * it affects. Gains are converted between displayed gain and stored position by the four helpers
 * at the end.
 */
using brareTro.Infrastructure;
using DspProcessor = brareTro.Device.DspElements.DspProcessor;

namespace brareTro.Features.DspChannel
{
    public class ZoneMixerDataView:ChannelBase
    {
        public ZoneMixerDataView(int channel)
            : base(channel)
        {
            Channel1_Mute = new ViewProperty<bool>(SetChannel1Mute);
            Channel1_Solo = new ViewProperty<bool>(SetChannel1Solo);
            Channel1_Gain = new ViewProperty<double>(SetChannel1Gain);
            Channel2_Mute = new ViewProperty<bool>(SetChannel2Mute);
            Channel2_Solo = new ViewProperty<bool>(SetChannel2Solo);
            Channel2_Gain = new ViewProperty<double>(SetChannel2Gain);
            MasterMute = new ViewProperty<bool>(SetMasterMute);
            MasterGain = new ViewProperty<double>(SetMasterGain);
            // LoadValues must run after all eight properties are created, since it writes into
            // each of them; it writes through UpdateValue rather than Value.
            LoadValues();
        }

        public virtual ViewProperty<bool> Channel1_Mute { get; private set; }

        public virtual ViewProperty<bool> Channel1_Solo { get; private set; }

        public virtual ViewProperty<double> Channel1_Gain { get; private set; }

        public virtual ViewProperty<bool> Channel2_Mute { get; private set; }

        public virtual ViewProperty<bool> Channel2_Solo { get; private set; }

        public virtual ViewProperty<double> Channel2_Gain { get; private set; }

        public virtual ViewProperty<bool> MasterMute { get; private set; }

        public virtual ViewProperty<double> MasterGain { get; private set; }

        private void LoadValues()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            Channel1_Mute.UpdateValue = channelData.muteA;
            Channel1_Solo.UpdateValue = channelData.soloA;
            // Inputs use PositionToGain but the mix uses MixPositionToGain, so the same stored
            // position shows 12 higher on the master.
            Channel1_Gain.UpdateValue = PositionToGain(channelData.posA);
            Channel2_Mute.UpdateValue = channelData.muteB;
            Channel2_Solo.UpdateValue = channelData.soloB;
            Channel2_Gain.UpdateValue = PositionToGain(channelData.posB);
            MasterMute.UpdateValue = channelData.muteMix;
            MasterGain.UpdateValue = MixPositionToGain(channelData.posMix);
        }

        private void SetChannel1Mute()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.muteA = Channel1_Mute.Value;
            channelData.Update(Device.DspElements.MixerParameter.Input1, true);
        }

        private void SetChannel1Solo()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.soloA = Channel1_Solo.Value;
            // A solo change sends Update for both Input1 and Input2, here and in SetChannel2Solo,
            // while mute and gain changes send only the input they belong to.
            channelData.Update(Device.DspElements.MixerParameter.Input1, true);
            channelData.Update(Device.DspElements.MixerParameter.Input2, true);
        }

        private void SetChannel1Gain()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.posA = GainToPosition(Channel1_Gain.Value);
            channelData.Update(Device.DspElements.MixerParameter.Input1, true);
        }

        private void SetChannel2Mute()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.muteB = Channel2_Mute.Value;
            channelData.Update(Device.DspElements.MixerParameter.Input2, true);
        }

        private void SetChannel2Solo()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.soloB = Channel2_Solo.Value;
            channelData.Update(Device.DspElements.MixerParameter.Input1, true);
            channelData.Update(Device.DspElements.MixerParameter.Input2, true);
        }

        private void SetChannel2Gain()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.posB = GainToPosition(Channel2_Gain.Value);
            channelData.Update(Device.DspElements.MixerParameter.Input2, true);
        }

        private void SetMasterMute()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.muteMix = MasterMute.Value;
            channelData.Update(Device.DspElements.MixerParameter.Mix, true);
        }

        private void SetMasterGain()
        {
            var channelData = DspProcessor.GetInstance().Mixer[ChannelIndex];
            channelData.posMix = MixGainToPosition(MasterGain.Value);
            channelData.Update(Device.DspElements.MixerParameter.Mix, true);
        }

        private double PositionToGain(double position)
        {
            // Gain is the negated position minus 100: position 0 gives -100 and position -100
            // gives 0.
            return position*-1.0 - 100;
        }

        private double GainToPosition(double gain)
        {
            // Dividing by -1.0 negates, making this the exact inverse of PositionToGain: gain -100
            // gives position 0, gain 0 gives position -100.
            return (gain + 100.0)/-1.0;
        }

        private double MixPositionToGain(double position)
        {
            // Same as PositionToGain with 12 added: position 0 gives -88, position -100 gives 12.
            return position * -1.0 + 12 - 100;
        }

        private double MixGainToPosition(double gain)
        {
            // Inverse of MixPositionToGain: gain -88 gives position 0, gain 12 gives position
            // -100.
            return (gain + 100.0 - 12) / -1.0;
        }
    }
}
