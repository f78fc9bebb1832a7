/*
 * Measures connection stability. It polls the glove every frame, adds up the elapsed time and
 * counts drops from connected to disconnected, then shows the time, the state and the count in the
 * second text. StartTest takes the starting state from the glove and sets the instruction text.
 */
using UnityEngine;
using UnityEngine.UI;
using SGCore.Nova;


public class NovaTS_ConnectionCheck : NovaTS_ValidateStep
{
    public Text instrText;
    public Text stabilityText;

    public override string GetSubTitleText()
    {
        return "Connection Stability";
    }

    #region Getters & Setters 

    public string InstructionText
    {
        get { return instrText == null ? "" : instrText.text; }
        set { if (instrText != null) { instrText.text = value; } }
    }

    public string VariablesText
    {
        get { return stabilityText == null ? "" : stabilityText.text; }
        set { if (stabilityText != null) { stabilityText.text = value; } }
    }

    #endregion

    protected float testingTime = 0;
    protected bool lastConnectionState = false;
    protected int disconnections = 0;
    protected float initialValidationTime = 10f;

    protected override void SetupTest()
    {
        base.SetupTest();
    }

    public override void StartTest(NovaGlove novaGlove, SG.SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);
        // Taking the starting state here keeps the first frame from counting a change that did not
        // happen.
        this.lastConnectionState = novaGlove.IsConnected();
        this.InstructionText = "Testing the stability of your connection. If your glove disconnects regularly during a session, you might have SenseCom running on a different machine.";
        this.VariablesText = "";
    }


    private void Update()
    {
        // Time and counts advance only while a glove is assigned.
        if (this.testGlove != null)
        {
            this.testingTime += Time.deltaTime;
            bool connected = this.testGlove.IsConnected();
            if (connected != this.lastConnectionState)
            {
                Debug.Log(this.testingTime + ": Change in connection detected. Glove is now " + (connected ? "Connected" : "Disconnected"));
                // Reconnections are logged but only drops are counted: connected, lost, back, lost
                // gives 2.
                if (!connected)
                {
                    this.disconnections++;
                }
            }
            // Updated on every frame, so each change is seen once, as a difference from the frame
            // before.
            this.lastConnectionState = connected;

            // Rewritten every frame, so the display follows the live state.
            string vars = "Time: " + this.testingTime + "\n";
            vars += "Current State: " + connected.ToString() + "\n";
            vars += "Disconnections: " + this.disconnections;
            this.VariablesText = vars;

        }
    }
}
