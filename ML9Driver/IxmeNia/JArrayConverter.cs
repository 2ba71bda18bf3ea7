/*
 * Binding converter that picks one string out of an array value, using the binding parameter as
 * the index; a null value gives an empty string.
 */
using System;
using System.Windows.Data;

namespace IxmeNia
{
    public class JArrayConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string path = "";
            if (value != null)
            {
                // The value is handled dynamically and must offer ToObject<string[]>; with
                // ["a","b"] and parameter "1" the result is "b".
                string[] values = ((dynamic)value).ToObject<string[]>();
                int index = int.Parse(parameter.ToString());
                path = values[index];
            }

            return path;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            if (value != null)
            {
                result = value.ToString();
            }
            return result;
        }

        #endregion
    }
}
