/*
 * A WPF value converter that shows one string from an array-like bound value, chosen by the index
 * given as the converter parameter. Converting back just returns the value's text, or an empty
 * string for null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ML903SNearLink
{
    public class JArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string jarray = "";
            if (value != null)
            {
                // The value is used through dynamic, so at runtime it must offer a
                // ToObject<string[]> method; this is only checked when the call runs.
                dynamic jObjVal = value;
                string[] srt_temp = jObjVal.ToObject<string[]>();
                // The parameter is read as a zero-based index, so for ["a","b"] with parameter "1"
                // the result is "b".
                int i = int.Parse(parameter.ToString());
                jarray = srt_temp[i];
            }
            return jarray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string jarray = "";
            if (value != null)
            {
                jarray = value.ToString();
            }
            return jarray;
        }
    }
}
