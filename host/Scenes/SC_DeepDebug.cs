// Scene SC_DeepDebug: the debug page with the back-end's device strings and a button back to the main window.
using UnityEngine.UI;

public static partial class Scenes
{
    static void SC_DeepDebug()
    {
        SC_DeepDebug page = SceneKit.Make<SC_DeepDebug>();
        SceneKit.Child<Button>(page.transform, "backBtn").onClick.AddListener(page.BackToMain);
    }
}
