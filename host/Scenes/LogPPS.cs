// Scene LogPPS: the debug overlay with the first glove's packets per second.
public static partial class Scenes
{
    static void LogPPS()
    {
        SceneKit.Make<LogPPS>();
    }
}
