/*
 * Static entry points for firmware checks that route Nova2 devices to Nova2_FirmwareBinaries and
 * treat every other device type as needing nothing. The beta-program switch is stored through
 * SC_IniVars and so persists, while the manual-update switch lives only in memory for the current
 * run.
 */
using UnityEngine;


using SGCore;
using SGCore.Nova;

public class SC_FirmwareUpdates
{
    private static bool manualUpdatesAllowed = false;

    public static bool AllowManualUpdates
    {
        get
        {
            return manualUpdatesAllowed;
        }
        set
        {
            manualUpdatesAllowed = value;
        }
    }

    public static bool UsingBetaProgram
    {
        get
        {
            return SC_IniVars.UseFirmwareBetaReleases;
        }
        set
        {
            SC_IniVars.UseFirmwareBetaReleases = value;
        }
    }

    /// <summary>
    /// The out value says whether an update is needed; the return value comes from InfoAvailable
    /// for Nova2 devices, while any other device yields true with firmwareNeeded false.
    /// </summary>
    public static bool RequiresFirmwareUpdate(SGDevice device, out bool firmwareNeeded)
    {
        if (device.GetDeviceType() == DeviceType.Nova2)
        {
            firmwareNeeded = Nova2_FirmwareBinaries.IsFirmwareUpdateRequired(device.GetHardwareVersion(), device.FirmwareString());
            return Nova2_FirmwareBinaries.InfoAvailable();
        }
        firmwareNeeded = false;
        return true;
    }

    public static bool DowloadFirmwareUpdate(SGDevice device, out string filePath)
    {
        if(device.GetDeviceType() == DeviceType.Nova2)
        {
            // Success means only the Downloaded result; every other download result returns false.
            return Nova2_FirmwareBinaries.DownloadFirmwareFile(device.GetHardwareVersion(), device.FirmwareString(), out filePath) == FirmwareDownloadResult.Downloaded;
        }
        filePath = "";
        return false; 
    }

    public static void CheckForUpdates()
    {
        Nova2_FirmwareBinaries.CheckLatestReleasesInBackGround();
    }

    public static void GoToFirmwareUpdateScene(SGDevice device)
    {
        // Selected by the Nova2Glove class rather than by GetDeviceType, since the upload scene
        // takes that type.
        if(device is Nova2Glove)
        {
            Nova2_FirmwareBinaries.GoToFirmwareUploadScene((Nova2Glove)device);
        }
    }
}
