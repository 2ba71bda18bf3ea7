/*
 * Holds the base config folder paths and device settings, plus JSON helpers: GetJson and
 * StringToJson parse JSON into dynamic objects, and SaveJson serializes user into a user.json file
 * inside a profile folder under targetPath.
 */
using System;
using System.IO;
using ML9Driver;
using Newtonsoft.Json;

namespace IxmeNia.Common
{
    public partial class Config
    {
        public static string rootPath = AppDomain.CurrentDomain.BaseDirectory + "IxmeNia";
        /// <summary>
        /// Depends on rootPath being initialized first, which textual order in this file ensures.
        /// </summary>
        public static string targetPath = rootPath + "\\configs";

        //最大Dpi
        public static int MaxDpi = 0;
        //dpi 灯光RGB
        public static bool dpiColorRGB = true;
        //扩展 处理时间间隔
        public static int intervalSetDevice = 200;

        #region 方法
        /// <summary>
		/// 反序列化一个指定路径的Json文件
		/// </summary>
		/// <param name="path">Json文件路径</param>
		/// <returns>反序列化的结果</returns>
		public static dynamic GetJson(string path)
        {
            dynamic result = null;
            // A missing file yields null rather than an exception.
            if (File.Exists(path))
            {
                string json = File.ReadAllText(path);

                if (json != null)
                {
                    // Newtonsoft returns a JObject, JArray or JValue as the dynamic result.
                    result = JsonConvert.DeserializeObject<dynamic>(json);
                }
            }
            return result;
        }
        public static dynamic StringToJson(string jstring)
        {
            // Malformed JSON throws here; unlike GetJson there is no null fallback.
            dynamic ret= JsonConvert.DeserializeObject<dynamic>(jstring);
            return ret;
        }

        /// <summary>
		/// 保存Json
		/// </summary>
		/// <param name="file">应用配置文件夹名称</param>
		/// <param name="tag">配置标签</param>
		/// <returns>是否成功保存</returns>
		public static bool SaveJson(string file = "", string tag="")
        {
            bool result = false;
            // Any failure, such as a missing profile directory, makes the method return false.
            try
            {
                string json = "";
                string path = "";
                if (string.IsNullOrEmpty(file))
                {
                    if (tag.Contains(Universal.LanguageString("button_profile")))
                    {
                        path = string.Format("{0}\\Profile{1}\\user.json", targetPath, tag[tag.Length - 1]);

                    }
                    else
                    {
                        // Without a profile tag, the current module number picks the folder.
                        string module = Configs.Module.module.ToString();
                        path = targetPath + "\\Profile" + module + "\\user.json";
                    }
                   
                }
                else
                {
                    path = targetPath + "\\" + file + "\\user.json";
                }

                json = JsonConvert.SerializeObject(user);
                // Overwrites any existing user.json at that path.
                File.WriteAllText(path, json);

                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        #endregion
    }
}
