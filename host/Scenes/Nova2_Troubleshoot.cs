// Scene Nova2_Troubleshoot: the Nova 2 troubleshooter (Nova2_Troubleshooter) with its sensor, squeeze, vibration and report steps, and a hand model per side.
using SG;
using SG.Util;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the troubleshooter for Nova 2 gloves first, then creates each step as a child of its
    /// object and hands them to Steps.
    /// </summary>
    static void Nova2_Troubleshoot()
    {
        Nova2_Troubleshooter logic = Troubleshooter<Nova2_Troubleshooter>(SGCore.DeviceType.Nova2, out Transform preview);
        // The sensor step gets six sliders; their check marks are added later in Steps.
        Nova2_SensorTests sensors = SceneKit.Make<Nova2_SensorTests>(null, logic.transform, p => p == "sensorSliders" ? 6 : null);
        Nova2_SqueezeTests squeeze = SceneKit.Make<Nova2_SqueezeTests>(null, logic.transform);
        // Four waveforms, one per listed motor, are paired with four vibration buttons.
        Nova2_VibroTests vibration = SceneKit.Make<Nova2_VibroTests>(null, logic.transform, p => p == "vibrationPatterns" ? new[] { Waveform(VibrationLocation.Thumb_Tip),
            Waveform(VibrationLocation.Index_Tip), Waveform(VibrationLocation.Palm_IndexSide), Waveform(VibrationLocation.WholeHand) } : p == "vibrationButtons" ? 4 : null);
        // Steps pairs each step with the title after it, in this order. The sensors step is first,
        // so the hand preview's rotation slider goes under it.
        Steps(logic, preview, sensors.sensorSliders, sensors, "Sensor Output", squeeze, "Squeeze", vibration, "Vibration",
            SubmitForm(SceneKit.Make<TS_SubmitForm>(null, logic.transform)), "Contact Support");
        // These labels are set after Steps, on buttons that SceneKit.Make already created inside
        // each step.
        SG_Util.SetButtonText(sensors.resetCalBtn, "Reset Calibration");
        squeeze.strapSlider.Title = "Squeeze";
        SG_Util.SetButtonText(squeeze.onButton, "On");
        SG_Util.SetButtonText(squeeze.offButton, "Off");
        SG_Util.SetButtonText(squeeze.toggleBtn, "Toggle");
        SG_Util.SetButtonText(vibration.testAllButton, "Test All");
    }
}
