/*
 * A process-wide singleton that holds level and mute state for eight outputs and packs it into hex
 * strings for sending. SetLevel and SetOutputMute turn a module and a 1-based channel into a slot
 * with 2*module + channel - 1. GetLevelValue and GetMuteValue then format the stored arrays.
 * Channel must be 1 or 2 and the module's integer value 0 to 3, or the index falls outside the
 * 8-slot arrays.
 */
using brareTro.Infrastructure;
using brareTro.Model;
using System;

namespace brareTro.Device
{
    public class DeviceState : ParseBase
    {
        #region Fields

        private static DeviceState      _instance;
        private readonly int[]          mLevels = new int[8];

        public bool[]                   OutputMutes = new bool[8];

        #endregion //Fields

        #region Ctor

        private DeviceState()
        {
            ShouldEnableMutes = new ViewProperty<bool>
            {
                UpdateValue = true
            };
        }

        #endregion //Ctor

        #region Properties

        public bool GlobalStandBy { get; set; }
        public ViewProperty<Boolean> ShouldEnableMutes { get; private set; }

        #endregion //Properties

        #region Methods

        public static DeviceState GetInstance()
        {
            lock (typeof(DeviceState))
            {
                // The lock on the type ensures that concurrent first calls create only one
                // instance.
                return _instance ?? (_instance = new DeviceState());
            }
        }

        public void SetLevel(Module module, int channel, double level)
        {
            // For example, module value 2 and channel 2 give slot 5.
            int i               = (2 * (int)module) + (channel - 1);
            // Stores the result of the inherited DecibleToLevel and SwapIntegerBytes conversions
            // rather than the dB value itself.
            mLevels[i]          = SwapIntegerBytes(DecibleToLevel(level));
        }

        public string GetLevelValue()
        {
            string levelValue   = "0F";

            for (var i = 0; i < 8; i++)
            {
                // X2 pads to at least two hex digits, but a stored value above 0xFF gives more, so
                // the string length depends on the levels.
                levelValue      += String.Format("{0:X2}", mLevels[i]);
            }

            return levelValue;
        }

        public void SetOutputMute(Module module, int channel, bool state)
        {
            int i               = (2 * (int)module) + (channel - 1);
            OutputMutes[i]      = state;
        }

        public string GetMuteValue()
        {
            var buffer          = new byte[8];

            buffer[0]           = 0x00;
            buffer[1]           = 0x0F;
            // Byte 2 carries the global standby flag, built by the inherited BoolToStateByte with
            // arguments 0 and 1.
            buffer[2]           = BoolToStateByte(GlobalStandBy, 0, 1);

            // Each of bytes 3 to 6 combines one module's two channel mutes, taken from slots 2i
            // and 2i+1.
            for (var i = 0; i < 4; i++)
            {
                buffer[3 + i]   = 0;
                buffer[3 + i]  |= BoolToStateByte(OutputMutes[2 * i], 1, 0);
                buffer[3 + i]  |= BoolToStateByte(OutputMutes[1 + (2 * i)], 2, 0);
            }

            var muteValue       = string.Empty;
            // Only bytes 0 to 6 are emitted, each as at least one hex digit, so byte 1 contributes
            // "F".
            for (var i = 0; i < 7; i++)
            {
                muteValue       += String.Format("{0:X1}", buffer[i]);
            }

            return muteValue;
        }

        #endregion //Methods
    }
}
