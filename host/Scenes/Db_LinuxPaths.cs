// Scene Db_LinuxPaths: the debug page with the ZenroZa file and cache folders.
public static partial class Scenes
{
    static void Db_LinuxPaths()
    {
        SceneKit.Make<Db_LinuxPaths>();
    }
}
