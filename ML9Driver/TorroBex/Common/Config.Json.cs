/*
 * Holds the default device settings (DPI steps, per-step colours, rate, lift-off, debounce and
 * timing values) and the folder layout for profile files, and reads and writes JSON with
 * Newtonsoft.Json. GetJson and StringToJson parse untyped JSON. SaveJson chooses a profile folder
 * and overwrites its user.json with the serialized user object.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Windows;
using ML9Driver;

namespace TorroBex.Common
{
    public partial class Config
    {
        private static dynamic _Configs = new ML9Driver.ExtensionDynamicObject();

        private static dynamic _user = new ML9Driver.ExtensionDynamicObject();
        public static int MaxDpiIndex = 7;
        public static int MinDpiIndex = 2;
        public static int MaxNumOfDpi = 12000;
        public static int MinNumOfDpi = 100;
        public static int DpiTickFrequency = 50;
        public static int DpiNum = 4;
        public static int DpiDefaultIndex = 2;
        public static string Dpi1 = "800";
        public static string Dpi2 = "1200";
        public static string Dpi3 = "1600";
        public static string Dpi4 = "3200";
        public static string Dpi5 = "4000";
        public static string Dpi6 = "6000";
        public static string Dpi7 = "12000";
        public static string Color1 = "FF0000";
        public static string Color2 = "19ABFF";
        public static string Color3 = "FFFF00";
        public static string Color4 = "FF9BB4";
        public static string Color5 = "92D050";
        public static string Color6 = "7030A0";
        public static string Color7 = "FFFFFF";
        /// <summary>
        /// Static initializers run in declaration order, so every Dpi and Color field above is
        /// already set here. The result is seven "dpi,colour" pairs joined by "|" with no trailing
        /// bar, e.g. "800,FF0000|1200,19ABFF|…|12000,FFFFFF".
        /// </summary>
        public static string DpiAndColor = 
            $"{Dpi1},{Color1}|" +
            $"{Dpi2},{Color2}|" +
            $"{Dpi3},{Color3}|" +
            $"{Dpi4},{Color4}|" +
            $"{Dpi5},{Color5}|" +
            $"{Dpi6},{Color6}|" +
            $"{Dpi7},{Color7}";
        public static int rateDefaultIndex = 4;
        public static int rateMaxIndex = 3;
        public static int lodDefaultIndex = 1;
        public static int lodMaxIndex = 2;
        public static int debounceDefaultIndex = 2;
        public static int debounceMaxIndex = 3;
        public static int batterledDefault = 0;
        public static int wakeUpDefault = 0;
        public static string rootPath = AppDomain.CurrentDomain.BaseDirectory + "TorroBex";
        public static string targetPath = rootPath + @"\configs";
        public static bool dpiColorRGB = true;
        public static int intervalSetDevice = 200;
        /// <summary>
        /// Returns null when the file does not exist; otherwise returns whatever untyped object the
        /// deserializer produces.
        /// </summary>
        public static object GetJson(string path)
        {
            object jconfig = null;
            if (File.Exists(path))
            {
                var jsonP = File.ReadAllText(path);
                if (jsonP != null)
                {
                    jconfig = JsonConvert.DeserializeObject(jsonP);
                }
            }
            return jconfig;
        }

        /// <summary>
        /// Does no checks, so a parse error from malformed text reaches the caller.
        /// </summary>
        public static object StringToJson(string jstring)
        {
            dynamic jObj = JsonConvert.DeserializeObject<dynamic>(jstring);
            return jObj;
        }

        /// <summary>
        /// An explicit folder name wins. Otherwise a tag containing the localized profile label
        /// selects the profile, and anything else uses the current module number. Any exception,
        /// such as a missing folder, is swallowed and the method returns false.
        /// </summary>
        public static bool SaveJson(string file = "", string tag = "")
        {
            bool bSuccess = false;
            try
            {
                dynamic filePath = "";
                if (string.IsNullOrEmpty(file))
                {
                    if (tag.Contains(ML9Driver.Universal.LanguageString("button_profile")))
                    {
                        filePath = string.Format(@"{0}\Profile{1}\user.json", targetPath, tag[tag.Length - 1]);
                    }
                    else
                    {
                        string module = Configs.Module.module.ToString();
                        filePath = targetPath + "\\Profile" + module + "\\user.json";
                    }
                }
                else
                {
                    filePath = targetPath + "\\" + file + "\\user.json";
                }
                // The whole user object is serialized and replaces the file's contents.
                dynamic jObj = JsonConvert.SerializeObject(user);
                File.WriteAllText(filePath, jObj);
                bSuccess = true;
            }
            catch (Exception ex)
            {
            }
            return bSuccess;
        }
    }
}
