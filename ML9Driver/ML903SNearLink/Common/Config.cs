/*
 * Holds static, app-wide configuration state: dynamic Configs and user objects whose setters raise
 * StaticPropertyChanged, plus connection-mode flags and battery level. GetParamWithKey reads a
 * named property of Configs.Param by reflection and returns a found flag with either the value's
 * text or an error message. ReadModuleName first rebuilds records from the subdirectory names
 * under targetPath, then loads module.json into Configs.Module. SaveModule writes whatever
 * Configs.Module currently holds back to that same file as JSON.
 */
using Microsoft.Win32;
using static ML9Driver.Common.Config;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;


namespace ML903SNearLink.Common
{
    public partial class Config
    {
        /// <summary>
        /// Static properties cannot use INotifyPropertyChanged, so this event is raised with a null
        /// sender and the property name, the form WPF watches when binding to static properties.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        private static dynamic _Configs = new ML9Driver.ExtensionDynamicObject();
        private static dynamic _user = new ML9Driver.ExtensionDynamicObject();
        public static List<string> records; //获取目录名
        public static Device CurrentDevice;
        public static bool isOpenMouse = false;//属于无线鼠还是有线鼠状态
        public static bool isOpenDongle = false;//属于无线鼠还是有线鼠状态
        public static bool isWirelessConnect = false;//当前属于有线连接还是无线连接
        public static int batteryLevel = 0;//当前无线电池电量百分比

        public static dynamic Configs
        {
            get
            {
                return _Configs;
            }
            set
            {
                _Configs = value;
                // Fires only when the whole object is replaced; assigning a member such as
                // Configs.Module goes through the getter and raises nothing.
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(Configs)));
            }
        }

        public static dynamic user
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(user)));
            }
        }

        public static (bool, string) GetParamWithKey(string key)
        {
            bool flag = false;
            string item = "";
            // GetProperty returns null for an unknown key, so the GetValue call throws before the
            // null check below; that branch is reached only when the property exists but holds
            // null. The flag is true only when a value was found.
            object value = Configs.Param.GetType().GetProperty(key).GetValue(Configs.Param, null);
            if (value != null)
            {
                flag = true;
                item = value.ToString() ;
            }
            else
            {
                // The text is the key followed by a "parameter does not exist" message, paired
                // with a false flag.
                item = key + ": 参数不存在";
            }
            return (flag, item);
        }
        private static void GetDirectory()
        {
           // A fresh list on each call drops names from any earlier scan; GetDirectories throws if
           // targetPath does not exist.
           records = new List<string>();
           string[] dirs = Directory.GetDirectories(targetPath);
            foreach (string dir in dirs)
            {
                records.Add(GetLastPartNameOfPath(dir));
            }
        }
        private static string GetLastPartNameOfPath(string path)
        {
            // 设置路径末尾的匹配模式
            string pattern = @"[^/\\]+[/\\]*$";
            // 获取匹配结果
            Match matcher = Regex.Match(path, pattern);
            // Keeps trailing separators, so "C:\data\ModA\" gives "ModA\" while "C:\data\ModA"
            // gives "ModA".
            string finalResult = matcher.Value;
            return finalResult;
        }
      
        public static bool ReadModuleName()
        {
            bool flag = true;
            GetDirectory();
            string jsonPath = targetPath + "\\module.json";
            Configs.Module = GetJson(jsonPath);
                // False only when GetJson yields null; a failed directory scan throws instead.
                if (Configs.Module == null)
                {
                    flag = false;
                }
            return flag;
        }

        public static bool SaveModule()
        {
            bool flag = false;
            try
            {
                string filePath = targetPath + "\\module.json";
                // Any serialization or write exception is swallowed and shows up only as a false
                // result.
                string writeConfig = JsonConvert.SerializeObject(Configs.Module);
                File.WriteAllText(filePath, writeConfig);
                flag = true;
            }
            catch (Exception)
            {
            }
            return flag;
        }

    }
}
