/*
 * Stand-in for the native HID library Daltenix_HIDMOU_Com_x86.dll, the driver's link to the
 * mouse, which can't be had here. It exports every function that ML9Driver/HidMouseList.cs
 * declares and answers success, with no mouse opened. Each call it receives is appended as one
 * line, "function device-id arguments...", to the file named by the environment variable
 * HIDMOU_LOG, so that a test can see what reached the mouse. It never calls back.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

typedef void (*callback_json)(const char *data);
typedef void (*hotplug_callback)(const char *data);

static callback_json json_cb;
static hotplug_callback hotplug_cb;

static void log_call(const char *format, ...)
{
    const char *path = getenv("HIDMOU_LOG");
    if (path == NULL)
        return;
    FILE *file = fopen(path, "a");
    if (file == NULL)
        return;
    va_list args;
    va_start(args, format);
    vfprintf(file, format, args);
    va_end(args);
    fclose(file);
}

/* One line, written in one append, so that calls from tests running side by side don't mix. */
static void log_bytes(const char *head, const unsigned char *data, int length)
{
    char line[64 + 3 * 256];
    int used = sprintf(line, "%s", head);
    for (int i = 0; i < length; i++)
        used += sprintf(line + used, " %02X", data[i]);
    log_call("%s\n", line);
}

int get_dll_version(void) { log_call("get_dll_version\n"); return 1; }

int devices_open(const int *device_arr, int rows)
{
    log_call("devices_open - %d\n", rows);
    return 0;
}

int get_opened_dev_count(void) { log_call("get_opened_dev_count\n"); return 0; }

int get_opened_devlist(void) { log_call("get_opened_devlist\n"); return 0; }

void set_recv_callback_json(callback_json cb) { json_cb = cb; log_call("set_recv_callback_json\n"); }

void unset_recv_callback_json(void) { json_cb = NULL; log_call("unset_recv_callback_json\n"); }

void set_hotplug_cb(const int *vid, int length, hotplug_callback cb)
{
    hotplug_cb = cb;
    log_call("set_hotplug_cb - %d\n", length);
}

void unset_hotplug_cb(void) { hotplug_cb = NULL; log_call("unset_hotplug_cb\n"); }

int get_wireless_status(int deviceid) { log_call("get_wireless_status %d\n", deviceid); return 0; }

int get_device_info(int deviceid) { log_call("get_device_info %d\n", deviceid); return 0; }

int get_tlv(int dev_id) { log_call("get_tlv %d\n", dev_id); return 0; }

int set_vendor_defined(int dev_id, unsigned char length, const unsigned char *data)
{
    char head[32];
    sprintf(head, "set_vendor_defined %d", dev_id);
    log_bytes(head, data, length);
    return 0;
}

int set_keymap(int dev_id, unsigned char keyindex, unsigned char length, const unsigned char *keycode)
{
    char head[32];
    sprintf(head, "set_keymap %d %d", dev_id, keyindex);
    log_bytes(head, keycode, length);
    return 0;
}

int set_macro(int dev_id, int macro_index, int offset, int macrolength, const char *data)
{
    log_call("set_macro %d %d %d %d %s\n", dev_id, macro_index, offset, macrolength, data);
    return 0;
}

int get_dpi(int dev_id) { log_call("get_dpi %d\n", dev_id); return 0; }

int set_DFU_function(int dev_id) { log_call("set_DFU_function %d\n", dev_id); return 0; }
