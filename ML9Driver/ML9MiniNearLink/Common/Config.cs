/*
 * Holds the driver's shared static state and its module configuration. ReadModuleName first lists
 * the subfolder names under targetPath into records, then loads module.json from that folder into
 * Configs.Module. SaveModule writes Configs.Module back to the same file. Configs and user are
 * dynamic objects whose setters raise StaticPropertyChanged with a null sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ML9MiniNearLink.Common
{
    /// <summary>
    /// 全局变量类
    /// </summary>
    public partial class Config
    {
        /// <summary>
        /// 目标数据集
        /// </summary>
        public static List<string> records;
        public static ML9Driver.Common.Config.Device CurrentDevice;
        public static bool isOpenMouse;
        public static bool isOpenDongle;
        public static bool isWirelessConnect;
        public static int batteryLevel;

        /// <summary>
        /// 模块配置json静态对象
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        private static dynamic _Configs = new ML9Driver.ExtensionDynamicObject();
        private static dynamic _user = new ML9Driver.ExtensionDynamicObject();
        /// <summary>
        /// Only replacing the whole object raises StaticPropertyChanged; setting a member such as
        /// Configs.Module goes through the getter and raises nothing.
        /// </summary>
        public static dynamic Configs
        {
            get{ return _Configs; }
            set
            {
                _Configs = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs("Configs"));
            }
        }

        public static dynamic user
        {
            get { return _user; }
            set
            {
                _user = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs("user"));
            }
        }

        /// <summary>
        /// 指定参数key，获取参数Param的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static (bool, string) GetParamWithKey(string key)
        {
            bool found = false;
            string result = "";
            // Looks the key up as a public property of Param's runtime type, so a member that
            // reflection does not expose as a property reports not found.
            var property = Configs.Param.GetType().GetProperty(key);
            object value = property != null ? property.GetValue(Configs.Param, null) : null;
            // A missing property and a property holding null both return false, with the message
            // text in place of a value.
            if (value != null)
            {
                found = true;
                result = value.ToString();
            }
            else
            {
                result = key + ": 参数不存在";
            }
            return (found, result);
        }

        /// <summary>
        /// 获取模块名称目录
        /// </summary>
        private static void GetDirectory()
        {
            records = new List<string>();
            string[] folders = Directory.GetDirectories(targetPath);
            foreach (var folder in folders)
            {
                records.Add(GetLastPartNameOfPath(folder));
            }
        }

        /// <summary>
        /// 获取路径最后一部分的值
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GetLastPartNameOfPath(string path)
        {
            // Takes the last run of non-separator characters plus any trailing slashes, e.g.
            // C:\mods\Mouse gives Mouse.
            string pattern = @"[^/\\]+[/\\]*$"; // 匹配路径的最后一部分
            Match match = Regex.Match(path, pattern);
            string folderName = match.Value;
            return folderName;
        }

        /// <summary>
        /// 获取module配置
        /// </summary>
        public static bool ReadModuleName()
        {
            //获取配置文件文件夹
            bool res = true;
            // records is rebuilt before the json load, so it lists the folders even when
            // module.json fails to load.
            GetDirectory();
            //加载配置文件模片
            string moduleUrl = targetPath + "\\module.json";
            Configs.Module = GetJson(moduleUrl);
            // False when GetJson yields null, and that null has already replaced any earlier
            // Configs.Module.
            if (Configs.Module == null)
            {
                return res = false;
            }
            return res;
        }

        //保存 
        public static bool SaveModule()
        {
            bool res = false;
            // Any failure in serializing or writing is swallowed and shows only as the false
            // return; the file is overwritten whole.
            try
            {
                var filePath = targetPath + "\\module.json";
                string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(Configs.Module);
                File.WriteAllText(filePath, jsonStr);
                res = true;
            }
            catch (Exception)
            {
            }
            return res;
        }


    }
}
