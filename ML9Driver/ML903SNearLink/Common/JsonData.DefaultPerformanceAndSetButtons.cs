/*
 * Resets the shared performance settings to fixed index values, and sends the mouse button setup
 * to a device synchronously, returning the send result or an exception message.
 */
using System;
using System.Threading.Tasks;

namespace ML903SNearLink.Common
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
			int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
			// A main device id of 0 falls back to the dongle's id.
			if (deviceId == 0)
			{
				deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
			}
			try
			{
				lock (lockobj)
				{
					// Blocks on Result while holding lockobj, so concurrent callers wait their
					// turn. A failure in Send_MouseButton arrives wrapped in an
					// AggregateException, and its message is returned.
					return Task.Run(() => Send_MouseButton(deviceId)).Result;
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
