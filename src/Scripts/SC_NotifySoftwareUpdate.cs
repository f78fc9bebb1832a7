using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SGCore;

/// <summary>
/// Displays a popup if a new software update is available.
/// Provides buttons to either:
/// - Launch the updater executable and close this program.
/// - Remind me later.
/// - Don't remind me again for this release branch.
/// </summary>
public class SC_NotifySoftwareUpdate : MonoBehaviour
{
    [Header("Dynamic Elements")]
    [SerializeField] GameObject swPopup;
    [SerializeField] GameObject swDismissPopup;
    [SerializeField] GameObject shutDownOverlay;
    [Header("Buttons")]
    [SerializeField] Button installBtn;
    [SerializeField] Button dismissBtn;
    [SerializeField] Button noRemindBtn;
    [SerializeField] Button installAnywayButton;
    [SerializeField] Button dismissAnywayBtn;
    [SerializeField] Button confirmNoRemindBtn;
    /// <summary>
    /// If a third "are you SURE?" button should be presented when pressing "not now!"
    /// </summary>
    [SerializeField] bool secondaryConfirmationRequired = true;

    /// <summary>
    /// Ensures the popup is only shown once per session.
    /// </summary>
    private static bool shownThisSession;

    /// <summary>
    /// For example, "1.4.2" gives "1.4". Inputs with fewer than two dots, such as "1.4" or "v2",
    /// come back unchanged.
    /// </summary>
    public static string CutAtSecondDot(string input)
    {
        int firstDot = input.IndexOf('.');
        if (firstDot == -1)
        {
            return input;
        }
        int secondDot = input.IndexOf('.', firstDot + 1);
        if (secondDot == -1)
        {
            return input;
        }
        return input.Substring(0, secondDot);
    }

    /// <summary>
    /// Ordinal comparison of the part before the second dot, so "1.4.0" and "1.4.7" match while
    /// "1.4.0" and "1.5.0" do not.
    /// </summary>
    public static bool SameMajorRelease(string tag1, string tag2)
    {
        string newBranch = CutAtSecondDot(tag1);
        string currentBranch = CutAtSecondDot(tag2);
        return newBranch.Equals(currentBranch);
    }

    void CheckShowPopup()
    {
        // Static, so the flag holds across scenes. Once the popup has been shown, any later check,
        // including a StatusChanged event, hides it.
        if (shownThisSession)
        {
            swPopup.SetActive(false);
            return;
        }

        SC_VersionInfo.ReleaseInfo relInfo;
        // Shown only when an update exists, its release info can be read, and its branch differs
        // from the last branch the user dismissed.
        if (SC_VersionInfo.SoftwareUpdateAvailable() && SC_VersionInfo.GetLatestRelease(out relInfo)
            && !SameMajorRelease(SC_IniVars.LastDismissedVersionBranch, relInfo.ReleaseTag))
        {
            shownThisSession = true;
            swPopup.SetActive(true);
        }
        else
        {
            swPopup.SetActive(false);
        }
    }

    void InstallBtnPressed()
    {
        if (!SC_SoftwareInstallation.LaunchExecutable(SC_AutoUpdater.GetExePath(), (int)SC_VersionInfo.SenseComUpdateMode(), "", SC_IniVars.SenseComSoftwareBranch))
        {
            return; //the updater did not start, so we stay open
        }
        // The overlay is activated first so it can be drawn during the extra frame before
        // quitting.
        shutDownOverlay.SetActive(true);
        StartCoroutine(QuitInOneFrame());
    }

    /// <summary>
    /// Waits one frame so the shutdown overlay can be drawn, then quits.
    /// </summary>
    IEnumerator QuitInOneFrame()
    {
        yield return null;
        Application.Quit();
    }

    /// <summary>
    /// Triggers upon the "Dismiss & Show me later" buttons, hides the popup, keeps the value of the Dismiss Ini variable intact.
    /// </summary>
    void SnoozeBtnPressed()
    {
        swPopup.SetActive(false);
        swDismissPopup.SetActive(false);
    }

    /// <summary>
    /// Triggers upon the "Don't show me again" button, depending on secondaryConfirmationRequired will register this straight away or only upon the second confirmation button press.
    /// </summary>
    void DontRemindBtnPressed()
    {
        if(secondaryConfirmationRequired)
        {
            swDismissPopup.SetActive(true);
        } else
        {
            RegisterDismiss();
        }
        // The main popup closes in both cases. With confirmation on, the confirmation popup
        // replaces it.
        swPopup.SetActive(false);
    }
    void ConfirmNoRemindPressed()
    {
        swDismissPopup.SetActive(false);
        RegisterDismiss();
    }
    void RegisterDismiss()
    {
        SC_VersionInfo.ReleaseInfo relInfo;
        if (SC_VersionInfo.GetLatestRelease(out relInfo))
        {
            // The full tag is stored, but comparisons cut it at the second dot, so later releases
            // in the same branch stay dismissed.
            SC_IniVars.LastDismissedVersionBranch = relInfo.ReleaseTag; //update the ini var
        }
    }

    private void OnEnable()
    {
        // Resets both overlays before the check, so the state is consistent each time the
        // component is enabled.
        shutDownOverlay.SetActive(false);
        swDismissPopup.SetActive(false);

        // Checks once immediately, then again whenever the version status changes.
        CheckShowPopup();
        SC_VersionInfo.StatusChanged.AddListener(CheckShowPopup);
        installBtn.onClick.AddListener(InstallBtnPressed);
        dismissBtn.onClick.AddListener(SnoozeBtnPressed);
        noRemindBtn.onClick.AddListener(DontRemindBtnPressed);
        // The "anyway" buttons reuse the main handlers. Every listener added here is removed in
        // OnDisable.
        installAnywayButton.onClick.AddListener(InstallBtnPressed);
        dismissAnywayBtn.onClick.AddListener(SnoozeBtnPressed);
        confirmNoRemindBtn.onClick.AddListener(ConfirmNoRemindPressed);
    }

    private void OnDisable()
    {
        SC_VersionInfo.StatusChanged.RemoveListener(CheckShowPopup);
        installBtn.onClick.RemoveListener(InstallBtnPressed);
        dismissBtn.onClick.RemoveListener(SnoozeBtnPressed);
        noRemindBtn.onClick.RemoveListener(DontRemindBtnPressed);
        installAnywayButton.onClick.RemoveListener(InstallBtnPressed);
        dismissAnywayBtn.onClick.RemoveListener(SnoozeBtnPressed);
        confirmNoRemindBtn.onClick.RemoveListener(ConfirmNoRemindPressed);
    }
}
