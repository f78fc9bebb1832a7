/*
 * Shows the glove's battery level and charging state, refreshed about every half second. StartTest
 * reads the current level and state from the glove, runs a first check and clears the second text.
 * After that, Update calls CheckBattery through a timer that CheckBattery itself resets. Each
 * check compares the new readings with the last ones and counts any change in level or in charging
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using SGCore.Nova;

public class NovaTS_BatteryTests : NovaTS_ValidateStep
{

    public Text instructionTxt;
    public Text batteryVarsText;

    /// <summary>
    /// Seconds between battery checks. At 60 fps, Update reaches 0.5 after roughly 30 frames and
    /// then calls CheckBattery.
    /// </summary>
    protected float checkTime = 0.5f;
    protected float timer_checkBatt = 0;
    protected float lastBattLvl = -1f;
    protected string baseInstr = "Your Nova Glove comes with a built-in rechargeable battery." +
        "When connected to SenseCom, we can read its battery level and charging state, which are updated every few seconds. \n" +
        "When the battery is fully charged, there is a chance the glove will indicate \"Not Charging\" even when connected via USB.";
    protected bool lastChargeState = false;

    protected int chargeStateChanges = 0;
    protected int battLevelChanges = 0;

    protected bool testStarted = false;

    /// <summary>
    /// Used only as the reference that the raw level is printed against, e.g. "0.5 / 0.99".
    /// </summary>
    protected float maxChargeLevel = 0.99f;

    public string InstructionText
    {
        get { return instructionTxt == null ? "" : instructionTxt.text; }
        set { if (instructionTxt != null) { instructionTxt.text = value; } }
    }

    public string BatteryText
    {
        get { return batteryVarsText == null ? "" : batteryVarsText.text; }
        set { if (batteryVarsText != null) { batteryVarsText.text = value; } }
    }

    public override string GetSubTitleText()
    {
        return "Battery";
    }

    public override void StartTest(NovaGlove novaGlove, SG.SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
        // The last values are taken from the glove here so that the first CheckBattery does not
        // count a change.
        novaGlove.GetBatteryLevel(out this.lastBattLvl);
        this.lastChargeState = novaGlove.IsCharging();
        CheckBattery();
        this.BatteryText = "";
    }


    public void CheckBattery()
    {
        // Resetting the timer restarts Update's countdown, so the next timed check always comes
        // checkTime after the latest one.
        timer_checkBatt = 0;

        float battLvl;
        if (testGlove.GetBatteryLevel(out battLvl))
        {
            // A level change is counted only when the read succeeds.
            if (lastBattLvl != battLvl) { battLevelChanges++; }
            lastBattLvl = battLvl;
        }

        bool charging = testGlove.IsCharging();
        if (charging != lastChargeState){ chargeStateChanges++; }
        lastChargeState = charging;
        string dataString = "Raw Battery Level:\t" + battLvl + " / " + this.maxChargeLevel + "\n";
        dataString += "Status:\t" + (charging ? "Charging" : "Not Charging");

        this.InstructionText = this.baseInstr  + "\n\n" + dataString;
    }

    public void Update()
    {
        if (timer_checkBatt <= checkTime)
        {
            timer_checkBatt += Time.deltaTime;
            if (timer_checkBatt > checkTime)
            {
                CheckBattery();
            }
        }
    }


}
