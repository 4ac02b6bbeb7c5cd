/*
 * Extension methods convert between doubles and fixed-point integers with the given number of
 * fractional bits, scaling by 2^bits; for example, 0.5 with 8 bits gives 128.
 */
using System;

namespace brareTro.Device
{
    public static class CruncherEx
    {
        public static int ToCobraNet(this Double value, int fractionalBits)
        {
            // The cast truncates toward zero, so 0.3 with 2 bits gives 1 rather than 1.2.
            return (int)(value * Math.Pow(2, fractionalBits));
        }

        public static Double FromCobraNet(this int value, int fractionalBits)
        {
            return value / Math.Pow(2, fractionalBits);
        }

        public static Double FromCobraNet(this Double value, int fractionalBits)
        {
            return value / Math.Pow(2, fractionalBits);
        }
    }
}
