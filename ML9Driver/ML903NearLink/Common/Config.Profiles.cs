/*
 * Keeps the NearLink model's shared state in static fields, and loads and saves its module.json.
 * ReadModuleName first fills records with the names of the folders directly under targetPath. It
 * then reads targetPath\module.json into Configs.Module and reports whether that gave a non-null
 * value. SaveModule serializes Configs.Module with Json.NET back into the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ML903NearLink.Common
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
        /// 模块配置json静态对象: Module from module.json, Param from the profile's record.json and user.json
        /// </summary>
        public static dynamic Configs = new ML9Driver.ExtensionDynamicObject();

        /// <summary>
        /// The profile's user.json
        /// </summary>
        public static dynamic user = new ML9Driver.ExtensionDynamicObject();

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
        private static string GetLastPartNameOfPath(string path)
        {
            // Matches the last path segment together with any trailing separators, e.g.
            // "C:\data\3" gives "3" and "C:\data\3\" gives "3\".
            string pattern = @"[^/\\]+[/\\]*$"; // 匹配路径的最后一部分
            Match match = Regex.Match(path, pattern);
            return match.Value;
        }

        /// <summary>
        /// 获取module配置
        /// </summary>
        public static bool ReadModuleName()
        {
            //获取配置文件文件夹
            GetDirectory();
            //加载配置文件模片
            Configs.Module = GetJson(targetPath + "\\module.json");
            // Configs is an ExtensionDynamicObject, so a Module that was never set reads as null
            // and gives false here.
            return Configs.Module != null;
        }

        //保存
        public static bool SaveModule()
        {
            // Any failure in serializing or writing is caught and reported only as false.
            try
            {
                string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(Configs.Module);
                File.WriteAllText(targetPath + "\\module.json", jsonStr);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
