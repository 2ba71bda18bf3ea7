/*
 * Resolves the config folder paths, parses JSON from a file or a string into dynamic objects, and
 * writes the serialized `user` value to a profile folder's user.json. The save path comes from an
 * explicit folder name, the tag's last character, or the current module value.
 */
using System;
using System.Linq;
using System.IO;



namespace ML9MiniNearLink.Common
{
    public partial class Config
    {
        public static string rootPath = AppDomain.CurrentDomain.BaseDirectory + "ML9MiniNearLink";
        /// <summary>
        /// Static initializers run in textual order, so rootPath is already set here; changing
        /// rootPath later does not update targetPath.
        /// </summary>
        public static string targetPath = rootPath + "\\configs";

        public static int MaxDpi = 0;
        public static bool dpiColorRGB = true;
        public static int intervalSetDevice = 400;

       
        /// <summary>
        /// 读取json文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static dynamic GetJson(string path)
        {
            // Stays null when the file does not exist, so callers must check for null.
            dynamic jdata = null;
            if (File.Exists(path))
            {
                string jstring = File.ReadAllText(path);

                if (jstring != null)
                {
                    jdata = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(jstring);
                }
            }
            return  jdata;
        }

        /// <summary>
        /// 字符串read json
        /// </summary>
        /// <param name="jstring"></param>
        /// <returns></returns>
        public static dynamic StringToJson(string jstring)
        {
            dynamic jdata;
            // Malformed JSON throws to the caller, unlike SaveJson, which swallows errors.
            jdata = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(jstring);
            return jdata;
        }

        /// <summary>
        ///当前用户 保存json 到 configs/Profile{n}/user.json
        /// </summary>
        /// <returns></returns>
        public static bool SaveJson(string file= "",string tag="")
        {
            bool result = false;
            try
            {
               
                // This local hides the static field, which is why the static one is written as
                // Config.targetPath below.
                string targetPath = "";

                if (string.IsNullOrEmpty(file))
                {
                    if (tag.Contains(ML9Driver.Universal.LanguageString("button_profile")))
                    {
                        targetPath = Config.targetPath + $"\\Profile{tag[tag.Length-1]}\\user.json";
                    }
                    else
                    {
                        //切换配置的配置文件

                        string pro = Configs.Module.module.ToString();


                        targetPath = Config.targetPath + $"\\Profile{pro}\\user.json";
                    }

                }
                else
                {
                    // A non-empty file argument names a folder under configs, not a file.
                    targetPath = Config.targetPath + $"\\{file}\\user.json";
                }

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(user);

                // This overwrites any existing file; if the folder is missing, the exception is
                // caught and the method returns false.
                File.WriteAllText(targetPath, json);

                result = true;
            }
            catch (Exception E)
            {

            }

            return result;
        }


    }
}
