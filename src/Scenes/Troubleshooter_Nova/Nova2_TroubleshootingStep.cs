/*
 * Base for Nova 2 troubleshooting steps. SetupTest and OpenTest store the main script and the
 * device, cast to their Nova 2 types, so subclasses can use them directly. A device or script of
 * the wrong type throws InvalidCastException.
 */
using UnityEngine;
using UnityEngine.UI;
using SGCore.Haptics;
using SGCore.Nova;

public class Nova2_TroubleshootingStep : SC_TroubleShootStep
{
    public Nova2Glove TestGlove { get; protected set; }

    public Nova2_Troubleshooter NovaLogic { get; protected set; }
    public override void SetupTest(SC_TroubleShootLogic mainScript)
    {
        base.SetupTest(mainScript);
        NovaLogic = (Nova2_Troubleshooter)mainScript;
    }

    public override void OpenTest(SGCore.HapticGlove device)
    {
        base.OpenTest(device);
        TestGlove = (Nova2Glove)device;
    }
}
