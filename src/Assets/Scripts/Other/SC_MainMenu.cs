/*
 * Drives the main-menu screen: a sliding menu panel opened by a button, a nested settings panel
 * with a highlight, a full-screen dismiss area, and buttons that switch scenes. Closing the menu
 * always closes settings too, and the back key closes settings first and the menu after. At start
 * it wires listeners, snaps everything closed and refreshes the update bubble, re-running that
 * refresh whenever the online version check reports a status change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SG;

public class SC_MainMenu : MonoBehaviour
{
    public Button menuButton;
    public SC_MovePanel mainMenuExp;
    public SC_ClickableArea mmDismiss;

    public SC_SettingsMenu settingsPanel;
    public Button settingsButton;
    public GameObject settingsHL;

    public Button connectionsButton;

    public Button blePairButton;

    [SerializeField]
    private GameObject updatesBubbleElement;

    public KeyCode backKey = KeyCode.Escape;

    /// <summary>
    /// Reads false and ignores writes when no bubble object is assigned.
    /// </summary>
    public bool UpdateBubbleEnabled
    {
        get
        {
            if (updatesBubbleElement != null)
            {
                return updatesBubbleElement.activeSelf;
            }
            return false;
        }
        set
        {
            if (updatesBubbleElement != null)
            {
                updatesBubbleElement.SetActive(value);
            }
        }
    }

    public bool SettingsBubbleShouldEnable
    {
        get
        {
            return settingsPanel != null ? settingsPanel.SettingsBubbleShouldEnable : false;
        }
    }

    public void ConnectionButtonClicked()
    {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.Troubleshoot_SenseCom);
    }

    private void MmDismiss_Clicked(object source, SC_ClickableArea.SC_ClickEvent args)
    {
        SetMainMenu(false, false);
    }

    public void SetMainMenu(bool expanded, bool snap)
    {
        mainMenuExp.SetState(expanded, snap);
        // Closing the menu snaps settings shut immediately rather than animating them.
        if (expanded == false) //also close the settings.
        {
            SetSettingsPanel(false, true);
        }

        // The dismiss area is active only while the menu is expanded, so clicks outside the menu
        // close it through MmDismiss_Clicked.
        if (mmDismiss)
        {
            mmDismiss.gameObject.SetActive(expanded);
        }
    }

    public void SetSettingsPanel(bool open, bool snap)
    {
        if (settingsPanel != null) { settingsPanel.SetState(open, snap); }
        // The highlight follows the requested state even when no settings panel is assigned.
        settingsHL.SetActive(open);
    }

    public void ToggleMainMenu()
    {
        SetMainMenu(!mainMenuExp.IsOpened, false);

        if (mmDismiss)
        {
            mmDismiss.gameObject.SetActive(mainMenuExp.IsOpened);
        }
    }

    public void ToggleSettings()
    {
        if (settingsPanel != null) { SetSettingsPanel(!settingsPanel.IsOpened, false); }
    }

    public void CloseSettings()
    {
        SetSettingsPanel(false, false);
    }

    /// <summary>
    /// Undoes only the innermost open layer: settings if open, otherwise the menu; with both closed
    /// it does nothing.
    /// </summary>
    protected void GoBackOneStep()
    {
        if(settingsPanel != null && settingsPanel.IsOpened)
        {
            SetSettingsPanel(false, false);
        }
        else if (mainMenuExp.IsOpened)
        {
            SetMainMenu(false, false);
        }
    }

    /// <summary>
    /// Needs menuButton, mainMenuExp, mmDismiss, connectionsButton and settingsHL assigned;
    /// settingsButton and the panel's close button are wired only when a settings panel exists.
    /// </summary>
    protected void SetupMM()
    {
        mainMenuExp.gameObject.SetActive(true);
        menuButton.onClick.AddListener(ToggleMainMenu);
        mainMenuExp.Setup();
        SetMainMenu(false, true);
        mmDismiss.Clicked += MmDismiss_Clicked;

        connectionsButton.onClick.AddListener(ConnectionButtonClicked);

        settingsHL.SetActive(false);
        if (settingsPanel != null)
        {
            settingsButton.onClick.AddListener(ToggleSettings);
            settingsPanel.closeSettingsBtn.onClick.AddListener(CloseSettings);
        }
    }

    private void BlePairButtonClicked()
    {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.BLEPairing);
    }

    /// <summary>
    /// Added on enable and removed on disable, so repeated enable cycles do not stack duplicate
    /// handlers.
    /// </summary>
    void OnEnable()
    {
        if(blePairButton!=null)
            blePairButton.onClick.AddListener(BlePairButtonClicked);
    }

    void OnDisable()
    {
        if (blePairButton != null)
            blePairButton.onClick.RemoveListener(BlePairButtonClicked);

    }

    private void RefreshUI()
    {
        if (settingsPanel != null)
        {
            settingsPanel.RefreshUIElements();
        }
        // The updates bubble mirrors what the settings panel reports, read after that panel has
        // refreshed its elements.
        UpdateBubbleEnabled = SettingsBubbleShouldEnable;
    }

    // Start is called before the first frame update
    void Start()
    {
        SetupMM();
        SetMainMenu(false, true);

        RefreshUI();
        // Only a menu started before the session's online check subscribes and starts it; later
        // ones refresh once without subscribing.
        if (!SC_VersionInfo.CheckedOnlineThisSession)
        {
            SC_VersionInfo.StatusChanged.AddListener(RefreshUI);
            SC_VersionInfo.CheckForSoftwareReleases();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(backKey))
        {
            GoBackOneStep();
        }
    }
}
