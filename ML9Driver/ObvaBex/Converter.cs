/*
 * WPF binding converters: one shortens text to a length set by the converter parameter, one turns
 * a value into a bool, and one picks one element from an array-like value by index; each works
 * only from the value and the binding parameter, with no shared state.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace ObvaBex
{
    /// <summary>
    /// 字符格式化
    /// </summary>
    public class StringformatConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value.ToString();
            int number = 0;
            // The parameter is the maximum visible length, e.g. "abcdef" with "3" gives "abc...",
            // while a non-integer parameter yields an empty string.
            if (int.TryParse(parameter.ToString(), out number))
            {
                // Text that already fits is returned unchanged, so no ellipsis is added.
                if (str.Length <= number) return str;
                else
                {
                    return str.Substring(0, number) + "...";
                }
            }
            return string.Empty;
        }

        private int GetStrLength(string str)
        {
            if (string.IsNullOrEmpty(str)) return 0;
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            int tempLen = 0;
            byte[] s = ascii.GetBytes(str);
            for (int i = 0; i < s.Length; i++)
            {
                if ((int)s[i] == 63)
                {
                    tempLen += 2;
                }
                else
                {
                    tempLen += 1;
                }
            }
            return tempLen;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// json数据转换为bool
    /// </summary>
    public class JBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool status;
            // With no value, the result falls back to the parameter and is true only if it equals
            // the string "true".
            if (value == null) { status = (parameter == null) ? false : parameter.Equals("true"); }
            else { status = value.ToString().Equals("True"); }
            return status;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool status = (bool)value;
            return status;
        }
    }
    /// <summary>
    /// json数据转换为字符数组
    /// </summary>
    public class JArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = "";
            if (value != null)
            {
                // The value is bound dynamically, so it must expose ToObject<string[]> at run
                // time.
                string[] array = ((dynamic)value).ToObject<string[]>();
                // The parameter is the element index, e.g. "1" on ["a","b"] gives "b".
                int i = int.Parse(parameter.ToString());
                str = array[i];
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back returns the value's text, or an empty string when it is null.
            string str = "";
            if (value != null)
            {
                str = value.ToString();
            }
            return str;
        }
    }
}
