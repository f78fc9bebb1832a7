// Scene BLEPairing: the paired and nearby BLE glove lists, their item templates, the confirm box and the back button.
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BLEPairing()
    {
        Transform canvas = SceneKit.Child<Canvas>(null, "Canvas").transform;
        SceneKit.Child<Text>(canvas, "title").text = "BLE Pairing";
        RectTransform paired = List("pairedDevices", "Paired devices"), nearby = List("nearbyDevices", "Nearby devices");
        SC_BlePairingLogic logic = SceneKit.Make<SC_BlePairingLogic>(null, canvas, f => f switch
        {
            "pairedDevicesParent" => paired,
            "nearbyDeviceParent" => nearby,
            _ => null,
        });
        SG_Util.SetButtonText(logic.pairedDeviceTemplate.UnpairButton, "Unpair");
        SG_Util.SetButtonText(logic.confirmBox.confirmButtonElement, "Confirm");
        SG_Util.SetButtonText(logic.confirmBox.cancelButtonElement, "Cancel");
        Button back = SceneKit.Child<Button>(canvas, "backBtn");
        SG_Util.SetButtonText(back, "Back");
        back.onClick.AddListener(logic.ReturnToMain);

        // a scroll view with a heading; items go into its content
        RectTransform List(string name, string heading)
        {
            SceneKit.Child<Text>(canvas, name + "Heading").text = heading;
            SC_StaticScrollList list = SceneKit.Make<SC_StaticScrollList>(name, canvas);
            return SceneKit.Child<RectTransform>(list.viewPort, "content");
        }
    }
}
