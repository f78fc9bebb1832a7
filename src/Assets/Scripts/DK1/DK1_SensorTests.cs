using SG;
using SG.Util;
using SGCore;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Troubleshooting step that shows the ZenroZa sensor angles, one row per finger, and keeps a
/// bounded log of samples that can be written out as tab-separated text.
/// </summary>
public class DK1_SensorTests : DK1_TroubleShootStep_v2
{
    /// <summary> The amount of sensors to test, duh </summary>
    public DK1TS_SensorRow[] sensorVisuals = new DK1TS_SensorRow[0];

    /// <summary> Sensor info </summary>
    protected List<SensorLog> sensorData = new List<SensorLog>();
    /// <summary> Limit the amount of info we store </summary>
    protected static int maxSensorPoints = 10000;

    /// <summary> The UI text used to explain the proceeding steps </summary>
    public Text sensorInstructions;
    /// <summary> The explanation text for the test buss </summary>
    public string InstructionText { get { return (sensorInstructions != null ? sensorInstructions.text : ""); } set { if (sensorInstructions != null) { sensorInstructions.text = value; } } }
   

    public override void SetupTest(SC_TroubleShootLogic mainScript)
    {
        base.SetupTest(mainScript);
        for (int s = 0; s < sensorVisuals.Length; s++)
        {
            // The row index is used as a Finger value, so row 0 takes the name of Finger value 0,
            // and so on. A row past the enum's defined values gets its number as its title.
            sensorVisuals[s].TitleText = ((Finger)s).ToString();
        }
    }

    public override void OpenTest(HapticGlove device)
    {
        base.OpenTest(device);
        InstructionText = "This is the sensor output of your ZenroZa. " +
            "When calibrating, you must move each sensor a minimum amount. " +
            "If a sensor value hardly changes when you move your fingers, this could indicate a hardware problem.";
        // The model was picked by DK1_TroubleShoot_v2.StartTesting. It is shown only while this
        // test is open and is hidden again in CloseTest.
        DK1Logic.GloveModel.gameObject.SetActive(true);
    }

    public void UpdateSliders()
    {
        SGCore.SG.SG_SensorData value;
        if (TestGlove != null && TestGlove.GetSensorData(out value))
        {
            // Both lengths bound the loop, so extra rows or extra sensor groups are ignored.
            for (int s = 0; s < this.sensorVisuals.Length && s < value.SensorAngles.Length; s++)
            {
                for (int sI = 0; sI < value.SensorAngles[s].Length; sI++)
                {
                    // Angles arrive in radians and the rows show degrees, e.g. 1.5708 rad shows as
                    // 90.
                    sensorVisuals[s].SetValue(sI, (value.SensorAngles[s][sI] * Mathf.Rad2Deg), false);
                }
            }
        }
    }
    #region Data Logging

    /// <summary> Add a new SensorLog object to our data collection </summary>
    public void AddDataPoint(SensorLog data)
    {
        // Once maxSensorPoints (10000) samples are held, the oldest is dropped before each add.
        // The list then holds only the most recent window.
        if (sensorData.Count == maxSensorPoints)
        {
            sensorData.RemoveAt(0);
        }
        sensorData.Add(data);
    }

    /// <summary> Serialize our sensor data list so we can lend it to others. </summary>
    public string CompileData(string delim = "\n")
    {
        // With no samples, a message is returned instead of a bare header.
        if (sensorData.Count == 0)
        {
            return "No Sensor Data available :(";
        }
        // The header comes first, then one line per sample, oldest first, joined by delim.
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
        /// Picks five values: z then y of vector 0, then y of vectors 1 to 3. These match the five
        /// columns after TimeStamp in SensorHeader. A vector missing from a short array gives 0.
        /// </summary>
        public static float[] ExtractData(Vector3[] vectors)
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
            return ("TimeStamp" + delim + "ThumbAbd" + delim + "ThumbFlex" + delim + "IndexFlex" + delim + "MiddleFlex" + delim + "RingFlex");
        }

        /// <summary> Serialize the data contained inside this SensorLog so we can pass it along and save it easily </summary>
        public string Serialize()
        {
            // Any '.' in the timestamp text becomes ','. The sensor values are written with plain
            // ToString().
            string output = (this.timeStamp.ToString().Replace(".", ","));
            for (int i = 0; i < rawData.Length; i++)
            {
                output += delim + (rawData[i].ToString());
            }
            return output;
        }
    }
    #endregion

    public override void CloseTest()
    {
        base.CloseTest();
        // Relies on OpenTest having assigned TestGlove.
        TestGlove.StopHaptics();
        DK1Logic.GloveModel.gameObject.SetActive(false);
    }


    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void Update()
    {
        // Sliders refresh every frame, but only after OpenTest has assigned a glove.
        if (TestGlove != null)
        {
            UpdateSliders();
        }
    }
}
