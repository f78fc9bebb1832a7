/*
 * Shows a two-column name/value table for one selected device and mirrors that device's panel onto
 * a clone panel. GenerateDetails must be called first: it remembers the panel, rebuilds the row
 * list and writes the titles column once. UpdateDetails is then called repeatedly to refresh the
 * live rows by title and copy the panel's visual state onto the clone. Both columns are built from
 * the same list joined with line breaks, so row i of the names lines up with row i of the values.
 * The firmware and diagnostics buttons are shown or hidden from the remembered panel, and their
 * click handlers look up the device again through it.
 */
using SGCore;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Fills in information on a single device. Spawned by SC_Logic containing a list of Devices. Lets the user connect, disconnect, or update firmware. </summary>
public class SC_DetailsMenu : MonoBehaviour
{
    /// <summary> Contains the name of each variable </summary>
    public Text nameText;
    /// <summary> Contains the values of each variable, synchronized with names </summary>
    public Text valueText;

    /// <summary> Reference for which panel we're checking for indicating checking the Device's state. </summary>
    protected SC_DevicePanel lastPanel;
    /// <summary> Second device panel that updates constantly so the menu can see state changes. </summary>
    public SC_DevicePanel clonePanel;

    /// <summary> Button object that opens the Diagnostics scene. </summary>
    public Button diagnosticsBtn;
    /// <summary>
    /// With no button assigned, get returns false and set does nothing.
    /// </summary>
    public bool DiagnosticsBtnActive
    {
        get 
        {
            if (diagnosticsBtn == null) return false;
            return diagnosticsBtn.gameObject.activeSelf; 
        }
        set 
        { 
            if (diagnosticsBtn != null) diagnosticsBtn.gameObject.SetActive(value); 
        }
    }

    /// <summary> Button object that opens the Firmware Update scene. </summary>
    public Button firmwareButton;

    /// <summary> Whether the firmware update button is shown. </summary>
    public bool FirmwareBtnActive
    {
        get 
        {
            if (firmwareButton == null) return false;
            return firmwareButton.gameObject.activeSelf; 
        }
        set 
        { 
            if (firmwareButton != null) firmwareButton.gameObject.SetActive(value); 
        }
    }




    public enum DetailsKey
    {
        Unknown = -1,
        DeviceInfo = 0,
        SerialNumber = 1,

        //-----//
        All = 2,
    }


    /// <summary>
    /// One table row. Its Title is the key that UpdateVariable searches for, and an empty Title
    /// renders as a blank line in both columns.
    /// </summary>
    public class DetailsVariable
    {
        public string Title { get; set; }
        public string Value { get; set; }

        public DetailsVariable(string _title, string _value= "")
        {
            this.Title = _title;
            this.Value = _value;
        }
    }
    /// <summary>
    /// List order is display order; the list is rebuilt only by GenerateDetails.
    /// </summary>
    protected List<DetailsVariable> deviceDetails = new List<DetailsVariable>();


    /// <summary>
    /// True only while this menu is active and the given panel is the one last passed to
    /// GenerateDetails.
    /// </summary>
    public bool ShowingPanel(SC_DevicePanel panel)
    {
        return gameObject.activeSelf && lastPanel!= null && panel != null && panel == lastPanel;
    }


    /// <summary>
    /// lastPanel is stored first because the button updates at the end of this method read it.
    /// </summary>
    public void GenerateDetails(SGDevice device, SC_DevicePanel panel)
    {
        lastPanel = panel;
        deviceDetails.Clear();

        string diviceType = ToString(device.GetDeviceType()) + " ("+device.GetHardwareVersion()+")";
        // Handedness is added only for HapticGlove instances.
        if (device is HapticGlove)
        {
            diviceType += (((HapticGlove)device).IsRight() ? " Right Hand" : " Left Hand");
        }
        deviceDetails.Add(new DetailsVariable("Device", diviceType));

        deviceDetails.Add(new DetailsVariable("Serial Number", device.GetDeviceID()));

        string fmwr = device.FirmwareString();
        // Example: "1.2" becomes "v1.2", "v1.2" is left unchanged, and an empty string stays
        // empty.
        if (fmwr.Length > 0 && fmwr[0] != 'v') fmwr = "v" + fmwr;
        // Uses the panel's firmware warning as it is at generation time; UpdateDetails does not
        // rewrite this row.
        deviceDetails.Add(new DetailsVariable("Firmware", fmwr + (panel.ShowFirmwareWarning ? " (out of date)" : "")));


        device.GetHapticChannelInfo();
        string haptics = "" + device.GetHapticChannelCount() + " Channel(s)";
        deviceDetails.Add(new DetailsVariable("Haptics", haptics));

        // Spacer row that separates the fixed information from the live rows.
        deviceDetails.Add(new DetailsVariable(""));

        // The live rows start with empty values and are filled in by UpdateDetails through
        // UpdateVariable.
        deviceDetails.Add(new DetailsVariable("Status"));
        deviceDetails.Add(new DetailsVariable("Connection"));

        // The Battery row exists only for devices with a battery; UpdateDetails applies the same
        // test before updating it.
        if (device.HasBattery())
        {
            deviceDetails.Add(new DetailsVariable("Battery")); 
        }

        deviceDetails.Add(new DetailsVariable("Receiving"));
        deviceDetails.Add(new DetailsVariable("Sending"));





        // Generate Details
        string str = "";
        for (int i = 0; i < deviceDetails.Count; i++)
        {
            // Example: titles Device, Serial Number, "" and Status produce "Device:\r\nSerial
            // Number:\r\n\r\nStatus:", with no trailing break.
            str += deviceDetails[i].Title.Length > 0 ? deviceDetails[i].Title + ":" : "";
            if (i < deviceDetails.Count - 1)
            {
                str += "\r\n";
            }
        }
        nameText.text = str;

        // Writes the values column right away, so the live rows appear blank until the first
        // UpdateDetails.
        UpdateTextValues();

        clonePanel.deviceConnectedImage.sprite = panel.deviceConnectedImage.sprite;
        clonePanel.deviceDisonnectedImage.sprite = panel.deviceDisonnectedImage.sprite;

        CheckFirmwareActive(device);
        UpdateDiagnosticsButton();
    }

    /// <summary>
    /// Static so SC_ConnectionSetup.ListDevices can use it. Both numbered variants share one label,
    /// and any type not listed returns "N\A".
    /// </summary>
    public static string ToString(DeviceType devType)
    {
        switch (devType)
        {
            case DeviceType.UNKNOWN:
                return "Unknown";
            case DeviceType.BETA:
                return "Beta Device";
            case DeviceType.ZENROZA:
                return "ZenroZa";
            case DeviceType.NOVA1:
                return "Nova";
            case DeviceType.NOVA2:
                return "Nova";
        }
        return "N\\A";
    }


    /// <summary>
    /// Values for the live rows are shown as "N\A" while the device is disconnected.
    /// </summary>
    public void UpdateDetails(SGDevice device, SC_DevicePanel panel)
    {
        bool devConnected = device.IsConnected();

        UpdateVariable("Status", devConnected ? "Connected" : "Disconnected");
        UpdateVariable("Connection", devConnected ? device.GetConnectionType().ToString() + " (" + device.GetAddress() + ")" : "N\\A");
        UpdateVariable("Receiving", devConnected ? device.PacketsPerSecondReceived() + " p/sec" : "N\\A");
        UpdateVariable("Sending", devConnected ? device.PacketsPerSecondSent()+ " p/sec" : "N\\A");

        if (device.HasBattery())
        {
            float level = 0f; device.GetBatteryLevel(out level);
            // Example: level 0.5 gives 50 + 1 = 51%, and level 0.995 gives 100 + 1 = 101, which is
            // clamped to 100%.
            int lvlI = Mathf.Clamp(Mathf.RoundToInt(100 * level) + 1, 0, 100);
            UpdateVariable("Battery", devConnected ? lvlI + "%" + (device.IsCharging() ? " (Charging)" : "") : "N\\A");

        }

        UpdateTextValues();

        clonePanel.connectionImage.sprite = panel.connectionImage.sprite;
        clonePanel.deviceDisonnectedImage.sprite = panel.deviceDisonnectedImage.sprite;

        // Compares against the clone before its state is copied below, so a firmware version check
        // runs only when the panel changes to connected.
        if (clonePanel.ShowConnected != panel.ShowConnected)
        {
            if (panel.ShowConnected && device != null) device.CheckFirmwareVersion();
        }
        clonePanel.ShowConnected = panel.ShowConnected;
        clonePanel.ShowFirmwareWarning = panel.ShowFirmwareWarning;

        clonePanel.ShowingConnection = panel.ShowingConnection;
        clonePanel.ShowingBatteryState = panel.ShowingBatteryState;
        clonePanel.BatterySprite = panel.BatterySprite;

        CheckFirmwareActive(device);
         UpdateDiagnosticsButton();
    }

    public void CheckFirmwareActive(SGDevice device)
    {
        bool showUpdateState = false;
        if (clonePanel.ShowConnected)
        {
            bool needsUpdate;
            // RequiresFirmwareUpdate is always called first, so needsUpdate is assigned before it
            // is read. With manual updates allowed, the button shows for any connected device.
            if (SC_FirmwareUpdates.RequiresFirmwareUpdate(device, out needsUpdate) || SC_FirmwareUpdates.AllowManualUpdates)
            {
                showUpdateState = needsUpdate || SC_FirmwareUpdates.AllowManualUpdates;
            }
        }
        FirmwareBtnActive = showUpdateState;
    }

    public void UpdateTextValues()
    {
        string str = "";
        for (int i = 0; i < deviceDetails.Count; i++)
        {
            str += deviceDetails[i].Value;
            if (i < deviceDetails.Count - 1)
            {
                str += "\r\n";
            }
        }
        valueText.text = str;
    }


    /// <summary>
    /// Exact, case-sensitive title match that updates every matching row; an unknown key changes
    /// nothing.
    /// </summary>
    public void UpdateVariable(string key, string value)
    {
        for (int i = 0; i< deviceDetails.Count; i++)
        {
            if (deviceDetails[i].Title.Equals(key))
            {
                deviceDetails[i].Value = value;
            }
        }
    }

    public void DiagnosticsClicked()
    {
        // The device is looked up through the panel's index at click time; nothing happens if the
        // panel shows the device as disconnected or the index no longer resolves to a device.
        if (lastPanel != null && lastPanel.ShowConnected)
        {
            SGDevice device;
            bool linked = lastPanel.GetLinkedDevice(out device);
            if (linked)
            {
                SC_TroubleshootVars.GoTroubleshoot(device);
            }
        }
    }

    private void FirmwareBtnClicked()
    {
        if (lastPanel != null && lastPanel.ShowConnected)
        {
            SGDevice device;
            bool linked = lastPanel.GetLinkedDevice(out device);
            if (linked)
            {
                SC_FirmwareUpdates.GoToFirmwareUpdateScene(device);
            }
        }
    }


    public void UpdateDiagnosticsButton()
    {
        bool showDiag = false;
        // The button shows only for a connected, resolvable device for which troubleshooting is
        // available; otherwise it is hidden.
        if (lastPanel != null && lastPanel.ShowConnected)
        {
            SGDevice device;
            bool linked = lastPanel.GetLinkedDevice(out device);
            if (linked)
            {
                showDiag = SC_TroubleshootVars.TroubleshootingAvailable(device);
            }
        }
        DiagnosticsBtnActive = showDiag;
    }

    /// <summary>
    /// Listeners are added on enable and removed on disable, so repeated toggling never stacks
    /// duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        if (diagnosticsBtn != null)
        {
            diagnosticsBtn.onClick.AddListener(DiagnosticsClicked);
        }
        if (firmwareButton != null)
        {
            firmwareButton.onClick.AddListener(FirmwareBtnClicked);
        }
    }

    private void OnDisable()
    {
        if (diagnosticsBtn != null)
        {
            diagnosticsBtn.onClick.RemoveListener(DiagnosticsClicked);
        }
        if (firmwareButton != null)
        {
            firmwareButton.onClick.RemoveListener(FirmwareBtnClicked);
        }
    }
}
