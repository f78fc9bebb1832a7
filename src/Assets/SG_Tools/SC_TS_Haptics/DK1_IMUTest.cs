using System;
using SGCore;
using SGCore.Kinematics;
using SG;
using SG.Util;
using UnityEngine;
using SGCore.Util;
using UnityEngine.UI;


/// <summary> The haptic test used to verify the IMU in a DK1 device </summary>
public class DK1_IMUTest : SC_TroubleShootStep
{
	/// <summary> The hotkey we use to re-calibrate an IMU sensor. </summary>
	public KeyCode calibrHotkey = KeyCode.Space;
	

	/// <summary> The objs we use to display any left-handed assets. </summary>
	public GameObject[] leftHandObjs = new GameObject[0];
	/// <summary> The objs we use to display any right-handed assets. </summary>
	public GameObject[] rightHandObjs = new GameObject[0];

	/// <summary> The lines of text where we change instructions for the user. </summary>
	public Text instructionTxt;

	/// <summary> The UI element we use to display all our sensor information. </summary>
	public Text sensorText;
	
	/// <summary> The last IMU rotation we received from the glove. </summary>
	protected Quat lastIMU = Quat.identity;
	/// <summary> Track the last calibrated information we have for IMU sensors. </summary>
	protected Quat lastCalibrated = Quat.identity;
	/// <summary> The rotation we use to calibrate our IMU sensors. </summary>
	protected Quat Qcalibration = Quat.identity;

	/// <summary> The transform we use to display the imu </summary>
	public Transform IMUOutput;
	/// <summary> The transform where we display the calibrated IMU information </summary>
	public Transform calibratedIMU;

	/// <summary> The transform that represents the zero rotation </summary>
	public Transform zeroRotation;
	/// <summary> The option we use to call the CalibrateIMU funtion </summary>
	public Button calibrButton;
	
	//-----------------------------------------------------------------------------------------------------------------
	// Properties

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string InstructionText
	{
		get { return instructionTxt != null ? instructionTxt.text : ""; }
		set { if (instructionTxt != null) { instructionTxt.text = value; } }
	}

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string SensorText
	{
		get { return sensorText != null ? sensorText.text : ""; }
		set { if (sensorText != null) { sensorText.text = value; } }
	}

	//-----------------------------------------------------------------------------------------------------------------
	// Code:

	/// <summary> Gives an object to Test to. </summary>
	/// <param name="device"></param>
	public override void OpenTest(HapticGlove device)
	{
		base.OpenTest(device);
		string instructions = "The glove has a built in Inertial Measurement Unit (IMU). It registers the wrist rotation relative to the earth. It therefore needs to be calibrated to another object, such as a Vive Wrist Tracker. In this example, click the button below, or press "
		                      + calibrHotkey.ToString() + " to re-align it with the red (x) axis..";
		
		
		// Only the asset set matching the glove's hand is shown; CloseTest hides both.
		if (device.IsRight())
		{
			SetAssets(rightHandObjs, true);
		}
		else
		{
			SetAssets(leftHandObjs, true);
		}

		InstructionText = instructions;
		SensorText = "";
		// UpdateIMU must run first so the calibration uses the current reading instead of the
		// previous one or identity.
		UpdateIMU();
		CalibrateIMU();
	}

	/// <summary>  Closes the window. </summary>
	public override void CloseTest()
	{
		base.CloseTest();
		SetAssets(leftHandObjs, false);
		SetAssets(rightHandObjs, false);
	}
	

	/// <summary> Checks if we need to update anything about this device </summary>
	public void UpdateIMU()
	{
		Quat newIMU;
		// If no rotation is available, lastIMU and the displayed values keep their previous state.
		// TestDevice must be set.
		if (TestDevice.GetIMURotation(out newIMU))
		{
			// Normalized so Quat.Invert in CalibrateIMU and the product below stay pure rotations.
			lastIMU = Quat.Normalize(newIMU);
			
			// The calibration is applied on the left: calibrated = Qcalibration * imu.
			lastCalibrated = Qcalibration * lastIMU;

			IMUOutput.rotation = lastIMU.ToUnityQuaternion();
			calibratedIMU.rotation = lastCalibrated.ToUnityQuaternion();
			
			
			Vect3D imuEuler = lastIMU.ToEuler();
			Vect3D calibratedEuler = lastCalibrated.ToEuler();
			
			
			// Raw components are rounded to three decimals.
			string lastIMUString = "IMU Output (x, y, z, w):\n" +
			                       Math.Round(lastIMU.x, 3)+ "\t" + Math.Round(lastIMU.y, 3) + "\t" + Math.Round(lastIMU.z, 3) + "\t" + Math.Round(lastIMU.w, 3);

			lastIMUString += "\nEuler Notation (degrees):\n" +
			                 imuEuler.x.DegString() + "\t" + imuEuler.y.DegString() + "\t" + imuEuler.z.DegString();
			
			
			lastIMUString += "\n\n";
			
			lastIMUString += "Calibrated Euler Angles:\n" +
			                 calibratedEuler.x.DegString() + "\t" +
			                 calibratedEuler.y.DegString() + "\t" +
			                 calibratedEuler.z.DegString();
			SensorText = lastIMUString;
		}
	}

	
	/// <summary> Once a calibration step occurs, runs the glove IMU's through a calibration procedure. (Also when
	/// pressing any calibrate button/key)</summary>
	public void CalibrateIMU()
	{
		// Chosen so that Qcalibration * lastIMU equals zeroRotation at the moment of calibration;
		// later readings then show rotation relative to that pose. E.g. if the IMU reads 90° about
		// z and zeroRotation is identity, Qcalibration is -90° about z and the calibrated output
		// reads 0°.
		Qcalibration =  zeroRotation.rotation.ToQuaternion() * Quat.Invert(lastIMU);
	}

	
	/// <summary> Called after the TroubleshootLogic has added this step to it's list. Can be used as a setup phase
	/// for these tests. </summary>
	/// <param name="mainScript"> The main troubleshooting logic instance. </param>
	public override void SetupTest(SC_TroubleShootLogic mainScript)
	{
		base.SetupTest(mainScript);
		
		// hide both by default.
		SetAssets(leftHandObjs, true);
		SetAssets(leftHandObjs, false);
		SetAssets(rightHandObjs, true);
		SetAssets(rightHandObjs, false);

	}
	
	//-------------------------------------------------------------------------------------------
	// Unity Events and interactions.

	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Paired with the removal in OnDisable so re-enabling doesn't register CalibrateIMU twice.
		calibrButton.onClick.AddListener(CalibrateIMU);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		calibrButton.onClick.RemoveListener(CalibrateIMU);

	}

	protected override void Update()
	{
		base.Update();
		
		UpdateIMU();

		if (Input.GetKeyDown(calibrHotkey))
		{
			CalibrateIMU();
		}

	}
	
}
