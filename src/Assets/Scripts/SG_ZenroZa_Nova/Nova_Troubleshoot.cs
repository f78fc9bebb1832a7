using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SG;
using SGCore;
using SGCore.Nova;

/// <summary>
/// Runs the Nova troubleshooting steps, with one module per NovaTS_Step value below All. It uses
/// the glove passed from the main scene, or else polls for one every hardwareCheckTime seconds.
/// </summary>
public class Nova_Troubleshoot : MonoBehaviour {

    #region Troubleshooting Variables

    /// <summary> Enumerated value dictating what submodule is currently active. </summary>
    public enum NovaTS_Step: int { AwaitingInstr = 0, InitialInstr = 1, ConnectionSpeed = 2, SensorData = 3, ForceFeedback = 4, VibrotactileFeedback = 5, IMU = 6, FurtherResources = 7, All = 8 };


    //The glove which we will troubleshoot.
    protected NovaGlove troubleshootGlove;
    //Validation scripts we need to pass before we can show per-feedback instructions
    protected NovaTS_ValidateStep[] modules = new NovaTS_ValidateStep[0];


    /// <summary> bool to check wether we've checked the starting conditions </summary>
    protected bool init = true;


    //check for Nova gloves every hardwareCheckTime seconds
    protected static float hardwareCheckTime = 1.0f;
    /// <summary>
    /// Seconds since the last scan. Start sets it to hardwareCheckTime, so the first Update scans
    /// straight away.
    /// </summary>
    protected float timer_checkForNova;

    #endregion

    #region Unity UI Objects

    // Main Information Screen
    ///<summary> Title of the HUD that show's our glove's information</summary>
    public Text titleText;
    /// <summary> The text object that shows debug information. </summary>
    public Text debugText;

    /// <summary> Left Tracked Hand of the main menu hand. </summary>
    public SG_TrackedHand leftHand;
    /// <summary> Right Tracked Hand of the main menu hand. </summary>
    public SG_TrackedHand rightHand;
    /// <summary> Left or Right Tracked Hand that we are troubleshooting </summary>
    protected SG_TrackedHand activeHand;


    /// <summary> Next module button </summary>
    public Button nextBtn;
    /// <summary> Previous module button </summary>
    public Button prevBtn;
    /// <summary> Element in the background that has no function other than to prevent users from clicking the UI, unintentionally interacting with non-UI objects. </summary>
    public GameObject backgroundElement;

    /// <summary> The current submodule we are in. </summary>
    public NovaTS_Step currentStep = NovaTS_Step.AwaitingInstr;


    [Header("Individual Modules")]
    public NovaTS_ValidateStep connectionInstr;
    public NovaTS_ValidateStep initialInstr;
    public NovaTS_ConnectionCheck testStability;
    public NovaTS_Sensors sensorModule;
    public NovaTS_FFBTest ffbModule;
    public NovaTS_VibroTest vibroModule;
    public NovaTS_IMUTest imuModule;
    public NovaTS_FurtherReads finalPage;
    public NovaTS_BatteryTests batteryModule;
    public NovaTS_SpeedTest speedModule;


    #endregion

    //Title for the troubleshooting window
    public string Title {
        get { return (titleText != null ? titleText.text : ""); }
        set { if (titleText != null) { titleText.text = value; } }
    }

    //Debug Text: things besides the default. Errors, etc.
    public string DebugTxt {
        get { return (debugText != null ? debugText.text : ""); }
        set { if (debugText != null) { debugText.text = value; } }
    }



    /// <summary>  Get the Nova Glove that was passed from the main scene   </summary>
    /// <param name="device"> the Nova Glove that was passed from the main scene</param>
    /// <returns>true, if the main menu had a Nova device. </returns>
    protected bool GetFromMainScene(ref NovaGlove device) {
        SGDevice gloveFromMain = SC_TroubleshootVars.GetTroubleshootingDevice();
        // Only a NOVA device is cast. Any other device, or none, returns false and leaves the ref
        // argument unchanged.
        if (gloveFromMain != null && gloveFromMain.GetDeviceType() == SGCore.DeviceType.NOVA) {
            device = (NovaGlove)gloveFromMain;
            return true;
        }
        return false;
    }

    /// <summary>  Retrieve a Nova Glove from the lower-level API   </summary>
    /// <param name="device">holder variable for the retrieved glove</param>
    protected bool CheckForGlove(ref NovaGlove device) {
        // The return value is null-based. When no glove is found, device comes back null and this
        // returns false.
        NovaGlove.GetNovaGlove(out device);
        return (device != null);
    }

    /// <summary>  Assigns the UI of the current scene.   </summary>
    public void AssignGloveVariables() {
        Title = troubleshootGlove.GetDeviceID();
    }



    /// <summary> Un-pause the indicated module. </summary>
    /// <param name="step"></param>
    public void GoTo(NovaTS_Step step) {
        Debug.Log("Going from " + currentStep.ToString() + " to " + step.ToString());
        // Going to the step that is already active does nothing, so its module is not cleaned up
        // and restarted.
        if (step != currentStep) {
            Debug.Log(currentStep.ToString() + "->" + step.ToString());
            // The old step is cleaned up before currentStep changes, so the old module gets closed
            // rather than the new one.
            CleanupStep(currentStep);
            currentStep = step;
            StartStep(currentStep);
            EvaluateButtons();
            EvaluateTitle();
        }
    }


    /// <summary> Closes the indicated module's TestCanvas. </summary>
    /// <param name="step">The identifier for which module's logic to close.</param>
    public void CleanupStep(NovaTS_Step step) {
        int stepNum = (int)step;
        // Steps without a slot in modules are ignored, such as All, which equals modules.Length.
        if (stepNum > -1 && stepNum < modules.Length) {
            modules[stepNum].CleanupTest();
            modules[stepNum].enabled = false;
        }
    }

    /// <summary> Opens the indicated module's TestCanvas, passing along the current glove </summary>
    /// <param name="step">The identifier for which module's logic to open.</param>
    public void StartStep(NovaTS_Step step) {
        int stepNum = (int)step;
        if (stepNum > -1 && stepNum < modules.Length) {
            modules[stepNum].enabled = true;
            modules[stepNum].StartTest(troubleshootGlove, activeHand);
            // The background blocker follows whichever module has just started.
            backgroundElement.SetActive(modules[stepNum].BackgoundEnabled());
        }
    }


    /// <summary> Set the title according to the current troublehshooting logic </summary>
    public void EvaluateTitle() {
        // This indexes modules without a range check, so currentStep must be below All here.
        if (currentStep != NovaTS_Step.AwaitingInstr) {
            string subTitle = modules[(int)currentStep].GetSubTitleText();
            // A subtitle of "IMU" gives "<device ID>: IMU". An empty subtitle leaves only the
            // device ID.
            Title = troubleshootGlove.GetDeviceID() + ( subTitle.Length > 0 ? ": " + subTitle : "");
        } else {
            Title = "Scanning...";
        }
    }
    
    /// <summary> If we're not starting from zero, we might want to use Prev or Next buttons to navigate between the modules. </summary>
    public void EvaluateButtons() {
        // Prev is hidden on InitialInstr, the first real step, and Next on FurtherResources, the
        // last. Both are hidden while awaiting a glove.
        if (currentStep > NovaTS_Step.AwaitingInstr) {
            prevBtn.gameObject.SetActive(currentStep > NovaTS_Step.InitialInstr);
            nextBtn.gameObject.SetActive(currentStep < NovaTS_Step.FurtherResources);
        } else {
            prevBtn.gameObject.SetActive(false);
            nextBtn.gameObject.SetActive(false);
        }
    }

    /// <summary> Assign all the required variables to the submodules referenced in the Inspector. </summary>
    public void SetupTests() {
        for (int i = 0; i < modules.Length; i++) {
            if(modules[i] == null) {
                // Unassigned slots are only logged here. StartStep and CleanupStep index the same
                // slots later.
                Debug.LogError("Ït seems we have not assigned a module for step " + i + ": " + ((NovaTS_Step)i).ToString());
            } else {
                // Assets are shown during Setup. Afterwards only module 0 keeps them visible.
                modules[i].SetAssets(true);
                modules[i].Setup();
                // Toggling enabled on and then off runs the module's OnEnable and OnDisable once,
                // and leaves it disabled until StartStep.
                modules[i].enabled = true;
                modules[i].enabled = false;
                modules[i].SetAssets(i == 0 ? true: false);
                modules[i].troubleShooter = this;
            }
        }
    }


    #region Navigation

    /// <summary> Go to the next module/troubleshooting step </summary>
    public void NextTest() {
        // Stops at FurtherResources, so navigation never reaches All.
        if (currentStep < NovaTS_Step.FurtherResources) {
            GoTo(currentStep + 1);
        }
    }

    /// <summary> Go to the previous module/troubleshooting step </summary>
    public void PreviousTest() {
        // Stops at InitialInstr, so AwaitingInstr is never reached by going back.
        if (currentStep > NovaTS_Step.InitialInstr) {
            GoTo(currentStep -1);
        }
    }

    #endregion


    /// <summary> Compile all data gathered throughout the various troubleshooting modules. </summary>
    public string[] GenerateReport() {
        List<string> report = SC_Util.GenerateReportHeader();

        report.Add("");
        report.Add("Troubleshooting " + troubleshootGlove.GetDeviceID() + ": " +  troubleshootGlove.GetDeviceType().ToString() + " connected via " + troubleshootGlove.GetConnectionType().ToString() + " at " + troubleshootGlove.GetAddress() + " running firmware v" + troubleshootGlove.FirmwareString());
        report.Add("Serialized Values:");
        report.Add(troubleshootGlove.GetGloveModel().Serialize());


        bool isCharging = troubleshootGlove.IsCharging();
        // Raw battery value as the glove reports it, written unscaled.
        troubleshootGlove.GetBatteryLevel(out float rawLevel);
        report.Add("");
        report.Add("Battery Level (raw): " + rawLevel.ToString());
        report.Add("Battery Status: " + (isCharging ? "Charging" : "Not Charging"));

        report.Add("Avergage PPS Received: " + speedModule.AveragePPS().ToString() );
        report.Add("");
        report.Add(sensorModule.CompileData());

        return report.ToArray();
    }

    #region Unity Defaults

    private void Awake() {
        //set the window title
        Title = "Scanning...";

        //In case we fail to start from the main scene, this background will be needed 
        backgroundElement.SetActive(true);


        //Set our starting step back to the beginning, just in case.
        currentStep = NovaTS_Step.AwaitingInstr;

        // The array has All (8) slots, indexed by step. testStability and batteryModule have no
        // slot.
        modules = new NovaTS_ValidateStep[(int)NovaTS_Step.All];
        modules[(int)NovaTS_Step.AwaitingInstr] = this.connectionInstr;
        modules[(int)NovaTS_Step.InitialInstr] = this.initialInstr;
        modules[(int)NovaTS_Step.SensorData] = this.sensorModule;
        modules[(int)NovaTS_Step.ForceFeedback] = this.ffbModule;
        modules[(int)NovaTS_Step.VibrotactileFeedback] = this.vibroModule;
        modules[(int)NovaTS_Step.IMU] = this.imuModule;
        modules[(int)NovaTS_Step.FurtherResources] = this.finalPage;

        // The ConnectionSpeed slot holds speedModule.
        modules[(int)NovaTS_Step.ConnectionSpeed] = speedModule;
    }

    /// <summary> Start the troubleshooting logic: set all references for all submodules. Init variables, etc. </summary>
    void Start() {
        // Must run before any GoTo, so each module has troubleShooter set and Setup done before
        // StartTest.
        SetupTests();
        if (GetFromMainScene(ref troubleshootGlove)) { 
            Debug.Log("Found " + troubleshootGlove.ToString() + " from troubleshootVars. Let's goooo");
            activeHand = troubleshootGlove.IsRight() ? rightHand : leftHand;
            // init stays true, so the first Update still runs AssignGloveVariables. Its GoTo then
            // returns early because the step already matches.
            GoTo(NovaTS_Step.InitialInstr);
        } else {
            Debug.LogWarning("No Troubleshooting glove available in memory. We'll have to try to connect to the first one we can find, then...");
            timer_checkForNova = Nova_Troubleshoot.hardwareCheckTime;
        }

        //Connect Input functions to the UI's next/previous buttons
        prevBtn.onClick.AddListener(PreviousTest);
        nextBtn.onClick.AddListener(NextTest);

        EvaluateButtons();
    }

    /// <summary>    If we don't have a Nova Glove, occasionally check if one is available.    </summary>
    void Update() {
        //if we don't have a glove, check if one is available. If we do, start the troubleshooting process...
        if (troubleshootGlove == null) {
            if(timer_checkForNova <= Nova_Troubleshoot.hardwareCheckTime) {
                timer_checkForNova += Time.deltaTime;
                if(timer_checkForNova >= Nova_Troubleshoot.hardwareCheckTime) {
                    // Reset before scanning, so the next scan comes one interval later whether or
                    // not a glove was found.
                    timer_checkForNova = 0.0f;
                    CheckForGlove(ref troubleshootGlove);
                    if (troubleshootGlove != null) { 
                        Debug.Log("Found a Nova after scanning; " +  troubleshootGlove.ToString());
                    }
                }
            }
        } else {
            //when we first detect the glove, we can start the troubleshooting process.
            if (init) {
                // Cleared first so this start-up branch runs only once.
                init = false;
                AssignGloveVariables();
                activeHand = troubleshootGlove.IsRight() ? rightHand : leftHand;
                GoTo(NovaTS_Step.InitialInstr);
            }

            //quick-switching between modules
            if (Input.GetKeyDown(nextTestKey)) {
                NextTest();
            } else if (Input.GetKeyDown(prevTestKey)) {
                PreviousTest();
            }
        }
    }


    public KeyCode nextTestKey = KeyCode.RightArrow;
    public KeyCode prevTestKey = KeyCode.LeftArrow;

    #endregion


}
