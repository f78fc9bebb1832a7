// Stand-in for the maker's device API (SGCore): haptic gloves (Nova, Nova 2), their sensor data and haptic commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SGCore.Haptics;
using SGCore.Kinematics;
using SGCore.Util;

namespace SGCore
{
    /// <summary> A glove with sensors and haptics: a DK1 (SG.ZenroZa), a Nova or a Nova 2. </summary>
    public abstract class HapticGlove : SGDevice
    {
        internal HapticGlove(string id) : base(id) { }

        /// <summary> The first connected glove. </summary>
        public static bool GetGlove(out HapticGlove glove)
        {
            glove = DeviceList.FirstConnected<HapticGlove>();
            return glove != null;
        }

        /// <summary> The gloves in the device list, or only the connected ones. </summary>
        public static HapticGlove[] GetHapticGloves(bool connectedOnly)
        {
            return DeviceList.GetDevices<HapticGlove>().Where(g => !connectedOnly || g.Reachable()).ToArray();
        }

        public bool IsRight() { return right; }

        /// <summary> Force feedback per finger (thumb first), 0..1, sent with SendHaptics. </summary>
        public void QueueFFBLevels(float[] levels01) { QueueLevels("force feedback", levels01); }

        /// <summary> Sends the queued commands. Levels print only when they change. </summary>
        public bool SendHaptics() { return Send(); }

        public void StopHaptics() { Stop("stop haptics", true); }

        public void StopVibrations() { Stop("stop vibrations", false); }

        public bool GetIMURotation(out Quat rotation)
        {
            bool ok = IsConnected();
            rotation = ok ? new Quat(imu.x, imu.y, imu.z, imu.w) : Quat.identity;
            return ok;
        }

        /// <summary> Restarts the sensor normalization from the current sensor values. </summary>
        public void ResetCalibration()
        {
            normalizer = new SensorNormalization(MinimalMovement);
            normalizer.UpdateNormalization(sensors);
            Print("reset calibration");
        }

        /// <summary> Min/max per sensor of the values seen since the last ResetCalibration. </summary>
        public SensorNormalization GetSensorNormalizer() { return normalizer; }

        /// <summary> The sensor values in normalizer order (as ToNormalizedValues gives them; a DK1: 4 angles per finger, in radians). </summary>
        public bool GetNormalizedSensorValues(out float[] values)
        {
            bool ok = IsConnected();
            values = ok ? (float[])sensors.Clone() : new float[0];
            return ok;
        }

        public GloveInfo GetGloveModel() { return new GloveInfo(this); }

        /// <summary> Force feedback channels of the first ffbFingers fingers, then a vibration channel per motor. </summary>
        internal static IEnumerable<string> ChannelNames(int ffbFingers, Type motors)
        {
            return Enum.GetNames(typeof(Finger)).Take(ffbFingers).Select(f => "FFB " + f).Concat(Enum.GetNames(motors).Select(m => "Vibro " + m));
        }
    }

    /// <summary> What a glove is made of. </summary>
    public class GloveInfo
    {
        readonly HapticGlove glove;

        internal GloveInfo(HapticGlove glove) { this.glove = glove; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(new
            {
                DeviceType = glove.GetDeviceType().ToString(),
                DeviceID = glove.GetDeviceID(),
                RightHanded = glove.IsRight(),
                HardwareVersion = glove.GetHardwareVersion(),
                Firmware = glove.FirmwareString(),
                Sensors = glove.MinimalMovement.Length,
                HapticChannels = glove.GetHapticChannelInfo(),
            });
        }
    }
}

namespace SGCore.Haptics
{
    /// <summary> A vibration: amplitude 0..1 for a duration (s) at a frequency (Hz). </summary>
    public class CustomWaveform
    {
        public float Amplitude { get; set; }
        public float Duration { get; set; }
        public float Frequency { get; set; }

        public CustomWaveform(float amplitude, float duration_s, float frequency)
        {
            Amplitude = amplitude;
            Duration = duration_s;
            Frequency = frequency;
        }
    }
}

namespace SGCore.Nova
{
    /// <summary> Sensor values of a Nova: per finger (thumb, index, middle, ring) y = flexion, thumb z = abduction. </summary>
    public class Nova_SensorData
    {
        public Vect3D[] SensorValues { get; internal set; }
    }

    /// <summary> Sensor values of a Nova 2: per finger (thumb, index, middle, ring) y = flexion (index: proximal), x = index distal, thumb z = abduction. </summary>
    public class Nova2_SensorData
    {
        public Vect3D[] SensorValues { get; internal set; }
    }

    /// <summary> A Nova glove: force feedback on four fingers, vibration on thumb, index and wrist, five sensors. </summary>
    public class NovaGlove : HapticGlove
    {
        public enum Nova_VibroMotors { Wrist, Thumb, Index }

        internal NovaGlove(string id) : base(id) { }

        internal override float[] MinimalMovement { get { return GetMinimalSensorMovement(); } }

        internal override string[] Channels { get { return ChannelNames(4, typeof(Nova_VibroMotors)).ToArray(); } }

        public override DeviceType GetDeviceType() { return DeviceType.Nova1; }

        public override bool HasBattery() { return true; }

        public static bool GetNovaGlove(out NovaGlove glove)
        {
            glove = DeviceList.FirstConnected<NovaGlove>();
            return glove != null;
        }

        /// <summary> Per sensor (thumb abduction, thumb, index, middle, ring flexion), how far it must move for calibration. </summary>
        public static float[] GetMinimalSensorMovement() { return new float[] { 150, 200, 200, 200, 200 }; }

        /// <summary> Thumb abduction, thumb, index, middle and ring flexion. </summary>
        public static float[] ToNormalizedValues(Nova_SensorData data)
        {
            Vect3D[] v = data.SensorValues;
            return new float[] { v[0].z, v[0].y, v[1].y, v[2].y, v[3].y };
        }

        public bool GetSensorData(out Nova_SensorData data)
        {
            data = null;
            if (!IsConnected())
            {
                return false;
            }
            data = new Nova_SensorData { SensorValues = new Vect3D[] { new Vect3D(0, sensors[1], sensors[0]), new Vect3D(0, sensors[2], 0), new Vect3D(0, sensors[3], 0), new Vect3D(0, sensors[4], 0) } };
            return true;
        }

        /// <summary> Wrist vibration 0..1, sent with SendHaptics. </summary>
        public void QueueWristLevel(float level01) { QueueLevels("wrist vibration", new float[] { level01 }); }

        /// <summary> Plays a waveform on a motor, now or with the next SendHaptics. </summary>
        public bool SendCustomWaveform(CustomWaveform waveform, Nova_VibroMotors motor, bool sendImmediate = true)
        {
            return SendWaveform(waveform, motor.ToString(), sendImmediate);
        }
    }

    /// <summary> A Nova 2 glove: force feedback on four fingers, vibration motors, a squeezing wrist strap, six sensors. </summary>
    public class Nova2Glove : HapticGlove
    {
        public enum Nova2_VibroMotors { Wrist, PalmCenter, Thumb, Index }

        internal Nova2Glove(string id) : base(id) { }

        internal override float[] MinimalMovement { get { return new float[] { 150, 200, 200, 200, 200, 200 }; } }

        internal override string[] Channels { get { return ChannelNames(4, typeof(Nova2_VibroMotors)).Append("Squeeze").ToArray(); } }

        public override DeviceType GetDeviceType() { return DeviceType.Nova2; }

        public override bool HasBattery() { return true; }

        public static bool GetNova2Glove(out Nova2Glove glove)
        {
            glove = DeviceList.FirstConnected<Nova2Glove>();
            return glove != null;
        }

        /// <summary> Every Nova 2 in the device list, connected or not. </summary>
        public static Nova2Glove[] GetNova2Gloves() { return DeviceList.GetDevices<Nova2Glove>(); }

        /// <summary> Thumb abduction, thumb flexion, index proximal, index distal, middle and ring flexion. </summary>
        public static float[] ToNormalizedValues(Nova2_SensorData data)
        {
            Vect3D[] v = data.SensorValues;
            return new float[] { v[0].z, v[0].y, v[1].y, v[1].x, v[2].y, v[3].y };
        }

        public bool GetSensorData(out Nova2_SensorData data)
        {
            data = null;
            if (!IsConnected())
            {
                return false;
            }
            data = new Nova2_SensorData { SensorValues = new Vect3D[] { new Vect3D(0, sensors[1], sensors[0]), new Vect3D(sensors[3], sensors[2], 0), new Vect3D(0, sensors[4], 0), new Vect3D(0, sensors[5], 0) } };
            return true;
        }

        /// <summary> Wrist strap squeeze 0..1, sent with SendHaptics. </summary>
        public void QueueSqueezeLevel(float level01) { QueueLevels("squeeze", new float[] { level01 }); }

        /// <summary> Plays a waveform on a motor, now or with the next SendHaptics. </summary>
        public bool SendCustomWaveform(CustomWaveform waveform, Nova2_VibroMotors motor, bool sendImmediate = true)
        {
            return SendWaveform(waveform, motor.ToString(), sendImmediate);
        }
    }
}
