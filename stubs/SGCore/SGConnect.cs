// Stand-in for the maker's device API (SGCore): the managed side of the connection library SGConnect, its connection states and messages.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using SGCore.Nova;

namespace SGCore
{
    /// <summary> Settings and services of the connection library: serial/BLE connections, nearby gloves, firmware uploads. </summary>
    public static class SGConnect
    {
        /// <summary> Seconds of reported upload progress, then of reboot before the device reports its new version. </summary>
        const double uploadTime = 5, rebootTime = 2;

        static SGDevice uploadDevice;
        static string uploadVersion;
        static double uploadStart;
        static FirmwareCodes lastResult = FirmwareCodes.FW_OK;

        /// <summary> True if the native connection library (libSGConnect.so) can be loaded. </summary>
        public static bool Validate_DLLs()
        {
            IntPtr handle;
            return NativeLibrary.TryLoad("SGConnect", Assembly.GetExecutingAssembly(), null, out handle);
        }

        /// <summary> The serial ports of the system ("COM3;USB Serial Device"); Bluetooth serial ones only withBT. </summary>
        public static bool GetSGConnectionInfo(bool withBT, out string[] ports)
        {
            Sim.Refresh();
            ports = Sim.all.Select(d => Sim.FilePort(d, withBT)).Where(p => p != null).ToArray();
            return true;
        }

        /// <summary> Turns the serial (USB and Bluetooth serial) connections on or off; serial devices disconnect while off. </summary>
        public static void SetSerialConnectionsEnabled(bool enabled)
        {
            Sim.serialEnabled = enabled;
            Console.WriteLine("[SGConnect] serial connections " + (enabled ? "enabled" : "disabled"));
            Sim.UpdateStates();
        }

        /// <summary> Lets the library connect to the BLE glove with this local name. </summary>
        public static bool RegisterNova2BLEConnection(string localName)
        {
            if (!Sim.registered.Add(localName))
            {
                return false;
            }
            Console.WriteLine("[SGConnect] registered BLE glove " + localName);
            Sim.Message("Registered BLE connection " + localName);
            Sim.UpdateStates();
            return true;
        }

        /// <summary> Stops connecting to the BLE glove with this local name (it disconnects unless it is paired). </summary>
        public static bool UnregisterNova2BLEConnection(string localName)
        {
            if (!Sim.registered.Remove(localName))
            {
                return false;
            }
            Console.WriteLine("[SGConnect] unregistered BLE glove " + localName);
            Sim.Message("Unregistered BLE connection " + localName);
            Sim.UpdateStates();
            return true;
        }

        /// <summary> BLE gloves switched on nearby, neither paired nor registered: {"Devices":[{"Address":"..","Localname":".."}]}. </summary>
        public static bool GetNearbyBLEDevices(out string json)
        {
            Sim.Refresh();
            var nearby = Sim.all.Where(d => d.connection == SGDevice.ConnectionType.BLE_Nova && d.inFile && d.switchedOn && !d.Known)
                .Select(d => new { Address = d.address, Localname = d.LocalName });
            json = JsonConvert.SerializeObject(new { Devices = nearby });
            return true;
        }

        /// <summary> Retries the connections that went idle (LastTestState 11). </summary>
        public static void ReleaseIdleConnections()
        {
            Sim.Refresh();
            foreach (SGDevice device in Sim.all)
            {
                device.idle = false;
            }
            Console.WriteLine("[SGConnect] released idle connections");
            Sim.UpdateStates();
        }

        //---------------------------------------------------------------------------------------------
        // Firmware uploads: progress runs 0..100 over uploadTime, the device reboots for rebootTime, then reports the new version.

        public static FirmwareCodes OTAFirmwareUpload(int deviceIndex, string binPath, int chunkSize)
        {
            return StartUpload(deviceIndex, binPath, chunkSize, false);
        }

        /// <summary> Uploads a BLE firmware (major version 2) to a Nova 2 on Bluetooth serial; afterwards it is a BLE glove that must be registered. </summary>
        public static FirmwareCodes Nova2OTAFirmwareUpload_BTS_to_BLE(int deviceIndex, string binPath, int chunkSize)
        {
            return StartUpload(deviceIndex, binPath, chunkSize, true);
        }

        /// <summary> Ends a Bluetooth serial to BLE upload: stops searching the glove's old serial port. </summary>
        public static bool CompleteNova2Nova2OTAFirmwareUpload()
        {
            SGDevice device = Sim.all.Find(d => d.oldSerialPort != null);
            if (device == null)
            {
                return false;
            }
            Console.WriteLine("[SGConnect] completed the BLE firmware upload of " + device.GetDeviceID() + ", no longer searching " + device.oldSerialPort);
            device.oldSerialPort = null;
            return true;
        }

        /// <summary> 0..100 while uploading (100 while the device reboots), -1 when no upload runs. </summary>
        public static int GetFirmwareProgress()
        {
            Sim.Refresh();
            return uploadDevice == null ? -1 : (int)Math.Min(100, (Sim.Now - uploadStart) / uploadTime * 100);
        }

        public static FirmwareCodes GetLastFirmwareResult()
        {
            Sim.Refresh();
            return lastResult;
        }

        internal static bool Uploading(SGDevice device) { return uploadDevice == device; }

        static FirmwareCodes StartUpload(int deviceIndex, string binPath, int chunkSize, bool btsToBle)
        {
            Sim.Refresh();
            if (uploadDevice != null)
            {
                return FirmwareCodes.FW_BUSY;
            }
            SGDevice device = deviceIndex >= 0 && deviceIndex < Sim.seen.Count ? Sim.seen[deviceIndex] : null;
            if (device == null || !device.Reachable())
            {
                Console.WriteLine("[SGConnect] firmware upload failed: no connected device " + deviceIndex);
                return lastResult = FirmwareCodes.FW_NO_DEVICE;
            }
            if (btsToBle && !(device is Nova2Glove && device.connection == SGDevice.ConnectionType.BT))
            {
                device.Print("firmware upload failed: not a Nova 2 on Bluetooth serial");
                return lastResult = FirmwareCodes.FW_WRONG_DEVICE;
            }
            string version = null;
            try
            {
                version = SGDevice.ParseVersion(File.ReadLines(binPath).FirstOrDefault()) ?? SGDevice.ParseVersion(Path.GetFileNameWithoutExtension(binPath), ".-");
            }
            catch (Exception e)
            {
                device.Print("firmware upload failed: " + e.Message);
                return lastResult = FirmwareCodes.FW_FILE_ERROR;
            }
            if (version == null)
            {
                device.Print("firmware upload failed: no version in " + binPath);
                return lastResult = FirmwareCodes.FW_FILE_ERROR;
            }
            uploadDevice = device;
            uploadVersion = version;
            uploadStart = Sim.Now;
            device.Print("firmware upload started: " + Path.GetFileName(binPath) + " (v" + version + ") in chunks of " + chunkSize + " bytes");
            Sim.Message("Firmware upload to " + device.GetDeviceID() + " started");
            return lastResult = FirmwareCodes.WORKING;
        }

        /// <summary> Advances the running upload: fails it if the device went away, reboots the device, then gives it the new version. </summary>
        internal static void UpdateUpload()
        {
            if (uploadDevice == null)
            {
                return;
            }
            SGDevice device = uploadDevice;
            double time = Sim.Now - uploadStart;
            if (time < uploadTime && !device.Reachable())
            {
                uploadDevice = null;
                lastResult = FirmwareCodes.FW_DISCONNECTED;
                device.Print("firmware upload failed: the device disconnected");
                Sim.Message("Firmware upload to " + device.GetDeviceID() + " failed");
            }
            else if (time < uploadTime + rebootTime)
            {
                device.rebooting = time >= uploadTime;
            }
            else
            {
                uploadDevice = null;
                device.rebooting = false;
                device.firmware = uploadVersion;
                lastResult = FirmwareCodes.FINISHED;
                string became = "";
                if (device is Nova2Glove && device.connection == SGDevice.ConnectionType.BT && device.GetFirmwareVersion() >= 2)
                {
                    device.oldSerialPort = device.port;
                    device.connection = SGDevice.ConnectionType.BLE_Nova;
                    device.localName = null; // it advertises its id, which SenseCom registers
                    became = ", now a BLE glove named " + device.LocalName;
                }
                device.Print("firmware upload finished: v" + uploadVersion + became);
                Sim.Message("Firmware upload to " + device.GetDeviceID() + " finished: v" + uploadVersion);
            }
        }
    }
}

namespace SGCore.Util
{
    /// <summary> The state of one connection the library tries. </summary>
    public class ConnectionStatus
    {
        /// <summary> COM port of a serial connection, local name of a BLE one. </summary>
        public string Address { get; private set; }
        public SGDevice.ConnectionType ConnectionType { get; private set; }
        public bool IsConnected { get; private set; }
        /// <summary> 1 connected, 0 not (2: Bluetooth failed to initialize, 121: another device is connecting). </summary>
        public int LastConnectionCode { get; private set; }
        /// <summary> 13 when a Bluetooth connection was lost. </summary>
        public int LastExitCode { get; private set; }
        /// <summary> Serial: 4 awaiting a new attempt, 6 recognized, 11 idle. BLE: an ENovaBleState. </summary>
        public int LastTestState { get; private set; }
        public SGDevice.Device_Type DeviceType { get; private set; }

        internal ConnectionStatus(string address, SGDevice.ConnectionType type, bool connected, int connectionCode, int exitCode, int testState, SGDevice.Device_Type deviceType)
        {
            Address = address;
            ConnectionType = type;
            IsConnected = connected;
            LastConnectionCode = connectionCode;
            LastExitCode = exitCode;
            LastTestState = testState;
            DeviceType = deviceType;
        }

        public override string ToString()
        {
            return Address + " (" + ConnectionType + "): " + (IsConnected ? "Connected" : "Disconnected") + ", " + DeviceType
                + ", C: " + LastConnectionCode + ", E: " + LastExitCode + ", T: " + LastTestState;
        }
    }
}

namespace SGCore.Diagnostics
{
    /// <summary> Messages of the connection library (devices connecting, uploads...), collected once switched on. </summary>
    public static class Debugger
    {
        public static void SetConnectionLibCollection(bool collect)
        {
            Sim.collectMessages = collect;
            if (!collect)
            {
                Sim.messages.Clear();
            }
        }

        /// <summary> Takes the oldest collected message; false if there is none. </summary>
        public static bool GetConnectionLibMessages(out string message)
        {
            Sim.Refresh();
            message = Sim.messages.Count > 0 ? Sim.messages.Dequeue() : "";
            return message.Length > 0;
        }
    }
}
