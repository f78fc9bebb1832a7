using SGCore;

/// <summary> A single step of a troubleshooter (SC_TroubleShootLogic). Opened with the glove under test, closed when moving to another step. </summary>
public interface ITroubleshootStep
{
    /// <summary> Enables or disables the step's component. </summary>
    void SetEnabled(bool enabled);

    /// <summary> Sets up any listeners and links to the main script </summary>
    void SetupTest(SC_TroubleShootLogic mainScript);

    /// <summary> Sets up the test environment with the given device as the test device. </summary>
    void OpenTest(HapticGlove device);

    /// <summary> Called when the test is closed. Hides the test assets. </summary>
    void CloseTest();

    /// <summary> Returns whether or not the UI background blocker stays on during this test. </summary>
    bool BackgroundEnabled();

    /// <summary> Returns the title of this test </summary>
    string GetTestTitle();

    /// <summary> Returns true if this step adds a unique entry to the report </summary>
    bool HasReportEntry();
}
