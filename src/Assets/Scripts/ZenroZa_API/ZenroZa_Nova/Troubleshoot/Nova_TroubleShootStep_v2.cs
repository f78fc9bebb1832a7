/*
 * Base for every Nova troubleshooting step. It keeps the shared step behaviour and adds typed
 * access to the main Nova script (set in SetupTest) and the glove under test (set in OpenTest).
 */
using UnityEngine;

using SG;
using SGCore.Nova;
using SGCore.Util;

public class Nova_TroubleShootStep_v2 : SC_TroubleShootStep {

    public NovaGlove TestGlove {
        get; protected set;
    }


    public Nova_Troubleshoot_v2 NovaLogic {
        get; protected set;
    }

    #region functions
    
    public override void SetupTest(SC_TroubleShootLogic mainScript) {
        base.SetupTest(mainScript);
        this.NovaLogic = (Nova_Troubleshoot_v2)mainScript;
    }
    public override void OpenTest(SGCore.HapticGlove device) {
        base.OpenTest(device);
        // The cast throws if the device is not a NovaGlove, so steps derived from this class must
        // only be opened with Nova gloves.
        this.TestGlove = (NovaGlove)device;
    }


    #endregion


}
