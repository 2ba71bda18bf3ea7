/*
 * Reads and writes JSON for the configuration. GetJson and StringToJson parse text into dynamic
 * objects with Newtonsoft.Json. SaveJson serializes the user value into user.json in a profile
 * folder under configs, beside the application. It picks that folder from its file argument, from
 * a profile-button tag, or from the current module.
 */
using Microsoft.CSharp.RuntimeBinder;
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ML903NearLink.Common
{

    public partial class Config
    {
        public static string rootPath = AppDomain.CurrentDomain.BaseDirectory + "ML903NearLink";
        public static string targetPath = rootPath + "\\configs";

        public static int MaxDpi = 0;
        public static bool dpiColorRGB = true;
        public static int intervalSetDevice = 200;//设置鼠标参数后间隔若干时间设置按键防止影响鼠标参数

        public static dynamic GetJson(string path)
        {
            dynamic j = null;
            if (File.Exists(path))
            {
                string jsstr = File.ReadAllText(path);
                if (jsstr != null)
                {
                    j = JsonConvert.DeserializeObject<dynamic>(jsstr);
                }
            }
            // Returns null when the file does not exist.
            return j;

        }

        public static dynamic StringToJson(string jstring)
        {
            var j = JsonConvert.DeserializeObject<dynamic>(jstring);
            return j;
        }


        public static bool SaveJson(string file = "", string tag = "")
        {
            bool isok = false;
            try
            {
                string tp = "";
                if (string.IsNullOrEmpty(file))
                {
                    // When file is empty, a tag containing the localized profile-button text
                    // chooses the profile.
                    if (tag.Contains(Universal.LanguageString("button_profile")))
                    {
                        // Only the tag's last character is used, so a tag ending in "2" gives
                        // Profile2.
                        tp = $"{targetPath}\\Profile{tag[tag.Length - 1]}\\user.json";
                    }
                    else
                    {
                        var module = Configs.Module.module;

                        string mt = module.ToString();
                        tp = $"{targetPath}\\Profile{mt}\\user.json";

                    }
                }
                else
                {
                    tp = $"{targetPath}\\{file}\\user.json";
                }
                string j = JsonConvert.SerializeObject(user);

                // The profile folder must already exist, or the write throws and false is
                // returned.
                File.WriteAllText(tp, j);
                isok = true;

            }
            catch (Exception ex)
            {
                
            }
            // True only after a successful write; any exception yields false.
            return isok;
        }
    }

}
