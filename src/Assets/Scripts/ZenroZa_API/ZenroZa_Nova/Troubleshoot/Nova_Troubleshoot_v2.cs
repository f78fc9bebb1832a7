/*
 * Adapts the shared troubleshooting logic to Nova gloves. The glove comes either from the device
 * preselected in the shared troubleshooting variables or from a live scan through
 * NovaGlove.GetNovaGlove. Both hand models are hidden during setup, and when testing starts only
 * the one matching the glove's handedness is enabled and exposed as HandModel for the steps. The
 * report adds the glove model's serialized values to the base report.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SG;
using SGCore;
using SGCore.Nova;

public class Nova_Troubleshoot_v2 : SC_TroubleShootLogic {

    [SerializeField]
    protected SG_TrackedHand leftHandModel;
    [SerializeField]
    protected SG_TrackedHand rightHandModel;

    /// <summary> A Hand Model set to the test glove's handedness. </summary>
    public SG_TrackedHand HandModel { get; protected set; }
    /// <summary> Shorthand for knowing the test device is a Nova Glove </summary>
    protected NovaGlove novaGlove;

    public override void SetupScripts() {
        this.rightHandModel.HandModelEnabled = false;
        this.leftHandModel.HandModelEnabled = false;
        base.SetupScripts();
    }

    public override HapticGlove GetPreselectedGlove() {
        SGDevice pre = SC_TroubleshootVars.GetTroubleshootingDevice();
        // The `is` check is false for a null reference, so both "no preselection" and "a non-Nova
        // preselection" return null.
        if( pre is NovaGlove) {
            return (HapticGlove)pre;
        }
        return null;
    }


    public override void SetTestGlove(HapticGlove glove) {
        base.SetTestGlove(glove);
        if (glove is NovaGlove) {
            this.novaGlove = (NovaGlove)glove;
        } else {
            Debug.LogError("Attempted to link a non-ZenroZa DK1 to the ZenroZa DK1 test!");
        }
    }

    protected override void StartTesting() {
        // HandModel is only assigned here, so a step that reads NovaLogic.HandModel before testing
        // has started gets null.
        this.HandModel = this.testDevice.IsRight() ? this.rightHandModel : this.leftHandModel;
        this.HandModel.HandModelEnabled = true;
        base.StartTesting();
    }


    public override bool GetGlove(out HapticGlove glove) {
        if (NovaGlove.GetNovaGlove(out NovaGlove ng)) {
            glove = ng;
            return true;
        }
        glove = null;
        return false;
    }


    public override List<string> GenerateReport() {
        List<string> report = base.GenerateReport();

        // novaGlove is dereferenced here, so this needs SetTestGlove to have been called first
        // with a Nova glove.
        report.Add("Serialized Values:");
        report.Add(novaGlove.GetGloveModel().Serialize());

        return report;
    }

}
