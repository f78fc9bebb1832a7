/*
 * Remembers one device to troubleshoot in a static field that outlives scene loads, and maps a
 * device's type to its troubleshooting scene before loading that scene.
 */
using UnityEngine;

public static class SC_TroubleshootVars
{
    static SGCore.SGDevice iTroubleshootDevice = null;

    public static void MarkForTroubleshooting(SGCore.SGDevice device)
    {
        iTroubleshootDevice = device;
    }

    public static SGCore.SGDevice GetTroubleshootingDevice()
    {
        return iTroubleshootDevice;
    }

    public static bool TroubleshootingAvailable(SGCore.SGDevice device)
    {
        string sceneName;
        return GetTroubleshootScene(device, out sceneName);
    }

    public static bool GetTroubleshootScene(SGCore.SGDevice device, out string sceneName)
    {
        SGCore.DeviceType type = device.GetDeviceType();
        sceneName = "";
        // Only the two Nova types and DK1 have a scene; any other type leaves sceneName empty, so
        // the method returns false.
        if (type == SGCore.DeviceType.SenseCommNova)
           sceneName = SC_SceneControl.GetSceneName(SC_SceneControl.SCScene.Troubleshoot_Nova);
        else if (type == SGCore.DeviceType.BLE_SenseCommNova)
           sceneName = SC_SceneControl.GetSceneName(SC_SceneControl.SCScene.Troubleshoot_Nova2);
        else if (type == SGCore.DeviceType.SenseCommDK1)
            sceneName = SC_SceneControl.GetSceneName(SC_SceneControl.SCScene.Troubleshoot_DK1);
        return sceneName.Length > 0;
    }

    public static bool GoTroubleshoot(SGCore.SGDevice device)
    {
        // The device is marked before the scene check, so it stays marked even when no
        // troubleshooting scene exists.
        MarkForTroubleshooting(device);
        string troubleshootScene;
        if(GetTroubleshootScene(device, out troubleshootScene))
        {
            SC_SceneControl.GoToScene(troubleshootScene);
            return true;
        }
        else
            Debug.LogError("No Troubleshooting available for " + device.ToString());
        return false;
    }


}
