using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SG.Util;

/// <summary>
/// Plays each configured waveform from its button, from number keys 1 to 9, or all of them in
/// sequence. Also warns about possibly swapped motors on older firmware.
/// </summary>
public class Nova_VibrationTests : Nova_TroubleShootStep_v2 {

    #region Variables

    public Button[] vibrationButtons = new Button[0];
    public SG.SG_CustomWaveform[] vibrationPatterns = new SG.SG_CustomWaveform[0];

    /// <summary> Glove firmware to point out that ff/vf may be swapped. </summary>
    protected float newGloveFwVer = 1f;
    /// <summary>
    /// Together with newGloveFwVer this sets the threshold v1.10. v1.9 and v0.x get the warning,
    /// v1.10 and later do not.
    /// </summary>
    protected float newGloveFwSubVer = 10f; 

    public bool allowQuickToggles = true;

    /// <summary> Button that tests all functions at once. </summary>
    public Button testAllButton;

    private Coroutine allTestRoutine;

    /// <summary> The amount of tests we can run: one per button that has a waveform. </summary>
    public int TestAmount {
        // Extra entries in the longer array are ignored. Four buttons with three patterns allow
        // three tests.
        get { return Mathf.Min(vibrationButtons.Length, vibrationPatterns.Length); }
    }

    #endregion

    #region Unity UI references
    public Text instructionTxt;
    /// <summary> UI Element showing the instructions in the middle, next to the hand icon. </summary>
    public string InstructionText {
        get { return (instructionTxt != null ? instructionTxt.text : ""); }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }
    #endregion

    #region set-up functions

    /// <summary> Remove unwanted Test Modes from TestMode Scripts, provide the script reference, etc. </summary>
    public override void SetupTest(SC_TroubleShootLogic mainScript) {
        base.SetupTest(mainScript);

        for (int i = 0; i < TestAmount; i++) {
            SG_Util.SetButtonText(this.vibrationButtons[i], GetFriendlyName(vibrationPatterns[i].intendedMotor));
        }
    }

    #endregion


    /// <summary> Get the passed glove variable </summary>
    /// <param name="device"> The glove we got passed in this troubleshooting module. </param>
    public override void OpenTest(SGCore.HapticGlove device) {
        base.OpenTest(device);

        //Test out what the button does when we press them....
        for (int i = 0; i < TestAmount; i++) {
            // A per-iteration copy. A for-loop variable is shared, so without it every lambda
            // would use the final index, TestAmount.
            int tempI = i;
            // Added on every open. CloseTest removes them, so each open leaves one listener per
            // button.
            this.vibrationButtons[i].onClick.AddListener(() => { this.PlayWaveform(tempI); });
        }


        string instrTest = "Your Nova Glove has vibration motors on the thumb and index finger, as well as on the wrist. Use the buttons above to test each of them out. ";
        instrTest += "If you are having trouble activating the thumb and index finger, ensure that your soft-glove is making a proper connection at the bottom of the glove.";

        //should we show the firmware warning?
        int fwVer = this.TestGlove.GetFirmwareVersion();
        int subFw = this.TestGlove.GetSubFirmwareVersion();
            // Older major versions, or major 1 with a minor below 10, get the note.
            if( fwVer < this.newGloveFwVer || (fwVer == this.newGloveFwVer && subFw < this.newGloveFwSubVer) ) {
            instrTest += "\n\n";
            instrTest += "Your glove is running firmware version v" + fwVer + "." + subFw + ". If you have switched to a newer soft glove version, your thumb- and index finger vibrations might be swapped. We recommend using the original soft glove until we have a foolproof way for you to update your glove's firmware.";
        }

        InstructionText = instrTest;
    }

    /// <summary>  called when switching to a different subModule/Test window. </summary>
    public override void CloseTest() {
        base.CloseTest();

        //removing functions, because they will just get double otherwise.
        for (int i = 0; i < TestAmount; i++) {
            this.vibrationButtons[i].onClick.RemoveAllListeners();
        }
        // The sequence is stopped before StopVibrations, so the coroutine can't start another
        // waveform after it.
        this.StopAllTests();
        this.TestDevice.StopVibrations(); //just to make sure
    }

    #region button Functions

    /// <summary> Play a waveform on the glove </summary>
    /// <param name="index"> the list element referencing a waveform and a button</param>
    public void PlayWaveform(int index) {
        // An empty pattern slot plays nothing. NovaLogic.HandModel is set in StartTesting.
        if (this.vibrationPatterns[index] != null) {
            this.NovaLogic.HandModel.SendCustomWaveform(this.vibrationPatterns[index], this.vibrationPatterns[index].intendedMotor);
        }
    }


    public void TestAllWaveforms() {
        // Any running sequence is stopped first, so two sequences never interleave.
        StopAllTests();
        allTestRoutine = StartCoroutine(TestAll());
    }

    private void StopAllTests() {
        if (allTestRoutine != null) {
            StopCoroutine(allTestRoutine);
            allTestRoutine = null;
        }
    }

    /// <summary> Test all vibrations in sequence. </summary>
    /// <returns></returns>
    private IEnumerator TestAll() {
        float inBetweenTime = 0.05f;
        for (int i = 0; i < TestAmount; i++) {
            PlayWaveform(i);
            // The next waveform starts after this one's Duration plus 0.05 s. A 0.2 s waveform
            // waits 0.25 s.
            float waitTime = this.vibrationPatterns[i].Duration + inBetweenTime;
            yield return new WaitForSeconds(waitTime);
        }
    }


    /// <summary> When setting up a new Waveform, we also set our Waveform description </summary>
    public static string GetFriendlyName(SG.VibrationLocation location) {
        // WholeHand is labelled "Wrist". Locations not listed here get "Unknown".
        switch (location) {
            case (SG.VibrationLocation.Thumb_Tip): { return "Thumb"; }
            case (SG.VibrationLocation.Index_Tip): { return "Index"; }
            case (SG.VibrationLocation.Middle_Tip): { return "Middle"; }
            case (SG.VibrationLocation.Ring_Tip): { return "Ring"; }
            case (SG.VibrationLocation.Pinky_Tip): { return "Pinky"; }
            case (SG.VibrationLocation.Palm_IndexSide): { return "Palm - Index Side"; }
            case (SG.VibrationLocation.Palm_PinkySide): { return "Palm - Pinky Side"; }
            case (SG.VibrationLocation.WholeHand): { return "Wrist"; }
            default: { return "Unknown"; }
        }
    }
    #endregion

    // Unity Defaults
    protected override void OnEnable() {
        base.OnEnable();
        this.testAllButton.onClick.AddListener(this.TestAllWaveforms);
    }

    protected override void OnDisable() {
        base.OnDisable();
        this.testAllButton.onClick.RemoveListener(this.TestAllWaveforms);
    }

    protected override void Update() {
        base.Update();
        if (this.allowQuickToggles) {
            // Alpha1 to Alpha9 are consecutive KeyCodes, so at most 9 tests have keys. Key 1 plays
            // index 0.
            for (int i = 0; i < this.TestAmount && i < 9; i++) {
                if (Input.GetKeyDown(KeyCode.Alpha1 + i)) {
                    this.PlayWaveform(i);
                }
            }
        }
    }
}
