/*
 * Resets the performance settings in Config.Configs.Param to fixed defaults and sends the mouse
 * button mapping to the device. The button write runs SetKey under lockobj and returns its string,
 * or the exception message if it fails.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxmeNia.Common
{
    public static partial class JsonData
    {
        #region 特效模式参数缓存到软件
        /// <summary>
        /// 恢复到默认配置
        /// </summary>
        public static void Default_Performance()
        {
            Config.Configs.Param.dpiIndex = 1;
            Config.Configs.Param.mousesensitys = null;
            Init_MouseSensity();
            Config.Configs.Param.rateIndex = 2;
            Config.Configs.Param.lodIndex = 0;
            Config.Configs.Param.debounceIndex = 1;
            Config.Configs.Param.levelIndex = 3;
            Config.Configs.Param.batteryLed = 0;
            Config.Configs.Param.wakeUp = 0;
        }
        #endregion
        #region 编辑键鼠模式参数
        /// <summary>
        /// 设置鼠标按键
        /// </summary>
        public static string Set_MouseButton()
        {
            try
            {

                var deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
                if (deviceId == 0)//当前连接的是2.4G
                {
                    deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
                }
                lock (lockobj)
                {
                    // Task.Run starts SetKey on the thread pool, so blocking on Result does not
                    // wait on the caller's synchronization context. Any failure arrives as an
                    // AggregateException, so the returned message is the wrapper's, not SetKey's
                    // own.
                    var cc = Task.Run(async delegate
                    {
                        return await SetKey(deviceId);
                    });
                    return cc.Result;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion
    }
}
