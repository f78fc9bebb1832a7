// Stand-in for the maker's Unity plugin: the list of paired (BLE) gloves, kept in a file in the ZenroZa folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SG.Util
{
    /// <summary> A device in the pairing list. </summary>
    public class PairedDeviceInfo
    {
        public string Address { get; set; }
        public string Localname { get; set; }
        /// <summary> How the device connects, e.g. "BLE". </summary>
        public string ConnectionType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public SGCore.DeviceType DeviceType { get; set; }

        public PairedDeviceInfo() { }

        public PairedDeviceInfo(string address, string localName, string connType, SGCore.DeviceType deviceType)
        {
            Address = address;
            Localname = localName;
            ConnectionType = connType;
            DeviceType = deviceType;
        }
    }

    public static class SG_PairingList
    {
        private const string fileName = "PairedDevices.json";

        private static string FilePath
        {
            get { return Path.Combine(SGCore.Util.FileIO.GetZenroZaFileDirectory(), fileName); }
        }

        /// <summary> Reads the pairing list from disk. Empty if there is none (yet). </summary>
        private static List<PairedDeviceInfo> ReadList()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    List<PairedDeviceInfo> res = JsonConvert.DeserializeObject<List<PairedDeviceInfo>>(File.ReadAllText(FilePath));
                    if (res != null)
                    {
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Could not read the pairing list " + FilePath + ": " + ex.Message);
            }
            return new List<PairedDeviceInfo>();
        }

        /// <summary> All paired devices of a connection type (e.g. "BLE"). </summary>
        public static PairedDeviceInfo[] GetDevices(string connType)
        {
            return GetDevices("", connType, StringComparison.OrdinalIgnoreCase).ToArray();
        }

        /// <summary> All paired devices of a connection type whose name contains nameContains. </summary>
        public static List<PairedDeviceInfo> GetDevices(string nameContains, string connType, StringComparison comparison)
        {
            List<PairedDeviceInfo> res = new List<PairedDeviceInfo>();
            foreach (PairedDeviceInfo dev in ReadList())
            {
                if (dev.Localname != null && dev.Localname.Contains(nameContains, comparison)
                    && string.Equals(dev.ConnectionType, connType, comparison))
                {
                    res.Add(dev);
                }
            }
            return res;
        }

        /// <summary> The number of entries with a name, i.e. that can be connected to. </summary>
        public static int GetValidDeviceCount()
        {
            int count = 0;
            foreach (PairedDeviceInfo dev in ReadList())
            {
                if (!string.IsNullOrEmpty(dev.Localname))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary> Adds a device to the list (replacing one with the same name), and optionally tells SGConnect to connect to it. </summary>
        public static void AddToPairingList(PairedDeviceInfo info, bool notifySGConnect)
        {
            List<PairedDeviceInfo> devices = ReadList();
            int index = IndexOf(devices, info);
            if (index > -1)
            {
                devices[index] = info;
            }
            else
            {
                devices.Add(info);
            }
            Save(devices);
            if (notifySGConnect && IsBLE(info))
            {
                SGCore.SGConnect.RegisterNova2BLEConnection(info.Localname);
            }
        }

        /// <summary> Removes a device from the list, and optionally tells SGConnect to stop connecting to it. </summary>
        public static void RemoveFromPairingList(PairedDeviceInfo info, bool notifySGConnect)
        {
            List<PairedDeviceInfo> devices = ReadList();
            int index = IndexOf(devices, info);
            if (index > -1)
            {
                devices.RemoveAt(index);
                Save(devices);
            }
            if (notifySGConnect && IsBLE(info))
            {
                SGCore.SGConnect.UnregisterNova2BLEConnection(info.Localname);
            }
        }

        private static bool IsBLE(PairedDeviceInfo info)
        {
            return string.Equals(info.ConnectionType, "BLE", StringComparison.OrdinalIgnoreCase);
        }

        private static int IndexOf(List<PairedDeviceInfo> devices, PairedDeviceInfo info)
        {
            return devices.FindIndex(d => string.Equals(d.Localname, info.Localname, StringComparison.OrdinalIgnoreCase));
        }

        private static void Save(List<PairedDeviceInfo> devices)
        {
            FileIO.SaveTxtFile(SGCore.Util.FileIO.GetZenroZaFileDirectory(), fileName, new string[] { JsonConvert.SerializeObject(devices, Formatting.Indented) });
        }
    }
}
