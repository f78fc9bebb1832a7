using UnityEngine;
using UnityEngine.UI;
using SGCore;
using SGCore.Util;

using System.Collections.Generic;
using System.IO;

public class TS_SubmitForm : MonoBehaviour, ITroubleshootStep
{
    [SerializeField]
    protected bool backgroundEnabled = true;

    [SerializeField]
    protected string testName = "";

    [SerializeField]
    protected string testTitle = "";

    protected bool init = true;
    protected bool activeTest = true;

    protected HapticGlove testDevice;

    public GameObject[] testAssets = new GameObject[0];

    protected SC_TroubleShootLogic mainLogic;

    public Text instructionTxt;
    public Text outputTxt;

    public Button websiteButton;
    public Button locateLogsButton;

    /// <summary> Main instruction text </summary>
    public string InstructionText
    {
        get { return instructionTxt != null ? instructionTxt.text : ""; }
        set { if (instructionTxt != null) instructionTxt.text = value; }
    }

    /// <summary> Output text </summary>
    public string OutputText
    {
        get { return outputTxt != null ? outputTxt.text : ""; }
        set { if (outputTxt != null) outputTxt.text = value; }
    }

    public Button sgDocsBtn;

    /// <summary> Called when activated. Make sure to listen for button clicks. </summary>
    protected virtual void OnEnable()
    {
        // Each handler added here is removed in OnDisable, so enabling the step repeatedly does
        // not stack duplicate click handlers.
        websiteButton.onClick.AddListener(OpenWebsite);
        locateLogsButton.onClick.AddListener(CreateReport);
        sgDocsBtn.onClick.AddListener(OpenTroubleshooting);
    }

    /// <summary> Called when de-activated. Make sure you stop listening for button clicks. </summary>
    protected virtual void OnDisable()
    {
        // Removing the same method groups that OnEnable added detaches exactly those handlers.
        websiteButton.onClick.RemoveListener(OpenWebsite);
        locateLogsButton.onClick.RemoveListener(CreateReport);
        sgDocsBtn.onClick.RemoveListener(OpenTroubleshooting);
    }

    public virtual void OpenWebsite()
    {
        Application.OpenURL("https://www.vendor.example/support/");
    }

    public virtual void OpenTroubleshooting()
    {
        Application.OpenURL("https://docs.vendor.example/trouble-shooting");
    }

    /// <summary> Lets a derived step add its own lines to the report. </summary>
    /// <param name="report"> The report up until now. Add to the end of this list.</param>
    protected virtual void AddToReport(ref List<string> report)
    {
    }

    /// <summary> Generates a report of all controls until now, saves it as a log file and shows it. </summary>
    public virtual void CreateReport()
    {
        Debug.Log("Generate Report.");
        // Relies on SetupTest having assigned mainLogic before the report button is pressed.
        List<string> finalReport = mainLogic.GenerateReport();
        // Derived steps append their lines after the main report. The list is passed by ref, so an
        // override may also replace it.
        this.AddToReport(ref finalReport);

        string saveDir = Path.Combine(FileIO.GetZenroZaFileDirectory(), "Logs");
        // Hyphens instead of colons in the time keep the name valid as a file name on Windows.
        string dt = System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
        // Relies on OpenTest having assigned testDevice. The device ID plus timestamp gives each
        // saved log its own name.
        string fileName = "TS-" + testDevice.GetDeviceID() + "-" + dt + ".log";
        if (SG.Util.FileIO.SaveTxtFile(saveDir, fileName, finalReport.ToArray(), false))
        {
            OutputText = "Log saved as " + fileName + " saved in " + saveDir;
            Debug.Log("Showing file!");
            // The file is shown only after it was saved.
            SC_Util.ShowFile(Path.Combine(saveDir, fileName));
        }
        else
        {
            OutputText = "Something went wrong attempting to save your log. Please try again...";
        }
    }

    /// <summary> Enables or disables this component. </summary>
    public virtual void SetEnabled(bool enabled)
    {
        base.enabled = enabled;
    }

    /// <summary> Sets up any listeners and links to the main script </summary>
    public virtual void SetupTest(SC_TroubleShootLogic mainScript)
    {
        // The assets are shown while the texts are set up, then hidden again, so the step starts
        // hidden until OpenTest shows them.
        SC_TroubleShootStep.SetAssets(testAssets, true);
        string info = "If you have encountered an issue, but were unable to resolve it with these instructions, you can contact our support staff through the website below. ";
        info += "When you contact Contoso support, any information you can provide helps. As such, we encourage you to attach a report of this session to your request. You can generate one by pressing the 'Generate Report' button below.";
        InstructionText = info;
        OutputText = "";

        mainLogic = mainScript;
        SC_TroubleShootStep.SetAssets(testAssets, false);
    }

    /// <summary> Sets up the test environment with the given device as the test device. </summary>
    public virtual void OpenTest(HapticGlove device)
    {
        // CreateReport uses this device for the log file name.
        testDevice = device;
        SC_TroubleShootStep.SetAssets(testAssets, true);
    }

    /// <summary> Called when the test is closed. Hides the test assets. </summary>
    public virtual void CloseTest()
    {
        SC_TroubleShootStep.SetAssets(testAssets, false);
    }

    /// <summary> Returns whether or not the test remains active in the background </summary>
    public virtual bool BackgroundEnabled() { return this.backgroundEnabled; }

    /// <summary> Returns the title of this test </summary>
    public virtual string GetTestTitle() { return this.testTitle; }

    /// <summary> Returns true if you want to add a unique entry to the report </summary>
    public virtual bool HasReportEntry() { return false; }
}
