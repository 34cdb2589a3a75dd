using System;
using System.Globalization;
using System.Windows.Data;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    public abstract class ConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
