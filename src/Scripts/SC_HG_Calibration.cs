using SG;
using UnityEngine;
using UnityEngine.UI;
using SGCore;

public class SC_HG_Calibration : MonoBehaviour {
    /// <summary>
    /// Main logic script, which notifies us when the device status changes.
    /// </summary>
    public SC_MainLogic mainLogic;

    /// <summary>
    /// The button that is shown when a haptic glove that needs calibration is connected.
    /// </summary>
    public Button calibrationButton;


    /// <summary>
    /// Static variable keeping track of how many haptic gloves where connected in the previous frame.
    /// </summary>
    protected static int lastNovaAmount;

    public bool ButtonState
    {
        get {return calibrationButton.gameObject.activeSelf;}
        set {calibrationButton.gameObject.SetActive(value);}
    }

    /// <summary>
    /// Called when the glove button is pressed, calls the internal GoToCalibration(bool manual) with manual controls
    /// </summary>
    public void ManualCalibration()
    {
        GoToCalibration(true);
    }

    /// <summary>
    /// Goes to the Calibration Screen if the user chose to run it or if the Preferences.ini specifies it.
    /// </summary>
    public void GoToCalibration(bool manual)
    {
        // Re-counts first. If the glove was unplugged in the meantime the button is hidden and no
        // scene change happens.
        if (manual || SC_IniVars.AutoCalibrate_Nova)
        {
            UpdateCalLogic(true);
            if (ButtonState)
            {
                if (SC_IniVars.UseExtendedCalibration)
                {
                    SC_SceneControl.GoToScene(SC_SceneControl.SCScene.HG_ExtendedCalibration);
                }
                else
                {
                    SC_SceneControl.GoToScene(SC_SceneControl.SCScene.HG_Calibration);
                }
            }
            else
            {
                Debug.Log("Just disconnected as we pushed the button...");
            }
        }
    }


    public static void UpdateNovaCount()
    {
        int connectedGloves;
        int calGloves;
        CountHapticGloves(out connectedGloves, out calGloves);
        lastNovaAmount = calGloves;
    }

    /// <summary>
    /// Public method for updating the button state
    /// </summary>
    public void UpdateCalLogic()
    {
        UpdateCalLogic(false);
    }

    /// <summary>
    /// Counts every connected haptic glove. Only Nova and Nova 2 types also count as needing
    /// calibration.
    /// </summary>
    public static void CountHapticGloves(out int connectedGloves, out int glovesInNeedOfCalibration)
    {
        connectedGloves = 0;
        glovesInNeedOfCalibration = 0;
        HapticGlove[] nov = HapticGlove.GetHapticGloves(true);
        for (int n = 0; n < nov.Length; n++)
        {
            if (nov[n].IsConnected())
            {
                connectedGloves++;
                if (nov[n].GetDeviceType() == SGCore.DeviceType.SG_HapticGlove_Nova || nov[n].GetDeviceType() == SGCore.DeviceType.SG_HapticGlove_Nova_2)
                {
                    glovesInNeedOfCalibration++;
                }
            }
        }
    }

    /// <summary>
    /// Sets the button state to true if a Haptic Glove is connected
    /// </summary>
    public void UpdateCalLogic(bool buttonClick)
    {
        int connectedGloves;
        int glovesInNeedOfCalibration;
        CountHapticGloves(out connectedGloves, out glovesInNeedOfCalibration);

        ButtonState = glovesInNeedOfCalibration > 0;

        if (buttonClick)
        {
            // A manual start records the current count, so the next status change is not mistaken
            // for a new glove.
            lastNovaAmount = glovesInNeedOfCalibration;
        }
        else
        {
            // Only an increase in gloves needing calibration opens calibration automatically. A
            // drop or no change just records the new count.
            if (glovesInNeedOfCalibration > lastNovaAmount)
            {
                lastNovaAmount = glovesInNeedOfCalibration;
                GoToCalibration(false);
            }
            else
            {
                lastNovaAmount = glovesInNeedOfCalibration;
            }
        }
    }

    private void OnEnable()
    {
        mainLogic.DeviceStatusChanged.AddListener(UpdateCalLogic);
        calibrationButton.onClick.AddListener(ManualCalibration);
    }

    private void OnDisable()
    {
        mainLogic.DeviceStatusChanged.RemoveListener(UpdateCalLogic);
        calibrationButton.onClick.RemoveListener(ManualCalibration);
    }

    // Use this for initialization
    void Start()
    {
        ButtonState = false;
        // Recording the current count before the first check means gloves already connected at
        // start do not trigger automatic calibration.
        UpdateNovaCount();
        UpdateCalLogic();
    }
}
