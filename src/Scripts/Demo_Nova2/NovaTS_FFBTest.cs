/*
 * Lets the user set force-feedback for each finger with sliders that range from 0–100, and sends
 * those levels to the glove every frame. The buttons, number keys and toggle key only change
 * slider values. Update reads the values back in CollectAndSendHaptics, so the sliders alone
 * decide what is sent. StartTest hides the sliders after the ring finger and switches all fingers
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using SGCore;
using SGCore.Nova;

public class NovaTS_FFBTest : NovaTS_ValidateStep {

    public override string GetSubTitleText()
    {
        return "Force-Feedback";
    }

    public Button offBtn;
    public Button onBtn;
    public Button toggleBtn;

    public SG_InputSlider[] fingerLevels = new SG_InputSlider[] { };
    public Text instructionTxt;

    public bool allowQuickToggles = true;
    public KeyCode quickToggleKey = KeyCode.Space;


    public string InstructionText
    {
        get { return instructionTxt == null ? "" : instructionTxt.text; }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }

    public override void StartTest(NovaGlove novaGlove, SG.SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
        // Sliders after the Ring index are hidden, and the instructions offer number keys from 1
        // to that index plus one.
        int lastFFBFinger = (int)Finger.Ring;
        for (int i = lastFFBFinger + 1; i < this.fingerLevels.Length; i++)
        {
            this.fingerLevels[i].gameObject.SetActive(false);
        }
        string instr = "Your Nova Glove has Force-Feedback actuators on the thumb, index, middle and ring fingers. Use the sliders above to adjust their 'levels'. ";
        instr += "\nUse " + this.quickToggleKey + " to toggle all on or off, or use the numbers 1-" + (lastFFBFinger+1) + " to toggle individual fingers.";
        this.InstructionText = instr;
        this.SetAllOff();
    }

    public bool FullyEnabled(int index)
    {
        // Only exactly 100 counts as enabled.
        return this.fingerLevels[index].SlideValue == 100;
    }

    public bool AllEnabled
    {
        get
        {
            // True only if every slider, hidden ones included, is at 100. An empty array gives
            // true.
            for (int i=0; i<fingerLevels.Length; i++)
            {
                if (!FullyEnabled(i))
                {
                    return false;
                }
            }
            return true;
        }
        set
        {
            for (int i=0; i<this.fingerLevels.Length; i++)
            {
                this.fingerLevels[i].SlideValue = value ? 100 : 0;
            }
        }
    }

    public void SetAllOn()
    {
        AllEnabled = true;
    }

    public void SetAllOff()
    {
        AllEnabled = false;
    }

    public void ToggleAll()
    {
        // If any slider is below 100, all go to 100; otherwise all go to 0.
        this.AllEnabled = !AllEnabled;
    }

    public void Toggle(int index)
    {
        int value = this.fingerLevels[index].SlideValue < 100 ? 100 : 0;
        this.fingerLevels[index].SlideValue = value;
    }

    public void CollectAndSendHaptics()
    {

        // Five slots, one per finger index, and unused slots stay 0. fingerLevels must hold at
        // most five sliders, or the loop runs past the array.
        float[] ffbLevels = new float[5];

        for (int i = 0; i < fingerLevels.Length; i++)
        {
            ffbLevels[i] = this.fingerLevels[i].SlideValue / 100f;
        }

        if (this.testGlove != null)
        {
            this.testGlove.QueueFFBLevels(ffbLevels);
            this.testGlove.SendHaptics();
        }


    }

    protected override void SetupTest()
    {
        base.SetupTest();
        this.AllEnabled = false;
        for (int i=0; i<this.fingerLevels.Length; i++)
        {
            // Slider i is titled with the Finger value for index i.
            this.fingerLevels[i].Title = ((Finger)i).ToString();
        }

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.onBtn.onClick.AddListener(SetAllOn);
        this.offBtn.onClick.AddListener(SetAllOff);
        this.toggleBtn.onClick.AddListener(ToggleAll);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.onBtn.onClick.RemoveListener(SetAllOn);
        this.offBtn.onClick.RemoveListener(SetAllOff);
        this.toggleBtn.onClick.RemoveListener(ToggleAll);
    }

    protected void Update()
    {
        if (this.allowQuickToggles)
        {
            // Key 1 toggles slider 0, and so on up to Alpha9. The all-toggle is checked
            // afterwards, so pressing both in one frame applies both.
            for (int i = 0; i < fingerLevels.Length && i < 9; i++)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                {
                    Toggle(i);
                }
            }
        }
        if (this.allowQuickToggles && Input.GetKeyDown(this.quickToggleKey))
        {
            ToggleAll();
        }
        // Sent every frame even when nothing changed, so the glove always follows the current
        // sliders.
        this.CollectAndSendHaptics();
    }

}
