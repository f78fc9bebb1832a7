/*
 * Keeps a handful of SenseCom settings as static values backed by a JSON file named
 * SenseComVars.ini in the cache directory. Every property getter and setter first calls
 * CheckLoadIniFile, which reads the file once per run; each setter then calls SaveIniFile, which
 * rewrites all six keys from the current fields. Keys missing from the file, or an empty file
 * read, leave the field defaults in place.
 */
using System.IO;

using UnityEngine;

using Newtonsoft.Json.Linq;
using Formatting = Newtonsoft.Json.Formatting;


using SGCore;

public class SC_IniVars
{
    public static string iniDir = SGCore.Util.FileIO.GetZenroZaCacheDirectory();
    public static string iniFile = "SenseComVars.ini";

    /// <summary>
    /// Key names as stored in the JSON; renaming one makes existing files lose that setting on
    /// load.
    /// </summary>
    private const string key_autoCal_nova = "autoCalibrateNova";
    private const string key_serialEnabled = "serialEnabled";
    private const string key_firmwareBeta = "useFirmwareBeta";
    private const string key_softwareBranch = "useSoftwareBranch";
    private const string key_dismissedVersion = "dismissedVersion";
    private const string key_extendedCalibration = "extendedCalibration";

    private static bool autoCal_nova = false;
    private static bool serialEnabled = true;
    private static bool firmwareBeta = false;
    private static string softwareBranch = "main";
    private static string lastDismissed = "";
    private static bool extendCalibration = true;

    /// <summary>
    /// Set on the first load attempt and never cleared, so the file is read only once per process.
    /// </summary>
    private static bool loadedFile = false;

    public static bool AutoCalibrate_Nova
    {
        get
        {
            CheckLoadIniFile();
            return autoCal_nova;
        }
        set
        {
            // Loading before writing matters: if the first access were a setter, saving without
            // loading would overwrite the other stored keys with defaults, e.g. a stored
            // useFirmwareBeta of true would be written back as false.
            CheckLoadIniFile();
            autoCal_nova = value;
            SaveIniFile();
        }
    }
    
    public static bool SerialConnectionsEnabled //always look before you load.
    {
        get
        {
            CheckLoadIniFile();
            return serialEnabled;
        }
        set
        {
            CheckLoadIniFile();
            serialEnabled = value;
            SaveIniFile();
        }
    }


    public static bool UseFirmwareBetaReleases //always look before you load.
    {
        get
        {
            CheckLoadIniFile();
            return firmwareBeta;
        }
        set
        {
            CheckLoadIniFile();
            firmwareBeta = value;
            SaveIniFile();
        }
    }

    public static string SenseComSoftwareBranch //always look before you load.
    {
        get
        {
            CheckLoadIniFile();
            return softwareBranch;
        }
        set
        {
            CheckLoadIniFile();
            // An empty branch name falls back to "main", so this setter never stores an empty
            // branch.
            softwareBranch = value.Length > 0 ? value : "main";
            SaveIniFile();
        }
    }

    public static string LastDismissedVersionBranch
    {
        get
        {
            CheckLoadIniFile();
            return lastDismissed;
        }
        set
        {
            CheckLoadIniFile();
            lastDismissed = value;
            SaveIniFile();
        }
    }

    public static bool UseExtendedCalibration
    {
        get
        {
            CheckLoadIniFile();
            return extendCalibration;
        }
        set
        {
            CheckLoadIniFile();
            extendCalibration = value;
            SaveIniFile();
        }
    }

    private static void CheckLoadIniFile()
    {
        if(loadedFile) { return; }

        // The flag is set before reading, so a read or parse that throws is not retried on later
        // accesses.
        loadedFile = true;
        string fileStr = SC_Util.LoadJSONFromFile(Path.Combine(iniDir, iniFile));
        // Only a non-empty string is parsed; each key is then applied on its own if present, so a
        // file holding fewer keys still loads.
        if(fileStr.Length > 0)
        {
            JObject file = JObject.Parse(fileStr);
            //load settings
            if (file.ContainsKey(key_autoCal_nova)) { autoCal_nova = file[key_autoCal_nova].Value<bool>(); }
            if (file.ContainsKey(key_firmwareBeta)) { firmwareBeta = file[key_firmwareBeta].Value<bool>(); }
            if (file.ContainsKey(key_serialEnabled)) { serialEnabled = file[key_serialEnabled].Value<bool>(); }
            if (file.ContainsKey(key_dismissedVersion)) { lastDismissed = file[key_dismissedVersion].ToString(); }
            if (file.ContainsKey(key_extendedCalibration))
            { extendCalibration = file[key_extendedCalibration].Value<bool>(); }
            if (file.ContainsKey(key_softwareBranch))
            { softwareBranch = file[key_softwareBranch].ToString(); }
        }
    }

    private static void SaveIniFile()
    {
        //first create file contents, e.g. all the KVPs
        
        JObject file = new JObject()
        {
            { key_autoCal_nova, autoCal_nova },
            { key_extendedCalibration, extendCalibration },
            { key_serialEnabled, serialEnabled },
            { key_firmwareBeta, firmwareBeta },
            { key_softwareBranch, softwareBranch },
            { key_dismissedVersion, lastDismissed },
        };

        // Written as indented JSON and handed to SaveTxtFile as a single array entry.
        string jsonText = file.ToString(Formatting.Indented);
        //then save into our file.
        SGCore.Util.FileIO.SaveTxtFile(iniDir, iniFile, new string[] { jsonText }, false);
    }
}
