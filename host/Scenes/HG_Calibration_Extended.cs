// Scene HG_Calibration_Extended: the hand calibration of HG_Calibration_v2 with more poses, each held longer.
using SG;

public static partial class Scenes
{
    static void HG_Calibration_Extended()
    {
        SG_CalibrationVoid calibration = HandCalibration("Extended hand calibration");
        calibration.poses = new string[] { "Open your hand and stretch your fingers", "Make a fist", "Give a thumbs up", "Spread your fingers wide" };
        calibration.poseTime = 5f;
    }
}
