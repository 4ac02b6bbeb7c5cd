/*
 * Base class that lets a value converter be used directly as a XAML markup extension. ProvideValue
 * returns the instance itself, so the markup yields the converter. Subclasses must supply Convert.
 * ConvertBack throws NotSupportedException unless it is overridden, so a two-way binding fails
 * when it writes back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace brareTro.Design.Converters
{
    public abstract class ConverterExtension : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("This converter supports only one-way conversion.");
        }
    }
}
