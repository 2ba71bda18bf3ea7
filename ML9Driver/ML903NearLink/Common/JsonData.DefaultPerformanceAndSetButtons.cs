/*
 * Resets the shared performance settings to fixed defaults and rebuilds the sensitivity list, and
 * sends the key configuration to the device under a shared lock so sends don't overlap.
 */
using HandyControl.Tools.Extension;
using System;
using System.Threading.Tasks;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        public static void Default_Performance()
        {
            Config.Configs.Param.dpiIndex = 1;

            Config.Configs.Param.mousesensitys = null;
            Init_MouseSensity();

            Config.Configs.Param.rateIndex = 2;

            Config.Configs.Param.lodIndex = 0;

            Config.Configs.Param.debounceIndex = 1;

            Config.Configs.Param.levelIndex = 2;

            Config.Configs.Param.batteryLed = 0;

            Config.Configs.Param.wakeUp = 0;                     
        }

        public static string Set_MouseButton()
        {
            try
            {
                int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;//鼠标键位数据
                // A zero main-device id means no main device, so the dongle's id is used.
                if (deviceId == 0)
                {
                    deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
                }
                lock (lockobj)//上锁进入为执行模式执行发包命令，不允许多线程同时调用该函数
                {
                    // Result blocks inside the lock until WriteKeyConfig finishes; its failures
                    // surface wrapped in an AggregateException.
                    Task<string> ret = Task.Run(() => WriteKeyConfig(deviceId));
                    return ret.Result;
                }
            }
            catch (Exception e)
            {
                // Failures return the message text instead of throwing.
                return e.Message;
            }
        }
    }
}
