/*
 * Extension that formats a float with exactly one decimal place in the current culture. For
 * example, 7f becomes "7.0", and under a culture that uses a comma separator it becomes "7,0".
 */
using System;
using brareTro.Infrastructure;
using brareTro.Model;
using brareTro.Design.UserControls;

namespace brareTro.Design.DynamicUI
{
    public static class StringFix
    {
        public static string ConvertToString(this float value)
        {
            return String.Format("{0:0.0}", value);
        }
    }
}
