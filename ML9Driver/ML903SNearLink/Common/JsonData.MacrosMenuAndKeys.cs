/*
 * Part of the static JsonData class. It writes macro strings to the connected device in fixed-size
 * pieces and builds the collections behind the UI: the menu with its icons, one entry per record
 * profile, the interchange flag and the predefined keys. SetMacroToDevice picks a device id, caps
 * the string at 500 characters and sends it piece by piece with a pause between writes. Each Init_
 * method replaces its collection with a new one built from Config and localized strings.
 */
using Microsoft.Win32;
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ML903SNearLink.Common
{
	public static partial class JsonData
	{
		private static async Task SetMacroToDevice(int index, string str)
		{
			int diviceid = Config.CurrentDevice.mainDeviceInfo.deviceId;
			// A main device id of 0 makes the write go to the dongle's id.
			if (diviceid == 0)
			{
				diviceid = Config.CurrentDevice.dongleDeviceInfo.deviceId;
			}
			int len = 110;
			string subtext = "";
			string temp = "";
			if (str.Length > 500)
			{
				subtext = str.Substring(0, 500);
			}
			else
			{
				subtext = str;
			}
			// Length is counted in character pairs, so total and the offsets below are in pairs.
			int total = subtext.Length / 2;
			int offset = 0;
			for (int i = 0; ; i = checked(i + 1))
			{
				// Each full piece is 110 characters (55 pairs). For 500 characters, total is 250
				// and the pieces start at offsets 0, 55, 110 and 165, with a final 60-character
				// piece at 220.
				offset = i * (len / 2);
				// The test is strictly greater, so exactly 110 remaining characters go out in one
				// final call.
				if (subtext.Length > len)
				{
					temp = subtext.Substring(0, len);
					subtext = subtext.Remove(0, len);
					int set_macro = HidMouseList.set_macro(diviceid, index, offset, total, temp);
					LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", temp, temp.Length / 2, set_macro));
				}
				else
				{
					int set_macro = HidMouseList.set_macro(diviceid, index, offset, total, subtext);
					LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", subtext, subtext.Length / 2, set_macro));
					break;
				}
				// The delay runs only between writes, because the final piece breaks out of the
				// loop first.
				await Task.Delay(Config.intervalSetDevice);
			}
		}

		public static void SaveMacro()
		{
			Save_MouseMacro();
		}

		private static void Init_Menu()
		{
			menuInfos = new ObservableCollection<MenuInfo>();
			string[] titles = new string[]
			{
				Universal.LanguageString("button"),
				Universal.LanguageString("performance"),
				Universal.LanguageString("macro_definition"),
				Universal.LanguageString("preset_text"),
				Universal.LanguageString("set_text"),
				Universal.LanguageString("about")
			};
			string[] images = new string[]
			{
				"button",
				"performance",
				"macro",
				"preset",
				"settext",
				"about"
			};
			for (int i = 0; i < titles.Length; i = checked(i + 1))
			{
				MenuInfo mi = new MenuInfo();
				mi.id = (i + 1).ToString();
				mi.title = titles[i];
				// Icons load from the working directory, and the "_s" file becomes the second
				// icon.
				mi.icon = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + images[i] + ".png", UriKind.Absolute));
				mi.icon2 = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + images[i] + "_s.png", UriKind.Absolute));
				menuInfos.Add(mi);
			}
		}

		private static System.Windows.Media.ImageSource GetImageSource(Uri uri)
		{
			BitmapImage imageSource = new BitmapImage();
			imageSource.BeginInit();
			// OnLoad reads the file during EndInit, and Freeze makes the image usable from other
			// threads.
			imageSource.CacheOption = BitmapCacheOption.OnLoad;
			imageSource.UriSource = uri;
			imageSource.EndInit();
			imageSource.Freeze();
			return imageSource;
		}

		private static void Init_RecordFile()
		{
			recordFiles = new ObservableCollection<RecordFiles>();
			for (int i = 0; i < Config.records.Count; i = checked(i + 1))
			{
				RecordFiles rf = new RecordFiles();
				// Ids are 1-based and are appended to the localized profile title.
				rf.id = (i + 1).ToString();
				rf.title = Universal.LanguageString("button_profile") + rf.id;
				recordFiles.Add(rf);
			}
		}

		public static int MyProperty { get; set; }

		private static void KeySetInfo()
		{
			interchange = Config.Configs.Param.interchange.ToObject<bool>();
		}

		private static void Init_PredefinedKey()
		{
			predefinedKeys = new ObservableCollection<PredefinedKey>();
			// Each predefined_key entry is read dynamically and must have id, name and code, where
			// name is a language key.
			foreach (dynamic info in Config.Configs.Param.predefined_key)
			{
				PredefinedKey pk = new PredefinedKey();
				pk.id = info.id.ToString();
				pk.name = Universal.LanguageString(info.name.ToString());
				pk.code = info.code.ToString();
				predefinedKeys.Add(pk);
			}
		}
	}
}
