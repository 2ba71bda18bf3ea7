/*
 * Holds shared static state for the driver: device connection flags, battery level, and two
 * dynamic objects, Configs and user, whose setters raise StaticPropertyChanged. ReadModuleName
 * lists the subdirectory names under targetPath into records, then loads module.json from
 * targetPath into Configs.Module. SaveModule writes Configs.Module back to that same file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using static IxmeNia.Common.Config;
using static System.Net.Mime.MediaTypeNames;

namespace IxmeNia.Common
{
    public partial class Config
    {
        /// <summary>
        /// Subdirectory names under targetPath, rebuilt as a new list on each GetDirectory call.
        /// </summary>
        public static List<string> records;
        public static ML9Driver.Common.Config.Device CurrentDevice;
        public static bool isOpenMouse = false;
        public static bool isOpenDongle = false;
        public static bool isWirelessConnect = false;
        public static int batteryLevel;
        /// <summary>
        /// Raised with a null sender and the property name, so bindings to the static Configs or
        /// user properties can refresh.
        /// </summary>
        public static event EventHandler<System.ComponentModel.PropertyChangedEventArgs> StaticPropertyChanged;
        private static dynamic _Configs = new ML9Driver.ExtensionDynamicObject();
        private static dynamic _user = new ML9Driver.ExtensionDynamicObject();
        /// <summary>
        /// Only assigning a whole new object raises the event; changing members of the current
        /// object does not.
        /// </summary>
        public static dynamic Configs
        {
            get => _Configs;
            set
            {
                _Configs = value;
                StaticPropertyChanged?.Invoke(null, new System.ComponentModel.PropertyChangedEventArgs("Configs"));
            }
        }

        public static dynamic user
        {
            get => _user;
            set
            {
                _user = value;
                StaticPropertyChanged?.Invoke(null, new System.ComponentModel.PropertyChangedEventArgs("user"));
            }
        }

        #region 读取配置文件中的参数及值
        /// <summary>
        /// Reads the public property named key from Configs.Param by reflection. It returns (true,
        /// value text), or (false, a not-found message) when the value is null.
        /// </summary>
        public static (bool, string) GetParamWithKey(string key)
        {
            bool success = false;
            string message = "";
            object value = Configs.Param.GetType().GetProperty(key).GetValue(Configs.Param, null);
            if (value != null)
            {
                success = true;
                message = value.ToString();
            }
            else
            {
                message = key + ": 参数不存在";
            }
            return (success, message);
        }
        #endregion

        #region 获取目录信息
        private static void GetDirectory()
        {
            records = new List<string>();
            // GetDirectories returns full paths, so each one is cut down to its last segment.
            string[] directories = Directory.GetDirectories(targetPath);

            foreach (string directory in directories)
            {
                records.Add(GetLastPartNameOfPath(directory));
            }
        }

        private static string GetLastPartNameOfPath(string path)
        {
            // For "C:\data\mouse\", the name part matches "mouse" and the trailing separator is
            // kept, giving "mouse\".
            string pattern = @"[^/\\]+[/\\]*$";
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(path, pattern);
            string name = match.Value;
            return name;
        }
        #endregion

        #region 读取modele文件中的name
        public static bool ReadModuleName()
        {
            bool success = true;
            // Refreshes records before loading; the method reports failure only when GetJson
            // yields null.
            GetDirectory();
            string modulePath = targetPath + @"\module.json";
            Configs.Module = GetJson(modulePath);
            if (Configs.Module == null)
            {
                success = false;
            }
            return success;
        }
        #endregion

        #region 保存目录module文件的json文件
        public static bool SaveModule()
        {
            bool success = false;
            // Any exception from serializing or writing is swallowed and reported as false.
            try
            {
                string modulePath = targetPath + @"\module.json";
                string json = JsonConvert.SerializeObject(Configs.Module);
                File.WriteAllText(modulePath, json);
                success = true;
            }
            catch (Exception) { }
            return success;

        }
        #endregion
    }
}
