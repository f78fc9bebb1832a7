using System.Collections.Generic;
using UnityEngine;
using SGCore;

/// <summary> Base of the troubleshooter steps: shows its assets while opened, and keeps a reference to the glove under test. </summary>
public class SC_TroubleShootStep : MonoBehaviour, ITroubleshootStep
{
    [SerializeField]
    protected bool backgroundEnabled = true;

    [SerializeField]
    protected string testTitle = "";

    /// <summary> Objects shown only while this step is open. </summary>
    public GameObject[] testAssets = new GameObject[0];

    /// <summary> The glove this step is testing. Set when the step opens. </summary>
    public HapticGlove TestDevice { get; protected set; }


    /// <summary> Shows or hides a set of objects. </summary>
    public static void SetAssets(GameObject[] assets, bool active)
    {
        for (int i = 0; i < assets.Length; i++)
        {
            if (assets[i] != null) { assets[i].SetActive(active); }
        }
    }

    /// <summary> Shows or hides this step's own assets. </summary>
    public virtual void SetSingleAssets(bool active)
    {
        SetAssets(testAssets, active);
    }

    /// <summary> Enables or disables this component. </summary>
    public virtual void SetEnabled(bool enabled)
    {
        base.enabled = enabled;
    }

    /// <summary> Called after the TroubleshootLogic has added this step to it's list. Hides the assets. </summary>
    public virtual void SetupTest(SC_TroubleShootLogic mainScript)
    {
        SetAssets(testAssets, true); //wake them up once
        SetSingleAssets(false);
    }

    /// <summary> Sets up the test environment with the given device as the test device. </summary>
    public virtual void OpenTest(HapticGlove device)
    {
        TestDevice = device;
        SetSingleAssets(true);
    }

    /// <summary> Called when the test is closed. Hides the test assets. </summary>
    public virtual void CloseTest()
    {
        SetSingleAssets(false);
    }

    /// <summary> Returns whether or not the UI background blocker stays on during this test. </summary>
    public virtual bool BackgroundEnabled() { return this.backgroundEnabled; }

    /// <summary> Returns the title of this test </summary>
    public virtual string GetTestTitle() { return this.testTitle; }

    /// <summary> Returns true if you want to add a unique entry to the report </summary>
    public virtual bool HasReportEntry() { return false; }

    /// <summary> Lets a step add its own lines to the report, if HasReportEntry() is true. </summary>
    /// <param name="report"> The report up until now. Add to the end of this list.</param>
    public virtual void AddToReport(ref List<string> report)
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Update()
    {
    }
}
