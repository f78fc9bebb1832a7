using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using SGCore;
using SGCore.Util;

/// <summary>
/// Diagnostic screen. StartDiagnosis moves Idle to Test_System, Update finishes that stage after
/// workTime, and the run ends in Done with the retry button enabled again.
/// </summary>
public class SC_ConnTroubleshoot : MonoBehaviour
{
    /// <summary>
    /// Seconds a stage waits in Update before its checks run, so the "Attempting to diagnose" text
    /// is shown for at least 0.25 s.
    /// </summary>
    protected static float workTime = 0.25f;
    /// <summary>
    /// Seconds between device list refreshes once keepUpdatingStates is set.
    /// </summary>
    protected static float deviceUpdateTick = 0.2f;

    public enum DiagnosicStage
    {
        Idle = 0,
        Test_System,
        Test_Devices,
        Done,
    }

    public enum GeneralTroubleCode
    {
        Unknown = -1,           // no idea..

        NoErrors = 0,           // everything is okay..

        DLL_Error = 1,          // Something's missing critical
        NoConnections = 2,      // You have 0 connections at your disposal -.-
        BTError = 3,            // We're expecting some Bluetooth dongles
        DuplicatePorts = 4,     // ugh
        AndroidNotLinked = 5,   // for some reason it couldn't be linked on android.

    }



    /// <summary>
    /// The DLL check comes first and returns early, before any other SGConnect call is made. If
    /// GetSGConnectionInfo reports it cannot initialize, the result is Unknown and the connection
    /// states are never read.
    /// </summary>
    public static GeneralTroubleCode TroubleshootGeneral()
    {
        // i.   check if DLLs are there
        if (!SGCore.SGConnect.Validate_DLLs()) { return GeneralTroubleCode.DLL_Error; }
        // ii.  Compile connection Info, compare to general error codes
        string[] portsList;
        bool canInitialize = SGCore.SGConnect.GetSGConnectionInfo(true, out portsList);
        if (canInitialize)
        {
            return TroubleshootGeneral(portsList, SGCore.DeviceList.GetConnectionStates());
        }
        return GeneralTroubleCode.Unknown;   // i dunno man
    }

    /// <summary> Given a Port Status List and Connection States, find out what's wrong with connections. </summary>
    public static GeneralTroubleCode TroubleshootGeneral(string[] portsList, SGCore.Util.ConnectionStatus[] connections)
    {
        // NoConnections needs both conditions: no ports and no valid paired devices. One paired
        // device is enough to move on to the Bluetooth check.
        if (portsList.Length == 0 && SG.Util.SG_PairingList.GetValidDeviceCount() == 0)
        {
            return GeneralTroubleCode.NoConnections;
        }

        // Only BT connections are inspected, and the first one with code 2 decides the result.
        // Other connection types never change the outcome here.
        for (int c = 0; c < connections.Length; c++)
        {
            if (connections[c].ConnectionType == SGDevice.ConnectionType.BT)
            {
                if (connections[c].LastConnectionCode == 2)   // failed to init BT
                { 
                    return GeneralTroubleCode.BTError;
                }
            }
        }
        return GeneralTroubleCode.NoErrors;
    }

    /// <summary>
    /// Codes without a case, such as Unknown and DuplicatePorts, fall through to the generic
    /// "contact us" text.
    /// </summary>
    public static string GetMessage(GeneralTroubleCode gCode)
    {
        switch (gCode)
        {
            case GeneralTroubleCode.NoErrors:
                return "Your system is ready to receive ZenroZa connections.";
            case GeneralTroubleCode.NoConnections:
                return "We are not detecting any ZenroZa connections on your system. Please ensure your devices are paired via Bluetooth.";
            case GeneralTroubleCode.BTError:
                return "Your Bluetooth addresses have become mixed up, which sometimes happens if you pair / unpair a lot of the same devices while SenseCom is active. Please restart your Bluetooth or your system to clear them.";
            case GeneralTroubleCode.DLL_Error:
                return "Either SGConnect is missing, or your system is missing a critical component: Visual C++ 2015-2019 Redistributable. Re-installing SenseCom should fix the problem.";
            case GeneralTroubleCode.AndroidNotLinked:
                return "The Android library was not properly linked or Initialized. This indicates a problem with this version of SenseCom." + (SG.SG_Core.ExistsInScene ? "SG_Connections exists" : "SG_Connections does not exist!");
            default:
                return "An unknown error has occured. Please contact the ZenroZa team.";
        }
    }



    //###################################################################################################################################################################

    // Fields

    public Button backBtn;
    public Button retryBtn;
    public Text instrText;
    public Text devicesText;

    protected float timer_work = 0;
    protected float timer_devices = 0;

    public DiagnosicStage currStage = DiagnosicStage.Idle;   // where are we at..
    /// <summary>
    /// Set true once the device report is done, and cleared by StartDiagnosis, so refreshing pauses
    /// while a new run is in progress.
    /// </summary>
    public bool keepUpdatingStates = false;             // would you like to keep updating states?

    public GeneralTroubleCode gCode = GeneralTroubleCode.Unknown;
    static char connStateDelim = '|';

    /// <summary>
    /// Cleared on the first Update, which comes after Start has reset the texts and set the stage
    /// to Idle, so the first run always passes the Diagnosing guard.
    /// </summary>
    protected bool firstRun = true;     // first time the diagnostic screen is shown, just do it.



    // Properties


    /// <summary> Whether or not this Diagnosic Screen is still active. </summary>
    public bool Diagnosing
    {
        // Idle and Done both count as not diagnosing. Retry presses while a stage is pending are
        // therefore ignored rather than restarting the timer.
        get { return currStage != DiagnosicStage.Done && currStage != DiagnosicStage.Idle; }
    }

    /// <summary> Text used to report the status of the SenseCom Core / Generic issues in the .Instructions section. </summary>
    public string GlobalConnectionsTxt
    {
        get
        {
            // With no Text assigned, the getter returns an empty string and the setter does
            // nothing, so the screen runs without its text fields.
            if (instrText != null) { return instrText.text; }
            return "";
        }
        set
        {
            if (instrText != null) { instrText.text = value; }
        }
    }

    /// <summary> Text used to report the connection states of specific devices on .Devices. </summary>
    public string SpecificConnectionsTxt
    {
        get
        {
            if (devicesText != null) { return devicesText.text; }
            return "";
        }
        set
        {
            if (devicesText != null) { devicesText.text = value; }
        }
    }

    //###################################################################################################################################################################



    // EVENTS


    public void BackBtnClicked()
    {
        SC_SceneControl.ReturnToMainMenu();
    }

    public void RetryButtonClicked()
    {
        StartDiagnosis();
    }



    private void OnEnable()
    {
        // Listeners added here are removed in OnDisable, so disabling and re-enabling the object
        // never registers a handler twice.
        if (backBtn != null) { backBtn.onClick.AddListener(BackBtnClicked); }
        if (retryBtn != null) { retryBtn.onClick.AddListener(RetryButtonClicked); }
    }
    private void OnDisable()
    {
        if (backBtn != null) { backBtn.onClick.RemoveListener(BackBtnClicked); }
        if (retryBtn != null) { retryBtn.onClick.RemoveListener(RetryButtonClicked); }
    }



    // TEST PROCEDURES


    public void StartDiagnosis()
    {
        // A diagnosis can only start from Idle or Done. This guard is what prevents overlapping
        // runs.
        if (!this.Diagnosing)
        {
            keepUpdatingStates = false;
            GlobalConnectionsTxt = "Attempting to diagnose your problem...";
            SpecificConnectionsTxt = "";
            timer_work = 0;
            currStage = DiagnosicStage.Test_System;
            // Retry stays disabled until FinishDiagnostics turns it back on.
            SC_Util.SetButton(retryBtn, false);
        }
    }

    public void ReportGeneral()
    {
        GlobalConnectionsTxt = GetMessage(gCode);
    }

    public void FinishSystemTest()
    {
        // Runs synchronously inside the Update frame in which workTime elapsed. Any code other
        // than NoErrors skips the device tests and ends the run.
        gCode = TroubleshootGeneral();
        ReportGeneral();

        // is there anything in general that's keeping us from claiming the connection?
        if (gCode != GeneralTroubleCode.NoErrors)
        {
            FinishDiagnostics();
        }
        else
        {
            StartDeviceTests();
        }
    }

    public void StartDeviceTests()
    {
        // FinishDeviceTests is called within this same call, so the stage reaches Done without
        // waiting for workTime.
        currStage = DiagnosicStage.Test_Devices;
        timer_work = 0;

        FinishDeviceTests();
    }

    public void FinishDeviceTests()
    {
        // This must be set before ReportDevices, so the device list keeps refreshing after the run
        // ends in Done.
        keepUpdatingStates = true;          // keep updating
        ReportDevices();                    // report the devices..
        FinishDiagnostics();
    }


    //###################################################################################################################################################################
                                                  //========[REPORTING / DIAGNOSIC AIDS]========//



    /* 
     * 
     * 
     * Right, we want something like this: 
     * 
     * There are X connections available on this system. 
     * 
     * DEVICE1:[ADDRESS]          CONNECTION [CONNECTED / DISCONNECTED] [SPECIFIC MESSAGE]
     * 
     * SpecificMessage for BT is based on LastTestState,
     * 
     */

    private ConnectionStatus[] GetConnectionStates()
    {
        return DeviceList.GetConnectionStates();
    }


    /// <summary> Reports the state of various devices currently connected.  </summary>
    public void ReportDevices()
    {
        ConnectionStatus[] states = GetConnectionStates();

        string report = "";
        // Singular wording only for exactly one; zero reads "There are 0 connections".
        report += states.Length == 1 ? "There is 1 connection" : "There are " + states.Length + " connections";
        report += " available on this system.";

        string dupeAddress = "";
        // Linear scan. Only the first repeated address is reported; the loop stops there.
        System.Collections.Generic.List<string> lookUp = new System.Collections.Generic.List<string>();
        for (int i=0; i<states.Length; i++)
        {
            if (lookUp.Count == 0 || !lookUp.Contains(states[i].Address))
            {
                lookUp.Add(states[i].Address);
            }
            else
            {
                dupeAddress = states[i].Address;
                break;
            }

        }
        if (dupeAddress.Length > 0)
        {
            report += "\n\n" +"There appears to be a duplicate address on your system (" + dupeAddress + "). " +
                      "This might cause connection issues. If that is the case, please disconnect / uppair and reconnect / pair the offending device(s).\n";
        }






        for (int i = 0; i < states.Length; i++)
        {

            // Each device gets its own line after the summary and the optional duplicate warning.
            report += "\r\n";
            report += states[i].Address;
            if (states[i].ConnectionType == SGDevice.ConnectionType.BLE_Nova)
            {
                // For BLE_Nova, LastTestState holds an ENovaBleState value. These rows show only
                // the BLE message, not the connected flag or the device type.
                ENovaBleState bleState = (ENovaBleState)states[i].LastTestState;
                report += ":\t" + GetBleMessage(bleState);
            }
            else
            {
                if (states[i].ConnectionType != SGDevice.ConnectionType.Any)
                {
                    // Type Any gets no suffix. Every type other than USB is labelled BT.
                    report += " (" + (states[i].ConnectionType == SGDevice.ConnectionType.USB ? "USB" : "BT") + ")";       // always USB or BT
                }
                report += ": " + (states[i].IsConnected ? "Connected" : "Disconnected");

                if (states[i].DeviceType == SGDevice.Device_Type.Unknown)   // provide a specific state message for Unknown Devices
                {
                    report += " - " + ReportDeviceState(states[i].LastTestState);
                }
                else
                {
                    report += " - " + states[i].DeviceType.ToString();
                    // At state 6 or above, a disconnected device gets no suffix after its type.
                    if (states[i].LastTestState < 6)                        // provide a specific state message until a device is recognized as a glove
                    {
                        report += " - " + ReportDeviceState(states[i].LastTestState);
                    }
                    else if (states[i].IsConnected)
                    {
                        report += " - Active";
                    }
                }
            }
        }


        SpecificConnectionsTxt = report;
    }

    public static string GetBleMessage(ENovaBleState bleState)
    {
        switch (bleState)
        {
            case ENovaBleState.SCANNING: return "Attempting to find the device nearby. Make sure it is turned on.";
            case ENovaBleState.DEVICE_NOT_FOUND: return "Could not find device, trying again. Make sure it is turned on.";
            case ENovaBleState.CONNECTING: return "Attempting to connect...";
            case ENovaBleState.CONNECT_FAILED: return "Connection failed. Awaiting our next attempt...";
            case ENovaBleState.CONNECTED: return "Connected! Subscribing in a second";
            case ENovaBleState.SUBSCRIBING: return "Subscribing to sensor data";
            case ENovaBleState.FAIL_GET_SGDEVICE: return "Could not retrieve an updated Device reference. Trying again soon...";
            case ENovaBleState.FAIL_GET_INFO: return "Could not retrieve device info! Trying again soon...";
            case ENovaBleState.FAIL_SUSCRIBE_CHAR: return "Failed to subscribe to sensor characteristics! Trying again soon...";
            case ENovaBleState.READY: return "Device ready!";
            case ENovaBleState.FW_UPLOADING: return "Uploading firmware... If you're not in the firmware screen, please reboot your glove";
            case ENovaBleState.DISCONNECTED: return "Disconnected.";
        }
        // Unmapped BLE states fall back to the enum name, so new states still show something.
        return bleState.ToString();
    }

    /// <summary> Report the struggles this connection goes through. For internal connection testing, also see Device.TestConnection. </summary>
    /// <param name="testStage"> Device.LastTestState, indicates the stage that device was last on. </param>
    /// <returns> Returns a string containing all the information in the string. </returns>
    public static string ReportDeviceState(int testStage)
    {
        // Codes without a case, such as 5 or 7, are logged and shown as the bare number. -1 yields
        // an empty message, leaving a trailing " - " in the report.
        switch (testStage)
        {
            // global scanning states
            case 1:
                return "Entered Scanning Thread. This may indicate a problem with the back-end.";
            case 2:
                return "Attempting to connect...";
            case 3:
                return "Pinging device...";
            case 4:
                return "Connection failed. Awaiting next attempt...";
            case 6:
                return "Recognized as SGDevice.";
            case 8:
                return "Failed to connect too many times.";
            case 9:
                return "Error while connecting to this device...";

            // other connection states
            case 10:
                return "Not a ZenroZa Device.";
            case 11:
                return "Device is probably off. Idle until \"Retry Connections\" is pressed.";

            case -1:
                return "";
        }
        UnityEngine.Debug.Log("Uncaught State: " + testStage);
        return testStage.ToString();
    }





    // SYSTEM STATE FLOW


    public void FinishDiagnostics()
    {
        // This is the only place retry is re-enabled, so every path that ends a run must call it.
        SC_Util.SetButton(retryBtn, true);
        currStage = DiagnosicStage.Done;
    }

    //####################################  ###  MOMO  ####  MONO  ####  ###  ##########################################


    //// Start is called before the first frame update
    void Start()
    {
        // Enabled only while this screen exists; OnDestroy turns it off again.
        SG.SG_Core.andr_checkConnectionStates = true;
        GlobalConnectionsTxt = "";
        SpecificConnectionsTxt = "";
        SC_Util.SetButton(retryBtn, false);
        currStage = DiagnosicStage.Idle;
    }

    // Update is called once per frame
    void Update()
    {
        // called under cases where more than 1 entry is required
        if (Diagnosing)
        {
            // timer_work is reset to 0 at the start of each stage, so each stage waits the full
            // workTime.
            timer_work += Time.deltaTime;
            if (timer_work >= workTime)
            {
                if (currStage == DiagnosicStage.Test_System)
                {
                    FinishSystemTest();
                }
                else if (currStage == DiagnosicStage.Test_Devices)
                {
                    FinishDeviceTests();
                }
            }
        }

        // first entry in SenseCom
        if (firstRun)
        {
            firstRun = false;
            SC_Util.SetButton(retryBtn, false);
            StartDiagnosis();
        }

        // Dynamic update, to be sure.
        if (keepUpdatingStates)
        {
            // Refreshes once every deviceUpdateTick, then restarts the tick count at 0.
            if (timer_devices <= deviceUpdateTick)
            {
                timer_devices += Time.deltaTime;
                if (timer_devices >= deviceUpdateTick)
                {
                    ReportDevices();
                    timer_devices = 0;
                }
            }
            ReportDevices();
        }
        
    }

    private void OnDestroy()
    {
        SG.SG_Core.andr_checkConnectionStates = false;
    }
}
