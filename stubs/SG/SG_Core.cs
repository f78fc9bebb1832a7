// Stand-in for the maker's Unity plugin: the scene object that keeps the connection to the gloves.
using UnityEngine;

namespace SG
{
    public class SG_Core : MonoBehaviour
    {
        /// <summary> On Android, the plugin checks the connection states each frame while this is true. No effect on desktop. </summary>
        public static bool andr_checkConnectionStates = false;

        /// <summary> True when an SG_Core is present in the current scene. </summary>
        public static bool ExistsInScene
        {
            get { return FindObjectOfType<SG_Core>() != null; }
        }
    }
}
