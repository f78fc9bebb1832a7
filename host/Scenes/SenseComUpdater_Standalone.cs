// The updater's scene SenseComUpdater_Standalone: SC_AutoUpdater with its texts, rolling log, progress bar and animated loading bar.
public static partial class Scenes
{
    static void SenseComUpdater_Standalone()
    {
        SceneKit.Make<SC_AutoUpdater>("SenseComUpdater");
    }
}
