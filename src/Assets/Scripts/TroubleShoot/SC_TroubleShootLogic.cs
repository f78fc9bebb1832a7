using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SGCore;

/// <summary> Runs a troubleshooter: finds the glove to test, then takes the user through its steps with next/previous buttons or the arrow keys. </summary>
public class SC_TroubleShootLogic : MonoBehaviour
{
    /// <summary> The steps of this troubleshooter, in order. Each one must be an ITroubleshootStep. </summary>
    public MonoBehaviour[] testScripts = new MonoBehaviour[0];
    protected List<ITroubleshootStep> steps = new List<ITroubleshootStep>();

    /// <summary> The glove we're troubleshooting. </summary>
    protected HapticGlove testDevice;
    /// <summary> Index of the currently opened step. -1 means none is open. </summary>
    protected int currentStep = -1;

    //check for gloves every hardwareCheckTime seconds
    protected static float hardwareCheckTime = 1.0f;
    protected float timer_checkForGlove;

    ///<summary> Title of the HUD that show's our glove's information</summary>
    public Text titleText;
    /// <summary> Next step button </summary>
    public Button nextBtn;
    /// <summary> Previous step button </summary>
    public Button prevBtn;
    /// <summary> Element in the background that prevents users from unintentionally interacting with non-UI objects. </summary>
    public GameObject backgroundElement;

    public KeyCode nextTestKey = KeyCode.RightArrow;
    public KeyCode prevTestKey = KeyCode.LeftArrow;

    //Title for the troubleshooting window
    public string Title
    {
        get { return (titleText != null ? titleText.text : ""); }
        set { if (titleText != null) { titleText.text = value; } }
    }

    /// <summary> Collects the steps and links them to this script. </summary>
    public virtual void SetupScripts()
    {
        steps.Clear();
        for (int i = 0; i < testScripts.Length; i++)
        {
            ITroubleshootStep step = testScripts[i] as ITroubleshootStep;
            if (step == null)
            {
                Debug.LogError("Script " + i + " is not a troubleshooting step!");
                continue;
            }
            step.SetupTest(this);
            step.SetEnabled(false);
            steps.Add(step);
        }
    }

    /// <summary> The glove that was passed from the main scene, if any. </summary>
    public virtual HapticGlove GetPreselectedGlove()
    {
        return SC_TroubleshootVars.GetTroubleshootingDevice() as HapticGlove;
    }

    /// <summary> Used to access the active haptic glove to perform tests on it. </summary>
    public virtual bool GetGlove(out HapticGlove glove)
    {
        return HapticGlove.GetGlove(out glove);
    }

    /// <summary> Sets the glove to troubleshoot. </summary>
    public virtual void SetTestGlove(HapticGlove glove)
    {
        this.testDevice = glove;
    }

    /// <summary> Opens the first step on the test device. </summary>
    protected virtual void StartTesting()
    {
        GoTo(0);
    }

    /// <summary> Closes the current step and opens another one. </summary>
    public void GoTo(int step)
    {
        if (step == currentStep || step < 0 || step >= steps.Count)
        {
            return;
        }
        if (currentStep > -1)
        {
            steps[currentStep].CloseTest();
            steps[currentStep].SetEnabled(false);
        }
        currentStep = step;
        steps[currentStep].SetEnabled(true);
        steps[currentStep].OpenTest(testDevice);
        backgroundElement.SetActive(steps[currentStep].BackgroundEnabled());
        EvaluateButtons();
        EvaluateTitle();
    }

    /// <summary> Go to the next troubleshooting step </summary>
    public void NextTest()
    {
        GoTo(currentStep + 1);
    }

    /// <summary> Go to the previous troubleshooting step </summary>
    public void PreviousTest()
    {
        GoTo(currentStep - 1);
    }

    /// <summary> Set the title from the device and the current step </summary>
    public void EvaluateTitle()
    {
        if (testDevice == null)
        {
            Title = "Scanning...";
            return;
        }
        string subTitle = currentStep > -1 ? steps[currentStep].GetTestTitle() : "";
        Title = testDevice.GetDeviceID() + (subTitle.Length > 0 ? ": " + subTitle : "");
    }

    /// <summary> Show the Prev or Next buttons only when there is a step to go to. </summary>
    public void EvaluateButtons()
    {
        prevBtn.gameObject.SetActive(currentStep > 0);
        nextBtn.gameObject.SetActive(currentStep > -1 && currentStep < steps.Count - 1);
    }

    /// <summary> Compile the data of this session: system info, the glove, then whatever the steps add. </summary>
    public virtual List<string> GenerateReport()
    {
        List<string> report = SC_Util.GenerateReportHeader();

        report.Add("");
        report.Add("Troubleshooting " + testDevice.GetDeviceID() + ": " + testDevice.GetDeviceType().ToString() + " connected via " + testDevice.GetConnectionType().ToString() + " at " + testDevice.GetAddress() + " running firmware v" + testDevice.FirmwareString());
        if (testDevice.HasBattery())
        {
            testDevice.GetBatteryLevel(out float rawLevel);
            report.Add("Battery Level (raw): " + rawLevel.ToString());
            report.Add("Battery Status: " + (testDevice.IsCharging() ? "Charging" : "Not Charging"));
        }
        report.Add("");

        for (int i = 0; i < steps.Count; i++)
        {
            if (steps[i].HasReportEntry() && steps[i] is SC_TroubleShootStep)
            {
                ((SC_TroubleShootStep)steps[i]).AddToReport(ref report);
            }
        }
        return report;
    }


    protected virtual void Start()
    {
        SetupScripts();
        prevBtn.onClick.AddListener(PreviousTest);
        nextBtn.onClick.AddListener(NextTest);

        HapticGlove preSelected = GetPreselectedGlove();
        if (preSelected != null)
        {
            Debug.Log("Found " + preSelected.ToString() + " from troubleshootVars.");
            SetTestGlove(preSelected);
            StartTesting();
        }
        else
        {
            Debug.LogWarning("No Troubleshooting glove available in memory. We'll have to try to connect to the first one we can find, then...");
            backgroundElement.SetActive(true);
            timer_checkForGlove = hardwareCheckTime;
            EvaluateTitle();
            EvaluateButtons();
        }
    }

    /// <summary> If we don't have a glove, occasionally check if one is available. Otherwise, check for quick-switching keys. </summary>
    protected virtual void Update()
    {
        if (testDevice == null)
        {
            timer_checkForGlove += Time.deltaTime;
            if (timer_checkForGlove >= hardwareCheckTime)
            {
                timer_checkForGlove = 0.0f;
                HapticGlove glove;
                if (GetGlove(out glove))
                {
                    Debug.Log("Found a glove after scanning; " + glove.ToString());
                    SetTestGlove(glove);
                    StartTesting();
                }
            }
        }
        else if (Input.GetKeyDown(nextTestKey))
        {
            NextTest();
        }
        else if (Input.GetKeyDown(prevTestKey))
        {
            PreviousTest();
        }
    }
}
