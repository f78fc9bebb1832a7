// Scene Nova_TroubleShoot_v2: the Nova troubleshooter (Nova_Troubleshoot_v2) with its sensor, vibration, connection and report steps, and a hand model per side.
using System;
using System.Collections.Generic;
using SG;
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Nova_TroubleShoot_v2()
    {
        Nova_Troubleshoot_v2 logic = Troubleshooter<Nova_Troubleshoot_v2>(SGCore.DeviceType.Nova1, out Transform preview);
        Nova_SensorTests sensors = SceneKit.Make<Nova_SensorTests>(null, logic.transform, p => p == "sensorSliders" ? 5 : null);
        sensors.abdWarningLabel.gameObject.AddComponent<Button>().onClick.AddListener(sensors.DismissWarning);
        Nova_VibrationTests vibration = SceneKit.Make<Nova_VibrationTests>(null, logic.transform, p => p == "vibrationPatterns"
            ? new[] { Waveform(VibrationLocation.Thumb_Tip), Waveform(VibrationLocation.Index_Tip), Waveform(VibrationLocation.WholeHand) } : p == "vibrationButtons" ? 3 : null);
        SC_BluetoothTests connection = SceneKit.Make<SC_BluetoothTests>(null, logic.transform);
        Steps(logic, preview, sensors.sensorSliders, sensors, "Sensor Output", vibration, "Vibration", connection, "Connection",
            SubmitForm(SceneKit.Make<TS_SubmitForm>(null, logic.transform)), "Contact Support");
        SG_Util.SetButtonText(sensors.resetCalBtn, "Reset Calibration");
        SG_Util.SetButtonText(vibration.testAllButton, "Test All");
    }

    /// <summary> A troubleshooter T with Next / Previous and Back buttons, and a left and right hand model, linking to gloves of TYPE, under a hand PREVIEW. </summary>
    static T Troubleshooter<T>(SGCore.DeviceType type, out Transform preview) where T : SC_TroubleShootLogic
    {
        Transform hands = preview = SceneKit.Child<Transform>(null, "handPreview");
        Func<string, SG_TrackedHand> hand = name => SceneKit.Make<SG_TrackedHand>(name, hands);
        SG_TrackedHand left = hand("leftHandModel"), right = hand("rightHandModel");
        left.handSide = HandSide.LeftHand;
        left.gloveHardware.connectsToType = right.gloveHardware.connectsToType = type;
        T logic = SceneKit.Make<T>(null, null, p => p == "leftHandModel" ? left : p == "rightHandModel" ? right : p == "testScripts" ? SceneKit.Skip : null);
        NavButtons(logic);
        return logic;
    }

    /// <summary> Labels a troubleshooter's Next and Previous buttons and gives it a Back button. </summary>
    static void NavButtons(SC_TroubleShootLogic logic)
    {
        SG_Util.SetButtonText(logic.nextBtn, "Next");
        SG_Util.SetButtonText(logic.prevBtn, "Previous");
        SG_Util.SetButtonText(SceneKit.Make<SC_BackButton>(null, logic.transform).backBtn, "Back");
    }

    /// <summary> Labels the last step of a troubleshooter: contact support and generate a report. </summary>
    static TS_SubmitForm SubmitForm(TS_SubmitForm form)
    {
        SG_Util.SetButtonText(form.websiteButton, "Website");
        SG_Util.SetButtonText(form.sgDocsBtn, "Documentation");
        SG_Util.SetButtonText(form.locateLogsButton, "Generate Report");
        return form;
    }

    /// <summary> Sets the troubleshooter's steps (step, title, ...), each one showing its objects while open; the first step's sliders get check marks, and a rotation slider for the hand PREVIEW. </summary>
    static void Steps(SC_TroubleShootLogic logic, Transform preview, SC_SensorSlider[] sliders, params object[] stepsAndTitles)
    {
        foreach (SC_SensorSlider slider in sliders) slider.checkMark.AddComponent<Image>().sprite = new Sprite("checkMark");
        SceneKit.Make<SC_RotationSlider>(null, ((Component)stepsAndTitles[0]).transform, p => p == "objectToRotate" ? preview : null);
        logic.testScripts = new MonoBehaviour[stepsAndTitles.Length / 2];
        for (int i = 0; i < logic.testScripts.Length; i++)
        {
            MonoBehaviour step = (MonoBehaviour)stepsAndTitles[2 * i];
            List<GameObject> assets = new List<GameObject>();
            foreach (Transform child in step.transform) assets.Add(child.gameObject);
            SetStep(step, assets.ToArray(), (string)stepsAndTitles[2 * i + 1]);
            logic.testScripts[i] = step;
        }
    }

    static SG_CustomWaveform Waveform(VibrationLocation motor)
    {
        SG_CustomWaveform wave = ScriptableObject.CreateInstance<SG_CustomWaveform>();
        wave.name = motor.ToString();
        wave.intendedMotor = motor;
        return wave;
    }
}
