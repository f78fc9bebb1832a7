// Scene SC_FirmwareUpload: the older manual firmware upload screen (SC_FirmwareUpload): a typed .bin path to the first connected device.
using SG.Util;

public static partial class Scenes
{
    static void SC_FirmwareUpload()
    {
        SC_FirmwareUpload fw = SceneKit.Make<SC_FirmwareUpload>("FirmwareUpload");
        SG_Util.SetButtonText(fw.uploadButton, "Upload");
        SG_Util.SetButtonText(fw.backButton, "Back");
        fw.backButton.onClick.AddListener(fw.BackToBaseScene);
    }
}
