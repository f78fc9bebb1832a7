/*
 * Main logic for the Nova 2 troubleshooter. It accepts only Nova2Glove devices, keeps the typed
 * glove for the report, and shows the hand model that matches the tested hand. SetupScripts first
 * hides both models; StartTesting then enables one, which steps use as HandModel.
 */
using System.Collections.Generic;
using UnityEngine;
using SGCore;
using SGCore.Nova;

public class Nova2_Troubleshooter : SC_TroubleShootLogic
{

    [SerializeField]
    protected SG.SG_TrackedHand leftHandModel;

    [SerializeField]
    protected SG.SG_TrackedHand rightHandModel;

    protected Nova2Glove novaGlove;


    /// <summary> The hand model for the Nova Demo. </summary>
    public SG.SG_TrackedHand HandModel { get; protected set; }

    public override void SetupScripts()
    {
        // Both models are hidden before base setup, so none shows until a glove is being tested.
        rightHandModel.HandModelEnabled = false;
        leftHandModel.HandModelEnabled = false;
        base.SetupScripts();
    }

    public override HapticGlove GetPreselectedGlove()
    {
        // Returns null unless the preselected device is a Nova2Glove.
        SGDevice preSelected = SC_TroubleshootVars.GetTroubleshootingDevice();
        if (preSelected is Nova2Glove)
        {
            return (HapticGlove)preSelected;
        }
        return null;
    }

    public override void SetTestGlove(HapticGlove glove)
    {
        base.SetTestGlove(glove);
        // The base always receives the glove. If the type is wrong, only an error is logged and
        // novaGlove keeps its earlier value.
        if (glove is Nova2Glove)
        {
            novaGlove = (Nova2Glove)glove;
        }
        else
        {
            Debug.LogError("Attempted to link a non-ZenroZa DK1 to the ZenroZa DK1 test!");
        }
    }

    protected override void StartTesting()
    {
        // Chooses the model by the device's handedness, so only the tested hand is shown.
        this.HandModel = (testDevice.IsRight() ? rightHandModel : leftHandModel);
        this.HandModel.HandModelEnabled = true;
        base.StartTesting();
    }

    public override bool GetGlove(out HapticGlove glove)
    {
        Nova2Glove temp;
        if (Nova2Glove.GetNova2Glove(out temp))
        {
            glove = temp;
            return true;
        }
        glove = null;
        return false;
    }

    public override List<string> GenerateReport()
    {
        List<string> report = base.GenerateReport();
        report.Add("Serialized Values:");
        // Adds the glove model's serialized values after the base report lines. This needs a
        // Nova2Glove to have been set through SetTestGlove first.
        report.Add(this.novaGlove.GetGloveModel().Serialize());
        return report;
    }
}
