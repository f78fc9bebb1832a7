// Scene HG_Calibration_v2: the plugin's hand calibration of the Nova / Nova 2 gloves, the legacy profiles, and a back button.
using SG;
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void HG_Calibration_v2()
    {
        HandCalibration("Hand calibration");
    }

    /// <summary> What both calibration scenes hold: a title, the calibration sequence, SC_LegacyCalibration on it, and the back button. </summary>
    static SG_CalibrationVoid HandCalibration(string title)
    {
        SC_HapitcGloveCalibration scene = SceneKit.Make<SC_HapitcGloveCalibration>();
        SceneKit.Child<Text>(scene.transform, "title").text = title;
        SG_CalibrationVoid calibration = SceneKit.Make<SG_CalibrationVoid>(null, scene.transform);
        SceneKit.Make<SC_LegacyCalibration>(null, scene.transform, f => f == "calLogic" ? calibration : null);
        Button back = SceneKit.Child<Button>(scene.transform, "backButton");
        SG_Util.SetButtonText(back, "Back");
        back.onClick.AddListener(scene.ReturnToMain);
        return calibration;
    }
}
