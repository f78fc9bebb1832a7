// Stand-in for the maker's device API (SGCore): files in the ZenroZa folder, sensor normalization and calibration profiles.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using SGCore.Util;

namespace SGCore.Util
{
    /// <summary> The ZenroZa folder ($XDG_CONFIG_HOME/ZenroZa, or $HOME/.config/ZenroZa) and text files. </summary>
    public static class FileIO
    {
        /// <summary> The ZenroZa folder, created if needed. </summary>
        public static string GetZenroZaFileDirectory()
        {
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            if (string.IsNullOrEmpty(config))
            {
                config = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".config");
            }
            return Directory.CreateDirectory(Path.Combine(config, "ZenroZa")).FullName;
        }

        /// <summary> The Cache folder inside the ZenroZa folder, created if needed. </summary>
        public static string GetZenroZaCacheDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(GetZenroZaFileDirectory(), "Cache")).FullName;
        }

        /// <summary> Writes (or appends) lines to directory/fileName, creating the directory. </summary>
        public static bool SaveTxtFile(string directory, string fileName, string[] lines, bool append = false)
        {
            try
            {
                Directory.CreateDirectory(directory);
                string path = Path.Combine(directory, fileName);
                if (append)
                {
                    File.AppendAllLines(path, lines);
                }
                else
                {
                    File.WriteAllLines(path, lines);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ReadTxtFile(string filePath, out string[] lines)
        {
            try
            {
                lines = File.ReadAllLines(filePath);
                return true;
            }
            catch (Exception)
            {
                lines = new string[0];
                return false;
            }
        }
    }

    public static class StrStuff
    {
        /// <summary> The integer in text, or defaultValue if it is none. </summary>
        public static int ToInt(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }

    /// <summary> Min and max per sensor of the values seen, and whether each sensor moved enough for calibration. </summary>
    public class SensorNormalization
    {
        [JsonProperty] float[] minValues, maxValues, minimalMovement;
        [JsonProperty] bool hasValues;

        /// <param name="minimalMovement"> Per sensor, how far it must move to count as calibrated. </param>
        public SensorNormalization(float[] minimalMovement)
        {
            this.minimalMovement = (float[])minimalMovement.Clone();
            minValues = new float[minimalMovement.Length];
            maxValues = new float[minimalMovement.Length];
        }

        /// <summary> Widens min/max with new sensor values. </summary>
        public void UpdateNormalization(float[] values)
        {
            for (int i = 0; i < values.Length && i < minValues.Length; i++)
            {
                minValues[i] = hasValues ? Math.Min(minValues[i], values[i]) : values[i];
                maxValues[i] = hasValues ? Math.Max(maxValues[i], values[i]) : values[i];
            }
            hasValues = true;
        }

        public float GetMinValue(int sensor) { return minValues[sensor]; }

        public float GetMaxValue(int sensor) { return maxValues[sensor]; }

        public bool MovedEnough(int sensor) { return maxValues[sensor] - minValues[sensor] >= minimalMovement[sensor]; }

        public string Serialize() { return JsonConvert.SerializeObject(this); }

        public static bool Deserialize(string serialized, out SensorNormalization normalization)
        {
            try
            {
                normalization = JsonConvert.DeserializeObject<SensorNormalization>(serialized);
                return normalization != null && normalization.minValues != null;
            }
            catch (JsonException)
            {
                normalization = null;
                return false;
            }
        }
    }

    /// <summary> The calibration profile of a hand, kept in the Calibration folder of the ZenroZa folder. </summary>
    public class OnDiskCalibration
    {
        public DeviceType Device { get; set; }
        public bool RightHanded { get; set; }
        /// <summary> For a Nova or Nova 2: a SensorNormalization.Serialize(). </summary>
        public string SerializedProfile { get; set; }

        public OnDiskCalibration(DeviceType device, bool rightHanded, string serializedProfile)
        {
            Device = device;
            RightHanded = rightHanded;
            SerializedProfile = serializedProfile;
        }

        /// <summary> The stored left hand profile, or null. </summary>
        public static OnDiskCalibration LeftHandProfile { get { return Load(false); } }

        /// <summary> The stored right hand profile, or null. </summary>
        public static OnDiskCalibration RightHandProfile { get { return Load(true); } }

        /// <summary> Stores this profile as the profile of its hand. </summary>
        public static bool StoreProfile(OnDiskCalibration profile)
        {
            string path = ProfilePath(profile.RightHanded);
            return FileIO.SaveTxtFile(Path.GetDirectoryName(path), Path.GetFileName(path), new string[] { JsonConvert.SerializeObject(profile) });
        }

        internal static string ProfilePath(bool rightHanded)
        {
            return Path.Combine(FileIO.GetZenroZaFileDirectory(), "Calibration", rightHanded ? "RightHand.json" : "LeftHand.json");
        }

        static OnDiskCalibration Load(bool rightHanded)
        {
            string[] lines;
            if (!FileIO.ReadTxtFile(ProfilePath(rightHanded), out lines))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<OnDiskCalibration>(string.Join("\n", lines));
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}

namespace SGCore
{
    public static class HandLayer
    {
        /// <summary> Deletes the calibration profiles (OnDiskCalibration) of both hands. </summary>
        public static void ClearProfilesOnDisk()
        {
            foreach (string path in new[] { OnDiskCalibration.ProfilePath(false), OnDiskCalibration.ProfilePath(true) })
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
}
