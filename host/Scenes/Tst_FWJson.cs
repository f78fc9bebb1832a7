// Scene Tst_FWJson: the developer test that prints a sample firmware order JSON.
public static partial class Scenes
{
    static void Tst_FWJson()
    {
        SceneKit.Make<Tst_FWJson>();
    }
}
