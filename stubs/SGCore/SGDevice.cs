// Stand-in for the maker's device API (SGCore): devices, the device list and library info, on the simulated hardware.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SGCore.Haptics;
using SGCore.Kinematics;
using SGCore.Util;

namespace SGCore
{
    /// <summary> A device seen by the connection library. Its state comes from its entry in the devices file, and from the commands sent to it. </summary>
    public abstract class SGDevice
    {
        /// <summary> How a device is connected. Names of the same connection share a value. </summary>
        public enum ConnectionType
        {
            Unknown = 0, Any = 0,
            USB = 1,
            Bluetooth = 2, BT = 2, BT_APP = 2, BT_HOST = 2,
            BluetoothLE = 3, BLE_Nova = 3,
        }

        /// <summary> The kind of device behind a connection, as ConnectionStatus reports it. </summary>
        public enum Device_Type
        {
            Unknown = 0,
            ZenroZa_DK1 = 2,
            Nova1 = 3,
            Nova2 = 4,
        }

        internal readonly string id;
        internal bool inFile, switchedOn = true, idle, paired, charging, right = true, everConnected, wasConnected, rebooting;
        internal string hardwareVersion = "", firmware = "1.0", port = "", address = "", localName;
        internal ConnectionType connection = ConnectionType.USB;
        internal float battery = 1f;
        internal int packetsPerSecond = 60;
        internal float[] sensors;
        internal Quat imu = Quat.identity;
        internal SensorNormalization normalizer;
        /// <summary> The file's entry at the last reload: a field is applied only when the file changes it, so state set by commands persists. </summary>
        internal JObject lastEntry;
        /// <summary> The Bluetooth serial port that a Nova 2 left for BLE; searched until the upload is completed. </summary>
        internal string oldSerialPort;

        readonly Dictionary<string, float[]> levels = new Dictionary<string, float[]>(), queuedLevels = new Dictionary<string, float[]>();
        readonly List<string> queuedOnce = new List<string>();
        readonly Queue<double> sentPackets = new Queue<double>();

        internal SGDevice(string id)
        {
            this.id = id;
            sensors = new float[MinimalMovement.Length];
            normalizer = new SensorNormalization(MinimalMovement);
        }

        /// <summary> Per sensor, how far it must move before calibration accepts it; its length is the sensor count. </summary>
        internal abstract float[] MinimalMovement { get; }

        /// <summary> Names of the haptic channels. </summary>
        internal abstract string[] Channels { get; }

        public abstract DeviceType GetDeviceType();

        public string GetDeviceID() { return id; }

        public string GetHardwareVersion() { return hardwareVersion; }

        public string FirmwareString() { return firmware; }

        public int GetFirmwareVersion() { return VersionPart(0); }

        public int GetSubFirmwareVersion() { return VersionPart(1); }

        /// <summary> True if the firmware is older than major.minor (or equal to it, if orEqual). </summary>
        public bool FirmwareOlderThan(int major, int minor, bool orEqual)
        {
            int ma = GetFirmwareVersion(), mi = GetSubFirmwareVersion();
            return ma < major || (ma == major && (mi < minor || (orEqual && mi == minor)));
        }

        /// <summary> Asks the device for its firmware version; true if it answered. </summary>
        public bool CheckFirmwareVersion() { return IsConnected(); }

        public bool IsConnected()
        {
            Sim.Refresh();
            return Reachable();
        }

        /// <summary> Index of this device in DeviceList.GetDevices(). </summary>
        public int GetDeviceIndex() { return Sim.seen.IndexOf(this); }

        public ConnectionType GetConnectionType() { return connection; }

        /// <summary> The COM port of a serial device, the local name of a BLE one. </summary>
        public string GetAddress() { return connection == ConnectionType.BLE_Nova ? LocalName : port; }

        public virtual bool HasBattery() { return false; }

        public bool GetBatteryLevel(out float level01)
        {
            bool ok = HasBattery() && IsConnected();
            level01 = ok ? battery : 0f;
            return ok;
        }

        public bool IsCharging() { return HasBattery() && IsConnected() && charging; }

        public int PacketsPerSecondReceived() { return IsConnected() ? packetsPerSecond : 0; }

        /// <summary> Haptic commands sent in the last second. </summary>
        public int PacketsPerSecondSent() { return CountPackets(false); }

        public string[] GetHapticChannelInfo() { return Channels; }

        public int GetHapticChannelCount() { return Channels.Length; }

        /// <summary> Drops queued commands and stops every haptic effect. </summary>
        public void ClearHaptics() { Stop("clear haptics", true); }

        public override string ToString() { return GetDeviceType() + " " + id; }

        //---------------------------------------------------------------------------------------------
        // Haptics: levels are queued per channel group and sent by SendHaptics; a group prints when its levels change.

        internal void QueueLevels(string group, float[] values, int index = -1)
        {
            float[] queued;
            if (!queuedLevels.TryGetValue(group, out queued))
            {
                queued = levels.TryGetValue(group, out queued) ? (float[])queued.Clone() : new float[index < 0 ? values.Length : 5];
            }
            for (int i = 0; i < values.Length && i < queued.Length; i++)
            {
                queued[index < 0 ? i : index] = Math.Clamp(values[i], 0f, 1f);
            }
            queuedLevels[group] = queued;
        }

        internal void QueueOnce(string command) { queuedOnce.Add(command); }

        /// <summary> Counts the packets sent in the last second, after adding one if sending. </summary>
        int CountPackets(bool sending)
        {
            if (sending)
            {
                sentPackets.Enqueue(Sim.Now);
            }
            while (sentPackets.Count > 0 && Sim.Now - sentPackets.Peek() > 1.0)
            {
                sentPackets.Dequeue();
            }
            return sentPackets.Count;
        }

        internal bool Send()
        {
            if (!IsConnected())
            {
                return false;
            }
            foreach (KeyValuePair<string, float[]> queued in queuedLevels)
            {
                float[] now;
                if (!levels.TryGetValue(queued.Key, out now))
                {
                    now = new float[queued.Value.Length];
                }
                if (!now.SequenceEqual(queued.Value))
                {
                    levels[queued.Key] = queued.Value;
                    Print(queued.Key + " " + string.Join(" ", queued.Value.Select(v => Math.Round(v * 100) + "%")));
                }
            }
            queuedLevels.Clear();
            foreach (string command in queuedOnce)
            {
                Print(command);
            }
            queuedOnce.Clear();
            CountPackets(true);
            return true;
        }

        /// <summary> Stops all haptics, or only the vibrations (any group but force feedback and squeeze). </summary>
        internal void Stop(string what, bool all)
        {
            if (!IsConnected())
            {
                return;
            }
            foreach (string group in levels.Keys.Concat(queuedLevels.Keys).ToList())
            {
                if (all || group.Contains("vibration"))
                {
                    levels.Remove(group);
                    queuedLevels.Remove(group);
                }
            }
            queuedOnce.Clear();
            CountPackets(true);
            Print(what);
        }

        internal bool SendWaveform(CustomWaveform wave, string motor, bool sendImmediate)
        {
            if (!IsConnected())
            {
                return false;
            }
            QueueOnce("waveform amp " + Num(wave.Amplitude) + " dur " + Num(wave.Duration) + "s " + Num(wave.Frequency) + "Hz on " + motor);
            return !sendImmediate || Send();
        }

        /// <summary> Prints one line for what was asked of this device. </summary>
        internal void Print(string what) { Console.WriteLine("[Device " + id + "] " + what); }

        internal static string Num(float value) { return value.ToString("0.###", CultureInfo.InvariantCulture); }

        //---------------------------------------------------------------------------------------------
        // Simulation

        internal string LocalName { get { return string.IsNullOrEmpty(localName) ? id : localName; } }

        /// <summary> A BLE glove the library connects to: paired, or registered in this process. </summary>
        internal bool Known { get { return paired || Sim.registered.Contains(LocalName); } }

        /// <summary> Switched on, in the file, not idle or rebooting, and its connection is enabled (serial) or known (BLE: paired or registered). </summary>
        internal bool Reachable()
        {
            if (!inFile || !switchedOn || idle || rebooting)
            {
                return false;
            }
            return connection == ConnectionType.BLE_Nova ? Known : Sim.serialEnabled;
        }

        internal void Apply(JObject e)
        {
            if (Changed(e, "hand")) right = !"left".Equals((string)e["hand"], StringComparison.OrdinalIgnoreCase);
            if (Changed(e, "hardwareVersion")) hardwareVersion = (string)e["hardwareVersion"] ?? "";
            if (Changed(e, "firmware")) firmware = ParseVersion((string)e["firmware"]) ?? "1.0";
            if (Changed(e, "connected")) switchedOn = (bool?)e["connected"] ?? true;
            if (Changed(e, "connection")) connection = ParseConnection((string)e["connection"]);
            if (Changed(e, "port")) port = (string)e["port"] ?? "";
            if (Changed(e, "address")) address = (string)e["address"] ?? "";
            if (Changed(e, "localName")) localName = (string)e["localName"];
            if (Changed(e, "battery")) battery = (float?)e["battery"] ?? 1f;
            if (Changed(e, "charging")) charging = (bool?)e["charging"] ?? false;
            if (Changed(e, "packetsPerSecond")) packetsPerSecond = (int?)e["packetsPerSecond"] ?? 60;
            if (Changed(e, "idle")) idle = (bool?)e["idle"] ?? false;
            if (Changed(e, "paired")) paired = (bool?)e["paired"] ?? false;
            if (Changed(e, "imu")) imu = ParseIMU(e["imu"]);
            if (Changed(e, "sensors"))
            {
                JContainer list = e["sensors"] as JContainer;
                float[] values = list == null ? new float[0] : list.Descendants().OfType<JValue>().Select(v => (float)v).ToArray();
                sensors = new float[sensors.Length];
                Array.Copy(values, sensors, Math.Min(values.Length, sensors.Length));
                normalizer.UpdateNormalization(sensors);
            }
            lastEntry = e;
        }

        bool Changed(JObject e, string key) { return lastEntry == null || !JToken.DeepEquals(e[key], lastEntry[key]); }

        /// <summary> "USB", "Bluetooth serial" or "BLE". </summary>
        internal static ConnectionType ParseConnection(string text)
        {
            string c = (text ?? "").Replace(" ", "").ToLowerInvariant();
            return c == "ble" ? ConnectionType.BLE_Nova : c == "bluetoothserial" ? ConnectionType.BT : ConnectionType.USB;
        }

        /// <summary> The first "v1.2" / "1.2.3" token of a text, without its v; null if there is none. </summary>
        internal static string ParseVersion(string text, string separators = ".")
        {
            Match match = Regex.Match(text ?? "", @"v?(\d+[" + separators + @"]\d+(?:[" + separators + @"]\d+)?)");
            return match.Success ? match.Groups[1].Value.Replace('-', '.') : null;
        }

        /// <summary> [x, y, z] euler angles in degrees, or a [x, y, z, w] quaternion. </summary>
        static Quat ParseIMU(JToken token)
        {
            float[] v = token == null ? new float[0] : token.Values<float>().ToArray();
            const float deg2Rad = (float)(Math.PI / 180);
            if (v.Length == 4) return Quat.Normalize(new Quat(v[0], v[1], v[2], v[3]));
            return v.Length == 3 ? Quat.FromEuler(new Vect3D(v[0] * deg2Rad, v[1] * deg2Rad, v[2] * deg2Rad)) : Quat.identity;
        }

        int VersionPart(int index)
        {
            string[] parts = firmware.Split('.');
            int value;
            return parts.Length > index && int.TryParse(parts[index], out value) ? value : 0;
        }
    }

    /// <summary> The devices the connection library has seen. </summary>
    public static class DeviceList
    {
        /// <summary> Every device that connected at least once in this process, also when it has disconnected since. </summary>
        public static SGDevice[] GetDevices() { return GetDevices<SGDevice>(); }

        public static T[] GetDevices<T>() where T : SGDevice
        {
            Sim.Refresh();
            return Sim.seen.OfType<T>().ToArray();
        }

        /// <summary> The first connected device of type T, or null. </summary>
        internal static T FirstConnected<T>() where T : SGDevice
        {
            return GetDevices<T>().FirstOrDefault(d => d.Reachable());
        }

        /// <summary> The number of devices in GetDevices(). </summary>
        public static int ActiveDevices()
        {
            Sim.Refresh();
            return Sim.seen.Count;
        }

        public static string GetDeviceString(int index, string name)
        {
            SGDevice[] devices = GetDevices();
            if (index < 0 || index >= devices.Length)
            {
                return "";
            }
            SGDevice d = devices[index];
            return name + ": " + d.ToString() + " (" + d.GetHardwareVersion() + "), firmware v" + d.FirmwareString() + ", "
                + (d.IsConnected() ? "connected via " + d.GetConnectionType() + " (" + d.GetAddress() + ")" : "disconnected");
        }

        /// <summary> One status per connection the library tries: serial ports of devices, BLE gloves paired or registered. </summary>
        public static ConnectionStatus[] GetConnectionStates()
        {
            Sim.Refresh();
            List<ConnectionStatus> states = new List<ConnectionStatus>();
            foreach (SGDevice d in Sim.all)
            {
                bool connected = d.Reachable();
                SGDevice.Device_Type type = d.everConnected ? (SGDevice.Device_Type)(int)d.GetDeviceType() : SGDevice.Device_Type.Unknown;
                string port = Sim.FilePort(d, true);
                if (d.connection == SGDevice.ConnectionType.BLE_Nova)
                {
                    if (d.Known)
                    {
                        ENovaBleState state = SGConnect.Uploading(d) ? ENovaBleState.FW_UPLOADING : connected ? ENovaBleState.READY
                            : d.idle ? ENovaBleState.DISCONNECTED : d.everConnected ? ENovaBleState.DEVICE_NOT_FOUND : ENovaBleState.SCANNING;
                        states.Add(new ConnectionStatus(d.LocalName, d.connection, connected, 0, 0, (int)state, type));
                    }
                    if (d.oldSerialPort != null && port != null && Sim.serialEnabled)
                    {
                        states.Add(new ConnectionStatus(d.oldSerialPort, SGDevice.ConnectionType.BT, false, 0, 13, 4, type));
                    }
                }
                else if (port != null && Sim.serialEnabled)
                {
                    int lost = !connected && d.everConnected && d.connection == SGDevice.ConnectionType.BT ? 13 : 0;
                    // a paired Bluetooth device that is off and never connected keeps the library trying it (121)
                    int code = connected ? 1 : d.connection == SGDevice.ConnectionType.BT && !d.everConnected && !d.idle ? 121 : 0;
                    states.Add(new ConnectionStatus(d.port, d.connection, connected, code, lost, d.idle ? 11 : connected ? 6 : 4, type));
                }
            }
            foreach (string name in Sim.registered)
            {
                if (!Sim.all.Exists(d => d.connection == SGDevice.ConnectionType.BLE_Nova && name.Equals(d.LocalName, StringComparison.OrdinalIgnoreCase)))
                {
                    states.Add(new ConnectionStatus(name, SGDevice.ConnectionType.BLE_Nova, false, 0, 0, (int)ENovaBleState.SCANNING, SGDevice.Device_Type.Unknown));
                }
            }
            return states.ToArray();
        }

        /// <summary> Whether another process runs the connection library; never here. </summary>
        public static bool SenseCommRunning() { return false; }
    }

    /// <summary> Versions of this library and of the connection library. </summary>
    public static class Library
    {
        public static string Version { get { return "SGCore v1.0.0 (stand-in)"; } }

        public static string SGConnectVersion { get { return "SGConnect v1.0.0 (stand-in)"; } }

        public static string GetBackEndType() { return "SGConnect (simulated devices)"; }
    }

    /// <summary> Registration of the SenseCom program, so other programs can find it. </summary>
    public static class SenseCom
    {
        /// <summary> Writes the folder of the running program into SenseComPath.txt in the ZenroZa folder. </summary>
        public static bool RegisterExe()
        {
            return FileIO.SaveTxtFile(FileIO.GetZenroZaFileDirectory(), "SenseComPath.txt", new string[] { AppContext.BaseDirectory });
        }
    }
}
