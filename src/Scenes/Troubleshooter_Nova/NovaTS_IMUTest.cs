using System;
using UnityEngine;
using UnityEngine.UI;
using SG;
using SG.Util;
using SGCore.Kinematics;
using SGCore.Nova;

/// <summary> The "IMU" page of the Nova troubleshooter: shows the glove's wrist rotation, raw and re-aligned to a zero rotation. </summary>
public class NovaTS_IMUTest : NovaTS_ValidateStep
{
    /// <summary> The hotkey we use to re-calibrate the IMU. </summary>
    public KeyCode calibrHotkey = KeyCode.Space;

    public Text instructionTxt;
    /// <summary> The UI element we use to display the IMU values. </summary>
    public Text sensorText;

    /// <summary> The transform we use to display the raw IMU rotation </summary>
    public Transform IMUOutput;
    /// <summary> The transform we use to display the calibrated IMU rotation </summary>
    public Transform calibratedIMU;
    /// <summary> The transform that represents the zero rotation </summary>
    public Transform zeroRotation;
    /// <summary> Re-aligns the calibrated IMU with the zero rotation </summary>
    public Button calibrButton;

    protected Quat lastIMU = Quat.identity;
    protected Quat Qcalibration = Quat.identity;

    public string InstructionText
    {
        get { return instructionTxt == null ? "" : instructionTxt.text; }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }

    public string SensorText
    {
        get { return sensorText == null ? "" : sensorText.text; }
        set { if (sensorText != null) { sensorText.text = value; } }
    }

    public override string GetSubTitleText()
    {
        return "IMU";
    }

    public override void StartTest(NovaGlove novaGlove, SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
        InstructionText = "Your Nova Glove has a built in Inertial Measurement Unit (IMU). It registers the wrist rotation relative to the earth, so it needs to be calibrated to another object, such as a Vive Wrist Tracker. "
            + "Rotate your hand to see the IMU move. Click the button below, or press " + calibrHotkey.ToString() + ", to re-align it with the red (x) axis.";
        SensorText = "";
        UpdateIMU();
        CalibrateIMU();
    }

    /// <summary> Reads the glove's IMU and shows its rotation. </summary>
    public void UpdateIMU()
    {
        Quat newIMU;
        if (testGlove.GetIMURotation(out newIMU))
        {
            lastIMU = Quat.Normalize(newIMU);
            Quat calibrated = Qcalibration * lastIMU;
            IMUOutput.rotation = lastIMU.ToUnityQuaternion();
            calibratedIMU.rotation = calibrated.ToUnityQuaternion();

            Vect3D rawEuler = lastIMU.ToEuler();
            Vect3D calEuler = calibrated.ToEuler();
            SensorText = "IMU Output (x, y, z, w):\n" + Math.Round(lastIMU.x, 3) + "\t" + Math.Round(lastIMU.y, 3) + "\t" + Math.Round(lastIMU.z, 3) + "\t" + Math.Round(lastIMU.w, 3)
                + "\nEuler Notation (degrees):\n" + rawEuler.x.DegString() + "\t" + rawEuler.y.DegString() + "\t" + rawEuler.z.DegString()
                + "\n\nCalibrated Euler Angles:\n" + calEuler.x.DegString() + "\t" + calEuler.y.DegString() + "\t" + calEuler.z.DegString();
        }
    }

    /// <summary> Re-aligns the calibrated IMU with the zero rotation. </summary>
    public void CalibrateIMU()
    {
        Qcalibration = zeroRotation.rotation.ToQuaternion() * Quat.Invert(lastIMU);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        calibrButton.onClick.AddListener(CalibrateIMU);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        calibrButton.onClick.RemoveListener(CalibrateIMU);
    }

    private void Update()
    {
        if (testGlove != null)
        {
            UpdateIMU();
            if (Input.GetKeyDown(calibrHotkey))
            {
                CalibrateIMU();
            }
        }
    }
}
