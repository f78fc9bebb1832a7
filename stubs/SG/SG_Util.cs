// Stand-in for the maker's Unity plugin: utility functions used by the scripts.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace SG.Util
{
    /// <summary> An axis to move or rotate along. </summary>
    public enum MoveAxis
    {
        X,
        Y,
        Z
    }

    public static class SG_Util
    {
        /// <summary> The ZenroZa folder where settings, logs and profiles are kept, ending with a separator. </summary>
        public static string ZenroZaDir
        {
            get { return SGCore.Util.FileIO.GetZenroZaFileDirectory() + Path.DirectorySeparatorChar; }
        }

        /// <summary> Sets the text of the Text component on (or below) a button. </summary>
        public static void SetButtonText(Button button, string text)
        {
            if (button == null)
            {
                return;
            }
            Text txt = button.GetComponentInChildren<Text>(true); // callers label buttons of hidden troubleshooter steps
            if (txt != null)
            {
                txt.text = text;
            }
        }

        /// <summary> Maps a value from the range [fromMin .. fromMax] to [toMin .. toMax]. Not clamped. </summary>
        public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            if (fromMax == fromMin)
            {
                return toMin;
            }
            return toMin + ((value - fromMin) / (fromMax - fromMin)) * (toMax - toMin);
        }

        /// <summary> The unit vector of an axis. </summary>
        public static Vector3 GetAxis(MoveAxis axis)
        {
            switch (axis)
            {
                case MoveAxis.X: return Vector3.right;
                case MoveAxis.Y: return Vector3.up;
                default: return Vector3.forward;
            }
        }

        /// <summary> Index of an item in a list, -1 if it is not in there. </summary>
        public static int ListIndex<T>(this List<T> list, T item)
        {
            return list.IndexOf(item);
        }
    }
}
