/*
 * The closing step, which points the user to support. SetupTest writes the instructions. One
 * button opens the support web page; the other saves the troubleshooter's report to a log file and
 * shows it. The result text reports the saved path or a failure.
 */
using UnityEngine;
using UnityEngine.UI;
using SGCore.Nova;
using SG.Util;

public class NovaTS_FurtherReads : NovaTS_ValidateStep {

    public Text instructionTxt;
    public Text outputTxt;


    public Button websiteButton;
    public Button locateLogsButton;


    public string InstructionText
    {
        get { return instructionTxt == null ? "" : instructionTxt.text; }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }
    public string OutputText
    {
        get { return outputTxt == null ? "" : outputTxt.text; }
        set { if (outputTxt != null) { outputTxt.text = value; } }
    }

    protected override void SetupTest()
    {
        base.SetupTest();
        string instructions = "If you have encountered an issue, but were unable to resolve it with these instructions, you can contact our support staff through the website below. ";
        instructions += "When you contact ZenroZa support, any information you can provide helps. As such, we encourage you to attach a report of this session to your request. You can generate one by pressing the 'Generate Report' button below.";
        this.InstructionText = instructions;
        // Cleared at setup so that no earlier result is shown.
        this.OutputText = "";
    }

    public override void StartTest(NovaGlove novaGlove, SG.SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.websiteButton.onClick.AddListener(OpenWebsite);
        this.locateLogsButton.onClick.AddListener(CreateReport);
    }


    protected override void OnDisable()
    {
        base.OnDisable();
        this.websiteButton.onClick.RemoveListener(OpenWebsite);
        this.locateLogsButton.onClick.RemoveListener(CreateReport);
    }

    public void OpenWebsite()
    {
        Application.OpenURL("https://www.glove-vendor.example/support/");
    }

    public void CreateReport()
    {
        Debug.Log("Generate Report.");
        // Logs go into a Logs subfolder of the directory that SG_Util provides.
        string dir = SG_Util.ZenroZaDir + "Logs\\";
        // The name joins the device ID and a timestamp. The time part uses the HH-mm-ss form
        // because colons are not allowed in Windows file names.
        string filename = "TS-" + (testGlove.GetDeviceID()) + "-" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".log";
        // The report comes from the troubleshooter's GenerateReport, so it includes any lines the
        // logic class adds.
        if (FileIO.SaveTxtFile(dir, filename, this.troubleShooter.GenerateReport(), false))
        {
            this.OutputText = "Log saved as " + filename + " saved in " + dir;
            Debug.Log("Showing file!");
            // The file is shown only after a successful save, using the same dir and filename
            // joined into one path.
            SC_Util.ShowFile(System.IO.Path.Combine(dir, filename));
        }
        else
        {
            this.OutputText = "Something went wrong attempting to save your log. Please try again...";
        }

    }
}
