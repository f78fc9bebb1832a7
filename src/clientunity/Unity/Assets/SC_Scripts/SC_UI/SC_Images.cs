using UnityEngine;
using SGCore;

/// <summary> Static class holding the Icons used in SenseCom. If you want to change an icon or add a new one, do it here </summary>
public class SC_Images
{
    /// <summary>
    /// Path is relative to a Resources folder. Returns null when nothing is found.
    /// </summary>
    protected static Sprite GetIcon(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    /// <summary> Gets the sprite attached colored "Charging" used in the taskbar </summary>
    public static Sprite GetChargingImage()
    {
        return GetIcon("Icons/Connections/Charging");
    }

    /// <summary> Gets the sprite attached colored "Low Battery" used in the taskbar </summary>
    public static Sprite GetLowBatteryImage()
    {
        return GetIcon("Icons/Connections/LowBattery");
    }

    /// <summary> Gets the icon of a connection type (USB, Bluetooth or BLE). Returns false if there is none. </summary>
    public static bool GetConnectionImage(SGDevice.ConnectionType type, out Sprite sprite)
    {
        // USB and BLE_Nova are matched before the Bluetooth check. Any other type returns false.
        string icon;
        if (type == SGDevice.ConnectionType.USB) icon = "USB";
        else if (type == SGDevice.ConnectionType.BLE_Nova) icon = "BLE";
        else if (SC_BluetoothTests.IsBlueooth(type)) icon = "Bluetooth";
        else
        {
            sprite = null;
            return false;
        }
        // Also returns false when the icon file is missing.
        sprite = GetIcon("Icons/Connections/" + icon);
        return sprite != null;
    }

    /// <summary> Gets the glove pictures of a device, for its type and hand, when (dis)connected. Returns false if there are none. </summary>
    public static bool GetUIImages(SGDevice device, out Sprite disconnected, out Sprite connected)
    {
        SGCore.DeviceType type = device.GetDeviceType();
        string glove = "";
        // Only these three device types have glove images. Any other type, or a device that is not
        // a HapticGlove, returns false.
        if (type == SGCore.DeviceType.StretchSense) glove = "DK1";
        else if (type == SGCore.DeviceType.Nova1) glove = "Nova";
        else if (type == SGCore.DeviceType.Nova2) glove = "Nova2";

        if (glove.Length == 0 || !(device is HapticGlove))
        {
            disconnected = null;
            connected = null;
            return false;
        }
        // For example, "Icons/Gloves/DK1_Left" and "Icons/Gloves/DK1_Left_Disconnected". Both must
        // load for a true result.
        string path = "Icons/Gloves/" + glove + (((HapticGlove)device).IsRight() ? "_Right" : "_Left");
        connected = GetIcon(path);
        disconnected = GetIcon(path + "_Disconnected");
        return connected != null && disconnected != null;
    }
}
