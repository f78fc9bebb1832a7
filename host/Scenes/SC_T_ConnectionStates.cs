// Scene SC_T_ConnectionStates: the test page listing every connection state of the device library.
public static partial class Scenes
{
    static void SC_T_ConnectionStates()
    {
        SceneKit.Make<SC_T_ConnectionStates>();
    }
}
