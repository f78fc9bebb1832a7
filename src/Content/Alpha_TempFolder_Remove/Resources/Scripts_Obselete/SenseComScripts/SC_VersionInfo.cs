/*
 * Tracks this build's version and, on request, fetches the latest official releases, the branch
 * list and each branch's newest version from a release server, then answers whether an update
 * exists. CheckForSoftwareReleases creates a hidden runner object. Its coroutine downloads the
 * official releases, then the branches, then the per-branch version files, in that order, and
 * stores the results in static arrays and flags. availableBranches and latestBranchVersions share
 * indices, with main sorted to index 0 and filled from the first official release. When the
 * coroutine ends it validates the selected branch, raises StatusChanged and destroys the runner.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SG.Util;
using System;
using System.Linq;


/// <summary>
/// Retrieves the latest SenseCom releases and branch versions online, and keeps track of the version info of this build.
/// </summary>
public class SC_VersionInfo : MonoBehaviour
{
    public enum SoftwareRetrievalStatus
    {
        Unknown = 0,
        DownloadStarted = 1,
        DownloadComplete = 2,
        UnhandledError = 3
    }

    /// <summary>
    /// Plain holder for one release. The copy constructor creates a separate object with the same
    /// four strings and is used when stored entries are handed out.
    /// </summary>
    public class ReleaseInfo
    {
        public string Branch { get; set; }
        public string ReleaseTag { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public ReleaseInfo(string _branch, string _tag, string _title, string _descr)
        {
            this.Branch = _branch;
            this.ReleaseTag = _tag;
            this.Title = _title;
            this.Description = _descr;
        }

        public ReleaseInfo(ReleaseInfo other)
        {
            this.Branch = other.Branch;
            this.ReleaseTag = other.ReleaseTag;
            this.Title = other.Title;
            this.Description = other.Description;
        }
    }

    /// <summary>
    /// The version is given a leading v if it lacks one, so an application version of 1.9.2 is
    /// stored as v1.9.2; the branch here is always main.
    /// </summary>
    public static SenseComVersionInfo thisVersionInfo = new SenseComVersionInfo(Application.version.StartsWith("v") ? Application.version : "v" + Application.version, "main");
    /// <summary>
    /// Raised once at the end of each online check, after every flag has its final value.
    /// </summary>
    public static UnityEngine.Events.UnityEvent StatusChanged = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Each array is replaced only when its download parses; until then it keeps its previous
    /// contents, which start empty.
    /// </summary>
    private static ReleaseInfo[] officialReleases = new ReleaseInfo[0];
    private static string[] availableBranches = new string[0];
    private static ReleaseInfo[] latestBranchVersions = new ReleaseInfo[0];

    /// <summary>
    /// Runner component for the online check; while it exists, CheckForSoftwareReleases will not
    /// start another check.
    /// </summary>
    private static SC_VersionInfo s_instance = null;

    public const bool filterWithoutUpdater = true;

    public const string versionFileName = "versionInfo.txt";

    /// <summary> The amount of official releases to retrieve online. </summary>
    public const int latestXReleases = 5;

    /// <summary> Where releases are hosted: GitHub's API, raw files and archives, or one release server for all three (SENSECOM_RELEASE_SERVER). </summary>
    static readonly string releaseServer = Environment.GetEnvironmentVariable("SENSECOM_RELEASE_SERVER")?.TrimEnd('/');
    /// <summary>
    /// When SENSECOM_RELEASE_SERVER is set, its value with trailing slashes removed gets /api/,
    /// /raw/ or / appended; an unset or empty variable keeps the GitHub hosts.
    /// </summary>
    public static readonly string apiRoot = string.IsNullOrEmpty(releaseServer) ? "https://api.github.com/" : releaseServer + "/api/";
    public static readonly string rawRoot = string.IsNullOrEmpty(releaseServer) ? "https://raw.githubusercontent.com/" : releaseServer + "/raw/";
    public static readonly string archiveRoot = string.IsNullOrEmpty(releaseServer) ? "https://github.com/" : releaseServer + "/";

    /// <summary>
    /// Determines the update operation of SenseCom, based on the selected branch.
    /// </summary>
    public static SC_AutoUpdater.UpdateOperation SenseComUpdateMode()
    {
        // A non-empty branch other than main selects branch updates; an empty name and main both
        // give the default mode, which uses official releases.
        string branch = SC_IniVars.SenseComSoftwareBranch;
        if (branch.Length > 0 && !branch.Equals("main"))
        {
            return SC_AutoUpdater.UpdateOperation.UpdateFromBranch;
        }
        return SC_AutoUpdater.UpdateOperation.Default;
    }

    public static SenseComVersionInfo GetMyVersionInfo()
    {
        return thisVersionInfo;
    }

    /// <summary>
    /// Both save methods overwrite versionInfo.txt (append is false) with the JSON form of the
    /// info.
    /// </summary>
    public static bool SaveMyVersionInfo(string directory, bool prettyPrint)
    {
        return FileIO.SaveTxtFile(directory, versionFileName, new string[] { thisVersionInfo.ToJSONString(prettyPrint) }, false);
    }

    public static bool SaveVersionInfo(SenseComVersionInfo info, string directory, bool prettyPrint = true)
    {
        return FileIO.SaveTxtFile(directory, versionFileName, new string[] { info.ToJSONString(prettyPrint) }, false);
    }

    public static bool TryGetVersionInfo(string senseComDirectory, out SenseComVersionInfo versionInfo, out string error)
    {
        error = "";
        versionInfo = new SenseComVersionInfo();
        // An empty directory string skips this check, so the file name is then resolved against
        // the current working directory.
        if (senseComDirectory.Length > 0 && !Directory.Exists(senseComDirectory))
        {
            error = "The path " + senseComDirectory + " does not exist!";
            return false;
        }

        string versionInfoFile = Path.Combine(senseComDirectory, versionFileName);
        // Success needs all three of these: the file exists, its text is non-empty and it parses.
        // On a parse failure versionInfo is left null; on the other failures it is a freshly built
        // default object.
        if (File.Exists(versionInfoFile))
        {
            string json = SC_Util.LoadJSONFromFile(versionInfoFile);
            if (json.Length > 0)
            { 
                versionInfo = SenseComVersionInfo.ParseJSONString(json);
                if (versionInfo == null)
                {
                    error = "Error parsing JSON string ïnto SenseComVersionInfo" + json;
                    return false;
                }
            }
            else
            {
                error = "The file " + versionInfoFile + " is empty!";
                return false;
            }
            return true;
        }
        else
        {
            error = "The directory " + senseComDirectory + " does not have a versionInfo.txt file!";
            return false;
        }
    }

    /// <summary> Reads the version info next to this build, combining this build's version with the stored branch name. </summary>
    public static bool TryGetMyVersionInfo(out SenseComVersionInfo versionInfo, out string error)
    {
        // The file sits in the folder above Application.dataPath. Only its branch name is kept;
        // the version always comes from this running build.
        if (TryGetVersionInfo(Path.Combine(Application.dataPath, ".."), out versionInfo, out error))
        {
            versionInfo = new SenseComVersionInfo(thisVersionInfo.SenseComVersion, versionInfo.BranchName);
            return true;
        }
        return false;
    }

    /// <summary> Makes sure the version info next to this build exists and contains a version. </summary>
    public static void CheckValidity()
    {
        string directory = Path.Combine(Application.dataPath, "..");
        SenseComVersionInfo info;
        string error;
        // A readable file with an empty version is patched with Application.version, without the v
        // prefix. A missing, empty or unparsable file is replaced by this build's info with branch
        // main.
        if (TryGetVersionInfo(directory, out info, out error))
        {
            if (info.SenseComVersion.Length == 0)
            {
                info.SenseComVersion = Application.version;
                SaveVersionInfo(info, directory, true);
            }
        }
        else
        {
            SaveMyVersionInfo(directory, true);
        }
    }

    /// <summary>Used to don't always recheck for the last versions be it online or to other files. </summary>
    public static bool CheckedOnlineThisSession { get; private set; }
    /// <summary>
    /// SuccesfullOnlineCheck is set only when the coroutine finishes, and is true if either the
    /// releases or the branch list arrived. The three download flags are reset to false as each
    /// step starts, so they read false while a check is running.
    /// </summary>
    public static bool SuccesfullOnlineCheck { get; private set; }
    public static bool OfficialVersionsDownloaded { get; private set; }
    public static bool BranchesDownloaded { get; private set; }
    public static bool BranchVersionsDownloaded { get; private set; }


    public static bool CheckForSoftwareReleases()
    {
        CheckedOnlineThisSession = true;

        // A new runner is created only when none exists. Unity's equality treats a destroyed
        // runner as null, so a call after a check has finished can start a fresh one. The return
        // value tells whether a check was started.
        if (s_instance == null)
        {
            GameObject go = new GameObject("SC_CheckLatestVersions_Runner");
            s_instance = go.AddComponent<SC_VersionInfo>();
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_instance.CheckForSoftwareUpdates();
            return true;
        }
        return false;
    }

    // Main coroutine (Runs all downloads sequentially)
    IEnumerator CheckLatestVersions()
    {
        // The order matters: DownloadBranchInfo reads officialReleases and availableBranches,
        // which the two steps before it fill, and each yield waits for the previous step to
        // finish.
        yield return DownloadOfficialReleases();
        yield return DownloadBranches();
        yield return DownloadBranchInfo();

        ValidateSelectedBranch();
        // A check counts as successful when either list came through, even if every branch version
        // file failed.
        SuccesfullOnlineCheck = OfficialVersionsDownloaded || BranchesDownloaded;
        StatusChanged?.Invoke();

        // Destroying the runner removes the coroutine's host object and lets a later call create a
        // new runner.
        if (s_instance != null) { UnityEngine.Object.Destroy(s_instance.gameObject); }
    }

    private IEnumerator DownloadOfficialReleases()
    {
        OfficialVersionsDownloaded = false;
        // We'll retrieve the latest releases, in case some releases are without the update function

        string url = string.Format(apiRoot + "repos/Gartatix/SenseCom/releases?per_page={0}", latestXReleases);
        using UnityWebRequest req = UnityWebRequest.Get(url);

        // Critical: GitHub API requires a User-Agent header
        req.SetRequestHeader("User-Agent", "UnityApp");
        
        // Waits for the response; the request is disposed when the method exits because of the
        // using declaration.
        yield return req.SendWebRequest();

        if (req.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("GitHub API Error: " + req.error);
        }
        else
        {
            try
            {
                // Expects a JSON array of release objects. A parse error, or a missing tag_name
                // that makes the Length check throw, leaves officialReleases unchanged and the
                // flag false.
                Newtonsoft.Json.Linq.JArray latest = Newtonsoft.Json.Linq.JArray.Parse(req.downloadHandler.text);
                List<ReleaseInfo> releases = new List<ReleaseInfo>();

                foreach (Newtonsoft.Json.Linq.JToken version in latest)
                {
                    string tagName = version.Value<string>("tag_name");
                    string name = version.Value<string>("name");
                    string desc = version.Value<string>("body");

                    // Keeps only tags that pass HasUpdateFunctionality, in the order the API
                    // returned them; later code treats index 0 as the latest release. The list can
                    // end up empty while the flag is still set to true.
                    if (tagName.Length > 0 && HasUpdateFunctionality(tagName))
                    {
                        releases.Add(new ReleaseInfo("main", tagName, name, desc));
                    }
                }
                officialReleases = releases.ToArray();
                OfficialVersionsDownloaded = true;
            }
            catch (Exception e)
            {
                Debug.LogError("Error retrieving new software versions: " + e.Message);
            }
        }
    }

    /// <summary>Official Releases before tag v1.9.0.0 have no auto updating</summary>
    public static bool HasUpdateFunctionality(string tag)
    {
        if (tag.Length == 0) { return false; }
        string[] versionParts = (tag.StartsWith("v") ? tag.Substring(1) : tag).Split('.');
        
        if (versionParts.Length >= 1)
        {
            // -1 is passed as the default value, so an unreadable major part falls through to
            // false.
            int majorVersion = SGCore.Util.StrStuff.ToInt(versionParts[0], -1);
            if (majorVersion > 1) 
            {
                return true; 
            }
            else if (majorVersion == 1)
            {
                // A bare 1 with no minor part returns false.
                if (versionParts.Length > 1)
                {
                    return SGCore.Util.StrStuff.ToInt(versionParts[1], 0) >= 9; //majorVersionCheck  1.9.x.x
                }
            }
        }
        return false;
    }

    public static string[] GetBranches() 
    { 
        // Returns a new array, so callers cannot change the stored branch list.
        string[] branches = new string[availableBranches.Length];
        for (int i = 0; i < branches.Length; i++)
        {
            branches[i] = string.Copy(availableBranches[i]);
        }
        return branches;
    }

    private IEnumerator DownloadBranches()
    {
        BranchesDownloaded = false;

        string url = apiRoot + "repos/Gartatix/SenseCom/branches";
        using (var req = UnityWebRequest.Get(url))
        {
            // Critical: GitHub API requires a User-Agent header
            req.SetRequestHeader("User-Agent", "Unity");

            // On failure availableBranches keeps its old contents and BranchesDownloaded stays
            // false, which also makes DownloadBranchInfo skip its work.
            yield return req.SendWebRequest();

            if (req.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error retireving branches: " + req.error);
                SC_Logging.Log("Error retireving branches: " + req.error);
            }
            else
            {
                try
                {
                    Newtonsoft.Json.Linq.JArray branches = Newtonsoft.Json.Linq.JArray.Parse(req.downloadHandler.text);
                    List<string> names = new List<string>();
                    foreach (Newtonsoft.Json.Linq.JToken token in branches)
                    {
                        // A token without a name makes this throw, and the catch below then leaves
                        // the stored list unchanged.
                        string name = token["name"].ToString();
                        if (name.Length > 0)
                        {
                            names.Add(name);
                        }
                    }
                    // main always sorts first and the rest follow in case-insensitive ordinal
                    // order, so dev, Beta, main becomes main, Beta, dev. DownloadBranchInfo and
                    // ValidateSelectedBranch take index 0 to be main.
                    names.Sort((a, b) =>
                    {
                        if (a == "main" && b != "main") return -1; // a comes first
                        if (b == "main" && a != "main") return 1;  // b comes first
                        return string.Compare(a, b, System.StringComparison.OrdinalIgnoreCase);
                    });
                    Debug.Log("Loaded branches: " + string.Join(", ", names));
                    SC_Logging.Log("Loaded branches: " + string.Join(", ", names));

                    availableBranches = names.ToArray();
                    BranchesDownloaded = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Error parsing branches! " + e.Message + "\n" + e.StackTrace);
                    SC_Logging.Log("Error parsing branches! " + e.Message + "\n" + e.StackTrace);
                }
            }
        }
    }

    private IEnumerator DownloadBranchInfo()
    {
        BranchVersionsDownloaded = false;
        if (BranchesDownloaded)
        {
            // Starts at 1 because index 0 is filled from the official releases without a download;
            // each branch file that parses adds one.
            int validVersions = 1;
            // Sized to match availableBranches so that both arrays share indices.
            latestBranchVersions = new ReleaseInfo[availableBranches.Length];
            if (availableBranches.Length > 0)
            {
                if (officialReleases.Length == 0)
                {
                    // Placeholder with an empty tag, used when no official release passed the
                    // filter.
                    latestBranchVersions[0] = new ReleaseInfo("main", "", "N\\A", "N\\A");
                }
                else
                {
                    latestBranchVersions[0] = new ReleaseInfo(officialReleases[0]);
                }

                for (int i = 1; i < availableBranches.Length; i++)
                {
                    // The non-main branches are fetched one at a time, each from that branch's
                    // Win/SenseCom_Win_Latest/versionInfo.txt under rawRoot.
                    string url = rawRoot + "Gartatix/SenseCom/" + availableBranches[i] + "/Win/SenseCom_Win_Latest/versionInfo.txt";
                    using (var req = UnityWebRequest.Get(url))
                    {
                        // Critical: GitHub API requires a User-Agent header
                        req.SetRequestHeader("User-Agent", "UnityApp");

                        yield return req.SendWebRequest();
                        if (req.result != UnityWebRequest.Result.Success)
                        {
                            Debug.LogError("Failed to download file: " + req.error);
                            SC_Logging.Log("Failed to download file: " + req.error);
                            // A null entry marks a branch whose version is unknown; the lookup
                            // methods report no release for it.
                            latestBranchVersions[i] = null;
                        }
                        else
                        {
                            string jsonString = req.downloadHandler.text;
                            try
                            {
                                // A parse failure also ends in a null entry, and so does a null
                                // result, because reading its SenseComVersion throws.
                                SenseComVersionInfo branchInfo = SenseComVersionInfo.ParseJSONString(jsonString);
                                // The title joins the branch and the version, so branch beta with
                                // version 2.1.0 gives beta v2.1.0.
                                latestBranchVersions[i] = new ReleaseInfo(availableBranches[i], branchInfo.SenseComVersion, availableBranches[i] + " v" + branchInfo.SenseComVersion, "N\\A");
                                validVersions++;
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Error retrieving last beta version: " + e.Message);
                                latestBranchVersions[i] = null;
                            }
                        }

                    }
                }
                // True only when every branch file parsed: with 3 branches and one failed
                // download, validVersions is 2 and the flag stays false. With no branches at all
                // the flag also stays false.
                BranchVersionsDownloaded = validVersions == availableBranches.Length;
            }
        }
    }

    private void ValidateSelectedBranch()
    {
        string selBranch = SC_IniVars.SenseComSoftwareBranch;
        // Nothing is done when main is selected.
        if (!selBranch.Equals("main"))
        {
            if (selBranch.Length == 0)
            {
                // Invalid Branch Selected - return to mode 0
                SC_IniVars.SenseComSoftwareBranch = "main";
            }
            else if (BranchesDownloaded)
            {
                //Finds if the selected branch is still online
                int branchIndex = -1;
                // The search starts at 1 because index 0 holds main after sorting.
                for (int i = 1; i < availableBranches.Length; i++)
                {
                    if (availableBranches[i].Equals(selBranch))
                    {
                        branchIndex = i;
                        break;
                    }
                }

                // If branch not found, report it
                if (branchIndex == -1)
                {
                    // A missing branch is only logged; SC_IniVars keeps the selected name.
                    SC_Logging.Log("The branch " + selBranch + " does not exist, or no longer exists online. Returning mode back to dowload official releases");
                    Debug.LogError("The branch " + selBranch + " does not exist, or no longer exists online. Returning mode back to dowload official releases");
                }
            }
        }
    }

    public static bool CompareVersionTags(string tag01, string tag02)
    {
        string checkThisTagString = tag01.StartsWith('v') ? tag01 : "v" + tag01;
        string thisTagString = tag02.StartsWith('v') ? tag02 : "v" + tag02;
        return string.Equals(checkThisTagString, thisTagString);
    }

    /// <summary> True if there is a new update for SenseCom, for the currently selected branch.</summary>
    public static bool SoftwareUpdateAvailable()
    {
        return SoftwareUpdateAvailable(SenseComUpdateMode(), SC_IniVars.SenseComSoftwareBranch);
    }

    private static bool SoftwareUpdateAvailable(SC_AutoUpdater.UpdateOperation updateMode, string branchName)
    {
        // Nothing is reported until a check has succeeded.
        if (!SuccesfullOnlineCheck) { return false; }
        // Any remote tag that differs from this build counts as an update, whether it is higher or
        // lower.
        string thisVersion = Application.version;

        if (updateMode == SC_AutoUpdater.UpdateOperation.UpdateFromBranch)
        {
            ReleaseInfo branchVersion = null;
            for (int i = 0; i < availableBranches.Length; i++)
            {
                if (availableBranches[i].Equals(branchName))
                {
                    // Relies on latestBranchVersions sharing indices with availableBranches; a
                    // null entry or an unknown branch name gives false.
                    branchVersion = latestBranchVersions[i];
                    break;
                }
            }
            // If there actually is a version to compare with, do so
            return (branchVersion != null && !CompareVersionTags(branchVersion.ReleaseTag, thisVersion));
        }

        // Official version, find latest version.
        string latestVersion = "";
        for (int o = 0; o < officialReleases.Length; o++)
        {
            // Releases are stored only with non-empty tags, so this takes the first entry, which
            // is the newest in the API's order.
            if (officialReleases[o].ReleaseTag.Length > 0)
            {
                latestVersion = officialReleases[o].ReleaseTag;
                break;
            }
        }

        // Update available if there is a latest version, and it's different from this one.
        return (latestVersion.Length > 0 && !CompareVersionTags(latestVersion, thisVersion));
    }


    /// <summary> Starts checking the latest versions online. </summary>
    private void CheckForSoftwareUpdates()
    {
        CheckedOnlineThisSession = true;
        StartCoroutine(CheckLatestVersions());
    }

    /// <summary> Retrieves the latest release of the currently selected branch, or the latest official release.</summary>
    public static bool GetLatestRelease(out ReleaseInfo info)
    {
        return GetLatestRelease(SenseComUpdateMode(), SC_IniVars.SenseComSoftwareBranch, out info);
    }

    //Overload for when individual branches are selected
    private static bool GetLatestRelease(SC_AutoUpdater.UpdateOperation updateMode, string branchName, out ReleaseInfo info)
    {
        info = null;
        // In branch mode, an unknown branch name or a failed branch download returns false.
        // Otherwise the first official release is returned, or false when none are stored.
        if (updateMode == SC_AutoUpdater.UpdateOperation.UpdateFromBranch)
        {
            for (int i = 0; i < availableBranches.Length; i++)
            {
                if (availableBranches[i].Equals(branchName))
                {
                    info = latestBranchVersions[i];
                    return info != null;
                }
            }
        }
        else if (officialReleases.Length > 0)
        {
            info = officialReleases[0];
        }
        return (info != null);
    }

    //Used to know how many official releases were downloaded correctly
    public static bool GetOfficialReleaseCount(out int releasesDownloaded)
    {
        // -1 means no check has succeeded. If only the branch list arrived, the count is whatever
        // officialReleases holds, which can be 0.
        releasesDownloaded = SuccesfullOnlineCheck ? officialReleases.Length : -1;
        return releasesDownloaded > -1;
    }

    //Returns copies of the last official releases
    public static bool GetLastOfficialReleases(out ReleaseInfo[] releases)
    {
        // Each entry is copied with the ReleaseInfo copy constructor, so callers can edit the
        // copies without changing the stored releases; returns false when the array is empty.
        releases = new ReleaseInfo[officialReleases.Length];
        for (int r = 0; r < officialReleases.Length; r++)
        {
            releases[r] = new ReleaseInfo(officialReleases[r]);
        }
        return releases.Length > 0;
    }
}
