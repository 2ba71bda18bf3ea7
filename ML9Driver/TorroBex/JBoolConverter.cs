/*
 * WPF binding converter that maps a bound value to a bool by its text, using the converter
 * parameter when the value is null.
 */
namespace TorroBex
{
    using System;
    using System.Windows.Data;

    public class JBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retValue;
            if (value == null)

            {

                // With no value the parameter decides; only the exact string "true" yields true,
                // and no parameter yields false.
                if (parameter == null)
                {
                    retValue = false;
                }
                else
                {
                   retValue = parameter.Equals("true");
                }

            }
            else
                retValue = value.ToString().Equals("True");
            return retValue;

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val = (bool)value;
            return val;
        }
    }
}
