using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SG;
using SG.Util;
using SGCore.Nova;

/// <summary>
/// Shows each sensor's normalized value on a slider and keeps a log of up to maxSensorPoints
/// packets. Warns when every flex sensor has moved enough but thumb abduction has not.
/// </summary>
public class Nova_SensorTests : Nova_TroubleShootStep_v2 {

    /// <summary> class containing one packet of data that we can use for plotting. </summary>
    public class SensorLog {

        /// <summary>
        /// Tab separates the columns of the header and of each serialized row.
        /// </summary>
        protected static string delim = "\t";

        protected float timeStamp;
        protected float[] rawData;
        public SensorLog(float tS, float[] sData) {
            this.timeStamp = tS;
            this.rawData = sData;
        }

        /// <summary> Extracts raw (normalized) values from the Nova_SensorData vectors. </summary>
        public static float[] ExtractData(SGCore.Kinematics.Vect3D[] vectors) {
            // Always returns 5 values, in SensorHeader's column order: abduction from
            // vectors[0].z, then flexion from the y of vectors 0 to 3. Missing vectors give 0.
            return new float[] { (vectors.Length > 0 ? vectors[0].z: 0f),
                             (vectors.Length > 0 ? vectors[0].y: 0f),
                             (vectors.Length > 1 ? vectors[1].y: 0f),
                             (vectors.Length > 2 ? vectors[2].y: 0f),
                             (vectors.Length > 3 ? vectors[3].y: 0f),
                            };
        }

        /// <summary> Compile a header for when we serialize these values. </summary>
        public static string SensorHeader() {
            // Column order must match the order of the values in rawData.
            return "TimeStamp" + delim + "ThumbAbd" + delim + "ThumbFlex" + delim + "IndexFlex" + delim + "MiddleFlex" + delim + "RingFlex";
        }

        #region Serialization

        /// <summary> Convert these values into a string to be used in a file. </summary>
        public string Serialize() {
            // A decimal point in the timestamp becomes a comma, so 12.5 is written "12,5". The
            // values after it use ToString unchanged.
            string ret = this.timeStamp.ToString().Replace(".", ",");
            for (int i = 0; i < rawData.Length; i++) {
                ret += delim + this.rawData[i].ToString();
            }
            return ret;
        }

        #endregion
    }


    #region Unity UI variables


    /// <summary> Elements that use SensorSliders to display sensor values taken from the Nova_SensorData packets. </summary>
    public SC_SensorSlider[] sensorSliders = new SC_SensorSlider[0];


    /// <summary> Text shown underneath the sensor display, informing users what to expect and how to check whether sensors work. </summary>
    public Text sensorInstructions;
    /// <summary>Reference to the text to show in the sensorInstructions text object </summary>
    public string InstructionText {
        get { return (sensorInstructions != null ? sensorInstructions.text : ""); }
        set { if (sensorInstructions != null) { sensorInstructions.text = value; } }
    }

    /// <summary> Button that the user can use to reset the calibration immediately. </summary>
    public Button resetCalBtn;
    #endregion


    #region Variables


    /// <summary> List of sensor data packets which are converted into SensorLog objects, of which up to maxSensorPoints are stored. </summary>
    protected List<SensorLog> sensorData = new List<SensorLog>();
    /// <summary> Unity gives spurious sensor data just after initializing: to compensate, we skip the first packet. </summary>
    private bool skipFirst = true;

    #endregion

    #region Abd Variables

    /// <summary>
    /// Seconds of qualifying frames before the abduction warning appears.
    /// </summary>
    protected float warnAbdAfter = 1.5f;
    protected float minAbdVal;
    protected float maxAbdVal;
    /// <summary>
    /// First entry of the minimal sensor movements. Here it is only printed in the warning log.
    /// </summary>
    protected float abdMoveValue = NovaGlove.GetMinimalSensorMovement()[0];
    protected float timer_abdStuck;

    /// <summary>
    /// Order matters. States below abd_warning let the stuck timer run. SetAbdValid only raises
    /// states below abd_valid, so abd_Dismissed is never lowered.
    /// </summary>
    protected const int abd_firstCheck = -2; //check later
    protected const int abd_unknown = -1; //..
    protected const int abd_warning = 0; //show warning
    protected const int abd_valid = 1; //don't show warning
    protected const int abd_Dismissed = 2; //user dismissed warning.
    protected int abdState = abd_firstCheck;


    /// <summary> If the user apparently hasn't moved their thumb enough, we show a helpful image against such a scenario. </summary>
    public Image abdWarningLabel;
    public Sprite rightAbdImage;
    public Sprite leftAbdImage;

    #endregion

    protected string initialInstr = "";


    /// <summary>
    /// Once the log holds this many entries, the oldest is dropped for each new one.
    /// </summary>
    protected static int maxSensorPoints = 10000;

    protected SGCore.Util.SensorNormalization sensorNormalizer;


    #region Functions

    public override void SetSingleAssets(bool active) {
        base.SetSingleAssets(active);
        if(this.abdWarningLabel != null) {
            this.abdWarningLabel.gameObject.SetActive(active);
        }
        // NovaLogic is null until SetupTest has run.
        if(NovaLogic != null && NovaLogic.HandModel != null) {
            NovaLogic.HandModel.HandModelEnabled = active;
        }
    }


    /// <summary> Assign the script reference for this step and name the sensor sliders. </summary>
    /// <param name="mainScript"> The troubleshooting logic that runs this step </param>
    public override void SetupTest(SC_TroubleShootLogic mainScript) {
        // Slider titles follow the index order of the normalized values and the log header.
        base.SetupTest(mainScript);

        if(sensorSliders.Length > 0) {
            sensorSliders[0].Title = "Thumb Abd";
        }
        if (sensorSliders.Length > 1) {
            sensorSliders[1].Title = "Thumb Flex";
        }
        if (sensorSliders.Length > 2) {
            sensorSliders[2].Title = "Index Flex";
        }
        if (sensorSliders.Length > 3) {
            sensorSliders[3].Title = "Middle Flex";
        }
        if (sensorSliders.Length > 4) {
            sensorSliders[4].Title = "Ring Flex";
        }
    }

    /// <summary> Reset the glove's calibration, the abduction checks and the sliders, and show the initial instructions. </summary>
    public override void OpenTest(SGCore.HapticGlove device) {
        base.OpenTest(device);

        // Reset on every open, so each session skips its own first packet.
        this.skipFirst = true; // Unity floating point errors spam -1f,0f at the start of the first full second

        // Calibration is reset before the normalizer is fetched, so the normalizer reflects the
        // fresh calibration.
        this.TestGlove.ResetCalibration();
        this.sensorNormalizer = this.TestGlove.GetSensorNormalizer();

        if (this.abdWarningLabel != null) { this.abdWarningLabel.gameObject.SetActive(false); }
        this.ResetAbdChecks();
        // Overrides the abd_firstCheck set just above. Both are below abd_warning, so the stuck
        // timer can run either way.
        this.abdState = Nova_SensorTests.abd_unknown;
        for (int i = 0; i < sensorSliders.Length; i++) {
            sensorSliders[i].UpdateSlider(0.0f, 0, 1.0f);
            sensorSliders[i].ShowCheckMark = false;
        }

        this.InstructionText = "This is the sensor output of your Nova Glove. When calibrating, you must move each sensor a minimum amount. When green check marks appear next to each sensor, you should be able to complete a calibration sequence.  If a sensor value hardly changes when you move your fingers, this could indicate a hardware problem.";
        // Saved so SetAbdValid can restore it after the warning text replaces it.
        this.initialInstr = this.InstructionText;

    }


    /// <summary> called when switching to a different subModule/Test window. </summary>
    public override void CloseTest() {
        base.CloseTest();
        this.TestGlove.StopHaptics();

    }



    // Continuously update screen when active...
    public void UpdateSliders() {
        if (this.TestGlove != null && this.TestGlove.GetSensorData(out Nova_SensorData rawData)) {

            float[] normalized = NovaGlove.ToNormalizedValues(rawData);
            SensorLog sL = new SensorLog( Time.timeSinceLevelLoad, normalized );
            // Every packet is logged, including the one skipped below.
            this.AddDataPoint(sL);

            if (skipFirst) { //Unity floating point spam
                skipFirst = false;
            } else {

                bool allGreenExceptAbd = true;

                for (int i = 0; i < normalized.Length && i < sensorSliders.Length; i++) {

                    // Ranges are compared after rounding. A min of 0.2 and a max of 0.4 both round
                    // to 0, so the slider and check mark keep their previous state.
                    int minNormal = Mathf.RoundToInt( sensorNormalizer.GetMinValue(i) );
                    int maxNormal = Mathf.RoundToInt( sensorNormalizer.GetMaxValue(i) );
                    if (minNormal != maxNormal) { //only update if the original hasn't already happened
                        float normalizedValue = SG_Util.Map(normalized[i], sensorNormalizer.GetMinValue(i), sensorNormalizer.GetMaxValue(i), 0.0f, 1.0f);
                        // The slider label shows the rounded raw value, not the mapped 0 to 1
                        // value.
                        sensorSliders[i].UpdateSlider(normalizedValue, 0.0f, 1.0f, Mathf.RoundToInt( normalized[i] ).ToString() );
                        sensorSliders[i].ShowCheckMark = sensorNormalizer.MovedEnough(i);
                    }


                    // Sensor 0 is thumb abduction. Its check mark marks it valid and is kept out
                    // of allGreenExceptAbd.
                    if (i == 0) {
                        //first sensor.
                        if (sensorSliders[i].ShowCheckMark) {
                            //SensorAppearsValid
                            SetAbdValid();
                        }
                        
                    } else {
                        if (sensorSliders[i].ShowCheckMark == false) {
                            allGreenExceptAbd = false;
                        }
                    }
                }

                //all other sensors pass their checks, but the abduction sensor has not moved enough yet
                if (allGreenExceptAbd && sensorNormalizer.MovedEnough(0) == false && this.abdState < Nova_SensorTests.abd_warning ) {

                    // Adds time only on frames where the condition holds. It is never reset here,
                    // so interrupted stretches add up toward warnAbdAfter.
                    this.timer_abdStuck += Time.deltaTime;
                    if (this.timer_abdStuck >= this.warnAbdAfter) {
                        this.ShowAbdWarning();
                    }
                }

            }
        }
    }

    /// <summary> Marks the Abduction Sensor as valid, hiding the warning and restoring the initial instructions. </summary>
    public void SetAbdValid() {
        // Only acts on the first call. Repeated calls don't overwrite the instructions, and a
        // dismissed state stays dismissed.
        if (this.abdState < Nova_SensorTests.abd_valid) {
            this.abdState = Nova_SensorTests.abd_valid;
            Debug.Log("Abduction Valid. Yay!");
            if (this.abdWarningLabel != null) { this.abdWarningLabel.gameObject.SetActive(false); }
            this.InstructionText = this.initialInstr;
        }
    }

    /// <summary> If the Abduction Sensor is not registering movement the way we expect, we show a helpful picture of the mount displayed backwards (image) </summary>
    public void ShowAbdWarning() {
        // Reaching abd_warning ends the timer condition in UpdateSliders, so the warning is shown
        // only once.
        this.abdState = Nova_SensorTests.abd_warning;
        Debug.Log("Abduction range < " + this.abdMoveValue + " for " + this.warnAbdAfter + "s. Showing warning!");
        this.InstructionText = "You thumb abduction sensor might be stuck... Try moving your thumb in a circular motion. If that doesn't work, the cable might be stuck under the Tracker Mount (see image).";
        if (this.abdWarningLabel != null) { 
            // Uses the image for the glove's handedness, and the left image when there is no
            // glove.
            this.abdWarningLabel.sprite = TestGlove != null && this.TestGlove.IsRight() ? rightAbdImage : leftAbdImage;
            this.abdWarningLabel.gameObject.SetActive(true);
        }
    }

    /// <summary> Called when the user dismisses the abduction warning label. </summary>
    public void DismissWarning() {
        Debug.Log("User dismissed warning label");
        // SetAbdValid runs first to hide the label and restore the text. The state is then raised
        // to abd_Dismissed.
        this.SetAbdValid();
        this.abdState = Nova_SensorTests.abd_Dismissed;
    }


    /// <summary> Add a Log to our own, remove the first element if we've reached our maximum. </summary>
    public void AddDataPoint(SensorLog data) {
        // Checks for equality because each call adds exactly one entry, so the count never goes
        // past the cap.
        if (this.sensorData.Count == Nova_SensorTests.maxSensorPoints) {
            this.sensorData.RemoveAt(0);
        }
        this.sensorData.Add(data);
    }

    /// <summary>  Serialize all data in the SensorDataLog   </summary>
    public string CompileData(string delim = "\n") {
        // An empty log returns this message instead of a header with no rows.
        if (this.sensorData.Count == 0) {
            return "No Sensor Data available :(";
        }
        string ret = SensorLog.SensorHeader();
        for (int i = 0; i < this.sensorData.Count; i++) {
            ret += delim + this.sensorData[i].Serialize();
        }
        return ret;
    }



    #region Calibration Button

    /// <summary> Reset calibration when pressing the reset button </summary>
    public void ResetCalibration() {
        Debug.Log("Resetting Calibration");
        this.TestGlove.ResetCalibration();
        this.sensorNormalizer = this.TestGlove.GetSensorNormalizer();
        // Abduction checks restart from abd_firstCheck along with the new calibration.
        this.ResetAbdChecks();
    }

    public void ResetAbdChecks() {
        this.abdState = abd_firstCheck;
        timer_abdStuck = 0.0f;
    }

    #endregion

    #endregion

    #region Unity defaults

    /// <summary> reset calibration button </summary>
    protected override void OnEnable() {
        base.OnEnable();
        // The listener is added on enable and removed on disable, so the enable and disable
        // toggling in setup leaves no duplicate.
        this.resetCalBtn.onClick.AddListener(this.ResetCalibration);
    }

    protected override void OnDisable() {
        base.OnDisable();
        this.resetCalBtn.onClick.RemoveListener(this.ResetCalibration);
    }

    /// <summary>    Update the sliders while a glove is assigned.  </summary>
    protected override void Update() {
        if (TestGlove != null) {
            this.UpdateSliders();
        }
    }
    #endregion




}
