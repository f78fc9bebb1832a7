// Scene SGConn_Logic: the legacy main page: the device list and the first DK1's first sensor angle on a slider.
public static partial class Scenes
{
    static void SGConn_Logic()
    {
        SGConn_Logic page = SceneKit.Make<SGConn_Logic>();
        page.angleUI.minValue = -180;
        page.angleUI.maxValue = 180;
    }
}
