/*
 * Maps a bound boolean to an LED state where true shows Red and false shows Off. This differs from
 * the Green and Red mapping.
 */
using System;
using System.Windows.Data;
using brareTro.Model;

namespace brareTro.Design.Converters {
  [ValueConversion(typeof(bool), typeof(TriStateEnum))]
  public class BoolToLedOffConverter : ConverterExtension {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return (bool)value == true ? TriStateEnum.Red : TriStateEnum.Off;
    }
  }
}
