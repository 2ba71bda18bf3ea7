/*
 * Holds static configuration state shared across the app and loads or saves the module.json file
 * under targetPath. Reassigning Configs or user raises StaticPropertyChanged so static bindings
 * can refresh. ReadModuleName rebuilds records from the names of targetPath's subfolders, then
 * loads module.json into Configs.Module; SaveModule writes Configs.Module back to the same file.
 */
using ML9Driver.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO.Ports;
using System.Reflection;


namespace TorroBex.Common
{
    public partial class Config
    {
        public  static List<string> records;

        public static ML9Driver.Common.Config.Device CurrentDevice;

        public static bool isOpenMouse = true;
        public static bool isOpenDongle = false;
        public static bool isWirelessConnect = false;
        public static int batteryLevel = 100;

        /// <summary>
        /// Static events have no instance, so null is passed as the sender; only reassigning
        /// Configs or user raises it, not changes to their members.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        public static dynamic Configs
        {
            get { return _Configs; }
            set
            {
                _Configs = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(Configs)));
            }
        }

        public static dynamic user
        {
            get { return _user; }
            set
            {
                _user = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(user)));
            }
        }

        public static (Boolean, string) GetParamWithKey(string key)
        {
            Boolean State = false;       
            string  Value = "";
            // Looks up a public property named key on Configs.Param by reflection; a missing
            // property and a property holding null both end in the not-found branch.
            dynamic param = Configs.Param.GetType().GetProperty(key);
            dynamic config = param != null ? param.GetValue(Configs.Param, null) : null;

            if (config != null)
            {
                State = true;
                Value = config.ToString();
            }
            else
            {
                Value = $"{key}: 参数不存在";
            }

            // State is true only when the value was found; otherwise Value holds the message above.
            return (State, Value);
        }

        private static void GetDirectory()
        {
            records = new List<string>();
            // Throws if targetPath does not exist; nothing here catches it, so ReadModuleName
            // passes the exception on.
            string[] subdirectories = System.IO.Directory.GetDirectories(targetPath);

            foreach (string directory in subdirectories)
            {
                records.Add(GetLastPartNameOfPath(directory));
            }
        }


        private static string GetLastPartNameOfPath(string path)
        {
            // Matches the final path segment plus any trailing separators, so "C:\data\mod1\"
            // yields "mod1\" while "C:\data\mod1" yields "mod1".
            string lastPartPattern = @"[^/\\]+[/\\]*$";
            Match lastPartMatch = Regex.Match(path, lastPartPattern);

            string lastPart = lastPartMatch.Value;

            return lastPart;
        }



        public static Boolean ReadModuleName()
        {
            bool isSucc = true;

            GetDirectory();

            string modulePath = targetPath + "\\module.json";
            Configs.Module = GetJson(modulePath);
            // Success depends only on GetJson returning non-null for module.json.
            if (Configs.Module == null)
            {
                isSucc = false;
            }

            return isSucc;
        }
        public static Boolean SaveModule()
        {
            Boolean isSucc = false;

            // Any serialization or write error is swallowed, leaving isSucc false.
            try
            {

                string modulePath = targetPath + "\\module.json";
                string jsonString = JsonConvert.SerializeObject(Configs.Module);

                File.WriteAllText(modulePath, jsonString);
                isSucc = true;

            }
            catch (Exception)
            {

            }


            return isSucc;
        }
    }
}
