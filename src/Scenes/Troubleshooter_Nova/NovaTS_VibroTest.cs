/*
 * The troubleshooter page that plays custom waveforms on the glove's vibration motors. SetupTest
 * labels each button after its waveform's intended motor. StartTest wires each button to
 * PlayWaveform with its own index, and CleanupTest removes those listeners, stops any running
 * sequence and stops the glove's vibrations. The test-all button is wired while the component is
 * enabled and starts a coroutine that plays the waveforms one after another. Update lets the
 * number keys play the first nine waveforms.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SG;
using SG.Util;
using SGCore.Nova;

/// <summary> The "Vibrotactile Feedback" page of the Nova troubleshooter: one button per vibration motor, a "test all" button and keys 1-9. </summary>
public class NovaTS_VibroTest : NovaTS_ValidateStep
{
    public Button[] vibrationButtons = new Button[0];
    public SG_CustomWaveform[] vibrationPatterns = new SG_CustomWaveform[0];

    /// <summary> Button that tests all motors in sequence. </summary>
    public Button testAllButton;
    public Text instructionTxt;

    public bool allowQuickToggles = true;

    private Coroutine allTestRoutine;

    public string InstructionText
    {
        get { return instructionTxt == null ? "" : instructionTxt.text; }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }

    /// <summary> The amount of tests we can run: one per button that has a waveform. </summary>
    public int TestAmount
    {
        // Buttons and waveforms are paired by index, so only the shorter array counts. With 4
        // buttons and 3 waveforms this gives 3, and the fourth button is neither labelled nor
        // wired.
        get { return Mathf.Min(vibrationButtons.Length, vibrationPatterns.Length); }
    }

    public override string GetSubTitleText()
    {
        return "Vibrotactile Feedback";
    }

    protected override void SetupTest()
    {
        base.SetupTest();
        for (int i = 0; i < TestAmount; i++)
        {
            SG_Util.SetButtonText(vibrationButtons[i], Nova_VibrationTests.GetFriendlyName(vibrationPatterns[i].intendedMotor));
        }
    }

    public override void StartTest(NovaGlove novaGlove, SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
        for (int i = 0; i < TestAmount; i++)
        {
            // Each lambda needs its own copy of the index. If the lambdas captured i, they would
            // all see its final value, TestAmount, and index past the waveforms.
            int tempI = i;
            vibrationButtons[i].onClick.AddListener(() => PlayWaveform(tempI));
        }
        InstructionText = "Your Nova Glove has vibration motors on the thumb and index finger, as well as on the wrist. Use the buttons above, or the keys 1-" + TestAmount + ", to test each of them out. "
            + "If you are having trouble activating the thumb and index finger, ensure that your soft-glove is making a proper connection at the bottom of the glove.";
    }

    public override void CleanupTest()
    {
        base.CleanupTest();
        for (int i = 0; i < TestAmount; i++)
        {
            // This drops the runtime listeners added in StartTest. Without it, reopening the page
            // would add a second listener, and one click would play a waveform twice.
            vibrationButtons[i].onClick.RemoveAllListeners();
        }
        StopAllTests();
        if (testGlove != null)
        {
            testGlove.StopVibrations();
        }
    }

    /// <summary> Play a waveform on the glove, through its hand model. </summary>
    public void PlayWaveform(int index)
    {
        // A slot with no waveform assigned is skipped silently.
        if (vibrationPatterns[index] != null)
        {
            // This goes through the trackedHand stored by StartTest, sending the waveform to the
            // motor the waveform names.
            trackedHand.SendCustomWaveform(vibrationPatterns[index], vibrationPatterns[index].intendedMotor);
        }
    }

    public void TestAllWaveforms()
    {
        // Any earlier run is stopped first, so pressing the button twice does not run two
        // overlapping sequences.
        StopAllTests();
        allTestRoutine = StartCoroutine(TestAll());
    }

    private void StopAllTests()
    {
        if (allTestRoutine != null)
        {
            StopCoroutine(allTestRoutine);
            allTestRoutine = null;
        }
    }

    /// <summary> Test all vibrations in sequence. </summary>
    private IEnumerator TestAll()
    {
        for (int i = 0; i < TestAmount; i++)
        {
            PlayWaveform(i);
            // Each waveform gets its full duration plus a 0.05 s gap before the next starts. For
            // example, a 0.2 s waveform gives a 0.25 s wait.
            yield return new WaitForSeconds(vibrationPatterns[i].Duration + 0.05f);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        testAllButton.onClick.AddListener(TestAllWaveforms);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        testAllButton.onClick.RemoveListener(TestAllWaveforms);
    }

    private void Update()
    {
        if (allowQuickToggles)
        {
            // Alpha1 to Alpha9 are consecutive key codes, so Alpha1 + i covers keys 1 to 9 for i
            // from 0 to 8. The cap of 9 stops the sum running past Alpha9. Pressing key 3 plays
            // index 2.
            for (int i = 0; i < TestAmount && i < 9; i++)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                {
                    PlayWaveform(i);
                }
            }
        }
    }
}
