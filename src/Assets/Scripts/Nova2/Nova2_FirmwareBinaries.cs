using SG;
using SGCore;
using SGCore.Nova;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.Events;

/// <summary>
/// Static front for fetching the Nova 2 firmware overview, answering update queries against it, and
/// downloading firmware files. A runner object created on demand hosts the coroutine.
/// </summary>
public class Nova2_FirmwareBinaries : MonoBehaviour
{
    /// <summary>
    /// Resolved once when the type initializes. Changing the environment variable later has no
    /// effect.
    /// </summary>
    private static string firmwareRepoBaseURL = RepoRoot(@"https://firmware-repo.example/main/");
    private static string versionInfFile = @"FirmwareUpdates.json";

    //Beta and Base are split to ensure we can still deploy updates to Base, if a specific party needs it, without getting Beta on the Base Program.
    private static string firmwareRepoBetaURL = RepoRoot(@"https://firmware-repo.example/beta/");

    /// <summary> SENSECOM_FIRMWARE_REPO, if set, replaces the repository root of these URLs. </summary>
    private static string RepoRoot(string url)
    {
        // A trailing '/' on the variable is trimmed and added back, so values with or without it
        // give the same result.
        string root = Environment.GetEnvironmentVariable("SENSECOM_FIRMWARE_REPO");
        // Only the shared prefix is replaced, so the base or beta folder after it is kept.
        return string.IsNullOrEmpty(root) ? url : url.Replace("https://firmware-repo.example/", root.TrimEnd('/') + "/");
    }

    /// <summary>
    /// The beta flag is read on every access, so switching programs affects the next download.
    /// </summary>
    public static string FirmwareRepoURL { get { return (SC_FirmwareUpdates.UsingBetaProgram ? firmwareRepoBetaURL : firmwareRepoBaseURL); } }

    protected static Nova2_FirmwareBinaries _instance;

    /// <summary> The Nova2 System to upload firmware to. </summary>
    public static Nova2Glove UploadTo { get; set; }

    public enum NovaRetrievalCodes { Unknown, DownloadStarted, DownloadComplete, UnhandledError, AlreadyDownloading, CannotDownloadOverviewFile, OverviewFileEmpty, OverviewParseError}
    private static bool attemptInProgress = false;
    private static NovaRetrievalCodes lastRetrievalCode = NovaRetrievalCodes.Unknown;

    public static UnityEvent DownloadFinished = new UnityEvent();

    public enum UploadType { Unknown, BTS_BTS, BTS_BLE, BLE_BLE }
    private static UploadType uploadMethod = UploadType.Unknown;

    private static SC_FirmwareOrder_Device nova2FirmwareVersions = null;


    public static void GoToFirmwareUploadScene(Nova2Glove forDevice)
    {
        // UploadTo and the upload type are reset even for a null device. The scene only changes
        // when a device is given.
        UploadTo = forDevice;
        CurrentUploadType = UploadType.Unknown;
        if (forDevice != null)
        {
            // A firmware-1 device whose database update entry has major version 2 is a BTS to BLE
            // upload. Any other firmware-1 device is BTS to BLE only in that case and BTS to BTS
            // otherwise, including when no database has been downloaded yet. Firmware 2 means BLE
            // to BLE, and other versions stay Unknown.
            if (forDevice.GetFirmwareVersion() == 1)
            {
                SC_FWEntry firmwareInfo;
                if (GetFirmwareInfo(forDevice.GetHardwareVersion(), forDevice.FirmwareString(), out firmwareInfo))
                {
                    int[] version = firmwareInfo.GetFirmwareVersions();
                    if(version[0] == 2)
                    {
                        Debug.LogError("Detected Nova 2 BTS to BLE Update. Some Special precautions need to be done...");
                        CurrentUploadType = UploadType.BTS_BLE;
                    }
                }

                if (CurrentUploadType == UploadType.Unknown)
                {
                    CurrentUploadType = UploadType.BTS_BTS;
                }
            }
            else if (forDevice.GetFirmwareVersion() == 2)
            {
                CurrentUploadType = UploadType.BLE_BLE;
            }

            SC_SceneControl.GoToScene(SC_SceneControl.SCScene.UploadFirmware_Nova2);
        }
    }

    /// <summary> The upload method to talk to Nova2. Mostly useful when going through Version 1, then 2. </summary>
    public static UploadType CurrentUploadType { get { return uploadMethod; } set { uploadMethod = value; } }


    public static Nova2_FirmwareBinaries Instance
    {
        get
        {
            // Unity's == null is also true for a destroyed object, so a fresh runner is made after
            // CleanupResource. DontDestroyOnLoad lets the download survive scene changes.
            if (_instance == null)
            {
                var newObj = new GameObject("Nova2_GetFirmwareBinaries_Runner");
                _instance = newObj.AddComponent<Nova2_FirmwareBinaries>();
                GameObject.DontDestroyOnLoad(newObj);
            }
            return _instance;
        }
    }

    public void CleanupResource()
    {
        // Acts on the shared instance, whichever object it is called on. Unity destroys it at the
        // end of the frame.
        if (_instance != null) {
            GameObject.Destroy(_instance.gameObject);
        }
    }

    /// <summary> Checks if we're still retrieving the latest Firmware version(s). </summary>
    public static bool IsRetrieving()
    {
        return attemptInProgress;
    }
    /// <summary> Check if the system can already reference which latest versions are out there. </summary>
    public static bool InfoAvailable()
    {
        return nova2FirmwareVersions != null;
    }

    /// <summary> Kick off the process to retrieve the most recent firmware entries from our webpage , and download them. </summary>
    public static NovaRetrievalCodes CheckLatestReleasesInBackGround()
    {
        // StartCoroutine runs the coroutine up to its first yield right away, which sets
        // attemptInProgress. A second call in the same frame therefore already sees it.
        if (attemptInProgress)
        {
            return NovaRetrievalCodes.AlreadyDownloading;
        }
        Instance.StartDownloadRoutine();
        return NovaRetrievalCodes.DownloadStarted;
    }
    private void StartDownloadRoutine()
    {
        StartCoroutine(RetrieveLatestRelease());
    }



    private static string GetFirmwareTempFolder()
    {
        return Path.Combine(Application.temporaryCachePath, @"Firmware\");
        //Caching path would be better to download to ... but user might not have a BTS glove? No perms.
    }

    private IEnumerator RetrieveLatestRelease()
    {
        attemptInProgress = true;
        yield return null; //wait a frame.
        string overviewLocation = Path.Combine(Nova2_FirmwareBinaries.GetFirmwareTempFolder(), versionInfFile);

        // C# allows no yield inside a try that has a catch, so everything in this block runs
        // within a single frame.
        try
        {
            bool fileDownloaded = SC_Util.DownloadSingleFile(FirmwareRepoURL + versionInfFile, overviewLocation); 
            if (fileDownloaded)
            {
                string json = SC_Util.LoadJSONFromFile(overviewLocation); //tmp folder.
                if(json.Length > 0)
                {
                    SC_FirmwareOrder_Device fwVers = SC_FirmwareOrder_Device.ParseJSONString(json);
                    if(fwVers != null)
                    {
                        // Only a successful parse replaces the database. On any failure, the
                        // previous one stays.
                        nova2FirmwareVersions = fwVers;
                        lastRetrievalCode = NovaRetrievalCodes.DownloadComplete;
                    }
                    else
                    {
                        Debug.LogError("Error Processing json string into Firmware info. The string itself seems to be broken:\n" + json);
                        SC_Logging.Log("Error Processing json string into Firmware info. The string itself seems to be broken:\n" + json);
                        lastRetrievalCode = NovaRetrievalCodes.OverviewParseError;
                    }
                }
                else
                {
                    Debug.LogError("Could not extract .json from " + overviewLocation + ". It is either missing or empty.");
                    SC_Logging.Log("Could not extract .json from " + overviewLocation + ". It is either missing or empty.");
                    lastRetrievalCode = NovaRetrievalCodes.OverviewFileEmpty;
                }
            }
            else
            {
                Debug.LogError("Could not download Firmware overview file!");
                SC_Logging.Log("Could not download Firmware overview file! Likely because there is no internet connection.");
                lastRetrievalCode = NovaRetrievalCodes.CannotDownloadOverviewFile;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Unhandled Exception Occurred wile grabbing the latest Firmware:\n" + e.Message);
            SC_Logging.Log("Unhandled Exception Occurred wile grabbing the latest Firmware:\n" + e.Message);
            lastRetrievalCode = NovaRetrievalCodes.UnhandledError;
        }

        // The overview file is removed whatever the outcome. This sits after the try, so errors
        // still clean up.
        if (File.Exists(overviewLocation))
        {
            File.Delete(overviewLocation);
        }

        // Cleared before DownloadFinished, so listeners see IsRetrieving() as false and can start
        // another check. The runner is destroyed afterwards.
        attemptInProgress = false;
        DownloadFinished.Invoke();
        CleanupResource();
        yield break;
    }


    /// <summary> Check which version a HW version has in the current Database. </summary>
    public static bool IsFirmwareUpdateRequired(string deviceHWVersion, string deviceFirmwareString)
    {
        SC_FWEntry tmp;
        // False whenever no database has been downloaded.
        return GetFirmwareInfo(deviceHWVersion, deviceFirmwareString, out tmp);
    }

    /// <summary> Compare the firmware of a device, return a more relevant FWEntry object if it requires an update. </summary>
    public static bool GetFirmwareInfo(string deviceHWVersion, string deviceFirmwareString, out SC_FWEntry firmwareInfo)
    {
        // Without a downloaded database, this always returns false with a null entry.
        if (nova2FirmwareVersions != null)
        {
            return nova2FirmwareVersions.GetFirmwareUpdate(deviceHWVersion, deviceFirmwareString, out firmwareInfo);
        }
        firmwareInfo = null;
        return false;
    }

    public static bool GetLatestFirmwareInfo(string deviceHWVersion, out SC_FWEntry firmwareInfo)
    {
        if (nova2FirmwareVersions != null)
        {
            return nova2FirmwareVersions.GetLatestFirmware(deviceHWVersion, out firmwareInfo);
        }
        firmwareInfo = null;
        return false;
    }

    /// <summary> Download a Firmware File so the device can use these to update. Will send back the location to the file we've downloaded. </summary>
    public static FirmwareDownloadResult DownloadFirmwareFile(string deviceHWVersion, string deviceFirmwareString, out string fileLocation)
    {
        // Stays empty unless the result is Downloaded.
        fileLocation = "";
        if (nova2FirmwareVersions != null)
        {
            
            SC_FWEntry firmwareInfo;
            if (nova2FirmwareVersions.GetFirmwareUpdate(deviceHWVersion, deviceFirmwareString, out firmwareInfo))
            {
                string bestFWStr = FirmwareRepoURL + firmwareInfo.GetFilePath(); //luckily files are filled with %20s instead of spaces, the Uri() class can handle it.
                // The entry's path is kept below the temp folder, so any subfolders in it are kept
                // too.
                string dlLocation = Path.Combine(GetFirmwareTempFolder(), firmwareInfo.GetFilePath());

                bool downloaded = SC_Util.DownloadSingleFile(bestFWStr, dlLocation);
                if (downloaded)
                {
                    fileLocation = dlLocation;
                    return FirmwareDownloadResult.Downloaded;
                }
                return FirmwareDownloadResult.DownloadError;
            }
            else
            {
                SC_FirmwareOrder_HardwareVersion.FWComparisonCode comp;
                //Not an update. So, check if we're not already equal.
                if (nova2FirmwareVersions.GetLatestFirmwareCheckCode(deviceHWVersion, deviceFirmwareString, out comp))
                {
                    switch (comp)
                    {
                        case SC_FirmwareOrder_HardwareVersion.FWComparisonCode.EqualFW:
                            return FirmwareDownloadResult.AlreadyOnLatest;
                        case SC_FirmwareOrder_HardwareVersion.FWComparisonCode.DeviceHigher:
                            return FirmwareDownloadResult.AlreadyOnNewer;
                    }
                    // Any other comparison code maps to Unknown.
                    return FirmwareDownloadResult.Unknown;
                }
                else
                {
                    return FirmwareDownloadResult.NotInDataBase;
                }
            }
        }
        //Don't go check manually here, wait until the database has been downloaded.
        return FirmwareDownloadResult.NoDatabase;
    }
}
