// Scene SC_ZenroZaCal: the DK1 hand calibration, with the left and right hand shown once their glove is linked.
using SG;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void SC_ZenroZaCal()
    {
        SC_ZenroZaCal cal = SceneKit.Make<SC_ZenroZaCal>();
        cal.instructionText.text = "Connect a DK1 glove to calibrate it.";
        cal.leftHand.handSide = HandSide.LeftHand;
        foreach (SG_TrackedHand hand in new[] { cal.leftHand, cal.rightHand })
        {
            hand.gloveHardware.connectsToType = SGCore.DeviceType.ZenroZa_DK1;
            hand.handModel.gameObject.AddComponent<Image>().sprite = new Sprite(hand == cal.leftHand ? "DK1_Left" : "DK1_Right");
            hand.handModel.gameObject.SetActive(false);
        }
    }
}
