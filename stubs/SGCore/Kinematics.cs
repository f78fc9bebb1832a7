// Stand-in for the maker's device API (SGCore): rotations and vectors, the stability check of calibration, and legacy hand profiles.
using System;
using System.IO;
using Newtonsoft.Json;
using SGCore.Kinematics;
using SGCore.Util;

namespace SGCore.Kinematics
{
    /// <summary> A 3D vector (positions in mm, or angles in radians). </summary>
    public class Vect3D
    {
        public float x, y, z;

        public Vect3D(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vect3D operator +(Vect3D a, Vect3D b) { return new Vect3D(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vect3D operator -(Vect3D a, Vect3D b) { return new Vect3D(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vect3D operator *(Vect3D a, float f) { return new Vect3D(a.x * f, a.y * f, a.z * f); }

        public float Magnitude() { return (float)Math.Sqrt(x * x + y * y + z * z); }
    }

    /// <summary> A rotation quaternion. Euler angles are in radians, applied z, then x, then y (as in Unity). </summary>
    public class Quat
    {
        public float x, y, z, w;

        public Quat(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quat identity { get { return new Quat(0, 0, 0, 1); } }

        public static Quat operator *(Quat a, Quat b)
        {
            return new Quat(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quat Normalize(Quat q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m > 0 ? new Quat(q.x / m, q.y / m, q.z / m, q.w / m) : identity;
        }

        public static Quat Invert(Quat q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n > 0 ? new Quat(-q.x / n, -q.y / n, -q.z / n, q.w / n) : identity;
        }

        public static Quat FromEuler(Vect3D euler)
        {
            Quat qx = new Quat((float)Math.Sin(euler.x / 2), 0, 0, (float)Math.Cos(euler.x / 2));
            Quat qy = new Quat(0, (float)Math.Sin(euler.y / 2), 0, (float)Math.Cos(euler.y / 2));
            Quat qz = new Quat(0, 0, (float)Math.Sin(euler.z / 2), (float)Math.Cos(euler.z / 2));
            return qy * qx * qz;
        }

        public Vect3D ToEuler()
        {
            return new Vect3D((float)Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1)),
                              (float)Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)),
                              (float)Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)));
        }
    }
}

namespace SGCore.Calibration
{
    /// <summary> Reports whether a value stayed within maxDeviation of where it settled for at least stableTime seconds. </summary>
    public class SG_StabilityChecker
    {
        readonly float maxDeviation, stableTime;
        float reference, timer;
        bool hasValue;

        public bool IsSteady { get; private set; }

        public SG_StabilityChecker(float maxDeviation, float stableTime)
        {
            this.maxDeviation = maxDeviation;
            this.stableTime = stableTime;
        }

        public void CheckStability(float value, float dT)
        {
            if (!hasValue || Math.Abs(value - reference) > maxDeviation)
            {
                reference = value;
                timer = 0;
                hasValue = true;
            }
            else
            {
                timer += dT;
            }
            IsSteady = timer >= stableTime;
        }
    }
}

namespace SGCore.Legacy
{
    /// <summary> The sensor ranges of a Nova in a legacy hand profile: per finger x/y/z min and max. </summary>
    public class Nova_Profile
    {
        public Vect3D[] sensorMin, sensorMax;
    }

    public static class Nova_Calibration
    {
        /// <summary> Puts calibrated sensor ranges into a legacy profile. </summary>
        public static void ApplyInterpolationValues_DefaultCalibration(Vect3D[] minValues, Vect3D[] maxValues, ref Nova_Profile profile)
        {
            profile = new Nova_Profile { sensorMin = minValues, sensorMax = maxValues };
        }
    }

    /// <summary> A hand profile in the legacy format, stored in the HandProfiles folder of the ZenroZa folder. </summary>
    public class HandProfile
    {
        public bool rightHanded;
        public Nova_Profile novaProfile;

        /// <summary> An uncalibrated profile: every sensor range 0..1. </summary>
        public static HandProfile Default(bool rightHanded)
        {
            Vect3D[] min = new Vect3D[5], max = new Vect3D[5];
            for (int i = 0; i < 5; i++)
            {
                min[i] = new Vect3D(0, 0, 0);
                max[i] = new Vect3D(1, 1, 1);
            }
            return new HandProfile { rightHanded = rightHanded, novaProfile = new Nova_Profile { sensorMin = min, sensorMax = max } };
        }

        public static bool StoreProfile(HandProfile profile)
        {
            return FileIO.SaveTxtFile(Path.Combine(FileIO.GetZenroZaFileDirectory(), "HandProfiles"), (profile.rightHanded ? "Right" : "Left") + "HandProfile.json",
                new string[] { JsonConvert.SerializeObject(profile, Formatting.Indented) });
        }
    }
}

namespace SGCoreCS
{
    /// <summary> Placeholder: SC_SoftwareInstallation imports this namespace but uses nothing from it. </summary>
    internal static class Namespace { }
}

namespace SGCoreCS.ExtClasses
{
    /// <summary> Placeholder: SC_SoftwareInstallation imports this namespace but uses nothing from it. </summary>
    internal static class Namespace { }
}
