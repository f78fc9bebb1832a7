/*
 * Reports the glove's connection and packet rates, and judges whether other connections of the
 * same type may interfere. StartTest sets the fixed explanation and runs a first check; after
 * that, Update reruns CheckConnections every updateTime seconds. While the glove is connected,
 * each check adds the received packet rate to a moving average and sorts the system's connection
 * states. The resulting advice is shown after the device ID, the address and the packet rates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SGCore.Nova;
using SGCore.Util;
using SGCore;


public class NovaTS_SpeedTest : NovaTS_ValidateStep
{

    public Text instrText;
    public Text variablesText;

    /// <summary>
    /// Seconds between checks. Update resets its timer on each call, so 0.2 gives about five checks
    /// per second.
    /// </summary>
    public float updateTime = 0.20f;
    protected float timer_update = 0;


    public string InstructionText
    {
        get { return instrText == null ? "" : instrText.text; }
        set { if (instrText != null) { instrText.text = value; } }
    }

    public string VariablesText
    {
        get { return variablesText == null ? "" : variablesText.text; }
        set { if (variablesText != null) { variablesText.text = value; } }
    }

    public override string GetSubTitleText()
    {
        return "Connection Speed";
    }

    public static bool IsBlueooth(SGDevice.ConnectionType type)
    {
        return (type == SGDevice.ConnectionType.Bluetooth || type == SGDevice.ConnectionType.BluetoothLE);
    }

    protected string baseInstr = "";

    public override void StartTest(NovaGlove novaGlove, SG.SG_TrackedHand trackedHand)
    {
        base.StartTest(novaGlove, trackedHand);

        this.baseInstr = "Your connection speed can be influenced by the Bluetooth Devices on your system. SenseCom tries to connect to paired Bluetooth devices until a succesful connection is made. Attempting to connect to a device takes up a lot of bandwidth, especially when it is turned off. ";
        CheckConnections();
        this.VariablesText = "";
    }


    /// <summary>
    /// Gets one PacketsPerSecondReceived sample per CheckConnections call, and only while the glove
    /// is connected.
    /// </summary>
    protected SimpleMovingAvg ppsTracker = new SimpleMovingAvg(10);
    public float AveragePPS()
    {
        return this.ppsTracker.GetCurrentValue();
    }


    public void CheckConnections()
    {
        // Stays empty while the glove is disconnected, so only the status lines are shown then.
        string result2show = "";

        if (testGlove.IsConnected())
        {
            this.ppsTracker.Update(testGlove.PacketsPerSecondReceived());

            ConnectionStatus[] results = DeviceList.GetConnectionStates();
            // A single entry is taken to be this glove itself.
            if (results.Length == 1)
            {
                result2show = "Your device is the only one connected to this system. You should not experience any issues. If you are, please contact the ZenroZa support team.";
            }
            else if (results.Length > 0)
            {
                SGDevice.ConnectionType gloveType = testGlove.GetConnectionType();
                string myAddress = testGlove.GetAddress();
                ConnectionStatus myConnection = null;

                List<ConnectionStatus> interfers = new List<ConnectionStatus>();
                List<ConnectionStatus> active_other = new List<ConnectionStatus>();

                for (int i = 0; i < results.Length; i++)
                {
                    // Only entries with the glove's own connection type are considered. The first
                    // one whose address matches is the glove's own connection, and any later match
                    // counts as another device.
                    if (results[i].ConnectionType == gloveType)
                    {
                        if (myConnection == null && results[i].Address.Equals(myAddress))
                        {
                            myConnection = results[i];
                        }
                        else
                        {
                            // Another entry counts only while its LastTestState is below 6.
                            // Connection code 121 puts it in active_other; otherwise, exit code 13
                            // puts it in interfers; any other codes are ignored.
                            if (results[i].LastTestState < 6)
                            {
                                if (results[i].LastConnectionCode == 121)
                                {
                                    active_other.Add(results[i]);
                                }
                                else if (results[i].LastExitCode == 13)
                                {
                                    interfers.Add(results[i]);
                                }
                            }
                        }
                    }

                }
                // The order sets priority: an active other device outranks a recent loss, which
                // outranks a plain count of the other connections.
                if (active_other.Count > 0)
                {
                    result2show = "There is one connection interfering with your Nova Glove. ";
                    result2show += "Please check your paired devices.\n\n";
                    result2show += "If there is another Nova paired to the system, but it's turned off, you should either turn it on or remove it from your paired devices to improve performance. ";
                    result2show += "If it is not a ZenroZa device, then it has the same device signature as a Nova. Please remove it from your paired devices.";
                }
                else if (interfers.Count > 0)
                {
                    result2show = "We recently lost connection to a Bluetooth device. Checking it for interference. This might take a few seconds...";
                }
                else if (results.Length > 1)
                {
                    // The count leaves out this glove. With 4 entries the text reads "There are 3
                    // other active Bluetooth connections"; with 2 entries the singular sentence is
                    // used.
                    if (results.Length > 2)
                    {
                        result2show = "There are " + (results.Length - 1) + " other active Bluetooth connections, but they should not interfere with your device. ";
                    }
                    else
                    {
                        result2show = "There is 1 other active Bluetooth connection, but it should not interfere with your device. ";
                    }
                    result2show += "If you are still experiencing issues, ensure that your Bluetooth hardware supports Bluetooth 4.0.";
                }
                else
                {
                    result2show = "There are currently no other Bluetooth connections that might interfere with your device. If you are still experiencing issues, ensure that your Bluetooth hardware supports Bluetooth 4.0.";
                }

            }
        }
        // These lines are rebuilt on every check, even while disconnected. They show the glove's
        // current rates, not the moving average.
        this.InstructionText = this.baseInstr + "\n\n" + testGlove.GetDeviceID() + (testGlove.IsConnected() ? " connected to " + testGlove.GetAddress() : " disconnected...")
            + "\nReceiving " + testGlove.PacketsPerSecondReceived() + " sensor packets / s\nSending " + testGlove.PacketsPerSecondSent() + " sensor packets / s\n\n" + result2show;

    }

    protected void Update()
    {
        if (timer_update <= updateTime)
        {
            timer_update += Time.deltaTime;
            // Resetting to 0 when updateTime is reached makes the check repeat.
            if (timer_update >= updateTime)
            {
                timer_update = 0;
                CheckConnections();
            }
        }
    }
}
