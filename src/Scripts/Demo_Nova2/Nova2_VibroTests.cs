/*
 * Tests the glove's vibration motors. Each button is paired with the waveform at the same index,
 * and the waveform is played through the troubleshooter's hand model. SetupTest labels the buttons
 * by each waveform's motor, and OpenTest attaches click listeners. CloseTest removes those
 * listeners and stops any running sequence and vibration. The test-all button plays every waveform
 * in turn through a coroutine, and number keys 1–9 play single waveforms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SGCore;
using SG;

using SG.Util;

public class Nova2_VibroTests : Nova2_TroubleshootingStep {


    public Button[] vibrationButtons = new Button[0];
    public SG_CustomWaveform[] vibrationPatterns = new SG_CustomWaveform[0];

    public Button testAllButton;

    public bool allowQuickToggles = true;


    /// <summary>
    /// The running play-all sequence, or null. It is kept so that a new run or CloseTest can stop
    /// it.
    /// </summary>
    private Coroutine allTestRoutine;

    public Text instructionTxt;


    public string InstructionText
    {
        get { return instructionTxt == null ? "" : instructionTxt.text; }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }


    /// <summary>
    /// Only pairs present in both arrays are used: 4 buttons and 3 waveforms give 3 tests.
    /// </summary>
    public int TestAmount { get { return Mathf.Min(this.vibrationButtons.Length, this.vibrationPatterns.Length); } }



    public override void SetupTest(SC_TroubleShootLogic mainScript)
    {
        base.SetupTest(mainScript);

        for (int i=0; i<this.TestAmount; i++)
        {
            SG_Util.SetButtonText(vibrationButtons[i], Nova2_VibroTests.GetFriendlyName(vibrationPatterns[i].intendedMotor));
        }
    }

    public override void OpenTest(SGCore.HapticGlove device)
    {
        base.OpenTest(device);
        
        for (int i = 0; i < this.TestAmount; i++)
        {
            // A copy made in each iteration, so each lambda keeps its own index instead of the
            // loop's final value.
            int tempI = i;
            this.vibrationButtons[i].onClick.AddListener(() => PlayWaveform(tempI));
        }

        string instr = "Your Nova Glove has vibration motors on the thumb and index finger, as well as on the wrist. Use the buttons above to test each of them out. ";
        instr += "If you are having trouble activating the thumb and index finger, ensure that your soft-glove is making a proper connection at the bottom of the glove.";

        this.InstructionText = instr;

    }

    public override void CloseTest()
    {
        base.CloseTest();

        for (int i = 0; i < this.TestAmount; i++)
        {
            // Clears the listeners added in OpenTest so that reopening the test does not stack
            // them.
            this.vibrationButtons[i].onClick.RemoveAllListeners();
        }

        StopAllTests();
        TestDevice.StopVibrations();
    }

    public void PlayWaveform(int index)
    {
        if (this.vibrationPatterns[index] != null)
        {
            // Plays through NovaLogic.HandModel, which StartTesting sets, on the motor named by
            // the waveform. A null pattern is skipped.
            this.NovaLogic.HandModel.SendCustomWaveform(this.vibrationPatterns[index], this.vibrationPatterns[index].intendedMotor);
        }
    }

    public void TestAllWaveforms()
    {
        // Stopping first keeps at most one sequence running.
        StopAllTests();
        this.allTestRoutine = StartCoroutine(TestAll());
    }


    private void StopAllTests()
    {
        if (this.allTestRoutine != null)
        {
            StopCoroutine(this.allTestRoutine);
            this.allTestRoutine = null;
        }
    }

    IEnumerator TestAll()
    {
        float inBetweenTime = 0.05f;
        for (int i=0; i<this.TestAmount; i++)
        {
            PlayWaveform(i);
            float haptDur = this.vibrationPatterns[i].Duration;
            // Each waveform waits for its duration plus 0.05 s: with 0.5 s waveforms, the next one
            // starts 0.55 s later.
            yield return new WaitForSeconds(haptDur + inBetweenTime);
        }
    } 

    public static string GetFriendlyName(VibrationLocation location)
    {
        switch (location)
        {
            case VibrationLocation.Thumb_Tip: return "Thumb";
            case VibrationLocation.Index_Tip: return "Index";
            case VibrationLocation.Middle_Tip: return "Middle";
            case VibrationLocation.Ring_Tip: return "Ring";
            case VibrationLocation.Pinky_Tip: return "Pinky";

            case VibrationLocation.Palm_IndexSide: return "Palm - Index Side";
            case VibrationLocation.Palm_PinkySide: return "Palm - Pinky Side";
            // The whole-hand location is labelled as the wrist.
            case VibrationLocation.WholeHand: return "Wrist";

            default: return "Unknown";
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.testAllButton.onClick.AddListener(TestAllWaveforms);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.testAllButton.onClick.RemoveListener(TestAllWaveforms);
    }

    protected override void Update()
    {
        base.Update();
        if (this.allowQuickToggles)
        {
            // Alpha1 to Alpha9 are consecutive key codes, so key 1 plays index 0. The limit of 9
            // ends the loop at Alpha9.
            for (int i=0; i<this.TestAmount && i<9; i++)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                {
                    PlayWaveform(i);
                }
            }
        }
    }

}
