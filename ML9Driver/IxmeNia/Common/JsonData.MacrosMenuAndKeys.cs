/*
 * Uploads macro data to the mouse in chunks, builds the side menu entries with their icons, lists
 * the recorded profiles, reads the key takeover flag and fills the predefined key list from the
 * config. Each initializer replaces a shared static collection rather than appending to it.
 */
namespace IxmeNia.Common
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using ML9Driver;
  using System.Runtime.CompilerServices;
  using Microsoft.CSharp.RuntimeBinder;
  using System.Threading.Tasks;


  public static partial class JsonData
  {

    //宏上传
    private static async Task SetMacroToDevice(int index, string str)
    {
      // Uses the wired device's id and falls back to the dongle's id when the main id is zero.
      int deviceid = Config.CurrentDevice.mainDeviceInfo.deviceId;
      if (deviceid == 0)
      {
        deviceid = Config.CurrentDevice.dongleDeviceInfo.deviceId;
      }
      byte[] ack = new byte[64];

      int len = 110;//上传跳转
      string str_test = "";
      string str_tmp = "";

      // Only the first 500 characters are sent; the string carries two characters per byte, so at
      // most 250 bytes.
      if (str.Length > 500)
      {
        str_test = str.Substring(0, 500);
      }
      else
      {
        str_test = str;
      }
      int total = str_test.Length / 2;        //上传总字节数
      int offset = 0;
      for (int i = 0; true; i++)
      {
        // The offset counts bytes, so each 110-character chunk advances it by 55. For example, 500
        // characters go out as 110, 110, 110, 110 and 60 characters at offsets 0, 55, 110, 165 and
        // 220, each with a total of 250.
        offset = i * (110 / 2);
        if (str_test.Length > len)
        {
          str_tmp = str_test.Substring(0, len);
          str_test = str_test.Remove(0, len);
          int ret = HidMouseList.set_macro(deviceid, index, offset, total, str_tmp);
          LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", str_tmp, str_tmp.Length / 2, ret));
        }
        else
        {
          // The last chunk, or the whole string when it fits in 110 characters, is sent here and
          // the loop ends, so no delay follows it.
          int ret = HidMouseList.set_macro(deviceid, index, offset, total, str_test);
          LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", str_test, str_test.Length / 2, ret));
          break;
        }

        // Waits between chunks so the device is not sent the next one at once.
        await Task.Delay(Config.intervalSetDevice);
      }

    }

    public static void SaveMacro()
    {
      Save_MouseMacro();
    }


    //菜单
    private static void Init_Menu()
    {
      menuInfos = new ObservableCollection<MenuInfo>();
      string[] arr_title = { Universal.LanguageString("button"),Universal.LanguageString("performance"),
       Universal.LanguageString("macro_definition"),Universal.LanguageString("preset_text"),Universal.LanguageString("set_text"),Universal.LanguageString("about")};
      string[] arr_img = { "button", "performance", "macro", "preset", "settext", "about" };

      for (int i = 0; i < arr_title.Length; i++)
      {
        MenuInfo temp = new MenuInfo();
        // Ids are 1-based strings.
        temp.id = (i + 1).ToString();
        temp.title = arr_title[i];
        // Icons are read from the Image folder under the current working directory, and the "_s"
        // file gives the second icon.
        temp.icon = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + arr_img[i] + ".png", UriKind.Absolute));
        temp.icon2 = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + arr_img[i] + "_s.png", UriKind.Absolute));

        menuInfos.Add(temp);
      }

    }

    //转化图片为资源对象
    private static ImageSource GetImageSource(Uri uri)
    {
      BitmapImage img = new BitmapImage();
      img.BeginInit();
      // OnLoad reads the whole file during EndInit, and Freeze makes the image read-only so other
      // threads can use it.
      img.CacheOption = BitmapCacheOption.OnLoad;
      img.UriSource = uri;
      img.EndInit();
      img.Freeze();
      return img;
    }

    //录制文件
    private static void Init_RecordFile()
    {
      recordFiles = new ObservableCollection<RecordFiles>();
      for (int i = 0; i < Config.records.Count; i++)
      {
        RecordFiles temp = new RecordFiles();
        temp.id = (i + 1).ToString();
        temp.title = Universal.LanguageString("button_profile") + temp.id;
        recordFiles.Add(temp);
      }
    }
    public static int MyProperty { get; set; }


    //按键接管
    private static void KeySetInfo()
    {
      interchange = Config.Configs.Param.interchange.ToObject<Boolean>(); //接管按键
    }


    //鼠标预设键
    private static void Init_PredefinedKey()
    {
      predefinedKeys = new ObservableCollection<PredefinedKey>();
      var item = Config.Configs.Param.predefined_key;

      foreach (var x in item)
      {
        PredefinedKey temp = new PredefinedKey();
        temp.id = x.id.ToString();
        // The configured name is used as a language key and stored translated.
        temp.name = Universal.LanguageString(x.name.ToString());
        temp.code = x.code.ToString();
        predefinedKeys.Add(temp);
      }
    }
  }
}
