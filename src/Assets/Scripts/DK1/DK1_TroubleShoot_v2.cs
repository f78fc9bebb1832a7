using SG;
using SG.Util;
using SGCore;
using System.Collections.Generic;
using UnityEngine;

public class DK1_TroubleShoot_v2 : SC_TroubleShootLogic
{
    [SerializeField] protected SG_DK1Model leftHandGloveModel;
    [SerializeField] protected SG_DK1Model rightHandGloveModel;
    public SG_DK1Model GloveModel { get; protected set; }

    protected SGCore.SG.ZenroZa dk1Glove;


    public override void SetupScripts()
    {
        // Both hand models start hidden. StartTesting picks one, and the sensor test shows it.
        leftHandGloveModel.gameObject.SetActive(false);
        rightHandGloveModel.gameObject.SetActive(false);
        base.SetupScripts();
    }

    public override void SetTestGlove(HapticGlove glove)
    {
        base.SetTestGlove(glove);
        if (glove is SGCore.SG.ZenroZa)
        {
            this.dk1Glove = (SGCore.SG.ZenroZa)glove;
        }
        else
        {
            // A glove of another type is only logged. dk1Glove keeps its previous value, while the
            // base call above still received the glove.
            Debug.LogError("Attempted to link a non-ZenroZa DK1 to the ZenroZa DK1 test!");
        }
    }

    protected override void StartTesting()
    {
        // A right-hand device gets the right model, and every other device gets the left.
        GloveModel = testDevice.IsRight() ? this.rightHandGloveModel : this.leftHandGloveModel;
        base.StartTesting();
    }

    /// <summary> Used to access the active haptic glove to perform tests on it. Required to test it out. </summary>
    public override bool GetGlove(out HapticGlove glove)
    {
        SGCore.SG.ZenroZa sg;
        // Only a ZenroZa is offered. On failure, glove is null and false is returned.
        if (SGCore.SG.ZenroZa.GetZenroZa(out sg))
        {
            glove = sg;
            return true;
        }

        glove = null;
        return false;
    }

    /// <summary> Generate a report that contains important/relevant information about the Glove's current state. </summary>
    public override List<string> GenerateReport()
    {
        List<string> report = base.GenerateReport();

        //dk1 ones:

        report.Add("Serialized Values:");
        // Needs dk1Glove to have been set by SetTestGlove with a ZenroZa.
        report.Add(dk1Glove.GetGloveModel().Serialize());

        return report;
    }
}
