/*
 * Binding converter that turns a value into a bool by its text, falling back to the binding
 * parameter when the value is null.
 */
using System;
using System.Windows.Data;

namespace IxmeNia
{
    public class JBoolConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool path;
            if (value == null)
            {
                if (parameter == null)
                {
                    path = false;
                }
                else
                {
                    // Only the string "true" in lower case gives true here.
                    path = parameter.Equals("true");
                }
            }
            else
            {
                // The match is case-sensitive: a bool true prints "True", but the string "true"
                // gives false.
                path = value.ToString().Equals("True");
            }

            return path;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = (bool)value;
            return result;
        }

        #endregion
    }
}
