/*
 * Resets the mouse performance settings in Config.Configs.Param to configured defaults, and reads
 * JSON data for the current device under a shared lock. Set_MouseButton returns either the read
 * text or an exception message.
 */
using HandyControl.Controls;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TorroBex.Common
{
    public static partial class JsonData
    {
        public static void Default_Performance()
        {
            // Subtracting 1 turns each configured default into an index, so a default of 3 is
            // stored as 2.
            Config.Configs.Param.dpiIndex = Config.DpiDefaultIndex - 1;
            Config.Configs.Param.mousesensitys = null;
            Init_MouseSensity();

            Config.Configs.Param.rateIndex = Config.rateDefaultIndex - 1;
            Config.Configs.Param.lodIndex = Config.lodDefaultIndex - 1;
            Config.Configs.Param.debounceIndex = Config.debounceDefaultIndex - 1;
            // With DpiNum 5 and MinDpiIndex 1, levelIndex becomes 4.
            Config.Configs.Param.levelIndex = Config.DpiNum - Config.MinDpiIndex;
            Config.Configs.Param.batteryLed = Config.batterledDefault;
            Config.Configs.Param.wakeUp = Config.wakeUpDefault;

        }

        public static string Set_MouseButton()
        {
            try
            {
                jo jodata = new jo { deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId };
                // A main device id of 0 falls back to the dongle's id.
                if (jodata.deviceId == 0)
                {
                    jodata.deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
                }
                lock (lockobj)
                {
                    Task<string> task = Task.Run(() => jodata.ReadJson());
                    // Result blocks until ReadJson finishes while the lock is still held, so the
                    // read stays synchronous.
                    return task.Result;
                }
            }
            catch (Exception ex)
            {
                // Callers get a string whether the read succeeds or fails.
                return ex.Message;
            }
        }
    }
}
