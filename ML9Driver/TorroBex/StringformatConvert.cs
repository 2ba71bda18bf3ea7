/*
 * WPF binding converter that shortens a bound value's text to a length given by the converter
 * parameter, adding an ellipsis when it cuts; converting back is not supported.
 */
namespace TorroBex
{
    #region Using Directives

    using System;
    using System.Windows.Data;
    using System.Text;

    #endregion

    /// <summary>
    /// 字符串格式化
    /// </summary>
    public class StringformatConvert : IValueConverter
    {
        #region Event Handlers

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = value.ToString();
            // A parameter that is not an integer gives an empty string, not the original text.
            if (int.TryParse(parameter.ToString(), out var length))
            {
                // Length counts UTF-16 chars: with length 5, "abcdefg" becomes "abcde...", while
                // text of 5 or fewer chars is returned as is.
                return v.Length > length ? v.Substring(0, length) + "..." : v;
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 获取字符串长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private int GetStrLength(string str)
        {
            // Measures display width: ASCIIEncoding turns non-ASCII characters such as 中 into '?'
            // (byte 63), which counts as two, so "a中" measures 3; a literal '?' also counts as
            // two.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            else
            {
                ASCIIEncoding ascii = new ASCIIEncoding() ;
                int tempLength = 0;
                byte[] temp = ascii.GetBytes(str);
                for (int i = 0; i < temp.Length; i++)
                {
                    if (temp[i] == 63)  //判断是否为汉字或全脚符号
                    {
                        tempLength += 2;
                    }
                    else
                    {
                        tempLength += 1;
                    }
                }
                return tempLength;
            }
        }

        /// <summary>
        /// 修改值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding that writes back through this converter gets this exception.
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
