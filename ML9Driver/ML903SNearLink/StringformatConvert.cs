/*
 * A one-way WPF value converter that cuts the bound value's text to the number of characters given
 * as the converter parameter and adds "..." to the end when it cuts. If the parameter is not an
 * integer, it shows an empty string.
 */
using System;
using System.Windows;
using System.Text;
using System.Windows.Data;
using System.Globalization;

namespace ML903SNearLink
{
    public class StringformatConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strVal = value.ToString();
            int maxValue;//最大值
            if (int.TryParse(parameter.ToString(), out maxValue))
            {
                // With parameter "5", "abcdefgh" becomes "abcde..." and "abc" stays unchanged, so
                // a cut result has three more characters than the limit.
                if (strVal.Length > maxValue)
                    return strVal.Substring(0, maxValue) + "...";
                else
                    return strVal;
            }
            else
            {
                return String.Empty;
            }
            
        }

        /// <summary>
        /// 获取字符串的长度，中文占两个字符,英文占一个字符
        /// </summary>
        private int GetStrLength(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            // ASCIIEncoding turns each character outside ASCII into '?', which is byte 63.
            ASCIIEncoding ascii = new ASCIIEncoding();
            int tempLen = 0;
            byte[] s = ascii.GetBytes(str);
            for (int i=0; i<s.Length; i++)
            {
                // Each byte 63 counts as two, so "中a" gives 3.
                if (s[i]==63)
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
            // Edits cannot be turned back into the source value, so this direction always throws.
            throw new NotSupportedException();
        }
    }
}
