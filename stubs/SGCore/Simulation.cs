// Stand-in for the maker's device API (SGCore): the simulated hardware, read from the devices file that SGCORE_DEVICES names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SGCore
{
    /// <summary> The hardware as the connection library sees it: the devices of the file named by SGCORE_DEVICES (relative to the working directory), re-read when it changes. </summary>
    internal static class Sim
    {
        /// <summary> Every device the file has named, in the order it was first named. </summary>
        internal static readonly List<SGDevice> all = new List<SGDevice>();
        /// <summary> Devices that have connected at least once, in that order: DeviceList.GetDevices(). </summary>
        internal static readonly List<SGDevice> seen = new List<SGDevice>();
        /// <summary> BLE local names registered in this process (RegisterNova2BLEConnection). </summary>
        internal static readonly HashSet<string> registered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static bool serialEnabled = true;
        internal static bool collectMessages = false;
        internal static readonly Queue<string> messages = new Queue<string>();

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastCheck = -1;
        static string lastPath;
        static DateTime lastWrite;

        /// <summary> Seconds of real time since the library loaded. </summary>
        internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

        /// <summary> Re-reads the devices file if it changed (checked at most every 100 ms), advances a firmware upload and updates connections. </summary>
        internal static void Refresh()
        {
            if (lastCheck < 0 || Now - lastCheck >= 0.1)
            {
                lastCheck = Now;
                CheckFile();
            }
            SGConnect.UpdateUpload();
            UpdateStates();
        }

        static void CheckFile()
        {
            string path = Environment.GetEnvironmentVariable("SGCORE_DEVICES");
            path = string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
            DateTime write = path != null && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (path == lastPath && write == lastWrite)
            {
                return;
            }
            lastPath = path;
            lastWrite = write;
            try
            {
                JArray entries = write == DateTime.MinValue ? new JArray() : (JArray)JObject.Parse(File.ReadAllText(path))["devices"] ?? new JArray();
                foreach (SGDevice device in all)
                {
                    device.inFile = false;
                }
                foreach (JObject entry in entries.OfType<JObject>())
                {
                    string id = (string)entry["id"];
                    SGDevice device = all.Find(d => d.id == id);
                    if (device == null)
                    {
                        device = Create((string)entry["kind"], id);
                        if (device == null)
                        {
                            Console.Error.WriteLine("[SGCore] " + path + ": skipped a device without id or with unknown kind \"" + entry["kind"] + "\" (DK1, Nova or Nova 2)");
                            continue;
                        }
                        all.Add(device);
                    }
                    device.inFile = true;
                    device.Apply(entry);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[SGCore] Could not read the devices file " + path + ": " + e.Message);
            }
        }

        static SGDevice Create(string kind, string id)
        {
            if (string.IsNullOrEmpty(id) || kind == null)
            {
                return null;
            }
            switch (kind.Replace(" ", "").ToLowerInvariant())
            {
                case "dk1": return new SG.ZenroZa(id);
                case "nova": return new Nova.NovaGlove(id);
                case "nova2": return new Nova.Nova2Glove(id);
            }
            return null;
        }

        /// <summary> Marks devices that connected for the first time as seen, and logs (dis)connections. </summary>
        internal static void UpdateStates()
        {
            foreach (SGDevice device in all)
            {
                bool connected = device.Reachable();
                if (connected && !device.everConnected)
                {
                    device.everConnected = true;
                    seen.Add(device);
                }
                if (connected != device.wasConnected)
                {
                    device.wasConnected = connected;
                    Message(device.GetDeviceID() + (connected ? " connected via " + device.connection + " (" + device.GetAddress() + ")" : " disconnected"));
                }
            }
        }

        /// <summary> The OS port of a device as the file describes it ("COM3;USB Serial Device"), or null if it has none / it is not listed. </summary>
        internal static string FilePort(SGDevice device, bool withBT)
        {
            JObject entry = device.lastEntry;
            string port = device.inFile ? (string)entry["port"] : null;
            if (string.IsNullOrEmpty(port))
            {
                return null;
            }
            SGDevice.ConnectionType type = SGDevice.ParseConnection((string)entry["connection"]);
            if (type == SGDevice.ConnectionType.USB && ((bool?)entry["connected"] ?? true))
            {
                return port + ";USB Serial Device";
            }
            return type == SGDevice.ConnectionType.BT && withBT ? port + ";Standard Serial over Bluetooth link" : null;
        }

        /// <summary> Queues a message of the connection library, if they are collected (Debugger). </summary>
        internal static void Message(string message)
        {
            if (collectMessages)
            {
                messages.Enqueue(message);
            }
        }
    }
}
