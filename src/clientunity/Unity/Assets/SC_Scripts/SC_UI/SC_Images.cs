using UnityEngine;

/// <summary> Static class holding the Icons used in SenseCom. If you want to change an icon or add a new one, do it here </summary>
public class SC_Images
{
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
}
