/*
 * Holds static configuration paths and defaults, and reads, parses and saves JSON settings with
 * Newtonsoft.Json. GetJson and StringToJson return dynamic objects from a file or a string.
 * SaveJson chooses a Profile folder under targetPath and writes the serialized user object there
 * as user.json.
 */
using HandyControl.Controls;
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;

namespace ML903SNearLink.Common
{
    public partial class Config
    {
        public static string rootPath = AppDomain.CurrentDomain.BaseDirectory + "\\ML903SNearLink";

        /// <summary>
        /// This works because rootPath is declared above it, and static initializers in this file
        /// run in textual order.
        /// </summary>
        public static string targetPath = rootPath + "\\configs";

        public static int MaxDpi = 0;

        public static bool dpiColorRGB = true;

        public static int intervalSetDevice = 400;

        public static dynamic GetJson(string path)
        {
            dynamic dt = null;
            // A missing file gives null, so callers must check the result before using it.
            if (File.Exists(path))
            {
                string cjs = File.ReadAllText(path);

                if (cjs != null)
                {
                    dt = JsonConvert.DeserializeObject(cjs);                  
                }               
            }

            return dt;
        }
        public static dynamic StringToJson(string jstring)
        {
           
            // Unlike SaveJson, this has no catch, so malformed JSON throws to the caller.
            dynamic dt = JsonConvert.DeserializeObject(jstring);

            return dt;
        }

        public static bool SaveJson(string file = "",string tag = "")
        {
            bool result = false;
            try
            {
               
                string module = "";

                if (string.IsNullOrEmpty(file))
                {
                    if (tag.Contains(Universal.LanguageString("button_profile")))
                    {
                        // Uses only the last character of tag as the profile number, so a tag
                        // ending in "2" gives "Profile2"; numbers of two or more digits are cut
                        // to their final digit.
                        module = string.Format("{0}\\Profile{1}\\user.json",targetPath,tag[tag.Length-1]);
                    }
                    else
                    {
                        string profile = Configs.Module.module.ToString();
                       
                        module = targetPath + "\\Profile" + profile + "\\user.json";
                    }
                }
                else
                {
                    module = targetPath + "\\"+ file + "\\user.json";
                }

                string jsonstring = JsonConvert.SerializeObject(user);            
                // WriteAllText does not create folders, so a missing Profile directory throws
                // here.
                File.WriteAllText(module, jsonstring);     
                result = true;
            }
            catch (Exception) { }

            // Every exception is swallowed, so false is the only sign of failure.
            return  result;
        }
    }
}
