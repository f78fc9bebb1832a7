// Scene DK1_TroubleShoot_v2: the DK1 troubleshooter with its sensor, vibration, force-feedback, IMU and report steps, and both DK1 models.
using System.Linq;
using System.Reflection;
using SG;
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void DK1_TroubleShoot_v2()
    {
        Transform canvas = SceneKit.Child<Canvas>(null, "Canvas").transform;
        SG_DK1Model left = SceneKit.Make<SG_DK1Model>("leftHandGloveModel"), right = SceneKit.Make<SG_DK1Model>("rightHandGloveModel");
        left.handSide = HandSide.LeftHand;

        DK1_SensorTests sensors = TSStep<DK1_SensorTests>(canvas, "Sensor Data", f => f == "sensorVisuals" ? 5 : f.EndsWith("/sensorTexts") || f.EndsWith("/checkMarks") ? 4 : null);
        DK1_VibroTests vibro = TSStep<DK1_VibroTests>(canvas, "Vibration", f => f == "fingerButtons" ? 5 : null);
        for (int i = 0; i < 5; i++) SG_Util.SetButtonText(vibro.fingerButtons[i], ((SGCore.Finger)i).ToString());
        SG_Util.SetButtonText(vibro.wristButton, "Wrist");
        SG_Util.SetButtonText(vibro.allTestBtn, "Test all");
        DK1_ForceFeedbackTest ffb = TSStep<DK1_ForceFeedbackTest>(canvas, "Force-Feedback", f => f == "fingerLevels" ? 5 : null);
        ffb.instructionTxt.text = "Your ZenroZa has a brake on each finger. Use the sliders or the buttons to set them, the keys 1-5 to toggle one finger, or Space to toggle all.";
        SG_Util.SetButtonText(ffb.onBtn, "On");
        SG_Util.SetButtonText(ffb.offBtn, "Off");
        SG_Util.SetButtonText(ffb.toggleBtn, "Toggle");
        DK1_IMUTest imu = TSStep<DK1_IMUTest>(canvas, "IMU", f => f == "calibratedIMU" ? typeof(SC_ColorCube) : null);
        SG_Util.SetButtonText(imu.calibrButton, "Re-zero");
        TSMirror(imu.sensorText);
        TS_SubmitForm report = SubmitForm(TSStep<TS_SubmitForm>(canvas, "Contact Support"));

        DK1_TroubleShoot_v2 logic = SceneKit.Make<DK1_TroubleShoot_v2>(null, canvas, f => f switch
        {
            "testScripts" => new MonoBehaviour[] { sensors, vibro, ffb, imu, report },
            "leftHandGloveModel" => left,
            "rightHandGloveModel" => right,
            _ => null,
        });
        NavButtons(logic);
    }

    /// <summary> A troubleshooter step (or Nova_Troubleshoot page) with its title; its widgets go into one panel, its test assets, shown while it is open. </summary>
    static T TSStep<T>(Transform parent, string title, System.Func<string, object> fields = null) where T : MonoBehaviour
    {
        T step = SceneKit.Make<T>(typeof(T).Name, parent, f => f == "testAssets" || f == "troubleShooter" ? SceneKit.Skip : fields?.Invoke(f));
        Transform panel = SceneKit.Child<RectTransform>(step.transform, "panel");
        foreach (Transform child in step.transform.Cast<Transform>().ToList()) if (child != panel) child.SetParent(panel, false);
        SetStep(step, new[] { panel.gameObject }, title);
        return step;
    }

    /// <summary> Sets a step's test assets and, unless null, its title (protected fields that the step scripts share by name, not by a base class). </summary>
    static void SetStep(MonoBehaviour step, GameObject[] assets, string title)
    {
        step.GetType().GetField("testAssets").SetValue(step, assets);
        if (title != null) step.GetType().GetField(step is NovaTS_ValidateStep ? "subTitle" : "testTitle", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(step, title);
    }

    /// <summary> A 3D text beside a UI text, mirroring it. </summary>
    static void TSMirror(Text uiText)
    {
        SceneKit.Make<SC_CloneTxt>("worldReadout", uiText.transform.parent, f => f == "UIText" ? uiText : null).direction = SC_CloneTxt.CloneDirection.UI_to_World;
    }
}
