/*
 * One-way XAML converter that turns a boxed int into its decimal text.
 */
using System;
using Windows.UI.Xaml.Data;

namespace Calsania.WinRT.Helpers
{
    public class GlobalStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            try
            {
                string param = parameter as string;
                // Without a string ConverterParameter the binding gets null.
                if (param == null)
                {
                    return null;
                }
                // The cast unboxes, so 5 becomes "5"; a non-int value throws and the catch returns
                // a fixed string.
                return string.Format("{0}", (int)value);
            }
            catch
            {
                return "lol";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
