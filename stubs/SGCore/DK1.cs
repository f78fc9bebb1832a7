// Stand-in for the maker's device API (SGCore): the DK1 glove ("ZenroZa"), its sensor angles and hand pose.
using System;
using System.Linq;
using Newtonsoft.Json;
using SGCore.Kinematics;
using SGCore.Util;

namespace SGCore.SG
{
    /// <summary> Commands for the DK1's wrist thumper; scripts send them by number. </summary>
    public enum SG_ThumperCmd
    {
        None = 0,
    }

    /// <summary> The DK1's sensor angles: per finger (thumb first) abduction and three flexions, in radians. </summary>
    public class SG_SensorData
    {
        public float[][] SensorAngles { get; internal set; }

        /// <summary> How many sensor values the last packet held. </summary>
        public int ParsedValues { get; internal set; }
    }

    /// <summary> The hand pose computed from a DK1's sensor angles. </summary>
    public class SG_GlovePose
    {
        /// <summary> Per finger: y = total flexion, z = abduction (radians). </summary>
        public Vect3D[] TotalGloveAngles { get; internal set; }

        /// <summary> Per finger: base, two joints and the tip, in mm in the hand frame (x forward, y to the thumb side of a right hand, z up). </summary>
        public Vect3D[][] JointPositions { get; internal set; }

        static readonly float[][] fingerBases = { new float[] { 20, 30 }, new float[] { 80, 25 }, new float[] { 85, 5 }, new float[] { 80, -15 }, new float[] { 70, -35 } };
        static readonly float[][] segments = { new float[] { 38, 32, 26 }, new float[] { 45, 28, 22 }, new float[] { 48, 30, 23 }, new float[] { 45, 28, 22 }, new float[] { 36, 22, 19 } };

        internal SG_GlovePose(float[][] angles, bool right)
        {
            TotalGloveAngles = new Vect3D[5];
            JointPositions = new Vect3D[5][];
            for (int f = 0; f < 5; f++)
            {
                float abd = angles[f][0], flex = 0, side = right ? 1 : -1;
                Vect3D joint = new Vect3D(fingerBases[f][0], side * fingerBases[f][1], 0);
                JointPositions[f] = new Vect3D[4];
                JointPositions[f][0] = joint;
                for (int s = 0; s < 3; s++)
                {
                    flex += angles[f][s + 1];
                    Vect3D dir = new Vect3D((float)(Math.Cos(abd) * Math.Cos(flex)), side * (float)(Math.Sin(abd) * Math.Cos(flex)), -(float)Math.Sin(flex));
                    joint = joint + dir * segments[f][s];
                    JointPositions[f][s + 1] = joint;
                }
                TotalGloveAngles[f] = new Vect3D(0, flex, abd);
            }
        }
    }

    /// <summary> The DK1 glove: force feedback brakes and vibration motors per finger, a wrist thumper, four sensors per finger. </summary>
    public class ZenroZa : HapticGlove
    {
        internal ZenroZa(string id) : base(id) { }

        internal override float[] MinimalMovement { get { return Enumerable.Repeat((float)(10 * Math.PI / 180), 20).ToArray(); } }

        internal override string[] Channels { get { return ChannelNames(5, typeof(Finger)).Append("Thumper").ToArray(); } }

        public override DeviceType GetDeviceType() { return DeviceType.ZenroZa_DK1; }

        public static bool GetZenroZa(out ZenroZa glove)
        {
            glove = DeviceList.FirstConnected<ZenroZa>();
            return glove != null;
        }

        /// <summary> Vibration of one finger 0..1, sent with SendHaptics. </summary>
        public void QueueVibroLevel(Finger finger, float level01) { QueueLevels("vibration", new float[] { level01 }, (int)finger); }

        /// <summary> A thumper command, sent with SendHaptics. </summary>
        public void QueueWristCommand(SG_ThumperCmd command) { QueueOnce("thumper command " + command); }

        public bool GetSensorData(out SG_SensorData data)
        {
            data = null;
            if (!IsConnected())
            {
                return false;
            }
            data = new SG_SensorData { SensorAngles = Enumerable.Range(0, 5).Select(f => sensors.Skip(f * 4).Take(4).ToArray()).ToArray(), ParsedValues = sensors.Length };
            return true;
        }

        public bool GetGlovePose(out SG_GlovePose pose)
        {
            SG_SensorData data;
            pose = GetSensorData(out data) ? new SG_GlovePose(data.SensorAngles, IsRight()) : null;
            return pose != null;
        }

        /// <summary> Stores the poses of a calibration sequence as this hand's profile (OnDiskCalibration); false if a pose is missing. </summary>
        public bool ApplyCalibration(SG_GlovePose[] poses)
        {
            if (poses == null || poses.Any(p => p == null) || !IsConnected())
            {
                return false;
            }
            Print("calibration applied from " + poses.Length + " poses");
            string profile = JsonConvert.SerializeObject(poses.Select(p => p.TotalGloveAngles));
            return OnDiskCalibration.StoreProfile(new OnDiskCalibration(GetDeviceType(), IsRight(), profile));
        }
    }
}
