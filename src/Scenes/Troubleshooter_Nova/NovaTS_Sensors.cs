using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SG;
using SG.Util;
using SGCore.Nova;

/// <summary> The "Sensor Data" page of the Nova troubleshooter: the glove's sensor values on sliders, logged for the report. </summary>
public class NovaTS_Sensors : NovaTS_ValidateStep
{
    /// <summary> One slider per sensor, in the order of NovaGlove.ToNormalizedValues. </summary>
    public SC_SensorSlider[] sensorSliders = new SC_SensorSlider[0];
    protected static string[] sensorNames = new string[] { "Thumb Abd", "Thumb Flex", "Index Flex", "Middle Flex", "Ring Flex" };

    public Text sensorInstructions;
    /// <summary> Button that the user can use to reset the calibration immediately. </summary>
    public Button resetCalBtn;

    /// <summary> Sensor data packets, of which up to maxSensorPoints are stored. </summary>
    protected List<Nova_SensorTests.SensorLog> sensorData = new List<Nova_SensorTests.SensorLog>();
    protected static int maxSensorPoints = 10000;

    protected SGCore.Util.SensorNormalization sensorNormalizer;
    /// <summary> Unity gives spurious sensor data just after initializing: to compensate, we skip the first packet. </summary>
    private bool skipFirst = true;

    public string InstructionText
    {
        get { return sensorInstructions == null ? "" : sensorInstructions.text; }
        set { if (sensorInstructions != null) { sensorInstructions.text = value; } }
    }

    public override string GetSubTitleText()
    {
        return "Sensor Data";
    }

    protected override void SetupTest()
    {
        base.SetupTest();
        for (int i = 0; i < sensorSliders.Length && i < sensorNames.Length; i++)
        {
            sensorSliders[i].Title = sensorNames[i];
        }
    }

    public override void StartTest(NovaGlove novaGlove, SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
        this.skipFirst = true;
        ResetCalibration();
        for (int i = 0; i < sensorSliders.Length; i++)
        {
            sensorSliders[i].UpdateSlider(0.0f, 0.0f, 1.0f);
            sensorSliders[i].ShowCheckMark = false;
        }
        this.InstructionText = "This is the sensor output of your Nova Glove. When calibrating, you must move each sensor a minimum amount. When green check marks appear next to each sensor, you should be able to complete a calibration sequence. If a sensor value hardly changes when you move your fingers, this could indicate a hardware problem.";
    }

    public override void CleanupTest()
    {
        base.CleanupTest();
        if (testGlove != null)
        {
            testGlove.StopHaptics();
        }
    }

    /// <summary> Log the latest sensor values and show them on the sliders. </summary>
    public void UpdateSliders()
    {
        Nova_SensorData rawData;
        if (testGlove.GetSensorData(out rawData))
        {
            float[] normalized = NovaGlove.ToNormalizedValues(rawData);
            AddDataPoint(new Nova_SensorTests.SensorLog(Time.timeSinceLevelLoad, normalized));
            if (skipFirst)
            {
                skipFirst = false;
                return;
            }
            for (int i = 0; i < normalized.Length && i < sensorSliders.Length; i++)
            {
                float min = sensorNormalizer.GetMinValue(i), max = sensorNormalizer.GetMaxValue(i);
                if (Mathf.RoundToInt(min) != Mathf.RoundToInt(max))
                {
                    sensorSliders[i].UpdateSlider(SG_Util.Map(normalized[i], min, max, 0.0f, 1.0f), 0.0f, 1.0f, Mathf.RoundToInt(normalized[i]).ToString());
                    sensorSliders[i].ShowCheckMark = sensorNormalizer.MovedEnough(i);
                }
            }
        }
    }

    /// <summary> Add a Log to our own, remove the first element if we've reached our maximum. </summary>
    public void AddDataPoint(Nova_SensorTests.SensorLog data)
    {
        if (sensorData.Count == maxSensorPoints)
        {
            sensorData.RemoveAt(0);
        }
        sensorData.Add(data);
    }

    /// <summary> Serialize all data in the SensorDataLog </summary>
    public string CompileData(string delim = "\n")
    {
        if (sensorData.Count == 0)
        {
            return "No Sensor Data available :(";
        }
        string ret = Nova_SensorTests.SensorLog.SensorHeader();
        for (int i = 0; i < sensorData.Count; i++)
        {
            ret += delim + sensorData[i].Serialize();
        }
        return ret;
    }

    /// <summary> Reset calibration when pressing the reset button </summary>
    public void ResetCalibration()
    {
        testGlove.ResetCalibration();
        sensorNormalizer = testGlove.GetSensorNormalizer();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        resetCalBtn.onClick.AddListener(ResetCalibration);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        resetCalBtn.onClick.RemoveListener(ResetCalibration);
    }

    private void Update()
    {
        if (testGlove != null)
        {
            UpdateSliders();
        }
    }
}
