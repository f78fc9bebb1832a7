/*
 * Manages the connection library's lifecycle for the whole application: it is set up once in the
 * first Awake, a firmware check runs once in Start, and it is closed when the application quits.
 * The static initCode is shared by every instance and scene. It is -1 until an attempt is made, 0
 * when another process is already scanning, and positive when Init succeeded here; the update
 * check and Dispose act only on a positive value. Quitting takes two passes. The first
 * OnApplicationQuit cancels the quit, shows an overlay and quits again a frame later. Only the
 * second pass runs DisposeSG, which logs the final state, clears haptics and closes the library.
 */
using SGCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary> Opens and Closes the COM connections at the start and end of an application. </summary>
public class SC_ConnectionSetup : MonoBehaviour
{

    // OnScreen Debbuging as an option
    public GameObject shutdownOverlay;
    public Text debugTxt;

    /// <summary> Debug level used in the editor. </summary>
    [Range(0, 9)]
    public int editorDebugLvl = 6;

    /// <summary>
    /// Runs for every new instance, so the overlay is hidden on each scene load. The setup block
    /// runs only while initCode is still negative.
    /// </summary>
    void Awake()
    {
        if (shutdownOverlay)
            shutdownOverlay.SetActive(false);

        if (initCode < 0)
        {
            // Writes a session header of system and version details to the log before any
            // connection is opened.
            SC_Logging.Log("Session: " + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"));
            SC_Logging.Log("Device: " + SystemInfo.deviceModel);
            SC_Logging.Log("OS: " + SystemInfo.operatingSystemFamily + " - " + SystemInfo.operatingSystem);
            SC_Logging.Log("Processor: " + SystemInfo.processorType);
            SC_Logging.Log("RAM: " + SystemInfo.systemMemorySize + " Mb");
            SC_Logging.Log("Graphics Card: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion + ", " +
                                 "Memory: " + SystemInfo.graphicsMemorySize + " Mb");
            SC_Logging.Log("Running SenseCom v"+Application.version+", " + SGCore.Library.SGConnectVersion + ", " + SGCore.Library.Version );
            SC_Logging.Log("");

            SC_Logging.Log("Pre-Initialization; connected Devices:");
            SC_Logging.Log(ListPorts());

            //check if everything is Okay.
            if (!DeviceList.SenseCommRunning())
            {
                // The library is configured before Init: the serial setting, and a BLE connection
                // for each paired device matching the name and type filter, compared ignoring
                // case. Message collection is switched on here so DisposeSG can read the library's
                // messages at shutdown.
                SGCore.SGConnect.SetSerialConnectionsEnabled(SC_IniVars.SerialConnectionsEnabled);

                List<SG.Util.PairedDeviceInfo> pairedNova = SG.Util.SG_PairingList.GetDevices("Nova 2", "BLE", System.StringComparison.InvariantCultureIgnoreCase);
                foreach(SG.Util.PairedDeviceInfo pairedDevice in pairedNova)
                {
                    SGCore.SGConnect.RegisterNova2BLEConnection(pairedDevice.Localname);
                }

                SGCore.Diagnostics.Debugger.SetConnectionLibCollection(true);

                // A positive result is treated as success. If Init returns a negative value,
                // initCode stays negative and the next Awake, for example after a scene load,
                // repeats the logging and Init.
                initCode = ISGConnect.Init();
                Debug.Log("Initialized communications with code " + initCode);
                SC_Logging.Log("Initialized communications with code: " + initCode);

                if (initCode > 0)
                {
                    SGCore.SenseCom.RegisterExe();

                    SC_Logging.Log("Successfully initialized Connection library");
                    SC_Logging.Log("");
                }
                else
                {
                    SC_Logging.Log("Something strange is going on...");
                    SC_Logging.Log("");
                }

            }
            else
            {
                // Setting 0 stops later Awake calls from retrying, and it makes Start and
                // DisposeSG skip the update check and Dispose.
                initCode = 0;
                SC_Logging.Log("Another process is already scanning");
                SC_Logging.Log("");
            }
         
        } 
    }

    /// <summary>
    /// Replaces debugTxt with the latest message only; earlier messages stay only in the Unity log.
    /// </summary>
    protected void Log(string msg)
    {
        if (debugTxt != null) debugTxt.text = msg;
        Debug.Log(msg);
    }


    //Scene Shutdown Procedure
    public static int initCode = -1;
    /// <summary>
    /// Static, so it survives scene changes; only the very first quit request of the process is
    /// deferred.
    /// </summary>
    private static bool firstQuit = true;

    /// <summary>
    /// Stays -1 until Dispose runs; only a result of 1 is logged as success.
    /// </summary>
    public static int disposeCode = -1;
    /// <summary>
    /// Static, so the firmware update check runs at most once per process, in the first Start.
    /// </summary>
    private static bool initUpdates = true;

    /// <summary>
    /// DisposeSG appends the library's last message here before logging every non-empty entry.
    /// </summary>
    public static List<string> internalMessages = new List<string>();

    /// <summary>
    /// Each port is followed by "\r\n"; if the ports cannot be read, the result is an empty string.
    /// </summary>
    public static string ListPorts()
    {
        string str = "";
        string[] ports; bool hasPorts = ISGConnect.GetPortInfo(true, out ports);
        if (hasPorts)
        {
            for (int i=0; i < ports.Length; i++)
            {
                str += ports[i] + "\r\n";
            }
        }
        return str;
    }

    /// <summary>
    /// Produces one line per device, such as "0: &lt;type&gt; &lt;id&gt; (&lt;hw&gt;) running
    /// firmware v&lt;fw&gt;. Connected via &lt;type&gt; (&lt;address&gt;)", or "Disconnected" at
    /// the end.
    /// </summary>
    public static string ListDevices()
    {
        string str = "";
        SGCore.SGDevice[] allDevices = DeviceList.GetDevices();
        for (int i = 0; i < allDevices.Length; i++)
        {
            string thisDev = i.ToString() + ": " + SC_DetailsMenu.ToString(allDevices[i].GetDeviceType());
            thisDev += " " + allDevices[i].GetDeviceID() + " (" + allDevices[i].GetHardwareVersion() + ")";
            thisDev += " running firmware v" + allDevices[i].FirmwareString() + ". ";
            if (allDevices[i].IsConnected())
            {
                thisDev += "Connected via "+ allDevices[i].GetConnectionType().ToString() +" ("+allDevices[i].GetAddress()+")";
            }
            else thisDev += "Disconnected";
            str += thisDev + "\r\n";
        }
        return str;
    }

    IEnumerator QuitNextFrame()
    {
        // Waits one frame so the shutdown overlay can render before Quit raises OnApplicationQuit
        // a second time.
        yield return 0;
        Application.Quit();
    }

    /// <summary>
    /// The final port and device lists are logged before haptics are cleared and the library is
    /// disposed, so they reflect the state at shutdown.
    /// </summary>
    public void DisposeSG()
    {
        SC_Logging.Log("");
        SC_Logging.Log("Shutdown initiated from "+SceneManager.GetActiveScene().name+". Final Device information: ");
        SC_Logging.Log("Ports:");
        SC_Logging.Log(ListPorts());
        SC_Logging.Log("Devices:"); 
        SC_Logging.Log(ListDevices());

        //reset all haptics on all devices, so they don't stay on indefinately if the game crashes.
        SGCore.SGDevice[] allDevices = DeviceList.GetDevices<SGCore.SGDevice>();
        foreach (SGDevice device in allDevices)
        {
            device.ClearHaptics();
        }

        // Dispose runs only when Init succeeded in this process; if another process started
        // scanning, initCode is 0 and the library is left open.
        if (initCode > 0)
        {
            SC_Logging.Log("Attempting to close connections and dispose of resources...");
            disposeCode = ISGConnect.Dispose();

            Debug.Log("Disposed of communications with code " + disposeCode);
            SC_Logging.Log("Disposed of communications with code: " + disposeCode);

            if (disposeCode == 1)
            {
                SC_Logging.Log("Successfully disposed of Connections library");

            }
            else
            {
                SC_Logging.Log("ERROR: Could not properly Dispose of Connections Library!");
            }
        }
        else
        {
            Debug.Log("Skipped Dispose since this program did not start it.");
            SC_Logging.Log("Skipped Dispose since this program did not start it.");
        }

        SC_Logging.Log("");
        SC_Logging.Log("Internal Messages:");
        // Appended only if the library returns a message.
        string lastMessage; bool getLast = SGCore.Diagnostics.Debugger.GetConnectionLibMessages(out lastMessage);
        if (getLast) internalMessages.Add(lastMessage);
        for (int i = 0; i < internalMessages.Count; i++)
        {
            if (internalMessages[i].Length > 0)
            {
                // Entries ending in a newline are trimmed at the end, so "abc\r\n" is logged as
                // "abc" and the log gets no blank lines from them.
                if (internalMessages[i][internalMessages[i].Length - 1] == '\n')
                {
                    SC_Logging.Log(internalMessages[i].TrimEnd('\r', '\n'));
                }
                else
                {
                    SC_Logging.Log(internalMessages[i]);
                }
            }
        }
        // Stored hand profiles are removed from disk as the last shutdown step.
        HandLayer.ClearProfilesOnDisk();
    }

    public void EndSession()
    {
    }

    /// <summary> Checks for firmware updates once, and validates the version information. </summary>
    void Start()
    {
        // The flag is cleared before the initCode test, so if Init failed, no later scene will
        // check for updates either.
        if (initUpdates)
        {
            initUpdates = false;
            if (initCode > 0)
            {
                SC_FirmwareUpdates.CheckForUpdates();
            }
        }

        // Unlike the update check, this runs in every Start.
        SC_VersionInfo.CheckValidity();
    }

    void OnApplicationQuit()
    {
        // The first pass cancels the quit and shows the overlay. The coroutine then quits again
        // one frame later, and that second call reaches DisposeSG.
        if (firstQuit)
        {
            Debug.Log("First time quitting. show something, then quit after one frame");
            SC_Logging.Log("Quitting next frame");
            Application.CancelQuit();
            firstQuit = false;
            if (shutdownOverlay)
                shutdownOverlay.SetActive(true);
            StartCoroutine(QuitNextFrame());
            return;
        }
        DisposeSG();

    }


}
