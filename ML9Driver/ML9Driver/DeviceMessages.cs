using System.Collections.Generic;
using Newtonsoft.Json;

namespace ML9Driver
{
    // The JSON messages that the HID library hands to DeviceListWindow.JsonCallBack.

    public class CommandText
    {
        public string CommandName { get; set; }
    }

    /// <summary>
    /// get_opened_devlist, read for the receivers' revisions and the wired connection.
    /// </summary>
    public class DeviceRevision
    {
        public List<DeviceInfo> OpenedDevList { get; set; }
    }

    /// <summary>
    /// get_opened_devlist, read for the opened devices: the same list as DeviceRevision's.
    /// </summary>
    public class DeviceList
    {
        [JsonProperty("OpenedDevList")]
        public List<DeviceInfo> OpenedDevices { get; set; }
    }

    public class DeviceInfo
    {
        public string PID { get; set; }
        public string Revision { get; set; }
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// report_device_status: link mode, battery, DPI level and version bytes.
    /// </summary>
    public class DeviceNearLinkWorkMode
    {
        public string DeviceId { get; set; }
        public List<string> ReportData { get; set; }
    }

    /// <summary>
    /// Special_key_report: a key set to run a program, type text or open a link.
    /// </summary>
    public class PresetText
    {
        public string DeviceId { get; set; }
        public string KeyType { get; set; }
        public string KeyCode { get; set; }
    }
}
