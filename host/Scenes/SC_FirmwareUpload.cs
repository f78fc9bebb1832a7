// Scene SC_FirmwareUpload: the older manual firmware upload screen (SC_FirmwareUpload): a typed .bin path to the first connected device.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void SC_FirmwareUpload()
    {
        SC_FirmwareUpload fw = SceneKit.Make<SC_FirmwareUpload>("FirmwareUpload");
        fw.uploadButton.GetComponentInChildren<Text>().text = "Upload";
        fw.backButton.GetComponentInChildren<Text>().text = "Back";
        fw.backButton.onClick.AddListener(fw.BackToBaseScene);
    }
}
