using UnityEngine;
using SG;
using SGCore.Nova;

/// <summary> A page of the Nova troubleshooter (Nova_Troubleshoot). Shows its assets while its test runs on the glove. </summary>
public class NovaTS_ValidateStep : MonoBehaviour
{
    /// <summary> The troubleshooter that runs this page. </summary>
    public Nova_Troubleshoot troubleShooter;

    /// <summary> Objects shown only while this page is open. </summary>
    public GameObject[] testAssets = new GameObject[0];

    [SerializeField]
    protected bool backgroundEnabled = true;

    [SerializeField]
    protected string subTitle = "";

    /// <summary> The glove we are testing. </summary>
    protected NovaGlove testGlove;
    /// <summary> The hand model linked to the glove we are testing. </summary>
    protected SG_TrackedHand trackedHand;

    /// <summary> Called once by the troubleshooter, before any test starts. </summary>
    public void Setup()
    {
        SetupTest();
    }

    /// <summary> Set up this page: name UI elements, set texts, etc. </summary>
    protected virtual void SetupTest()
    {
    }

    /// <summary> Start testing the glove: show this page. </summary>
    public virtual void StartTest(NovaGlove novaGlove, SG_TrackedHand trackedHand)
    {
        this.testGlove = novaGlove;
        this.trackedHand = trackedHand;
        SetAssets(true);
    }

    /// <summary> Called when moving to a different page: hide this one. </summary>
    public virtual void CleanupTest()
    {
        SetAssets(false);
    }

    /// <summary> Shows or hides this page's assets. </summary>
    public virtual void SetAssets(bool active)
    {
        SC_TroubleShootStep.SetAssets(testAssets, active);
    }

    /// <summary> Returns whether or not the UI background blocker stays on during this page. </summary>
    public bool BackgoundEnabled()
    {
        return backgroundEnabled;
    }

    /// <summary> The part of the window title that belongs to this page. </summary>
    public virtual string GetSubTitleText()
    {
        return subTitle;
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
}
