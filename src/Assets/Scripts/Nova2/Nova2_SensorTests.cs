using SG;
using SG.Util;
using SGCore;
using SGCore.Kinematics;
using SGCore.Nova;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step showing the Nova 2 normalized sensor values on sliders scaled to the glove's live
/// calibration range. A check mark appears once a sensor has moved enough, and every sample is
/// logged.
/// </summary>
public class Nova2_SensorTests : Nova2_TroubleshootingStep
{
    protected float minAbdVal;
    protected float maxAbdVal;
    protected float timer_abdStuck;

    /// <summary> Check if the Thumb Abd sensor is stuck, after we think it should have moved.</summary>
    protected float warnAbdAfter = 1.5f;
    /// <summary> A generalized form of how much our movement should be </summary>
    protected float abdMoveValue = NovaGlove.GetMinimalSensorMovement()[0];

    /// <summary> List of all the sliders </summary>
    public SC_SensorSlider[] sensorSliders = new SC_SensorSlider[0];

    /// <summary> Sensor info </summary>
    protected List<SensorLog> sensorData = new List<SensorLog>();
    /// <summary> Limit the amount of info we store </summary>
    protected static int maxSensorPoints = 10000;

    /// <summary> Invoked when we receive the first sensor event. We use this to check if everything works fine (but usually not yet at loading) </summary>
    private bool skipFirst = true;

    protected SGCore.Util.SensorNormalization sensorNormalizer;

    /// <summary> The UI text used to explain the proceeding steps </summary>
    public Text sensorInstructions;
    /// <summary> The explanation text for the test buss </summary>
    public string InstructionText { get { return (sensorInstructions != null ? sensorInstructions.text : ""); } set { if (sensorInstructions != null) { sensorInstructions.text = value; } } }
    protected string initialInstr = "";

    /// <summary> The button used to reset the calibration of this glove, so we can try and get min/max values out of it. </summary>
    public Button resetCalBtn;



    public override void SetSingleAssets(bool active)
    {
        base.SetSingleAssets(active);
        if (NovaLogic != null && NovaLogic.HandModel != null)
        {
            NovaLogic.HandModel.HandModelEnabled = active;
        }
    }

    public override void SetupTest(SC_TroubleShootLogic mainScript)
    {
        base.SetupTest(mainScript);
        // Titles follow the order of the normalized values, which is also the column order in
        // SensorHeader.
        if (sensorSliders.Length > 0) { sensorSliders[0].Title = "Thumb Abd"; }
        if (sensorSliders.Length > 1) { sensorSliders[1].Title = "Thumb Flex"; }
        if (sensorSliders.Length > 2) { sensorSliders[2].Title = "Index Prox"; }
        if (sensorSliders.Length > 3) { sensorSliders[3].Title = "Index Dist"; }
        if (sensorSliders.Length > 4) { sensorSliders[4].Title = "Middle Flex"; }
        if (sensorSliders.Length > 5) { sensorSliders[5].Title = "Ring Flex"; }
    }

    public override void OpenTest(HapticGlove device)
    {
        base.OpenTest(device);
        skipFirst = true;
        // Calibration restarts each time the test opens. The normalizer is fetched after the
        // reset, in the same order ResetCalibration uses.
        TestGlove.ResetCalibration();
        sensorNormalizer = TestGlove.GetSensorNormalizer();
        for (int i = 0; i < sensorSliders.Length; i++)
        {
            // Sliders show 0 on a 0..1 range with no check mark until data arrives.
            sensorSliders[i].UpdateSlider(0, 0, 1);
            sensorSliders[i].ShowCheckMark = false;
        }

        this.InstructionText = "This is the sensor output of your Nova Glove. " +
            "When calibrating, you must move each sensor a minimum amount. " +
            "When green check marks appear next to each sensor, you should be able to complete a calibration sequence.  " +
            "If a sensor value hardly changes when you move your fingers, this could indicate a hardware problem.";
        initialInstr = InstructionText;
    }

    public override void CloseTest()
    {
        base.CloseTest();
        TestGlove.StopHaptics();
    }

    public void UpdateSliders()
    {
        Nova2_SensorData data;
        if (TestGlove != null && TestGlove.GetSensorData(out data))
        {
            float[] normalizedValues = Nova2Glove.ToNormalizedValues(data);
            SensorLog newLog = new SensorLog(Time.timeSinceLevelLoad, normalizedValues);
            // Every sample is logged, including the first one that the sliders skip.
            AddDataPoint(newLog);

            // The first sample after opening is logged but not shown.
            if (skipFirst)
            {
                skipFirst = false;
                return;
            }

            for (int i = 0; i < normalizedValues.Length && i < sensorSliders.Length; i++)
            {
                int minValue = Mathf.RoundToInt(this.sensorNormalizer.GetMinValue(i));
                int maxValue = Mathf.RoundToInt(this.sensorNormalizer.GetMaxValue(i));
                // Compares rounded bounds. A range such as 10.2 to 10.4 rounds to 10 for both, so
                // that slider keeps its previous state, and no mapping over a zero-width range
                // happens.
                if (minValue != maxValue)
                {
                    // Maps the value into 0..1 within the calibration range, e.g. range 100..300
                    // and value 250 give 0.75. The label shows the rounded normalized value, not
                    // the fraction.
                    float sliderValue = SG_Util.Map(normalizedValues[i], sensorNormalizer.GetMinValue(i), sensorNormalizer.GetMaxValue(i), 0, 1);
                    sensorSliders[i].UpdateSlider(sliderValue, 0f, 1, Mathf.RoundToInt(normalizedValues[i]).ToString());
                    sensorSliders[i].ShowCheckMark = sensorNormalizer.MovedEnough(i);
                }
            }
        }
    }

    #region Data Logging

    /// <summary> Add a new SensorLog object to our data collection </summary>
    public void AddDataPoint(SensorLog data)
    {
        // Once 10000 samples are held, the oldest is dropped before each add.
        if(sensorData.Count == maxSensorPoints)
        {
            sensorData.RemoveAt(0);
        }
        sensorData.Add(data);
    }

    /// <summary> Serialize our sensor data list so we can lend it to others. </summary>
    public string CompileData(string delim = "\n")
    {
        if (sensorData.Count == 0)
        {
            return "No Sensor Data available :(";
        }
        string output = SensorLog.SensorHeader();
        for (int d = 0; d < sensorData.Count; d++)
        {
            output += delim + sensorData[d].Serialize();
        }
        return output;
    }

    /// <summary> The Sensor Data logger to save sensor information </summary>
    public class SensorLog
    {
        protected static string delim = "\t";

        protected float timeStamp;
        protected float[] rawData;

        public SensorLog(float tS, float[] sData)
        {
            timeStamp = tS;
            rawData = sData;
        }

        /// <summary>
        /// Same picking as in the DK1 step: z then y of vector 0, then y of vectors 1 to 3. Missing
        /// vectors give 0.
        /// </summary>
        public static float[] ExtractData(Vect3D[] vectors)
        {
            return new float[]{
                (vectors.Length > 0 ? vectors[0].z : 0),
                (vectors.Length > 0 ? vectors[0].y : 0),
                (vectors.Length > 1 ? vectors[1].y : 0),
                (vectors.Length > 2 ? vectors[2].y : 0),
                (vectors.Length > 3 ? vectors[3].y : 0)
            };
        }

        public static string SensorHeader()
        {
            return ("TimeStamp" + delim + "ThumbAbd" + delim + "ThumbFlex" + delim + "IndexProx" + delim + "IndexDist" + delim + "MiddleFlex" + delim + "RingFlex");
        }

        /// <summary> Serialize the data contained inside this SensorLog so we can pass it along and save it easily </summary>
        public string Serialize()
        {
            // Any '.' in the timestamp text becomes ','. The values are written with plain
            // ToString().
            string output = (this.timeStamp.ToString().Replace(".", ","));
            for (int i = 0; i< rawData.Length; i++)
            {
                output += delim + (rawData[i].ToString());
            }
            return output;
        }
    }
    #endregion

    public void ResetCalibration()
    {
        Debug.Log("Resetting Calibration");
        TestGlove.ResetCalibration();
        // Fetched again after the reset, as in OpenTest, so the sliders follow the cleared range.
        this.sensorNormalizer = TestGlove.GetSensorNormalizer();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Added here and removed in OnDisable, so enabling again does not add the listener twice.
        this.resetCalBtn.onClick.AddListener(this.ResetCalibration);
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        this.resetCalBtn.onClick.RemoveListener(this.ResetCalibration);
    }

    protected override void Update()
    {
        if(TestGlove != null)
        {
            UpdateSliders();
        }
    }
}
