/*
 * Extension method that treats an int as unset when it is 0 or 9999.
 */
using System.Windows;
using System.Windows.Controls;

namespace brareTro.Controls
{
    public static class ControlEx
    {
        public static bool IsUnSet(this int value)
        {
            return value == default(int) || value == 9999;
        }
    }
}
