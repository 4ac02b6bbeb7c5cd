/*
 * Maps a TriStateEnum to a display colour. The binding overload returns a brush from a fixed
 * table: Red, Yellow, Green, and DarkGray for Off. The two-argument overload can instead return a
 * single byte channel of a separate RGB table when it gets a "color:channel" parameter. Any enum
 * value that is not in the table throws KeyNotFoundException when converted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using brareTro.Infrastructure;
using brareTro.Model;
using System.Globalization;

namespace brareTro.Design.Converters
{
    public class TriStateColorConverter : ConverterExtension
    {
        private Dictionary<TriStateEnum, Brush> colorStates;
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed TriStateEnum; any other type fails the cast.
            return colorStates[(TriStateEnum)value];
        }

        public TriStateColorConverter()
        {
            colorStates = new Dictionary<TriStateEnum, Brush>();
            colorStates.Add(TriStateEnum.Red, Brushes.Red);
            colorStates.Add(TriStateEnum.Yellow, Brushes.Yellow);
            colorStates.Add(TriStateEnum.Green, Brushes.Green);
            colorStates.Add(TriStateEnum.Off, Brushes.DarkGray);
        }
        public object Convert(object value, object parameter)
        {
            // With no parameter this behaves like the binding overload and returns the brush.
            if (parameter == null)
            {
                return colorStates[(TriStateEnum)value];
            }

            if (value != null)
            {
                // "color:green" splits into kind "color" and channel "green". A parameter that has
                // no ':' leaves only one part, so parts[1] throws.
                var parts = parameter.ToString().Split(":".ToCharArray());
                var kind = parts[0];
                var channel = parts[1];

                // Any kind other than "color" falls through and returns the value unchanged.
                switch (kind)
                {
                    case "color":
                        var rawColor = ColorAsInt((TriStateEnum) value);
                        switch (channel)
                        {
                            case "red":
                                {
                                    return rawColor.R;
                                }
                            case "green":
                                {
                                    return rawColor.G;
                                }
                            // Any channel name other than red or green gives the blue byte. For
                            // example, Yellow with "color:green" returns 255, and Yellow with
                            // "color:blue" returns 0.
                            default:
                                {
                                    return rawColor.B;
                                }
                        }
                    
                }
                
            }
            return value;
        }

        /// <summary>
        /// These RGB values are separate from the brushes in colorStates, and the alpha byte stays
        /// 0. Off and any unlisted value fall to the default case, which gives R 128, G 128, B 75.
        /// </summary>
        private static Color ColorAsInt(TriStateEnum value)
        {
            switch (value)
            {
                case TriStateEnum.Red:
                    {
                        return new Color
                        {
                            R = 255,
                            B = 0,
                            G = 0
                        };
                    }
                case TriStateEnum.Yellow:
                    {
                        return new Color
                        {
                            R = 255,
                            B = 0,
                            G = 255,
                        };
                    }
                case TriStateEnum.Green:
                    {
                        return new Color
                        {
                            R = 0,
                            B = 0,
                            G = 255
                        };
                    }
                default:
                    {
                        return new Color
                        {
                            R = 128,
                            B = 75,
                            G = 128
                        };
                    }
            }
        }
    }
}
