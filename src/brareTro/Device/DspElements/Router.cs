/*
 * Stores, for each of the 32 router outputs, the input it takes, and turns those choices into
 * device commands, a DSP dump and an encoded control string. Update changes one output, which is
 * 1-based, and can send it at once through CommandBus. DumpDSPData and EncodeControls write into
 * caller-owned arrays starting at a given position and return the next free position.
 */
using System.Linq;
using brareTro.Device.Commands;
using brareTro.Infrastructure;

namespace brareTro.Device.DspElements
{
    public class Router : Common
    {
        #region Public variables

        public Development.meter_var[] meter_input;

        public Development.dsp_var[] output_select;

        public Development.dsp_var ramp;

        #endregion

        #region Private variables

        private int OUTPUTS = 32;

        private int mDeviceID = 3;

        #endregion

        public Router()
        {
            // One entry per output; the indices 0–31 are the 1-based output numbers minus one.
            output_select = new Development.dsp_var[OUTPUTS];
            meter_input = new Development.meter_var[8];

            SetDefaults();
        }

        private void SetDefaults()
        {
            foreach (var idx in Enumerable.Range(0, OUTPUTS))
            {
                // Every output starts on input 1.
                output_select[idx].val = 1;
            }
        }

        public void Update(int output, int input, bool sendToDevice)
        {
            // Output numbers come in 1-based, so output 1 is index 0. Output 0 or 33 falls outside
            // the array.
            output--;
            // 255 keeps the stored input, but the current value is still sent when sendToDevice is
            // true.
            if (input != 255)
            {
                output_select[output].val = input;
            }

            if (sendToDevice)
            {
                // Send command to the device to update the dsp values.
                SendDSPCommand(output_select[output].offset,
                                output_select[output].mode,
                                output_select[output].val);
            }
        }

        private void SendDSPCommand(int offset, string mode, int value)
        {
            var commandText = string.Format("{0} {1} {2}", GetMode(mode), offset, value);
            CommandBus.Execute(new SimpleHmiSetCommand(commandText));
        }

        private string GetMode(string mode)
        {
            // "rw" in any letter case selects the read-write command; every other mode selects the
            // read-only one.
            return mode.ToLowerInvariant() == "rw" ? "controlRWValue" : "controlROValue";
        }

        public int DumpDSPData(ref long[] dspDump, int loc)
        {
            int address;
            foreach (var idx in Enumerable.Range(0, OUTPUTS))
            {
                address = GetHmiAddress(output_select[idx].offset, output_select[idx].mode);
                // Fills 32 consecutive slots from loc, so the array must have room for loc + 32
                // entries.
                dspDump[loc++] = ByteSwapCombine(address, output_select[idx].val);
            }

            return loc;
        }

        public int EncodeControls(ref string[] dspControls, int idx)
        {
            // The string starts with the device ID followed by "1", which gives "31".
            var hmidata = "" + mDeviceID + "1";
            for (var output = 0; output < OUTPUTS; output++)
            {
                hmidata += "MTX" + Hextoa(output.ToString(), 2) +
                           Hextoa(output_select[output].val.ToString(), 2) + "\t";
            }

            // Each output adds one tab-ended "MTX" entry, and the whole string ends with a
            // backspace character. It fills one slot, so the returned index is idx + 1.
            dspControls[idx] = hmidata + "\u0008";
            idx++;

            return idx;
        }
    }
}
