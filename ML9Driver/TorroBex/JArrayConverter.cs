/*
 * WPF binding converter that shows one string element of a bound array, chosen by the converter
 * parameter as an index, and returns edited text as a string.
 */
namespace TorroBex
{
    using System;
    using System.Windows.Data;

    public class JArrayConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retValue = "";
            if (value != null)
            {
                dynamic jatemp = value;
                // Dynamic call: value needs a ToObject<string[]> method; parameter "1" with
                // ["a","b"] gives "b".
                string[] aaa = jatemp.ToObject<string[]>();
                int ik = int.Parse(parameter.ToString());
                retValue = aaa[ik];
            }
            return retValue;

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retValue = "";
            if (value != null)
            {
                retValue = value.ToString();
            }
            return retValue;
        }
    }
}
