using System;
using System.IO;

namespace brareTro.Device.DspElements
{
    /// <summary>
    /// Shared constants and address and string helpers for DSP element classes.
    /// </summary>
    public abstract partial class Common
    {
        public const int SampleRate = 48000;
        public const int BlockSize = 16;
        public const double RampTc = .075;
        public const int ClipHoldTime = 1;

        public const int Send = 1;
        public const int NoSend = 0;

        // In this version we rely on the fact that our offset base addresses never change.
        public int GetHmiAddress(int offset, string mode)
        {
            if (mode == "RW")
                return (offset + 0x76000);
            return (offset + 0x7a000);
        }

        public double GetVal(string s)
        {
            char c;
            double value;

            // Throws on an empty string, since the first character is read before any check.
            c = s[0];

            if (c == '-')
            {
                s = s.Remove(0, 1);
                value = Convert.ToDouble(s);
                value *= -1;
            }
            else
                value = System.Convert.ToDouble(s);

            return (value);
        }

        /// <summary>
        /// Packs the address into the high 32 bits and the data into the low 32; masking stops a
        /// negative data value sign-extending over the address.
        /// </summary>
        public long ByteSwapCombine(int addr, int data)
        {
            long final = addr;
            long dataHolder = data & 0xFFFFFFFF;

            final <<= 32;
            final |= dataHolder;

            return (final);
        }

        // pads the hex string with leading zeros up to the required length
        public string Hextoa(string value, int len)
        {
            short i = 0;
            int xlen = value.Length;

            string w = value;
            for (; i < (len - xlen); i++)
                w = "0" + w;
            return (w);
        }

        //to convert an HMI address from an integer to an 8 digit hex string
        public string Ltoa(int value)
        {
            // Lower-case hex padded to 8 digits, so 0x76010 gives "00076010".
            return (string.Format("{0:x8}", value));
        }

        public string[] ReadControlFile(int presetNumber)
        {
            // New files are now read from the instance directory.
            string fname = string.Format("preset{0}.cfg", presetNumber);

            return (File.ReadAllLines(fname));
        }
    }
}
