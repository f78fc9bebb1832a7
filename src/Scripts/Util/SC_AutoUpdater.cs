using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SC_AutoUpdater : MonoBehaviour
{

    private string downloadDirectory = Path.Combine(SGCore.Util.FileIO.GetZenroZaCacheDirectory(), "Temp");

    string localSenseComVersion = string.Empty;

    string targetSenseComVersion = string.Empty;

    int senseComParentPID = -1;

    string updateDirectory = string.Empty;

    string updateFromBranch = string.Empty;

    public enum UpdateOperation
    {
        Default = 0,
        UpdateFromBranch
    }

    UpdateOperation operation;

    private bool fileDownloadSuccesful;

    [SerializeField]
    private Text titleTxtElement;

    [SerializeField]
    private Text instrTxtElement;

    [SerializeField]
    private SC_RollingLogBuffer updateLogs;

    // progressbar
    [SerializeField]
    private SC_ProgressBar progressBar;
    [SerializeField]
    private Text progressText;

    // self-made loading bar
    [SerializeField]
    private SC_AnimatedLoadBar loadingBar;

    /// <summary> Describes whether the loading bar is enabled or not.</summary>
    public bool LoadingBarEnabled
    {
        get => loadingBar != null && loadingBar.gameObject.activeSelf;
        set
        {
            if (loadingBar != null) loadingBar.gameObject.SetActive(value);
        }
    }

    public string TitleText
    {
        get => titleTxtElement != null ? titleTxtElement.text : String.Empty;
        set
        {
            if (titleTxtElement != null) titleTxtElement.text = value;
        }
    }

    public string InstructionsText
    {
        get => instrTxtElement != null ? instrTxtElement.text : String.Empty;
        set
        {
            if (instrTxtElement != null) instrTxtElement.text = value;
        }

    }


    public string ProgressText
    {
        get => progressText != null ? progressText.text : String.Empty;
        set
        {
            if (progressText != null) progressText.text = value;
        }
    }

    public const string updateExeName = "sensecom-update";
    public const string updateFolderName = "update";

    public const string targetKey = "tag";
    public const string operationsKey = "mode";
    public const string branchKey = "branch";

    /// <summary> Returns the full path of the SenseComUpdate executable</summary>
    /// <returns></returns>
    public static string GetExePath()
    {
        return Path.GetFullPath(Path.Combine(updateFolderName, GetExeName()));
    }

    /// <summary> Returns the name of the SenseComUpdate executable</summary>
    /// <returns></returns>
    public static string GetExeName()
    {
        return updateExeName + ".exe";
    }

    /// <summary>
    /// Attempts to get the SenseCom installation folder for this update folder (check SenseCom_Win/update folder)
    /// </summary>
    /// <returns></returns>
    public string GetSenseComFolder()
    {
        return Path.GetFullPath(updateDirectory);
    }

    /// <summary> Sets the value of the progress bar (between 0 and 1). Also updates its accompanying value text (rounded to 2 decimal places) </summary>
    /// <param name="value01"></param>
    public void SetProgressBarValue(float value01)
    {
        value01 = Mathf.Clamp01(value01);
        if (progressBar != null)
        {
            progressBar.SetControlValue(value01);
        }
        float percent = Mathf.RoundToInt(value01 * 100);
        ProgressText = string.Format("{0}%", percent);
    }

    /// <summary> Makes the ProgressBar visible or invisible </summary>
    /// <param name="enabled"></param>
    public void SetProgressBarEnabled(bool enabled)
    {
        if (progressBar != null) progressBar.gameObject.SetActive(enabled);
    }

    /// <summary> Prints a message to the Unity Console, and if possible also to the rolling log buffer </summary>
    /// <param name="message"></param>
    public void Log(string message)
    {
        UnityEngine.Debug.Log(message);
        if (updateLogs == null) return;

        updateLogs.Log(message);
    }

    /// <summary>  Deletes all files and folders from a directory (BUT NOT THE DIRECTORY ITSELF!. 
    /// If exceptFile is not empty, we will save it from deletion. A root file (with no slashes at the start) is preserved from deletion (e.g., "root.txt")</summary>
    /// <param name="directoryPath">Full path pointing to a directory you wish to clean.</param>
    /// <param name="exceptFileName">The name or path of a file name you want to save from deletion. Note that files from subdirectories matching that path will still be deleted.</param>
    public static void CleanDirectory(string directoryPath, string exceptFileName)
    {
        // Create a copy of all files registered in this directory *including subdirectories*
        foreach (string file in Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories))
        {
            if (Path.GetFileName(file).Equals(exceptFileName)) continue; // keep this one file, no matter what folder it is in
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Failed to delete file " + file + ": " + ex.Message);
            }
        }

        // Delete *empty* subdirectories
        foreach (string dir in Directory.GetDirectories(directoryPath, "*", SearchOption.AllDirectories).Reverse()) // children before their parents
        {
            try
            {
                if (Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
                {
                    Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Failed to delete directory " + dir + ": " + ex.Message);
            }
        }

    }

    /// <summary>
    /// Deletes all contents of a directory EXCEPT for a specific subfolder that you want to preserve.
    /// </summary>
    /// <param name="targetDir">Directory you wish to clean of all things</param>
    /// <param name="keepSubfolder">Name of the subfolder that you wish to keep</param>
    public static void CleanDirectory_KeepFolder(string targetDir, string keepSubfolder)
    {
        if (!Directory.Exists(targetDir))
        {
            UnityEngine.Debug.LogWarning("Directory does not exist: " + targetDir);
            return;
        }

        // Normalize path (absolute path of the subfolder to preserve)
        string subfolderToKeep = Path.GetFullPath(Path.Combine(targetDir, keepSubfolder.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));

        // 🗂 Delete files in root
        foreach (string file in Directory.GetFiles(targetDir))
        {
            try { File.Delete(file); }
            catch (System.SystemException ex) { UnityEngine.Debug.LogError("Could not delete " + file); UnityEngine.Debug.LogError(ex.Message); }

            
        }

        // 🗂 Delete folders in root (except the one to keep)
        foreach (string dir in Directory.GetDirectories(targetDir))
        {
            string fullDirPath = Path.GetFullPath(dir);
            if (fullDirPath == subfolderToKeep)
            {
                UnityEngine.Debug.Log("Skipping preserved folder: " + keepSubfolder);
                continue;
            }
            try { Directory.Delete(fullDirPath, true); }
            catch (System.SystemException ex) { UnityEngine.Debug.LogError("Could not delete " + fullDirPath); UnityEngine.Debug.LogError(ex.Message); }

        }

        UnityEngine.Debug.Log("Cleaned directory: " + targetDir + ", kept: " + keepSubfolder);
    }


    /// <summary>
    /// Copies the contents of the source directory into the destination directory (creating if it is non-existent). Essentially "pasting" all contents from the source into the destination.
    /// </summary>
    /// <param name="sourceDir"></param>
    /// <param name="destDir"></param>
    /// <param name="overwrite"></param>
    public static void CopyDirectory(string sourceDir, string destDir, bool overwrite = true)
    {
        if (!Directory.Exists(sourceDir))
        {
            UnityEngine.Debug.LogError("Source directory does not exist: " + sourceDir);
            return;
        }

        Directory.CreateDirectory(destDir); // create destination directory

        // 1. Copy files
        foreach (string file in Directory.GetFiles(sourceDir))
        {
            string fileName = Path.GetFileName(file);
            string destFile = Path.Combine(destDir, fileName);
            File.Copy(file, destFile, overwrite);
        }

        // 2. Recursively copy subdirectories
        foreach (string dir in Directory.GetDirectories(sourceDir))
        {
            string dirName = Path.GetFileName(dir);
            string destSubDir = Path.Combine(destDir, dirName);
            CopyDirectory(dir, destSubDir, overwrite);
        }
    }

    public static void CopyDirectory_SkipFolder(string sourceDir, string targetDir, string skipSubfolder)
    {
        if (!Directory.Exists(sourceDir))
        {
            UnityEngine.Debug.LogError("Source directory does not exist: " + sourceDir);
            return;
        }

        Directory.CreateDirectory(targetDir);

        // Normalize skip path to absolute
        string skipFullPath = Path.GetFullPath(Path.Combine(sourceDir, skipSubfolder.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));


        // Copy files in current directory
        foreach (string file in Directory.GetFiles(sourceDir))
        {
            string destFile = Path.Combine(targetDir, Path.GetFileName(file));
            File.Copy(file, destFile, true);
        }

        // Copy subdirectories (unless it's the skipped one)
        foreach (string dir in Directory.GetDirectories(sourceDir))
        {
            string dirFullPath = Path.GetFullPath(dir);

            // Compare full paths to decide whether to skip subfolder
            if (dirFullPath == skipFullPath)
            {
                UnityEngine.Debug.Log("Skipping folder: " + skipSubfolder);
                continue;
            }


            string destDir = Path.Combine(targetDir, Path.GetFileName(dir));
            CopyDirectory_SkipFolder(dirFullPath, destDir, ""); // Set skipSkubfolder to string.Empty so we can get the subdirectories
        }
    }

    /// <summary>
    /// Launches an executable from a given path. Returns true if launching was successfull, returns false if not.
    /// </summary>
    /// <param name="exePath">The path of the executable file you want to launch.</param>
    /// <param name="args">The args you want to pass along to this executable.</param>
    /// <returns></returns>
    public static bool LaunchExecutable(string exePath, string args = "")
    {
        try
        {
            ProcessStartInfo psi = new ProcessStartInfo()
            {
                FileName = exePath,
                Arguments = args,
                UseShellExecute = true,
                CreateNoWindow = false,
                WorkingDirectory = Path.GetDirectoryName(exePath),
            };
            Process.Start(psi);

            return true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("Failed to launch " + exePath + ": " + e.Message);
        }

        return false;
    }

    /// <summary> Returns the current build scenes for building SenseCom Update (first instances). </summary>
    /// <returns></returns>
    public static string[] GetUpdaterScenes()
    {
        return new string[1] { "Assets/Scenes/SenseComUpdater_Standalone.unity" };
    }


    /// <summary> Gets the latest github release, compares it to the version on disk. If the latest is not the same, we will download it. </summary>
    private IEnumerator StartUpdateLatest()
    {
        SetProgressBarEnabled(false);
        string oldDirectory = GetSenseComFolder();
        InstructionsText = "Updating SenseCom to the latest online version. This may take a few minutes...";
        Log("Updating SenseCom " + (localSenseComVersion.Length > 0 ? "version " + localSenseComVersion + " " : "") + " to latest online version");
        yield return null;

        // first, check which is the most recent one available.
        var gitApiUrl = SC_VersionInfo.apiRoot + "repos/Gartatix/SenseCom/releases/latest";
        using UnityWebRequest request = UnityWebRequest.Get(gitApiUrl);

        // Set a User-Agent to avoid getting rejected by GitHub
        request.SetRequestHeader("User-Agent", "UnityApp");

        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            UnityEngine.Debug.LogError("GitHub API error: " + request.error);
            InstructionsText = "GitHub API error: " + request.error;
            yield break;
        }

        JObject json = JObject.Parse(request.downloadHandler.text);
        string releaseTag = json.Value<string>("tag_name");
        string url = json["zipball_url"]?.ToString();
        if (string.IsNullOrEmpty(url))
        {
            Log("No valid download URL found.");
            yield break;
        }
        yield return DownloadAndOverride(url, releaseTag, oldDirectory);
        // error occured in the extraction proces 

        if(!fileDownloadSuccesful)
        {
            Log("Something went wrong while downloading / extracting. Update not applied");
            InstructionsText = "Something went wrong while downloading / extracting. Update not applied";
            yield break;
        }

        // Touch-up the .VERSION_INFO txt file
        TouchUpVersionInfoFile(oldDirectory, releaseTag, operation, "main");
        yield return FinishUpdate(oldDirectory);

    }

    private IEnumerator StartUpdateSpecific()
    {
        SetProgressBarEnabled(false);
        string oldDirectory = GetSenseComFolder();
        InstructionsText = "Updating SenseCom to version " + targetSenseComVersion + ". This may take a few minutes...";
        Log("Attempting to update SenseCom " + (localSenseComVersion.Length > 0 ? "version " + localSenseComVersion + " " : "") + " to version " + targetSenseComVersion);

        yield return null;

        // first, check the version on github
        Log("Checking online for this particular version...");
        string releaseTag = targetSenseComVersion;
        if (!releaseTag.StartsWith('v')) releaseTag = 'v' + releaseTag; // releases are done like v2.1.5


        var gitApiUrl = SC_VersionInfo.apiRoot + "repos/Gartatix/SenseCom/releases/tags/" + releaseTag;
        using UnityWebRequest request = UnityWebRequest.Get(gitApiUrl);
        // Set a User-Agent to avoid getting rejected by GitHub
        request.SetRequestHeader("User-Agent", "UnityApp");
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            Log("GitHub API error: " + request.error);
            Log("Target release " + releaseTag + " does not exist on Github!");
            InstructionsText = "Target release " + releaseTag + " does not exist on Github! Update could not be applied";
            yield break;
        }

        JObject json = JObject.Parse(request.downloadHandler.text);
        string url = json["zipball_url"]?.ToString();
        if (string.IsNullOrEmpty(url))
        {
            Log("No valid download URL found.");
            InstructionsText = "No valid download URL found. Update could not be applied";
            yield break;
        }

        LoadingBarEnabled = true; // start with this, since the DownloadAndOverride starts off with the download progressbar
        yield return DownloadAndOverride(url, releaseTag, oldDirectory);
        // error occured in the extraction proces 

        if (!fileDownloadSuccesful)
        {
            Log("Something went wrong while downloading / extracting. Update not applied");
            InstructionsText = "Something went wrong while downloading / extracting. Update not applied";
            yield break;
        }

        // Touch-up the .VERSION_INFO txt file
        TouchUpVersionInfoFile(oldDirectory, releaseTag, operation, "main");
        yield return FinishUpdate(oldDirectory);
    }
    /// <summary>Subroutine that completelty downloads and extracts a SenseCom download</summary>
    private IEnumerator DownloadAndOverride(string downloadUrl, string tagName, string senseComDir)
    {
        fileDownloadSuccesful = false;
        string fileName = "SenseCom-" + tagName + ".zip";
        string zipPath = Path.Combine(downloadDirectory, fileName);

        // Create a clean directory
        if (!Directory.Exists(downloadDirectory)) Directory.CreateDirectory(downloadDirectory);
        else if (File.Exists(zipPath)) File.Delete(zipPath);

        LoadingBarEnabled = true;
        ProgressText = "Downloading & Extracting...";

        Log("Downloading " + fileName + " from " + downloadUrl);

        // Download process
        using (UnityWebRequest dl = new UnityWebRequest(downloadUrl, "GET"))
        {
            // Tell Unity where to save the file directly
            dl.downloadHandler = new DownloadHandlerFile(zipPath);

            // Send the actual request
            var operation = dl.SendWebRequest();
            while (!operation.isDone)
            {
                if ((dl.downloadProgress * 100f) >= 0.01f)
                {
                    SetProgressBarEnabled(true);
                    LoadingBarEnabled = false;
                    SetProgressBarValue(dl.downloadProgress);
                }
                else
                {
                    string megaBytes = string.Format("Downloaded: {0:F0} MB", ((float) dl.downloadedBytes / 1024.0f / 1024.0f));
                    ProgressText = megaBytes;
                }
                yield return null;

            }

            LoadingBarEnabled = false;
            ProgressText = "";

            if (dl.result != UnityWebRequest.Result.Success)
            {
                UnityEngine.Debug.LogError("Download failed: " + dl.error);
                Log("Could not download " + downloadUrl + ". Most likely, the branch does not exist...");
                SetProgressBarEnabled(false);
                LoadingBarEnabled = false;
                yield break;
            }
            UnityEngine.Debug.Log("Download complete! File saved to " + zipPath);
            dl.Dispose();
        }


        // --- Extraction ---
        SetProgressBarEnabled(false);
        LoadingBarEnabled = false;

        Log(" Saved " + fileName + " to: " + zipPath);

        string extractPath = Path.Combine(downloadDirectory, "SenseCom-" + tagName);
        if (Directory.Exists(extractPath)) Directory.Delete(extractPath, true);
        Directory.CreateDirectory(extractPath);

        // Extract the ZIP
        ZipFile.ExtractToDirectory(zipPath, extractPath);
        Log("Extracted to: " + extractPath);

        // Find all subfolders
        string[] subdirs = Directory.GetDirectories(extractPath);
        if (subdirs.Length == 0)
        {
            Log("No subfolders found in " + extractPath);
            yield break;

        }

        string randomFolder = subdirs[0];
        randomFolder = Path.Combine(randomFolder, Path.Combine("Win", "SenseCom_Win_Latest"));
        if (!Directory.Exists(randomFolder))
        {
            Log("No SenseCom build found at " + randomFolder);
            yield break;
        }


        // Copy contents of the extracted release to destination
        Log("Overriding " + randomFolder + " onto " + senseComDir);

        // first, clean out whatever is in the folder
        CleanDirectory_KeepFolder(senseComDir, updateFolderName); // we want to keep the update folder alive. If we are updating this executable, we need to keep it around.
        CopyDirectory_SkipFolder(randomFolder, senseComDir, updateFolderName);
        // clean extract files and its cache we created earlier
        Log("Cleaning directories...");
        try
        {
            CleanDirectory(extractPath, string.Empty); // not passing an argument so that every single file will be deleted
            Directory.Delete(extractPath, true);
            File.Delete(zipPath);
        }
        catch (System.Exception e)
        {
            Log("Could not clean up update assets: " + e.Message);
        }

        fileDownloadSuccesful = true;

    }

    private IEnumerator FinishUpdate(string sensecomDir)
    {
        LoadingBarEnabled = false;
        InstructionsText = "Update complete! Re-launching SenseCom...";
        Log("Re-Launch SenseCom Executable (and quit myself in X seconds....");


        string exePath = Path.Combine(sensecomDir, "SenseCom.exe");

        if (!LaunchExecutable(exePath))
        {
            Log("Could not launch " + exePath + ". Please close this executable, and try to manually launch SenseCom. If that fails, please try a manual download fromo github.com/Gartatix/SenseCom");
            InstructionsText = "Could not launch " + exePath + ". Please close this executable, and try to manually launch SenseCom. If that fails, please try a manual download fromo github.com/Gartatix/SenseCom";
            yield break;
        }

        Log("Launched new SenseCom Release. Thank you for updating to the latest version :]");
        InstructionsText = "Thank you for updating to the latest version :]";
        yield return new WaitForSeconds(2.5f);
        Application.Quit();
    }

    private IEnumerator StartUpdateBranch()
    {
        string oldDirectory = GetSenseComFolder();
        InstructionsText = "Updating SenseCom to latest " + updateFromBranch + " version. This may take a few minutes...";
        SetProgressBarEnabled(false);
        Log("Updating SenseCom " + (localSenseComVersion.Length > 0 ? "version " + localSenseComVersion + " " : "") + " to latest " + updateFromBranch + " version");
        yield return null;

        string url = SC_VersionInfo.archiveRoot + "Gartatix/SenseCom/archive/refs/heads/" + updateFromBranch + ".zip";
        yield return DownloadAndOverride(url, updateFromBranch, oldDirectory);
        // error occured in the extraction proces 

        if (!fileDownloadSuccesful)
        {
            Log("Something went wrong while downloading / extracting. Update not applied");
            InstructionsText = "Something went wrong while downloading / extracting. Update not applied";
            yield break;
        }

        // Touch-up the .VERSION_INFO txt file
        if (SC_VersionInfo.TryGetVersionInfo(oldDirectory, out SenseComVersionInfo version, out string errorMessage))
        {
            version.BranchName = updateFromBranch;
            SC_VersionInfo.SaveVersionInfo(version, oldDirectory, true);
        }
        else SC_VersionInfo.SaveVersionInfo(new SenseComVersionInfo("", updateFromBranch), oldDirectory, true);

        yield return FinishUpdate(oldDirectory);
    }


    private static void TouchUpVersionInfoFile(string sensecomDirectory, string releaseTag, UpdateOperation operation, string branch)
    {
        switch (operation)
        {
            case UpdateOperation.Default:
                SenseComVersionInfo versionInfo = new SenseComVersionInfo(releaseTag, "main");
                SG.Util.FileIO.SaveTxtFile(sensecomDirectory, SC_VersionInfo.versionFileName, new string[1] { versionInfo.ToJSONString(true) });
                break;

            case UpdateOperation.UpdateFromBranch:
                if(SC_VersionInfo.TryGetVersionInfo(sensecomDirectory, out SenseComVersionInfo version,out string errorMessage))
                {
                    version.BranchName = branch;
                    SC_VersionInfo.SaveVersionInfo(version, sensecomDirectory, true);
                }
                else SC_VersionInfo.SaveVersionInfo(new SenseComVersionInfo("", branch), sensecomDirectory, true);
                break;
        }
    }

    private void CheckStartupArgs()
    {
        // check passed arguments for these.
        string[] args = Environment.GetCommandLineArgs();
        int operationID = 0;
        string tag = "";
        string path = "";
        int parentPID = -1;

        string branch = string.Empty;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--" + operationsKey
                && i + 1 < args.Length && !args[i + 1].StartsWith("--"))
            {
                if (int.TryParse(args[i + 1], out int op) && !args[i + 1].StartsWith("--"))
                {
                    operationID = op;
                }
            }
            else if (args[i] == "--" + targetKey
                   && i + 1 < args.Length && !args[i + 1].StartsWith("--"))
            {
                tag = args[i + 1];
            }
            else if (args[i] == "--parentPID"
                     && i + 1 < args.Length &&
                     !args[i + 1].StartsWith("--"))
            {
                int.TryParse(args[i + 1], out parentPID);
            }
            else if (args[i] == "--path"
                     && i + 1 < args.Length &&
                     !args[i + 1].StartsWith("--"))
            {
                path = args[i + 1];
            }
            else if (args[i] == "--" + branchKey
                     && i + 1 < args.Length &&
                     !args[i + 1].StartsWith("--"))
            {
                branch = args[i + 1];
            }
        }

        Log($"Parsed mode = {operationID}, tag = \"{tag}\", parentPID = \"{parentPID}\", path = \"{path}\", branch = \"{branch}\"");
        operation = (UpdateOperation)operationID;
        targetSenseComVersion = tag;
        updateDirectory = path;
        senseComParentPID = parentPID;
        updateFromBranch = branch;
    }





    // Start is called before the first frame update
    void Start()
    {
        InstructionsText = "Setting up...";
        ProgressText = "";

        CheckStartupArgs();

        TitleText = "SenseCom Update";
        SetProgressBarEnabled(false);
        LoadingBarEnabled = false;

        StartCoroutine(WaitForSenseComShutDown());
    }

    IEnumerator WaitForSenseComShutDown()
    {
        // Check if this app was started by another app (by passing the parentPID argument). If so, we need to await its shutdown before we start deleting the original files.
        if (senseComParentPID > -1)
        {
            Process parent = null;
            try
            {
                parent = Process.GetProcessById(senseComParentPID);
            }
            catch
            {
                parent = null;
                Log("Error grabbing SenseCom PID so we can continue as normal");
            }
            if (parent != null)
            {
                InstructionsText = "Waiting for SenseCom to shut down. If it freezes, force-shut it down.";
                Log("Waiting for SenseCom to shut down. If this takes a while, feel free to force-shutdown the program.");
                while (!parent.HasExited)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                Log("SenseCom has shut down, let's begin!");
                parent.Dispose();

            }
        }
        else Log("No SenseCom PID so we can continue as normal");

        StartUpdate();
    }


    public void StartUpdate()
    {
        if (updateDirectory.Length == 0)
        {
            InstructionsText = "No \"path\" argument given for SenseCom, so we will not update. This is common when you launch the executable by itself.";
            Log("Cannot update (to) and Empty directory!");
            return;
        }

        if (operation == UpdateOperation.UpdateFromBranch)
        {
            if (updateFromBranch.Length > 0) StartCoroutine(StartUpdateBranch());
            else
            {
                Log("Downloading a specific branch - but no branch startup parameter was passed.");
                InstructionsText = "No \"branch\" argument given, which is required for update mode " + ((int)UpdateOperation.UpdateFromBranch).ToString();
            }
        }
        else
        {
            // Check for release (nuget package would be smarter, but unavailable)
            if (targetSenseComVersion.Length == 0) StartCoroutine(StartUpdateLatest());
            else StartCoroutine(StartUpdateSpecific());
        }
    }

}
