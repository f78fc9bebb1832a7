// Scene Nova_Troubleshoot: the older Nova wizard, its eight pages, the connection-stability and battery pages it leaves out, and both tracked hands.
using SG;
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the Nova troubleshooter scene. It makes both tracked hands and ten step pages under
    /// one canvas, then makes the wizard and fills its fields from those objects. Finally it points
    /// every page back at the wizard. The pages must exist before the wizard, because its field
    /// lambda returns them.
    /// </summary>
    static void Nova_Troubleshoot()
    {
        Transform canvas = SceneKit.Child<Canvas>(null, "Canvas").transform;
        // The hands come first because the wizard's "leftHand" and "rightHand" fields are answered
        // with these two objects below.
        SG_TrackedHand left = NovaHand("leftHand", HandSide.LeftHand), right = NovaHand("rightHand", HandSide.RightHand);

        // Both pages are the same step type. Only the second TSStep argument and the names set
        // next tell them apart; those names match the wizard fields they fill.
        NovaTS_ValidateStep connect = TSStep<NovaTS_ValidateStep>(canvas, null), intro = TSStep<NovaTS_ValidateStep>(canvas, "Instructions");
        connect.name = "connectionInstr";
        intro.name = "initialInstr";
        // testAssets[0] is indexed directly, so each of these pages must already hold at least one
        // test asset, with a Text named "instructions" under it.
        SceneKit.Child<Text>(connect.testAssets[0].transform, "instructions").text = "Connect your Nova Glove to this computer and turn it on. The troubleshooter starts as soon as it is found.";
        SceneKit.Child<Text>(intro.testAssets[0].transform, "instructions").text = "This troubleshooter tests your Nova Glove's connection, sensors, force-feedback, vibration motors and IMU. Use Next and Previous, or the arrow keys, to go through the steps.";
        NovaTS_SpeedTest speed = TSStep<NovaTS_SpeedTest>(canvas, null);
        // The field lambda answers "sensorSliders" with 5 and every other field with null. The
        // loop below then reaches the checkMark of each resulting slider.
        NovaTS_Sensors sensors = TSStep<NovaTS_Sensors>(canvas, null, f => f == "sensorSliders" ? 5 : null);
        foreach (SC_SensorSlider slider in sensors.sensorSliders) slider.checkMark.AddComponent<Image>().sprite = new Sprite("checkMark");
        SG_Util.SetButtonText(sensors.resetCalBtn, "Reset Calibration");
        NovaTS_FFBTest ffb = TSStep<NovaTS_FFBTest>(canvas, null, f => f == "fingerLevels" ? 4 : null);
        SG_Util.SetButtonText(ffb.onBtn, "On");
        SG_Util.SetButtonText(ffb.offBtn, "Off");
        SG_Util.SetButtonText(ffb.toggleBtn, "Toggle");
        // Each vibration pattern is built from one motor and a duration: 0.3 s for the thumb tip,
        // 0.3 s for the index tip and 0.5 s for the whole hand.
        NovaTS_VibroTest vibro = TSStep<NovaTS_VibroTest>(canvas, null, f => f switch
        {
            "vibrationButtons" => 3,
            "vibrationPatterns" => new[] { NovaWave(VibrationLocation.Thumb_Tip, 0.3f), NovaWave(VibrationLocation.Index_Tip, 0.3f), NovaWave(VibrationLocation.WholeHand, 0.5f) },
            _ => null,
        });
        SG_Util.SetButtonText(vibro.testAllButton, "Test all");
        // The calibrated-rotation field is answered with a type, SC_ColorCube, rather than with an
        // existing object.
        NovaTS_IMUTest imu = TSStep<NovaTS_IMUTest>(canvas, null, f => f == "calibratedIMU" ? typeof(SC_ColorCube) : null);
        SG_Util.SetButtonText(imu.calibrButton, "Re-zero");
        TSMirror(imu.sensorText);
        NovaTS_FurtherReads final = TSStep<NovaTS_FurtherReads>(canvas, "Further Resources");
        SG_Util.SetButtonText(final.websiteButton, "Website");
        SG_Util.SetButtonText(final.locateLogsButton, "Generate Report");
        // The stability and battery pages are made like the others. They are then hidden, yet they
        // are still handed to the wizard and linked back to it.
        NovaTS_ConnectionCheck stability = TSStep<NovaTS_ConnectionCheck>(canvas, null);
        NovaTS_BatteryTests battery = TSStep<NovaTS_BatteryTests>(canvas, null);
        stability.gameObject.SetActive(false); // not a step of the wizard
        battery.gameObject.SetActive(false);

        // Each wizard field name maps to one object built above, for example "testStability" to
        // the hidden stability page. Any name not listed gets null.
        Nova_Troubleshoot wizard = SceneKit.Make<Nova_Troubleshoot>(null, canvas, f => f switch
        {
            "leftHand" => left, "rightHand" => right,
            "connectionInstr" => connect, "initialInstr" => intro, "testStability" => stability, "sensorModule" => sensors, "ffbModule" => ffb,
            "vibroModule" => vibro, "imuModule" => imu, "finalPage" => final, "batteryModule" => battery, "speedModule" => speed,
            _ => null,
        });
        SG_Util.SetButtonText(wizard.prevBtn, "Previous");
        SG_Util.SetButtonText(wizard.nextBtn, "Next");
        // This must run after the wizard exists. It covers all ten pages, the two hidden ones
        // included, so each page holds the same troubleShooter.
        foreach (NovaTS_ValidateStep page in new NovaTS_ValidateStep[] { connect, intro, speed, sensors, ffb, vibro, imu, final, stability, battery }) page.troubleShooter = wizard;
    }

    /// <summary> A tracked hand whose glove links only to a Nova of that hand. </summary>
    static SG_TrackedHand NovaHand(string name, HandSide side)
    {
        SG_TrackedHand hand = SceneKit.Make<SG_TrackedHand>(name);
        hand.handSide = side;
        hand.gloveHardware.connectsToType = SGCore.DeviceType.Nova1;
        return hand;
    }

    /// <summary>
    /// Starts from the waveform that Waveform gives for the motor and overrides only its duration.
    /// For example, NovaWave(VibrationLocation.Index_Tip, 0.3f) gives that waveform lasting 0.3 s.
    /// </summary>
    static SG_CustomWaveform NovaWave(VibrationLocation motor, float duration)
    {
        SG_CustomWaveform wave = Waveform(motor);
        wave.duration_s = duration;
        return wave;
    }
}
