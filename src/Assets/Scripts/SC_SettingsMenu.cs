/*
 * A settings panel that shows the stored SC_IniVars settings in toggles and a branch dropdown and
 * writes user changes back. SetupPanel sets each control without animation, subscribes the
 * handlers, then calls RefreshUIElements. That rebuilds the version text colours, the update
 * button and the branch list from SC_VersionInfo and sets the settings bubble. Choosing a branch
 * stores it and refreshes again, and the refreshingUI flag keeps the dropdown's own change event
 * from acting while the list is rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SGCore;
using SGCore.Util;
using SG.Util;

public class SC_SettingsMenu : SC_MovePanel
{
    //A settings menu for the Demos and Presentation Ready implementations;
    [Header("Setting Menu")]
    public Button closeSettingsBtn;
    public SC_UIToggle toggle_NovaAutoCal;
    public SC_UIToggle toggle_SerialConnections;
    public SC_UIToggle toggle_FirmwareBetaProgram;
    public SC_UIToggle toggle_ExtendedCalibration;

    public Button softwareUpdateBtn;
    public Text swUpdateText;
    public Text swVersionText;

    public Dropdown branchDropDown;
    public Text swBranchText;

    public SC_MainLogic mainLogic;

    public const string unknownName = "(Unknown)";
    /// <summary>
    /// True only inside RefreshUIElements, so BranchSelectionChanged ignores the value changes that
    /// rebuilding the dropdown raises.
    /// </summary>
    bool refreshingUI;
    public Color basicColour = Color.white;
    public Color updatesColour = Color.yellow;

    [SerializeField]
    GameObject updatesBubbleElement;
    /// <summary>
    /// Set when the stored branch is not in the downloaded branch list, and recomputed on every
    /// refresh.
    /// </summary>
    bool softwareBranchIssue;

    public bool UpdateBubbleEnabled
    {
        get
        {
            // Without the element, the bubble reads as hidden and setting it does nothing.
            return updatesBubbleElement != null ? updatesBubbleElement.activeSelf : false;
        }
        set
        {
            if (updatesBubbleElement != null)
                updatesBubbleElement.SetActive(value);
        }
    }

    public string SoftwareVerText
    {
        get
        {
            return (swVersionText != null) ? swVersionText.text : "";
        }
        set
        {
            if (swVersionText != null)
                swVersionText.text = value;
        }
    }

    public bool SoftwareButtonEnabled
    {
        get { return softwareUpdateBtn != null ? softwareUpdateBtn.gameObject.activeSelf : false; }
        set
        {
            if (softwareUpdateBtn != null)
                softwareUpdateBtn.gameObject.SetActive(value);
        }
    }


    public bool SettingsBubbleShouldEnable
    {
        // Uses the branch state from the last RefreshUIElements call.
        get { return SoftwareUpdateRequired() || softwareBranchIssue; }
    }

    public bool SoftwareUpdateRequired()
    {
        return SC_VersionInfo.SoftwareUpdateAvailable();
    }


    /// <summary> Update text displays and button values. </summary>
    public void RefreshUIElements()
    {
        refreshingUI = true;
        softwareBranchIssue = false;

        //Check for Software updates: display text colour and button active.
        bool swUpdateAvailable = SoftwareUpdateRequired();
        if (swUpdateText != null)
            swUpdateText.color = (swUpdateAvailable) ? updatesColour : basicColour;
        if (swVersionText != null)
            swVersionText.color = (swUpdateAvailable) ? updatesColour : basicColour;
        SoftwareVerText = Application.version;

        if(softwareUpdateBtn != null)
        {
            string btnText = "Update";
            // Stays true, so the button is always shown and only its clickability and label
            // change.
            bool btnActive = true;
            bool btnClickable = true;

            //The version update button is always active, but not interactalbe when it's still checking.
            if(!SC_VersionInfo.SuccesfullOnlineCheck)
            {//We haven't received any answer from the internet.
                // Until an online check has succeeded, the button shows "Checking..." and cannot
                // be clicked.
                btnClickable = false;
                btnText = "Checking...";
            }
            else if(SC_VersionInfo.SoftwareUpdateAvailable())
            {
                btnText = "Update";
            }
            else
            {
                btnText = "Check"; //The user may want to double check.
            }

            softwareUpdateBtn.gameObject.SetActive(btnActive);
            softwareUpdateBtn.interactable = btnClickable;
            SG_Util.SetButtonText(softwareUpdateBtn, btnText);
        }

        //Check for Branch changes
        if (branchDropDown != null)
        {
            branchDropDown.ClearOptions();
            string currentBranch = SC_IniVars.SenseComSoftwareBranch;

            bool branchesClickable = false;
            int currentValue = 0;

            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            if(!SC_VersionInfo.SuccesfullOnlineCheck || !SC_VersionInfo.BranchesDownloaded)
            {//1 temporary Branch Name
                // Before branches are available, the list holds only the stored branch, with
                // "main" shown as "Latest Stable", at index 0 and not clickable.
                string nameToDisplay = (currentBranch.Equals("main")) ? "Latest Stable" : currentBranch;
                options.Add(new Dropdown.OptionData(nameToDisplay));
            }
            else
            {
                branchesClickable = true;
                // -1 marks that the stored branch has not been found yet.
                currentValue = -1;
                //Get the Branches;
                string[] branches = SC_VersionInfo.GetBranches();
                for(int i=0; i<branches.Length; ++i)
                {//Get branch name; change main to Latest Stable, if we're on that branch, set the value accordingly
                    // Options are added in GetBranches order, so a dropdown index equals a branch
                    // index in BranchSelectionChanged.
                    string nameToDisplay = (branches[i].Equals("main")) ? "Latest Stable" : branches[i];
                    options.Add(new Dropdown.OptionData(nameToDisplay));
           
                    if (branches[i].Equals(currentBranch))
                        currentValue = i;
                }

                if(currentValue == -1)
                {//Current Branch does not exist online, must be removed or something.
                    // The unknown entry goes after the real branches. Branches {main, beta} with
                    // stored branch "dev" give Latest Stable, beta, (Unknown), with value 2 and
                    // the branch issue flag set.
                    currentValue = options.Count;
                    options.Add(new Dropdown.OptionData(SC_SettingsMenu.unknownName));
                    softwareBranchIssue = true;
                }
            }

            //Add the Options and refresh the UI
            branchDropDown.AddOptions(options);
            // Setting value can raise onValueChanged, and refreshingUI is still true at this
            // point.
            branchDropDown.value = currentValue;
            branchDropDown.interactable = branchesClickable;
        }

        //Branch text is white when it's all good; otherwise yellow
        if (swBranchText != null)
            swBranchText.color = (softwareBranchIssue) ? updatesColour : basicColour;


        // The bubble shows when an update is available or the branch has an issue.
        UpdateBubbleEnabled = SettingsBubbleShouldEnable;
        refreshingUI = false;
    }

    public override void SetState(bool opened, bool snap = false)
    {
        // The object is activated before the base class handles opening.
        if (opened)
            gameObject.SetActive(true);
        base.SetState(opened, snap);
    }

    protected override void FullyClosed()
    {
        base.FullyClosed();
        // Deactivates after the base close handling, pairing with the activation in SetState.
        gameObject.SetActive(false);
    }

    public void GoToSoftwareUpdate()
    {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.SoftwareUpdate);
    }

    protected override void SetupPanel()
    {
        base.SetupPanel();
        // With snap true, the slider jumps straight to the stored value without animating, and
        // this happens before the click handlers are attached.
        toggle_NovaAutoCal.SetValue(SC_IniVars.AutoCalibrate_Nova, true);
        toggle_NovaAutoCal.Clicked += Toggle_NovaAutoCal_Clicked;

        toggle_SerialConnections.SetValue(SC_IniVars.SerialConnectionsEnabled, true);
        toggle_SerialConnections.Clicked += Toggle_SerialConnections_Clicked;

        toggle_FirmwareBetaProgram.SetValue(SC_IniVars.UseFirmwareBetaReleases, true);
        toggle_FirmwareBetaProgram.Clicked += Toggle_FirmwareBetaProgram_Clicked;

        toggle_ExtendedCalibration.SetValue(SC_IniVars.UseExtendedCalibration, true);
        toggle_ExtendedCalibration.Clicked += Toggle_ExtendedCalibration_Clicked;

        branchDropDown.onValueChanged.AddListener(BranchSelectionChanged);

        if (softwareUpdateBtn != null)
            softwareUpdateBtn.onClick.AddListener(GoToSoftwareUpdate);

        // Runs after the listeners are attached; refreshingUI stops the dropdown listener from
        // acting during it.
        RefreshUIElements();
    }

    private void Toggle_ExtendedCalibration_Clicked(object source, SC_ClickableArea.SC_ClickEvent args)
    {
        // SC_UIToggle flips its value before passing the click on to its base class, so Value here
        // already holds the new setting.
        SC_IniVars.UseExtendedCalibration = toggle_ExtendedCalibration.Value;
    }

    private void Toggle_FirmwareBetaProgram_Clicked(object source, SC_ClickableArea.SC_ClickEvent args)
    {
        //Apply settings to actual menu.
        SC_IniVars.UseFirmwareBetaReleases = toggle_FirmwareBetaProgram.Value;
        // Stores the choice, starts a new firmware check, and after a short delay asks the main
        // logic to recheck.
        SC_FirmwareUpdates.CheckForUpdates();
        StartCoroutine(UpdateMainUI());
    }

    private void BranchSelectionChanged(int newValue)
    {
        // Ignores events raised by RefreshUIElements itself.
        if (refreshingUI)
            return;
        if (!SC_VersionInfo.BranchesDownloaded)
            return;

        string[] branches = SC_VersionInfo.GetBranches();
        // The bounds check rejects the appended "(Unknown)" entry, whose index equals
        // branches.Length.
        if(newValue > -1 && newValue < branches.Length)
        {
            SC_IniVars.SenseComSoftwareBranch = branches[newValue];
            RefreshUIElements();
        }
    }

    IEnumerator UpdateMainUI()
    {
        if(mainLogic != null)
        {
            // Waits half a second before asking mainLogic to recheck firmware versions; without
            // mainLogic nothing happens.
            yield return new WaitForSeconds(0.5f);
            mainLogic.RecheckFirmwareVersions();
        }
    }

    private void Toggle_SerialConnections_Clicked(object source, SC_ClickableArea.SC_ClickEvent args)
    {
        SC_IniVars.SerialConnectionsEnabled = toggle_SerialConnections.Value; //Not great; a getter could be better
        // Besides storing the setting, applies it to SGConnect at once.
        SGConnect.SetSerialConnectionsEnabled(toggle_SerialConnections.Value);
    }

    private void Toggle_NovaAutoCal_Clicked(object source, SC_ClickableArea.SC_ClickEvent args)
    {
        SC_IniVars.AutoCalibrate_Nova = toggle_NovaAutoCal.Value;
    }
}
