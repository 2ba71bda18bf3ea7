/*
 * Resets the shared configuration's performance settings to fixed indices and sends the mouse
 * button settings to the connected device. Set_MouseButton picks a device id, then, under lockobj,
 * runs SetButtonsToDevice on the thread pool and blocks until its result string is ready. It
 * returns either that string or an exception message.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace ML9MiniNearLink.Common
{
    /// <summary>
    /// JSON数据修改目录
    /// </summary>
    public static partial class JsonData
    {
        #region 默认赋值
        /// <summary>
        /// 默认性能设置值
        /// </summary>
        public static void Default_Performance()
        {
            //修改配置Json性能等级数据
            Config.Configs.Param.dpiIndex = 1;
            //DPI单独配置关闭
            Config.Configs.Param.mousesensitys = null;
            //确保开机默认加载初始化DPI值和前端显示保持一致
            Init_MouseSensity();
            //修改配置Json回报率数据
            Config.Configs.Param.rateIndex = 2;
            //修改配置Json指针加速重度数据
            Config.Configs.Param.lodIndex = 0;
            //修改配置Json按键消抖数据
            Config.Configs.Param.debounceIndex = 1;
            //修改配置Json背光亮度数据
            Config.Configs.Param.levelIndex = 2;
            //修改配置Json电池灯效数据
            Config.Configs.Param.batteryLed = 0;
        }
        #endregion

        #region 设置鼠标按键
        /// <summary>
        /// 设置鼠标按键
        /// </summary>
        /// <returns></returns>
        public static string Set_MouseButton()
        {
            try
            {
                int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
                // A zero main-device id falls back to the dongle's id.
                if (deviceId == 0)
                {
                    deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
                }

                // The lock is held until the device call finishes, so concurrent calls send
                // buttons one at a time.
                lock (lockobj)
                {
                    // Running the async call through Task.Run keeps blocking on Result from
                    // waiting on the caller's synchronization context.
                    Task<String> post_data = Task.Run<String>(new Func<Task<String>>(async () =>
                    {
                        //鼠标按键内容信息
                        return await SetButtonsToDevice(deviceId);
                    }));

                    return post_data.Result;
                }
            }
            catch (Exception ex)
            {
                // Failures from Result arrive wrapped in an AggregateException, so this returns
                // that wrapper's message.
                return ex.Message;
            }
        }

        #endregion
    }
}
