/*
 * Base for DK1 test steps: SetupTest stores the main logic as a DK1_TroubleShoot_v2 and OpenTest
 * stores the device as a ZenroZa, and each cast throws if the type differs.
 */
using SGCore;
using UnityEngine;

public class DK1_TroubleShootStep_v2 : SC_TroubleShootStep
{
    public SGCore.SG.ZenroZa TestGlove { get; protected set; }
    public DK1_TroubleShoot_v2 DK1Logic { get; protected set; }

    public override void SetupTest(SC_TroubleShootLogic mainScript)
    {
        base.SetupTest(mainScript);
        this.DK1Logic = (DK1_TroubleShoot_v2)mainScript;
    }

    public override void OpenTest(HapticGlove device)
    {
        base.OpenTest(device);
        this.TestGlove = (SGCore.SG.ZenroZa)device;
    }

}
