/*
 * A troubleshooting step that keeps an on-screen instruction text up to date about possible
 * Bluetooth interference with the glove under test. OpenTest stores a fixed explanation and runs a
 * first check, then Update calls CheckConnections roughly every updateTime seconds. Each check
 * adds the device's received packet rate to a 10-sample moving average. It then sorts the other
 * connections of the same connection type by their last reported codes and picks one advisory
 * message. That message is shown below the fixed text and the live packet rates. The variables
 * text is cleared when the step opens.
 */
using SGCore;
using SGCore.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Tooltips and scene-specific logic to show sample values and help the user determine if their device is working correctly. </summary>
public class SC_BluetoothTests : SC_TroubleShootStep
{
    /// <summary> Used to explain to the test subject what they are currently doing </summary>
    public Text instrText;
    /// <summary>
    /// Passes through to the assigned Text; with none assigned, get returns an empty string and set
    /// does nothing, so the step still runs without this label.
    /// </summary>
    public string InstructionText
    {
        get 
        { 
            if (instrText != null) return instrText.text; 
            return ""; 
        }
        set { if (instrText != null) instrText.text = value; }
    }

    /// <summary> Displays current variable's values </summary>
    public Text variablesText;
    public string VariablesText
    {
        get 
        { 
            if (variablesText != null) return variablesText.text; 
            return ""; 
        }
        set { if (variablesText != null) variablesText.text = value; }
    }

    /// <summary> Time in between updates (in seconds) </summary>
    public float updateTime = 0.2f;

    /// <summary> Constant part of the instruction string. </summary>
    protected string baseInstr = "";

    /// <summary> Helper class to keep track of the device's PPS. </summary>
    protected SimpleMovingAvg ppsTracker = new SimpleMovingAvg(10);

    /// <summary> Used to check the connections at a certain interval. </summary>
    protected float timer_update = 0;

    /// <summary>
    /// True for BT_APP and BT_HOST only; SC_Images tests USB and BLE first and only then falls back
    /// to this check.
    /// </summary>
    public static bool IsBlueooth(SGDevice.ConnectionType type)
    {
        return type == SGDevice.ConnectionType.BT_APP || type == SGDevice.ConnectionType.BT_HOST;
    }

    /// <summary>
    /// The base step runs first, then the fixed text is set, so the first CheckConnections already
    /// shows it above the live values.
    /// </summary>
    public override void OpenTest(HapticGlove device)
    {
        base.OpenTest(device);

        baseInstr = "Your connection speed can be influenced by the Bluetooth Devices on your system. " +
                    "SenseCom tries to connect to paired Bluetooth devices until a succesful connection is made. " +
                    "Attempting to connect to a device takes up a lot of bandwidth, especially when it is turned off. ";
        CheckConnections();
        VariablesText = "";
    }

    /// <summary>
    /// Average of the samples CheckConnections recorded; samples are only added while the device is
    /// connected.
    /// </summary>
    public float AveragePPS()
    {
        return ppsTracker.GetCurrentValue();
    }

    /// <summary>
    /// Always rewrites InstructionText; the advisory part stays empty when the device is
    /// disconnected or the connection list is empty.
    /// </summary>
    public void CheckConnections()
    {
        string instr = "";
        if (TestDevice.IsConnected())
        {
            // Sampled only while connected, so disconnected periods add no zero samples to the
            // average.
            ppsTracker.Update(TestDevice.PacketsPerSecondReceived());

            ConnectionStatus[] connections = DeviceList.GetConnectionStates();

            // A single entry is taken to be the tested device alone.
            if (connections.Length == 1)
            {
                instr = "Your device is the only one connected to this system. You should not experience any issues. " +
                        "If you are, please contact the ZenroZa support team.";
            }
            else if (connections.Length > 0)
            {
                SGDevice.ConnectionType ourType = TestDevice.GetConnectionType();
                string ourAddress = TestDevice.GetAddress();
                ConnectionStatus ourDevice = null;
                List<ConnectionStatus> lostBtConnections = new List<ConnectionStatus>();
                List<ConnectionStatus> activeConnections = new List<ConnectionStatus>();

                for (int i = 0; i < connections.Length; i++)
                {
                    // Entries of other connection types are skipped here, but they still count
                    // toward the totals used in the final messages.
                    if (connections[i].ConnectionType == ourType) //only care about the same connection type as ours.
                    {
                        // Only the first entry with our address becomes ourDevice; a later entry
                        // with the same address falls through to the checks below.
                        if (ourDevice == null && connections[i].Address.Equals(ourAddress)) //prioritize our device first
                        {
                            ourDevice = connections[i];
                        }
                        else //ignore devices that are already succesfully connected 
                        {
                            // The codes are compared exactly as the library reports them. Entries
                            // with LastTestState 6 or above go into neither list. The connection
                            // code is checked before the exit code, so an entry matching both goes
                            // only into activeConnections.
                            if (connections[i].LastTestState < 6)
                            {
                                if (connections[i].LastConnectionCode == 121)
                                {
                                    activeConnections.Add(connections[i]);
                                }
                                else if (connections[i].LastExitCode == 13)
                                {
                                    lostBtConnections.Add(connections[i]); //add to a list to ensure that the device is still connectable
                                }
                            }
                        }
                    }
                }

                // Message priority is active interfering entries first, then recently lost ones,
                // then a plain count of other connections.
                if (activeConnections.Count > 0)
                {
                    instr = "There is one connection interfering with your Nova Glove. ";

                    instr += "Please check your paired devices.\n\n" +
                             "If there is another Nova paired to the system, but it's turned off, " +
                             "you should either turn it on or remove it from your paired devices to improve performance. " +
                             "If it is not a ZenroZa device, then it has the same device signature as a Nova. Please remove it from your paired devices.";
                }
                else if (lostBtConnections.Count > 0)
                {
                    instr = "We recently lost connection to a Bluetooth device. Checking it for interference. This might take a few seconds...";
                }
                else if (connections.Length > 1)
                {
                    // Example: 4 entries gives "There are 3 other active Bluetooth connections",
                    // because one entry is assumed to be ours.
                    if (connections.Length > 2) instr = "There are " + (connections.Length-1).ToString() + " other active Bluetooth connections, but they should not interfere with your device. ";
                    else instr = "There is 1 other active Bluetooth connection, but it should not interfere with your device. ";
                    instr += "If you are still experiencing issues, ensure that your Bluetooth hardware supports Bluetooth 4.0.";
                }
                else
                {
                    instr = "There are currently no other Bluetooth connections that might interfere with your device. " +
                            "If you are still experiencing issues, ensure that your Bluetooth hardware supports Bluetooth 4.0.";
                }
            }
        }
        // Even when disconnected, the text shows the device ID with "disconnected..." and both
        // packet rates.
        InstructionText = baseInstr + "\n\n" +
                          TestDevice.GetDeviceID() + (TestDevice.IsConnected() ? " connected to "+ TestDevice.GetAddress() : " disconnected...") +
                          "\nReceiving " + TestDevice.PacketsPerSecondReceived().ToString() +
                          " sensor packets / s\nSending " + TestDevice.PacketsPerSecondSent().ToString() + " sensor packets / s\n\n" + instr;
    }

    /// <summary> Checks the connections again at a fixed interval. </summary>
    protected override void Update()
    {
        base.Update();

        // With updateTime 0.2 and frames of about 0.016 s, the timer passes 0.2 on the 13th frame,
        // is reset to 0, and the check runs. Any time past 0.2 is discarded rather than carried
        // over.
        if (timer_update <= updateTime)
        {
            timer_update += Time.deltaTime;
            if (timer_update >= updateTime)
            {
                timer_update = 0;
                CheckConnections();
            }
        }
    }

}
