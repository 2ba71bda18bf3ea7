/*
 * Binding converter that shortens text to a character limit given as the binding parameter,
 * appending an ellipsis when it cuts; conversion back is not supported, so it suits one-way
 * bindings.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace IxmeNia
{
    public class StringformatConvert : IValueConverter
    {
        /// <summary>
        /// 控制超过部分加“...”
        /// </summary>
        /// <param name="value">第一个参数：是string字符串</param>
        /// <param name="parameter">限制字符串的长度</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both value and parameter are converted with ToString, so each must be non-null.
            string valueStr = value.ToString();
            int length;
            // A parameter that is not an integer makes the result an empty string, whatever the
            // value.
            if (Int32.TryParse(parameter.ToString(), out length))
            {
                // The limit counts UTF-16 characters: "abcdef" with parameter "3" becomes
                // "abc...", while "abc" stays unchanged.
                if (valueStr.Length > length)
                {
                    return valueStr.Substring(0, length) + "...";
                }

                return valueStr;

            }
            return string.Empty;
        }

        private int GetStrLength(string str)
        {
            if (string.IsNullOrEmpty(str)) return 0;
            else
            {
                ASCIIEncoding n = new ASCIIEncoding();
                // byte数组长度即为字符串长度(在length属性中，计算英文1B，中文2B ）
                int l = 0;
                byte[] bytes = n.GetBytes(str);
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (bytes[i] == 63) //判断是否为双字节
                    {
                        l += 2;
                    }
                    else
                    {
                        l++;
                    }
                }
                return l;
            }
        }

        #region ConvertBack Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any attempt to push an edited value back through this converter throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
