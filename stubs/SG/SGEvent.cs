// Stand-in for the maker's Unity plugin: the plugin's argument-less event.
namespace SG.Util
{
    /// <summary> A UnityEvent without arguments, used throughout the plugin. </summary>
    [System.Serializable]
    public class SGEvent : UnityEngine.Events.UnityEvent { }
}
