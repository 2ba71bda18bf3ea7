/*
 * Static helpers for the WPF layer. They look up string resources, convert between hex strings and
 * byte arrays, round to a positive multiple of ten, and test strings for digits, ASCII letters or
 * non-ASCII characters.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace ML9Driver
{
    public class Universal
    {

        public static string LanguageString(string key)
        {
            // Needs a running WPF Application. The cast throws if the resource stored under key is
            // not a string.
            return (string)Application.Current.Resources[key];
        }



        public static byte[] HexStringToBytes(string hexString)
        {
            // Spaces are removed and an odd length gets a leading zero, so "A BC" becomes "0ABC"
            // and yields {0x0A, 0xBC}. A non-hex character makes Convert.ToByte throw
            // FormatException.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString = "0" + hexString;

            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i++)
            {
                //每两个字符是一个byte，所以步进值为2
                var byteString = hexString.Substring(i, 2);
                Byte dByte = Convert.ToByte(byteString, 16);
                // This extra increment plus the loop's own gives a stride of two. After reading
                // pair 0-1, i is 1, and 1 / 2 = 0 is the byte index.
                i++;
                returnBytes[i / 2] = dByte;
            }
            return returnBytes;
        }

        public static string BytesToHexString(byte[] datas, string split = " ")
        {
            string hexString = "";
            if (datas != null)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    // split follows every byte, including the last, so {0x0A, 0xBC} gives "0A BC "
                    // with a trailing space.
                    hexString += datas[i].ToString("X2") + split;

                }
            }
            else
            {
                hexString = "null";
            }
            return hexString;
        }

        public static int Round(int i, int nearest)
        {
            if (nearest <= 0 || nearest % 10 != 0)
                throw new ArgumentOutOfRangeException("nearest", "Must round to a positive multiple of 10");

            // Adds half of nearest, then truncates. With nearest 100, 1249 gives 1200 and 1250
            // gives 1300.
            return (i + 5 * nearest / 10) / nearest * nearest;
        }

        /// <summary>
        /// 检查string是否存在数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNumber(string str)
        {
            bool tmp = false;

            for(int i = 0; i < str.Length; i++)
            {
                // Char.IsNumber accepts any Unicode number character, not only 0-9, and the loop
                // returns at the first one.
                if(Char.IsNumber(str,i))
                {
                    return true;
                }
            }

            return tmp;
        }

        public static bool isLetter(string str)
        {
            return Regex.Matches(str, "[a-zA-Z]").Count > 0;  //含有字母
        }


        public static bool isChinese(string str)
        {
            bool isChn = false;
            for (int i = 0; i < str.Length; i++)
            {
                // Any character above 127 sets the flag, so accented letters or symbols count too,
                // not only Chinese.
                if ( (long)str[i] > 127)
                {
                    isChn = true;
                }
            }

            return isChn;
        }
    }
}
