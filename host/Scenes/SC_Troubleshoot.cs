// Scene SC_Troubleshoot: the connections diagnosis (SC_ConnTroubleshoot) with its Retry and Back buttons.
public static partial class Scenes
{
    static void SC_Troubleshoot()
    {
        SC_ConnTroubleshoot diagnosis = SceneKit.Make<SC_ConnTroubleshoot>();
        SG.Util.SG_Util.SetButtonText(diagnosis.retryBtn, "Retry");
        SG.Util.SG_Util.SetButtonText(diagnosis.backBtn, "Back");
    }
}
