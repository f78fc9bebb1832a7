using System;
using System.Collections.Generic;
using UnityEngine;

// Classes used to keep track of PowerOn, HalfHand and SG3 firmware versions without rebuilding SenseCom.

/* A few things to keep in mind:
 * 
 * We currently have 3 Devices, each with their own FirmwareUpdate Order. Some Devices may have 'hardware versions', which may use firmware meant for a specific HW Version.
 * 
 */

/// <summary> Contains a Default and by-hardware version firmware updute order. </summary>
[System.Serializable]
public class SC_FirmwareOrder_Device
{
    // Fields

    [SerializeField] private SC_FirmwareOrder_HardwareVersion Default;     // Our Default, for if the defined hardware cannot  be found.
    /// <summary>
    /// Matched against the device's hardware version ignoring letter case. The first match wins, so
    /// a duplicate entry is never reached.
    /// </summary>
    [SerializeField] private SC_FirmwareOrder_HardwareVersion[] HardwareSpecific;  // Our hardware-version-specific entries; look up hwVersion using Device.HardwareVersion
    // each entry contains an ordered list of firmware updates.




    // Constructors

    /// <summary> Create an empty instance of SC_FirmwareOrder_Device, without a Default. </summary>
    public SC_FirmwareOrder_Device()
    {
        // With a null Default and no specific entries, every query returns false, or Unkown for
        // the check code.
        Default = null;
        HardwareSpecific = new SC_FirmwareOrder_HardwareVersion[0];
    }

    /// <summary> Create an instance of SC_FirmwareOrder_Device. </summary>
    /// <param name="defaultEntries"> The default entry, if no specific hardware version is found. </param>
    /// <param name="entries"> A list containing entries for hardware-specific FW updates. </param>
    public SC_FirmwareOrder_Device(SC_FirmwareOrder_HardwareVersion defaultEntries, SC_FirmwareOrder_HardwareVersion[] entries)
    {
        Default = defaultEntries;
        HardwareSpecific = entries;
    }




    private SC_FirmwareOrder_HardwareVersion GetFirmwareOrder(string hardwareVersion)
    {
        string hw_l = hardwareVersion.ToLower();
        for (int h = 0; h < HardwareSpecific.Length; h++)
        {
            if (hw_l.Equals(HardwareSpecific[h].GetHardwareVersion().ToLower()))
            {
                return HardwareSpecific[h];
            }
        }
        // May be null. Every public caller checks for that and returns false.
        return Default; // found nothing
    }






    // Public Functions





    /// <summary> Calculates the next required firmware update.  </summary>
    /// <param name="hardwareVersion"> Your Hardware version. </param>
    /// <param name="deviceFW"> Your current Device's Firmware </param>
    /// <param name="nextFirmware"> The next version out to release. default if you are on the last version. </param>
    /// <returns> Whether or not a release was found. </returns>
    public bool GetFirmwareUpdate(string hardwareVersion, string deviceFW, out SC_FWEntry nextFirmware)
    {
        // Gives the next step above the device's version, not necessarily the latest. Devices step
        // through the list one entry at a time.
        SC_FirmwareOrder_HardwareVersion fO = GetFirmwareOrder(hardwareVersion);
        if (fO != null) { return fO.GetFirmwareUpdate(deviceFW, out nextFirmware); }
        nextFirmware = null;
        return false;
    }

    //< summary> Get the latest firmware entry available in the .JSON needed to update a device. </summary>
    public bool GetLatestFirmware(string hardwareVersion, out SC_FWEntry latestFirmware)
    {
        SC_FirmwareOrder_HardwareVersion fO = GetFirmwareOrder(hardwareVersion);
        if (fO != null) { return fO.GetLatestFirmware(out latestFirmware); }
        latestFirmware = null;
        return false;
    }

    public bool IsOnLatestFirmware(string hardwareVersion, string deviceFW)
    {
        SC_FirmwareOrder_HardwareVersion fO = GetFirmwareOrder(hardwareVersion);
        if (fO != null) { return fO.IsLatestFirmware(deviceFW); }
        return false;
    }
    public bool GetLatestFirmwareCheckCode(string hardwareVersion, string deviceFW, out SC_FirmwareOrder_HardwareVersion.FWComparisonCode code)
    {
        SC_FirmwareOrder_HardwareVersion fO = GetFirmwareOrder(hardwareVersion);
        if (fO != null)
        {
            return fO.GetLatestFirmwareCheckCode(deviceFW, out code);
        }
        // Without a matching order the code is Unkown and false is returned; there is no fallback
        // comparison.
        code = SC_FirmwareOrder_HardwareVersion.FWComparisonCode.Unkown;
        return false;
    }



    // JSON Handling

    /// <summary> Write a nicely formatted string. </summary>
    public string ToJSONString(bool prettyPrint)
    {
        return JsonUtility.ToJson(this, prettyPrint);
    }

    /// <summary> Parse a JSOn string as a SC_FirmwareOrder_Device. </summary>
    /// <param name="JSON"> Any string containing the fields of SC_FirmwareOrder_Device. Mind the letter casing. </param>
    public static SC_FirmwareOrder_Device ParseJSONString(string JSON)
    {
        try
        {
            // JSON keys must match the private field names exactly, e.g. "Default" and
            // "HardwareSpecific". Arrays read here are kept in file order, not sorted.
            return JsonUtility.FromJson<SC_FirmwareOrder_Device>(JSON);
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing SC_FirmwareOrder_Device from " + JSON);
            Debug.LogError(e.Message);
        }
        // On a parse error the result is an empty device rather than null, so callers can query it
        // without a null check.
        return new SC_FirmwareOrder_Device();
    }


    /// <summary> Informative representation of this object. </summary>
    public override string ToString()
    {
        // If Default has no steps, GetLatestRelease shows its N\A placeholder here.
        return base.ToString() + " containing "
               + (Default != null ? "a Default Setting (latest Release " + Default.GetLatestRelease().ToString() + ")" : "no Default")
               + " and " + HardwareSpecific.Length.ToString() + " hardware-specific step(s)";
    }
}


/// <summary>
/// Used to keep track of the next Recommended Firmware Updates on any given hardware version.
/// </summary>
[System.Serializable]
public class SC_FirmwareOrder_HardwareVersion
{


    // FWComparisonCode

    /// <summary> Enum flag used to take a quick count of what the next required firmware update is. </summary>
    public enum FWComparisonCode
    {
        /// <summary>
        /// Codes are from the device's side: NewFWAvailable means the device version is lower than
        /// the reference.
        /// </summary>
        Unkown = 0,         // insufficient data

        EqualFW = 1,        // device fw is the same          - no update needed
        DeviceHigher = 2,   // device fw is more recent       - no update needed
        NewFWAvailable = 3, // newer firmware is in the array - update
    }



    // Fields

    [SerializeField] private string HardwareVersion;       // used to figure out if this is the right entry.
    /// <summary>
    /// Kept in ascending order, oldest first. The lookups rely on this; arrays loaded from JSON are
    /// only ascending if the file lists them that way.
    /// </summary>
    [SerializeField] private SC_FWEntry[] FirmwareUpdateSteps;       // lists all the firmware update files, in the order they should be applied.


    // Constructors
    public SC_FirmwareOrder_HardwareVersion(string forHwVersion)
    {
        HardwareVersion = forHwVersion;
        FirmwareUpdateSteps = new SC_FWEntry[0];
    }

    /// <summary> Create an instance of SC_FirmwareOrder_HardwareVersion with every field. </summary>
    /// <param name="forHwVersion"> What hardware version this ruleset applies to. </param>
    /// <param name="entries"> A list of versions. Will be sorted automatically. </param>
    public SC_FirmwareOrder_HardwareVersion(string forHwVersion, SC_FWEntry[] entries)
    {
        HardwareVersion = forHwVersion;
        // Sorting here also drops duplicate versions, logging an error for each.
        FirmwareUpdateSteps = SortEntries(entries);
    }



    /// <summary> Gets the Hardware Version this Firmware order applies to. </summary>
    public string GetHardwareVersion()
    {
        return HardwareVersion;
    }


    /// <summary> Sort the given entries in ascending order. </summary>
    public static SC_FWEntry[] SortEntries(SC_FWEntry[] entries)
    {
        // Always returns a new array; the input array is never modified.
        if (entries.Length == 0) { return new SC_FWEntry[0]; } // aaaah

        if (entries.Length == 1) { return new SC_FWEntry[] { entries[0] }; }

        System.Collections.Generic.List<SC_FWEntry> ordered = new System.Collections.Generic.List<SC_FWEntry>(entries.Length);
        ordered.Add(entries[0]);


        for (int s=1; s<entries.Length; s++)
        {
            SC_FWEntry newEntry = entries[s];
            int[] cV = newEntry.GetFirmwareVersions();
            // skip equals.
            FWComparisonCode cO = CompareFW(cV, ordered[ordered.Count-1].GetFirmwareVersions());
            if (cO == FWComparisonCode.EqualFW)
            {
                Debug.LogError("Two identical entries! Skipping this duplicate of " + newEntry.GetVersionString());
                continue;
            }

            // check: shortcut! If higher than last one, place at the end. if lower, must be somewhere in the middle.
            if (cO == FWComparisonCode.DeviceHigher)
            {
                ordered.Add(newEntry);
                continue;
            }
            else    // < ( equal to, which is already done too often)
            {
                // A new entry lower than the last one always finds an entry it is lower than, at
                // latest the last, so the inner loop always inserts or skips it.
                for (int o = 0; o < ordered.Count; o++)
                {
                    FWComparisonCode cO2 = CompareFW(cV, ordered[o].GetFirmwareVersions());
                    if (cO2 == FWComparisonCode.EqualFW)
                    {
                        Debug.LogError("Two identical entries! Skipping this duplicate of " + newEntry.GetVersionString());
                        break;
                    }
                    if (cO2 == FWComparisonCode.NewFWAvailable) // als ordered[o] > cV, place cV before it.
                    {
                        ordered.Insert(o, newEntry);
                        break;
                    }
                }
            }
        }


        return ordered.ToArray();
    }


    /// <summary> Insert a release entry into this list, while preserving order. </summary>
    public void AddEntry(SC_FWEntry entry)
    {
        // Adding re-sorts the whole list, so an entry equal to an existing version is dropped.
        if (FirmwareUpdateSteps.Length == 0) { FirmwareUpdateSteps = new SC_FWEntry[] { entry }; return; }
        SC_FWEntry[] NEW = new SC_FWEntry[FirmwareUpdateSteps.Length + 1];
        for (int f=0; f<FirmwareUpdateSteps.Length; f++)
        {
            NEW[f] = FirmwareUpdateSteps[f];
        }
        NEW[FirmwareUpdateSteps.Length] = entry;
        FirmwareUpdateSteps = SortEntries(NEW);
    }


    /// <summary> From a list of firmware entries, calculate the next step needed to achieve the latest stable version.
    /// Presumes the given array is sorted using the SortEntries command. </summary>
    public bool GetFirmwareUpdate(string deviceFW, out SC_FWEntry firmware)
    {
        // An empty or non-numeric device string parses to no numbers and yields no update.
        int[] devFarmware = ExtractVersionInfo(deviceFW);
        if (devFarmware.Length > 0)
        {
            for (int f = 0; f < FirmwareUpdateSteps.Length; f++)
            {
                // Example: steps 1.0, 1.2, 2.0 with device 1.1 gives 1.2, the first entry above
                // the device.
                if (CompareFW(devFarmware, FirmwareUpdateSteps[f].GetFirmwareVersions()) == FWComparisonCode.NewFWAvailable)
                {
                    firmware = FirmwareUpdateSteps[f];
                    return true;
                }
            }
        }
        firmware = null;
        return false;
    }


    //< summary> Get the latest firmware entry available in the .JSON needed to update a device. </summary>
    public bool GetLatestFirmware(out SC_FWEntry latestFW)
    {
        if (FirmwareUpdateSteps.Length > 0)
        {
            // The last entry is the latest because the steps are ascending.
            latestFW = FirmwareUpdateSteps[FirmwareUpdateSteps.Length-1];
            return true;
        }
        latestFW = null;
        return false;
    }


    /// <summary> Check if the given firmware version equals the latest version in this list. </summary>
    /// <returns> Whether or not the given version is equal to the latest version in our FirmwareUpdateSteps. </returns>
    public bool IsLatestFirmware(string yourDeviceFW)
    {
        if (GetLatestFirmware(out SC_FWEntry latest))
        {
            // The match must be exact: a device ahead of the list counts as not latest.
            FWComparisonCode gc = CompareFW(SC_FirmwareOrder_HardwareVersion.ExtractVersionInfo(yourDeviceFW), latest.GetFirmwareVersions());
            return gc == FWComparisonCode.EqualFW;
        }
        return false;
    }

    /// <summary> Get the latest firmware version check code. </summary>
    public bool GetLatestFirmwareCheckCode(string yourDeviceFW, out SC_FirmwareOrder_HardwareVersion.FWComparisonCode code)
    {
        if (GetLatestFirmware(out SC_FWEntry latest))
        {
            int[]yourV = ExtractVersionInfo(yourDeviceFW);
            code = CompareFW(yourV, latest.GetFirmwareVersions());
            return true;
        }
        code = FWComparisonCode.Unkown;
        return false;
    }

    /// <summary> Check a device's FW against the reference FW. Returns a comparison code. </summary>
    public static FWComparisonCode CompareFW(int[] deviceFw, int[] referenceFW)
    {
        // Compares part by part from the left, e.g. {1,3} against {1,10} gives NewFWAvailable
        // because 3 < 10.
        int n = Mathf.Min(deviceFw.Length, referenceFW.Length);
        for (int i = 0; i < n; i++)
        {
            if (deviceFw[i] > referenceFW[i])
            {
                return FWComparisonCode.DeviceHigher;
            }
            else if (deviceFw[i] < referenceFW[i])
            {
                return FWComparisonCode.NewFWAvailable;
            }
        }
        // With an equal shared prefix the longer version counts as higher: {1,2,0} against {1,2}
        // gives DeviceHigher.
        if (deviceFw.Length != referenceFW.Length)
        {
            return deviceFw.Length > referenceFW.Length ? FWComparisonCode.DeviceHigher : FWComparisonCode.NewFWAvailable;
        }
        return FWComparisonCode.EqualFW;
    }

    /// <summary> Parse an array of integers from a firmware string. </summary>
    public static int[] ExtractVersionInfo(string firmwareString)
    {
        // An empty string gives an empty array, which CompareFW rates lower than any non-empty
        // version.
        if (firmwareString.Length == 0) { return new int[0]; }
        string dfV = String.Copy(firmwareString);
        // Only a lowercase 'v' prefix is removed; "V1.2" loses its first part and parses to {2}.
        if (dfV[0] == 'v') { dfV = dfV.Substring(1); }   // cut off the 'v' part.
        string[] versionSubStrings = dfV.Split('.');
        List<int> versions = new List<int>();
        for (int i=0; i < versionSubStrings.Length; i++)
        {
            // Non-numeric parts are skipped, not zeroed: "1.2b.3" parses to {1,3}.
            if (Int32.TryParse(versionSubStrings[i], out int vNum))
            {
                versions.Add(vNum);
            }
        }
        return versions.ToArray();
    }



    /// <summary> Informative representation of what is in this hardware version. </summary>
    public override string ToString()
    {
        string result = "Hardware version \"" + HardwareVersion + "\":";
        for (int i = 0; i < FirmwareUpdateSteps.Length; i++)
        {
            result += "\n" + FirmwareUpdateSteps[i].ToString();
        }
        return result;
    }

    /// <summary> Grab the latest release. if FW update steps is empty, returns an N\A Entry. </summary>
    public SC_FWEntry GetLatestRelease()
    {
        // The placeholder parses to an empty version array.
        if (FirmwareUpdateSteps.Length == 0) { return new SC_FWEntry("N\\A", "N\\A"); }
        return FirmwareUpdateSteps[FirmwareUpdateSteps.Length - 1];
    }


}




/// <summary> Simple class that contains a path, displayed and parsed verion info. </summary>
[System.Serializable]
public class SC_FWEntry
{
    // Fields
    [SerializeField] string VersionName;     // the Version that is displayed in the UI.
    [SerializeField] string FilePath;        // path to the Firmware
    [SerializeField] string MinimumSenseComVer;

    /// <summary>
    /// Not serialized, so entries read by JsonUtility start with this null until first requested.
    /// </summary>
    int[] fwInts; // parsed on request.


    public string GetVersionString() { return String.Copy(VersionName); }
    public string GetFilePath() { return String.Copy(FilePath); }
    public string GetMinimumSenseCom() { return String.Copy(MinimumSenseComVer); }



    /// <summary> Grab the array of integers representing firmware version. Lazy loads and caches. </summary>
    public int[] GetFirmwareVersions()
    {
        // Computed once per entry; later edits to VersionName are not reflected.
        if (fwInts == null)
        {
            fwInts = SC_FirmwareOrder_HardwareVersion.ExtractVersionInfo(VersionName);
        }
        return fwInts;
    }

    /// <summary> Create an instance of SC_FWEntry, containing Version and Path information. </summary>
    public SC_FWEntry(string vString, string filePath)
    {
        VersionName = vString;
        FilePath = filePath;
        fwInts = SC_FirmwareOrder_HardwareVersion.ExtractVersionInfo(VersionName);
    }


    /// <summary> String representation of this version </summary>
    public override string ToString()
    {
        return VersionName + " / " + FilePath;
    }


    /// <summary> Returns true if the version of the given FW entry equals the version of this one. </summary>
    public bool SameVersion(SC_FWEntry other)
    {
        int[] fwO = other.GetFirmwareVersions();

        int[] fwT = this.GetFirmwareVersions();

        // Different lengths never match, so {1,2} and {1,2,0} are different versions here,
        // consistent with CompareFW.
        if (fwO.Length != fwT.Length) { return false; }

        for (int i = 0; i < fwT.Length; i++)
        {
            if (fwT[i] != fwO[i]) { return false; }
        }
        return true;
    }

    public bool SupportedInCurrentSenseComVersion()
    {
        // Entries without a minimum version are treated as compatible.
        if (MinimumSenseComVer == null)
        {
            UnityEngine.Debug.LogWarning(this.ToString() + " is missing a MinimumSenseComVer. We'll assume that we are compatible, since it's been defined before this feature was introduced.");
            return true;
        }
        int[] minimumVersions = SC_FirmwareOrder_HardwareVersion.ExtractVersionInfo(MinimumSenseComVer);
        // Keeps only the leading numeric part of the app version, e.g. "2.1.4b" becomes "2.1.4".
        string senseComVString = System.Text.RegularExpressions.Regex.Match(UnityEngine.Application.version, @"^\d+(\.\d+)*").Value;
        SC_FirmwareOrder_HardwareVersion.FWComparisonCode result = SC_FirmwareOrder_HardwareVersion.CompareFW(SC_FirmwareOrder_HardwareVersion.ExtractVersionInfo(senseComVString), minimumVersions);
        // Compatible when the app version is equal to or above the minimum: app 2.1.4 with minimum
        // 2.0 gives DeviceHigher, so true.
        return result == SC_FirmwareOrder_HardwareVersion.FWComparisonCode.DeviceHigher || result == SC_FirmwareOrder_HardwareVersion.FWComparisonCode.EqualFW;
    }
}
