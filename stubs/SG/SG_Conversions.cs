// Stand-in for the maker's Unity plugin: conversions between the device API's and Unity's math types.
using SGCore.Kinematics;
using UnityEngine;

namespace SG.Util
{
    public static class SG_Conversions
    {
        /// <summary> The device API uses Unity's rotation conventions, so the values carry over. </summary>
        public static Quaternion ToUnityQuaternion(this Quat q)
        {
            return new Quaternion(q.x, q.y, q.z, q.w);
        }

        public static Quat ToQuaternion(this Quaternion q)
        {
            return new Quat(q.x, q.y, q.z, q.w);
        }

        /// <summary> An angle in radians as a string in degrees, e.g. "45.0°". </summary>
        public static string DegString(this float radians)
        {
            return (radians * Mathf.Rad2Deg).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "°";
        }
    }
}
