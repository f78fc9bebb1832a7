// Scene Nova2_FirmwareUploads: the Nova 2 firmware upload screen (SC_Nova2_FirmwareUploads), reached from Details -> Firmware.
using SG.Util;

public static partial class Scenes
{
    /// <summary>
    /// Creates the firmware upload screen, sets the labels of its five buttons, then attaches a
    /// click handler to the back button.
    /// </summary>
    static void Nova2_FirmwareUploads()
    {
        SC_Nova2_FirmwareUploads fw = SceneKit.Make<SC_Nova2_FirmwareUploads>("FirmwareUploads");
        SG_Util.SetButtonText(fw.uploadButton, "Upload Firmware");
        SG_Util.SetButtonText(fw.backButton, "Back");
        SG_Util.SetButtonText(fw.exitButton, "Exit");
        // This label asks the user to confirm that the glove is un-paired.
        SG_Util.SetButtonText(fw.confirmUnpairButton, "I have un-paired my glove");
        SG_Util.SetButtonText(fw.submitPathBtn, "Submit");
        // Of the five buttons, this method attaches a handler only to the back button; the others
        // only receive their labels.
        fw.backButton.onClick.AddListener(fw.BackToBaseScene);
    }
}
