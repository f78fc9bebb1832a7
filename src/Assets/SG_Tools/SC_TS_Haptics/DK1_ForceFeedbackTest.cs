using SG;
using SGCore;
using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------------------------------------------------


/// <summary> The logic for the manual force feedback test in SenseCom </summary>
public class DK1_ForceFeedbackTest : SC_TroubleShootStep
{
	/// <summary> The button we use to set all brakes to an OFF state. </summary>
	public Button offBtn;

	/// <summary> The button we use to set all brakes to an ON state. </summary>
	public Button onBtn;

	/// <summary> The button we use to toggle all brakes. </summary>
	public Button toggleBtn;

	/// <summary> The lines of text where we change instructions for the user. </summary>
	public Text instructionTxt;

	/// <summary> The editor objs that we use to control the individual finger-level/force feedback settings. </summary>
	public SG_InputSlider[] fingerLevels = new SG_InputSlider[0];

	/// <summary> Activate the keyboard hotkeys. </summary>
	public bool allowQuickToggles = true;

	/// <summary> Pressed this to toggle all fingers. </summary>
	public KeyCode quickToggleKey = KeyCode.Space;


	//-----------------------------------------------------------------------------------------------
	// Properties

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string InstructionText
	{
		get { return instructionTxt != null ? instructionTxt.text : ""; }
		set
		{
			if (instructionTxt != null)
			{
				instructionTxt.text = value;
			}
		}
	}


	//-----------------------------------------------------------------------------------------------------
	// Opening and Closing the window.

	/// <summary> Gives an object to Test to. </summary>
	/// <param name="device"></param>
	public override void OpenTest(HapticGlove device)
	{
		base.OpenTest(device);
		// Only the sliders are reset here; the zero levels reach the glove on the next Update
		// through CollectAndSendHaptics.
		SetAllOff();

	}

	/// <summary>  Closes the window. </summary>
	public override void CloseTest()
	{
		base.CloseTest();
		if (TestDevice != null)
		{
			// An all-zero array is sent directly because Update stops running once the window
			// closes, and the last levels would otherwise stay on the glove.
			TestDevice.QueueFFBLevels(new float[5]);
			TestDevice.SendHaptics();
		}
	}

	//-----------------------------------------------------------------------------------------------
	// Static force-feedback/level HIsnput.
	
	/// <summary> Returns true if the input slider for a certain finger is set to max (100%) </summary>
	/// <param name="index"> The index (and finger) we wish to ensure. </param>
	/// <returns>True if the slider is set to 100%. False if it's set to anythign else. </returns>
	public bool FullyEnabled(int index)
	{
		// Exact comparison, so a slider at 99.9 counts as not enabled. The index is not
		// bounds-checked.
		return fingerLevels[index].SlideValue == 100f;
	}

	/// <summary> Returns true if ALL fingers are set to 100% (max). Fden when setting the value, also sets the
	/// value for all fingers. </summary>
	public bool AllEnabled
	{
		get
		{
			// With an empty fingerLevels array this returns true.
			for (int i = 0; i < fingerLevels.Length; i++)
			{
				if (!FullyEnabled(i)) { return false; }
			}

			return true;
		}
		set
		{
			for (int i = 0; i< fingerLevels.Length; i++)
			{
				fingerLevels[i].SlideValue = value ? 100 : 0;
			}
		}
	}
	
	/// <summary> Pressed the 'Max' button. Sets all fingers on max. </summary>
	public void SetAllOn()
	{
		AllEnabled = true;
	}

	/// <summary> Presses the 'Off' button. Sets all fingers on min. </summary>
	public void SetAllOff()
	{
		AllEnabled = false;
	}
	
	/// <summary> Presses the 'toggle' button. Toggles the active state, e.g.: if anything is 100%, all are set to 0%.
	/// Otherwise, all fingers are set to 100%.</summary>
	public void ToggleAll()
	{
		// If any finger is below 100, all go to 100. Only when every finger is at 100 do they all
		// drop to 0.
		AllEnabled = !AllEnabled;
	}

	/// <summary> Toggles a specific input slider. Used in combinations with the quick-toggle keys </summary>
	/// <param name="index"> The index of the slider we wish to toggle. </param>
	public void Toggle(int index)
	{
		// Anything below 100, even 50, toggles on rather than off.
		int newValue = fingerLevels[index].SlideValue < 100f ? 100 : 0;
		fingerLevels[index].SlideValue = newValue;
	}
	
	
	//-----------------------------------------------------------------------------------------------
	// Main Logic.

	/// <summary> Runs once per Update, resends info to the glove device. </summary>
	public void CollectAndSendHaptics()
	{
		// Always five levels, one per finger. Fingers without a slider are sent 0, and more than
		// five sliders would overrun this array.
		float[] newLevels = new float[5];
		for (int i = 0; i < fingerLevels.Length; i++)
		{
			// Slider percent maps to a 0-1 level, e.g. 50 becomes 0.5.
			newLevels[i] = fingerLevels[i].SlideValue / 100f;
		}

		if (TestDevice != null)
		{
			TestDevice.QueueFFBLevels(newLevels);
			TestDevice.SendHaptics();
		}
	}

	/// <summary> Called after the TroubleshootLogic has added this step to it's list.
	/// Can be used as a setup phase for these tests. </summary>
	/// <param name="mainScript"> The main troubleshooting logic instance. </param>
	public override void SetupTest(SC_TroubleShootLogic mainScript)
	{
		base.SetupTest(mainScript);

		AllEnabled = false;
		for (int i = 0; i < fingerLevels.Length; i++)
		{
			// The slider index is cast to Finger, so slider order in the array must follow the
			// enum order.
			fingerLevels[i].Title = ((Finger) i).ToString();
		}
	}


	//-------------------------------------------------------------------------------------------
	// Unity Events and interactions.

	protected override void OnEnable()
	{
		base.OnEnable();
		// Added here and removed in OnDisable so repeated enable cycles don't stack duplicate
		// listeners.
		onBtn.onClick.AddListener(SetAllOn);
		offBtn.onClick.AddListener(SetAllOff);
		toggleBtn.onClick.AddListener(ToggleAll);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		onBtn.onClick.RemoveListener(SetAllOn);
		offBtn.onClick.RemoveListener(SetAllOff);
		toggleBtn.onClick.RemoveListener(ToggleAll);
	}

	protected override void Update()
	{

		if (allowQuickToggles)
		{
			// Keys 1-9 map to sliders 0-8. The cap of 9 keeps Alpha1 + i on the digit keys.
			for (int i = 0; i< fingerLevels.Length && i < 9; i++)
			{
				if (Input.GetKeyDown(KeyCode.Alpha1 + i))
				{
					Toggle(i);
				}
			}
		}
		if (allowQuickToggles && Input.GetKeyDown(quickToggleKey))
		{
			ToggleAll();
		}


		// Levels are resent every frame, even when nothing changed.
		CollectAndSendHaptics();
	}
	
}
