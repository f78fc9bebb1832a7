using SG;
using SGCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step with buttons that fire each finger's vibration motor, one at a time or as a timed sequence.
/// Number keys act as shortcuts.
/// </summary>
public class DK1_VibroTests : DK1_TroubleShootStep_v2
{
    /// <summary> The UI text used to explain the proceeding steps </summary>
    public Text instructionTxt;
    /// <summary> The buttons to test each finger's vibration motor </summary>
    public Button[] fingerButtons = new Button[0];
    /// <summary> The explanation text for the test buss </summary>
    public string InstructionText { get { return (instructionTxt != null ? instructionTxt.text : ""); } set { if (instructionTxt != null) { instructionTxt.text = value; } } }
    
    /// <summary> The firmware version for our test glove </summary>
    protected float thumperGloveFwVer = 4; //thumper is the nova v.1 system
    /// <summary> The sub firmware ver of the test glove </summary>
    protected float thumperGloveFwSubVer = 7; //note 7: waveform cmd, 9: interpolated waveform cmd
    /// <summary> Allow this component to react to key press input </summary>
    public bool allowQuickToggles = true;
    public float wristTime = 0.5f;
    protected int sequenceIndex = -2;

    /// <summary> The waveform we'll send over to DK1 to CONTROL </summary>
    public SG_Waveform fingerWaveform;
    public float timeBetweenVibros = 0.1f;
    /// <summary> The button for the wrist, to add a listener to it </summary>
    public Button wristButton, allTestBtn;


    public override void OpenTest(HapticGlove device)
    {
        base.OpenTest(device);

        this.InstructionText = "Your ZenroZa has vibration motors on each of the fingers";
        device.GetFirmwareVersion();
        device.GetSubFirmwareVersion();

        this.InstructionText += ".";
        // The wrist button stays hidden, and the instructions only mention the finger motors.
        this.wristButton.gameObject.SetActive(false);

        this.InstructionText += " Use the buttons above to test each of them out.";
    }

    /// <summary> Invoked to test the wrist vibration motor. </summary>
    public void TestWristVibration()
    {
        // The command is only queued; SendHaptics is what sends it.
        this.TestGlove.QueueWristCommand((SGCore.SG.SG_ThumperCmd)10);
        this.TestGlove.SendHaptics();
    }

    /// <summary> Test the vibration motor for a finger. </summary>  
    public void TestFingerVibration(int finger)
    {
        VibrationLocation location;
        // Finger indices 0 to 4 map thumb to pinky. Any other index becomes Unknown and is still
        // sent.
        switch (finger)
        {
            case 0:
                location = VibrationLocation.Thumb_Tip;
                break;
            case 1:
                location = VibrationLocation.Index_Tip;
                break;
            case 2:
                location = VibrationLocation.Middle_Tip;
                break;
            case 3:
                location = VibrationLocation.Ring_Tip;
                break;
            case 4:
                location = VibrationLocation.Pinky_Tip;
                break;
            default:
                location = VibrationLocation.Unknown;
                break;
        }
        // The shared waveform asset is changed on every call, so it ends up holding the location
        // of the last finger tested.
        this.fingerWaveform.intendedLocation = location;
        // Amplitude and duration come from the waveform asset itself.
        this.DK1Logic.GloveModel.zenroZaDK1.SendLegacyWaveform(this.fingerWaveform, this.fingerWaveform.amplitude, this.fingerWaveform.duration_s, location);
    }

    /// <summary> Fire off all vibro motors in sequence </summary>
    public void FullTest()
    {
        this.StartCoroutine(FullFingerTest());
    }

    /// <summary> runs all a sequence of all vibro motors automatically </summary>
    protected IEnumerator FullFingerTest()
    {
        // Disabled for the duration so a second press cannot start an overlapping sequence.
        this.allTestBtn.interactable = false;
        for (int i = 0; i < 5; i++)
        {
            this.TestFingerVibration(i);
            // Each finger waits for its waveform plus the gap. With duration 0.5 s and a gap of
            // 0.1 s, that is 0.6 s per finger and 3 s for all five.
            yield return new WaitForSeconds(fingerWaveform.duration_s + timeBetweenVibros);
        }
        this.allTestBtn.interactable = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.allTestBtn.interactable = true; //a full test stops when this panel is closed

        // Listeners are added here and removed in OnDisable, so enabling again does not stack
        // duplicates.
        this.wristButton.onClick.AddListener(this.TestWristVibration);
        this.allTestBtn.onClick.AddListener(this.FullTest);
        // Only the first five buttons are wired, one per finger location.
        for (int i = 0; i < this.fingerButtons.Length && i < 5; i++)
        {
            // A for loop shares one variable across iterations. Without this copy, every lambda
            // would see the final value of i.
            int fingr = i;
            this.fingerButtons[i].onClick.AddListener(() => { this.TestFingerVibration(fingr); });
        }
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        this.wristButton.onClick.RemoveListener(this.TestWristVibration);
        this.allTestBtn.onClick.RemoveListener(this.FullTest);
        for (int i = 0; i < this.fingerButtons.Length; i++)
        {
            // The lambdas cannot be removed by reference, so all runtime listeners are cleared.
            // Listeners set in the Inspector are not affected.
            this.fingerButtons[i].onClick.RemoveAllListeners();
        }


    }

    protected override void Update()
    {
        if (this.allowQuickToggles)
        {
            // Keys 1 to 9 map to indices 0 to 8, limited by the button count. Indices above 4 are
            // sent with the Unknown location.
            for (int k = 0; k < this.fingerButtons.Length && k < 9; k++)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1 + k))
                {
                    this.TestFingerVibration(k);
                }
            }
        }
    }
}
