/*
 * Maps a bound boolean to an LED state, true to Green and false to Red; a null or non-bool value
 * makes the unboxing cast throw.
 */
using System;
using System.Windows.Data;
using brareTro.Model;

namespace brareTro.Design.Converters {
  [ValueConversion(typeof(bool), typeof(TriStateEnum))]
  public class BoolToLedConverter : ConverterExtension {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return (bool)value == true ? TriStateEnum.Green : TriStateEnum.Red;
    }
  }
}
