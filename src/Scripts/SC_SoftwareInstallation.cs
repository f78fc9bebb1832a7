/*
 * Shows whether a newer SenseCom release is available and can launch an external updater process
 * with a chosen mode, branch and release tag, then quit the app. It also defines a serializable
 * version-and-branch record with JsonUtility helpers. OnEnable wires the buttons and subscribes
 * RefeshUI to SC_VersionInfo.StatusChanged, so the text, install button and version dropdown are
 * rebuilt from SC_VersionInfo's state each time that event fires. Both install buttons go through
 * LaunchUpdateProcedure, which shows an overlay and quits only if LaunchExecutable started the
 * process. OnApplicationQuit then disposes the SG connection.
 */
using SGCoreCS;
using SGCoreCS.ExtClasses;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// A class used to store SenseCom version and branch info.
/// </summary>
[System.Serializable]
public class SenseComVersionInfo
{
    //Public Serialized Variables
    [SerializeField]
    private string senseComVersion;
    /// <summary>
    /// A public property over a [SerializeField] private field, so JsonUtility, which serializes
    /// fields rather than properties, still writes and reads the version.
    /// </summary>
    public string SenseComVersion { get { return senseComVersion; } set { senseComVersion = value; } }

    [SerializeField]
    private string branchName;
    public string BranchName { get { return branchName; } set { branchName = value; } }

    //Constructors
    #region Constructors

    //default constructor
    public SenseComVersionInfo()
    {
        // Both fields start as empty strings instead of null, so string methods can be called on a
        // freshly built instance.
        SenseComVersion = "";
        BranchName = "";
    }

    //custom constructor
    public SenseComVersionInfo(string _scVersion, string _branchName)
    {
        SenseComVersion = _scVersion;
        BranchName = _branchName;
    }

    #endregion //Constructors


    //JSON Methods
    #region JSON
    //Writes this instance into a JSON formatted string
    public string ToJSONString(bool prettyPrint)
    {
        // Only the two serialized fields are written; prettyPrint adds indentation and line
        // breaks.
        return JsonUtility.ToJson(this, prettyPrint);
    }

    //Tries to parse a SenseComVersionInfo from the given JSON string
    //Returns null if it fails.
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    public static SenseComVersionInfo ParseJSONString(string JSON)
    {
        // If the JSON is malformed, the exception is logged and null is returned, so callers must
        // check for null.
        try
        {
            return JsonUtility.FromJson<SenseComVersionInfo>(JSON);
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing SC_FirmwareOrder_Device from " + JSON);
            Debug.LogError(e.Message);
        }
        return null;
    }
    #endregion //JSON

}

/// <summary>
/// A menu screen component that reports update status and hands installation off to an external
/// updater executable before closing the app.
/// </summary>
public class SC_SoftwareInstallation : MonoBehaviour
{
    /// <summary>
    /// If this is not assigned in the Inspector, Start looks it up in the scene; it is only used to
    /// dispose the connection on quit.
    /// </summary>
    [SerializeField]
    SC_ConnectionSetup sgConnections;

    [Header("UI Elements")]
    [SerializeField]
    private Button backBtn;

    [SerializeField]
    private Button installBtn;

    [SerializeField]
    private Button specificBtn;
    [SerializeField]
    private Button closeSpecificBtn;

    [SerializeField]
    private Text releaseTextElement;
    /// <summary>
    /// Null-safe: reads return an empty string and writes are ignored when no Text element is
    /// assigned.
    /// </summary>
    public string ReleaseText { get { return releaseTextElement != null ? releaseTextElement.text : ""; } set { if (releaseTextElement != null) { releaseTextElement.text = value; } } }

    [SerializeField]
    private GameObject specificInstallGroup;
    /// <summary>
    /// Reads activeSelf, so this is false when the group is missing; BackBtnPressed uses it to
    /// decide between closing the menu and leaving the scene.
    /// </summary>
    public bool SpecificInstallMenuEnabled { get { return specificInstallGroup != null && specificInstallGroup.activeSelf; } set { if (specificInstallGroup != null) { specificInstallGroup.SetActive(value); } } }

    [SerializeField]
    private GameObject installOverLay;

    [SerializeField]
    private Button installSpecificBtn;
    [SerializeField]
    private Dropdown versionDropDown;

    [Header("Keybinds")]
    [SerializeField]
    private KeyCode closeSpecficKey = KeyCode.Escape;


    /// <summary>
    /// Has three outcomes: the online check has not finished, the check finished but there is no
    /// latest release, or a latest release exists and is compared with the running version.
    /// </summary>
    private void RefeshUI()
    {
        //hide everything by default, bring stuff back as necessary
        if (specificBtn != null) { specificBtn.gameObject.SetActive(false); }
        if (installBtn != null) { installBtn.gameObject.SetActive(false); }
        // The options are cleared here because this runs on every StatusChanged; without it the
        // dropdown would gain duplicate entries on each refresh.
        if (versionDropDown != null) { versionDropDown.gameObject.SetActive(false); versionDropDown.ClearOptions(); }

        //continue
        if (!SC_VersionInfo.CheckedOnlineThisSession)
        {
            ReleaseText = "Retrieving version info...";
        }
        else if (!SC_VersionInfo.GetLatestRelease(out SC_VersionInfo.ReleaseInfo _latestRelease))
        {
            //can't retrieve latest release for some reason
            ReleaseText = (SC_VersionInfo.SenseComUpdateMode() == SC_AutoUpdater.UpdateOperation.UpdateFromBranch) ? "No latest release could be dowloaded from " +
                SC_IniVars.SenseComSoftwareBranch : "No official releases available. This may be because these versions do not support auto-updating...";
        }
        else //we have something to show! do it!
        {
            bool _isUpdateAvailable = false;
            if (SC_VersionInfo.TryGetMyVersionInfo(out SenseComVersionInfo _myVersionInfo, out _))
            {
                // An update counts as available when the branch differs or CompareVersionTags
                // returns false; if the local version info cannot be read, the flag stays false
                // and the "latest version" text is shown.
                _isUpdateAvailable = !_myVersionInfo.BranchName.Equals(_latestRelease.Branch) || !SC_VersionInfo.CompareVersionTags(_myVersionInfo.SenseComVersion, _latestRelease.ReleaseTag);
            }

            //set up specific dropdown
            if (specificBtn != null && versionDropDown != null && SC_VersionInfo.GetOfficialReleaseCount(out int _releaseCount) && _releaseCount > 0)
            {
                specificBtn.gameObject.SetActive(true);

                if (SC_VersionInfo.GetLastOfficialReleases(out SC_VersionInfo.ReleaseInfo[] _versions))
                {
                    // Options are added in the same order as _versions, so a dropdown index
                    // matches an array index; SpecificInstallBtnPressed relies on this.
                    List<string> _options = new List<string>(_versions.Length);

                    foreach (SC_VersionInfo.ReleaseInfo _version in _versions)
                    {
                        // A release with an empty title is listed by its release tag instead.
                        _options.Add(_version.Title.Length > 0 ? _version.Title : _version.ReleaseTag);
                    }

                    versionDropDown.AddOptions(_options);
                }

                versionDropDown.gameObject.SetActive(true);
            }

            //re-write release text
            string _releaseTitle = _latestRelease.Title.Length > 0 ? _latestRelease.Title : _latestRelease.ReleaseTag;
            if (_isUpdateAvailable) //again, only show update if not running same version
            {
                ReleaseText = "A new SenseCom update is available:\r\n" + _releaseTitle;
                if (installBtn != null)
                {
                    installBtn.gameObject.SetActive(true);
                }
            }
            else
            {
                ReleaseText = "You are running the latest SenseCom version:\r\n" + _releaseTitle;
            }
        }
    }

    /// <summary>
    /// The first press closes the specific-version menu if it is open; only a press with the menu
    /// closed leaves to the main menu.
    /// </summary>
    public void BackBtnPressed()
    {
        if (SpecificInstallMenuEnabled)
        {
            SpecificInstallMenuEnabled = false;
        }
        else
        {
            SC_SceneControl.GoToScene(SC_SceneControl.SCScene.MainMenu);
        }
    }

    //installs latest release or latest branch release, depending on app version
    public void InstallBtnPressed()
    {
        SC_AutoUpdater.UpdateOperation _operation = SC_VersionInfo.SenseComUpdateMode();

        string _branch = SC_IniVars.SenseComSoftwareBranch;

        // An empty release tag is passed along with the update mode (sent as an int) and the
        // branch currently configured in the ini settings.
        LaunchUpdateProcedure((int)_operation, "", _branch);
    }

    /// <summary>
    /// Waits a frame, then quits the app
    /// </summary>
    private IEnumerator QuitInOneFrame()
    {
        // Yielding one frame gives the install overlay, activated just before this coroutine
        // starts, a chance to be drawn before the app quits.
        yield return null;
        Application.Quit();
    }

    public void SpecificBtnPressed()
    {
        SpecificInstallMenuEnabled = true;
    }

    private void LaunchUpdateProcedure(int mode, string releaseTag, string branch)
    {
        // The executable is launched first; the overlay and quit happen only on success, so a
        // failed launch leaves the screen usable.
        if (!LaunchExecutable(SC_AutoUpdater.GetExePath(), mode, releaseTag, branch))
        {
            return; //the updater did not start, so we stay open
        }

        if (installOverLay != null)
        {
            installOverLay.SetActive(true);
        }
        StartCoroutine(QuitInOneFrame());
    }

    public void CloseSpecificMenu()
    {
        SpecificInstallMenuEnabled = false;
    }

    public void SpecificInstallBtnPressed()
    {
        if (SC_VersionInfo.GetLastOfficialReleases(out SC_VersionInfo.ReleaseInfo[] _versions))
        {
            // The release list is fetched again and the dropdown value is bounds-checked against
            // it, which guards against the list changing after the dropdown was built.
            int _selected = versionDropDown.value;

            if (_selected >= 0 && _selected < _versions.Length)
            {
                // The persisted branch is set to "main" before the launch, and the updater gets
                // Default mode, the selected release's tag and the "main" branch.
                SC_IniVars.SenseComSoftwareBranch = "main";
                SC_IniVars.LastDismissedVersionBranch = _versions[0].ReleaseTag;

                SC_AutoUpdater.UpdateOperation _operation = SC_AutoUpdater.UpdateOperation.Default;

                LaunchUpdateProcedure((int)_operation, _versions[_selected].ReleaseTag, "main");
            }
        }
    }

    //Escapes a value so it can be placed between double quotes on a command line
    private static string EscapeArg(string value)
    {
        if (string.IsNullOrEmpty(value)) { return ""; }
        // Each run of backslashes directly before a quote is doubled and the quote is escaped, so
        // a\"b becomes a\\\"b and the quote survives command-line parsing as a literal.
        string escaped = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", @"$1$1\""");
        // Trailing backslashes are doubled so they do not escape the closing quote added by the
        // caller; for example, dir\ becomes dir\\.
        return System.Text.RegularExpressions.Regex.Replace(escaped, @"(\\+)$", @"$1$1");
    }

    /// <summary>
    /// Builds the arguments from this process's id, the mode, the folder above Application.dataPath
    /// with forward slashes, the branch and the tag, each quoted value passed through EscapeArg;
    /// returns false if the file is missing or Process.Start throws, and true once started, without
    /// waiting for the process.
    /// </summary>
    public static bool LaunchExecutable(string exePath, int mode, string releaseTag, string branch)
    {
        // Add command-line arguments
        string args = $"--parentPID {System.Diagnostics.Process.GetCurrentProcess().Id}"
            + $" --mode {mode}"
            + $" --path \"{EscapeArg(Path.Combine(Application.dataPath, "..").Replace('\\', '/'))}\""
            + $" --branch \"{EscapeArg(branch)}\""
            + $" --tag \"{EscapeArg(releaseTag)}\"";

        Debug.Log(args);
        // Ensure file exists
        if (!File.Exists(exePath))
        {
            Debug.LogError("Executable not found: " + exePath);
            return false;
        }

        // Set up the process start info
        System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
        psi.FileName = exePath;
        psi.Arguments = args;
        // UseShellExecute must be false for CreateNoWindow to take effect.
        psi.UseShellExecute = false;
        psi.CreateNoWindow = true;         // Hides console window

        // Start the process
        try
        {
            System.Diagnostics.Process.Start(psi);
            Debug.Log("Launched: " + exePath + " " + args);
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to start process: " + ex.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so re-enabling the screen does not
    /// register them twice.
    /// </summary>
    private void OnEnable()
    {
        if (backBtn != null) { backBtn.onClick.AddListener(BackBtnPressed); }
        if (installBtn != null) { installBtn.onClick.AddListener(InstallBtnPressed); }
        if (specificBtn != null) { specificBtn.onClick.AddListener(SpecificBtnPressed); }
        if (closeSpecificBtn != null) { closeSpecificBtn.onClick.AddListener(CloseSpecificMenu); }
        if (installSpecificBtn != null) { installSpecificBtn.onClick.AddListener(SpecificInstallBtnPressed); }

        // The first refresh shows the current state, such as the "Retrieving" text, before the
        // subscription and check; later redraws come from StatusChanged.
        RefeshUI();
        SC_VersionInfo.StatusChanged.AddListener(RefeshUI);

        //start version retrieval if we haven't already done so
        if (!SC_VersionInfo.CheckedOnlineThisSession)
        {
            // The online check is only started once per session; later enables reuse the results.
            SC_VersionInfo.CheckForSoftwareReleases();
        }
    }

    private void OnDisable()
    {
        if (backBtn != null) { backBtn.onClick.RemoveListener(BackBtnPressed); }
        if (installBtn != null) { installBtn.onClick.RemoveListener(InstallBtnPressed); }
        if (specificBtn != null) { specificBtn.onClick.RemoveListener(SpecificBtnPressed); }
        if (closeSpecificBtn != null) { closeSpecificBtn.onClick.RemoveListener(CloseSpecificMenu); }
        if (installSpecificBtn != null) { installSpecificBtn.onClick.RemoveListener(SpecificInstallBtnPressed); }

        SC_VersionInfo.StatusChanged.RemoveListener(RefeshUI);
    }

    void Start()
    {
        if (installOverLay != null) { installOverLay.SetActive(false); }

        if (sgConnections == null)
        {
            sgConnections = FindObjectOfType<SC_ConnectionSetup>();
        }

        SpecificInstallMenuEnabled = false;
    }

    void Update()
    {
        // Closing also runs when the menu is already closed; it only deactivates the group again.
        if (Input.GetKeyDown(closeSpecficKey))
        {
            CloseSpecificMenu();
        }
    }

    void OnApplicationQuit()
    {
        //dispose SG connection before leaving
        if (sgConnections != null)
        {
            // This also runs when the app quits after a successful updater launch.
            sgConnections.DisposeSG();
        }
    }
}
