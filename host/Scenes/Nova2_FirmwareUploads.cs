// Scene Nova2_FirmwareUploads: the Nova 2 firmware upload screen (SC_Nova2_FirmwareUploads), reached from Details -> Firmware.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Nova2_FirmwareUploads()
    {
        SC_Nova2_FirmwareUploads fw = SceneKit.Make<SC_Nova2_FirmwareUploads>("FirmwareUploads");
        fw.uploadButton.GetComponentInChildren<Text>().text = "Upload Firmware";
        fw.backButton.GetComponentInChildren<Text>().text = "Back";
        fw.exitButton.GetComponentInChildren<Text>().text = "Exit";
        fw.confirmUnpairButton.GetComponentInChildren<Text>().text = "I have un-paired my glove";
        fw.submitPathBtn.GetComponentInChildren<Text>().text = "Submit";
        fw.backButton.onClick.AddListener(fw.BackToBaseScene);
    }
}
