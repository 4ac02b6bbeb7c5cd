/*
 * Shared helpers for turning the amp's hex text replies into numbers and back: character-pair
 * swapping, hex parsing, channel-to-module mapping and level/decibel conversion.
 */
using brareTro.Model;
using System.Globalization;
using System;
using System.Linq;

namespace brareTro.Infrastructure
{
    public abstract class ParseBase
    {
        // Constants for the max and min level values from the amp.
        private const double Max = 255.0;
        private const double MinValue = -51.75;
        /// <summary>
        /// Range / Max is 0.25 dB per level step, so levels 0-255 map to -51.75 through +12.0 dB.
        /// </summary>
        private const double Range = 63.75;

        internal string SwapBytes(string s)
        {
            var a = s.ToCharArray();
            // Swaps characters pairwise, not bytes: "A5B6" becomes "5A6B", and an odd final
            // character stays put.
            var count = a.Count() / 2;
            var j = 0;
            while (count > 0)
            {
                var temp = a[j];
                a[j] = a[j + 1];
                a[j + 1] = temp;
                j += 2;
                count--;
            }

            return new string(a);
        }

        internal int SwapIntegerBytes(int value)
        {
            // Swaps the two nibbles of the low byte and drops the higher bits, so 0x1A5 gives
            // 0x5A.
            return ((value & 0x0f) << 4 | (value >> 4) & 0x0f);
        }

        internal int GetInteger(string data, int startIndex, int length)
        {
            return GetInteger(data, new DataPosition(startIndex, length));
        }

        internal int GetInteger(string data, DataPosition position)
        {
            return ConvertFrom(data.Substring(position.StartIndex, position.Length));
        }

        internal int ConvertFrom(string hexString)
        {
            // Throws FormatException on empty or non-hex text; eight digits can come out negative,
            // so "FFFFFFFF" gives -1.
            return int.Parse(hexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        internal byte BoolToStateByte(bool state, byte trueByte, byte falseByte)
        {
            if (state)
                return trueByte;
            return falseByte;
        }

        internal Module ChannelToModule(int channel)
        {
            // Channels 0 and 1 give Module1, 2 and 3 give (Module)1, and 4 and 5 give (Module)2.
            if (channel == 0 || channel == 1)
            {
                return Module.Module1;
            }
            else if (channel % 2 == 0)
            {
                return (Module)(channel / 2);
            }
            else
            {
                return (Module)((channel - 1) / 2); 
            }
        }

        internal int ChannelToModuleChannel(int channel)
        {
            // Even channels map to module channel 1 and odd channels to 2, so 0 gives 1 and 1
            // gives 2.
            if (channel % 2 == 0)
            {
                return 1;
            }
            else
            {
                return 2;
            }            
        }

        /// <summary>
        /// Level 128 gives 128/255*63.75 - 51.75 = -19.75 dB.
        /// </summary>
        internal double LevelToDecibles(int level)
        {

            // Conversion from amp value to db.
            // Amp Level to db = level / Max * Range + MinValue
            var db = (level/Max) * Range + MinValue;
            return db;
        }

        /// <summary>
        /// Inverse of LevelToDecibles across -51.75 to +12.0 dB: -19.75 dB gives 128, and
        /// Convert.ToInt32 rounds halves to even.
        /// </summary>
        internal int DecibleToLevel(double db)
        {
            // Conversion from dB value to amp level value
            // dB to Amp Level = (|MinValue-db| / Range ) * Max 
            var level = Convert.ToInt32((Math.Abs(MinValue - db) / Range) * Max);
            return level;
        }
    }
}
