/*
 * Runs the device overview screen. Every updateTime_s seconds, UpdateUI polls
 * DeviceList.GetDevices and refreshes one SC_DevicePanel per device by index. It also creates
 * panels for new devices and raises DeviceStatusChanged when a panel's connected state flips. With
 * connected devices, SortDevicePanels puts a left and a right slot first and the window grows per
 * pair of panels; otherwise the warning popup shows a troubleshooting message. One shared tooltip
 * and one shared right-click menu are tied to a panel through lastHoverPanel and
 * lastSelectedPanel. Start runs SetupUI before the first UpdateUI.
 */
using SGCore;
using SGCore.SG;
using SG.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SGCore.Util;
using SGCore.Haptics;
using SGCore.Nova;

public class SC_MainLogic : MonoBehaviour
{
    public enum HandSide
    {
        None = 0,
        LeftHand = 1,
        RightHand = 2,
    }

    /// <summary>
    /// Fires once per panel whose connected state changed in an UpdateUI pass, and once per newly
    /// added device, so a single pass can fire it several times.
    /// </summary>
    public SGEvent DeviceStatusChanged = new SGEvent();

    [Header("SenseCom / Timing")]
    public float updateTime_s = 1f;
    /// <summary>
    /// Panel i shows device i of DeviceList.GetDevices, and AddNewDevice appends to keep that
    /// match. UpdateUI indexes foundDevices[i] for every panel, so the device array must hold at
    /// least as many entries as this list.
    /// </summary>
    protected List<SC_DevicePanel> devicePanels = new List<SC_DevicePanel>();
    /// <summary>
    /// Rebuilt by SortDevicePanels in display order: left slot, right slot, then other connected
    /// devices. Its count sets the window height.
    /// </summary>
    protected List<SC_DevicePanel> displayedPanels = new List<SC_DevicePanel>();

    [Header("UI Elements")]
    public GameObject panelTemplate;
    public Canvas devicesGroup;
    /// <summary>
    /// Accumulates frame time in Update until it reaches updateTime_s, then resets to 0 and
    /// UpdateUI runs.
    /// </summary>
    protected float updateTimer;
    protected float panelWidth;
    protected float panelHeight;
    public SC_DevicePanel leftHandPlaceHolder;
    public SC_DevicePanel rightHandPlaceHolder;
    public SC_TextPopup warningPopup;

    protected static int lastFoundDevices = 0;

    [Header("Tooltip Menu")]
    public RectTransform tooltipPanel;
    public Text tooltipText;

    [Header("RighClick Menu")]
    public RectTransform basePanel;
    public RectTransform rightClickMenu;
    public SC_ClickableArea dismissalZone;

    public Button detailBtn;

    public Button calibrateBtn;

    public Button buzzBtn;

    public Button troubleshootBtn;

    public Button goPairButton;

    /// <summary>
    /// Added to a panel's center to place the right-click menu 20 units lower. toolTipOffset
    /// likewise shifts the tooltip 30 units down.
    /// </summary>
    protected Vector2 rightClickOffset = new Vector2(0, -20);
    protected Vector2 toolTipOffset = new Vector2(0, -30);
    /// <summary>
    /// Window height grows by glovePairStep for each row of two panels beyond the first. For
    /// example, 3 displayed panels need 2 rows, giving 250 + 200 = 450.
    /// </summary>
    public static readonly int defaultWidth = 512, defaultHeight = 250, expandedHeight = 450, glovePairStep = 200;

    public const float LowbatteryThreshold = 0.2f;

    [Header("Details")]
    public SC_DetailsMenu detailWindow;

    protected SC_DevicePanel lastSelectedPanel;
    protected SC_DevicePanel lastHoverPanel;
    protected IEnumerator identifyRoutine;
    /// <summary>
    /// True while WaitAndStopHaptics waits, so RightClick_Identify refuses a new vibration until
    /// the previous one has been stopped.
    /// </summary>
    protected bool iRoutineRuns = false;
    protected static float buzzTime = 0.2f;

    [Header("Debug")]
    public Text debugText;


    /// Returns the handedness of this device as a HandSide enum 
    public static HandSide GetHandSide(SGDevice device)
    {
        // Only StretchSense and Nova1 types report a side here. Every other device type, Nova2
        // included, yields None. Each cast relies on the type check just above it.
        if (device.GetDeviceType() == SGCore.DeviceType.StretchSense)
        {
            if (((ZenroZa)device).IsRight())
                return HandSide.RightHand;
            else
                return HandSide.LeftHand;
        }
        else if (device.GetDeviceType() == SGCore.DeviceType.Nova1)
        { 
            if (((NovaGlove)device).IsRight())
                return HandSide.RightHand;
            else
                return HandSide.LeftHand;
        }
        return HandSide.None;
    }

    /// <summary>
    /// Update's this panel's visuals when a device is connected
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="device"></param>
    public void UpdatePanel(SC_DevicePanel panel, SGDevice device)
    {
        // Battery and connection icons refresh on every call while connected. The firmware check
        // and the disconnect cleanup run only on a state change, found by comparing with
        // panel.ShowConnected, which is written last.
        bool connected = device.IsConnected();
        if (connected)
        {
            panel.UpdateBatteryImage(device);
            panel.UpdateConnectionImage(device);
        }

        if (connected && !panel.ShowConnected)
        {
            panel.ShowFirmwareWarning = false;
            bool hasUpdate;
            // The warning appears only when RequiresFirmwareUpdate returns true and its out value
            // is also true. Otherwise it stays cleared from the line above.
            if (SC_FirmwareUpdates.RequiresFirmwareUpdate(device, out hasUpdate))
            {
                panel.ShowFirmwareWarning = hasUpdate;
            }
        }
        else if(!connected && panel.ShowConnected)
        {//no longer connected

            //Clear the open right-click menu if it's the one we've last opened
            if (panel == lastSelectedPanel)
                SetRightClickMenu(false);

            // A disconnected panel loses its battery and firmware indicators. If the right-click
            // menu was opened from this panel, it is closed first.
            panel.ShowingBatteryState = false;
            panel.ShowFirmwareWarning = false;
        }

        panel.ShowConnected = connected;
    }

    /// <summary>
    /// Re-evaluates the firmware warning for every panel; panels without a linked device are just
    /// cleared. Start registers this as a listener for Nova2 firmware download completion, and
    /// OnDestroy removes it.
    /// </summary>
    public void RecheckFirmwareVersions()
    {
        foreach(SC_DevicePanel panel in this.devicePanels)
        {
            panel.ShowFirmwareWarning = false;

            SGDevice device;
            if (panel.GetLinkedDevice(out device))
            {
                bool hasUpdate;
                if (SC_FirmwareUpdates.RequiresFirmwareUpdate(device, out hasUpdate))
                {
                    panel.ShowFirmwareWarning = hasUpdate;
                }
            }
        }
    }


    /// <summary>
    /// Set the right click menu to be (in)visible - regardless of position.
    /// </summary>
    /// <param name="active"></param>
    public void SetRightClickMenu(bool active)
    {
        if (rightClickMenu)
        {
            this.rightClickMenu.gameObject.SetActive(active);
        }
        if (dismissalZone)
        {
            this.dismissalZone.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Turns the UI RectTransform into a Rect expressed in screen space pixels. Uses its anchor as the reference.
    /// </summary>
    /// <param name="transform"></param>
    /// <returns></returns>
    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
        // The world position is used as pixels, with y flipped to a top-left origin, then shifted
        // by the pivot so x and y mark the top-left corner. Example: a scaled size of 100x20,
        // pivot (0.5,0.5) and position (300,200) on an 800-pixel-high screen give x 250 and y 600
        // - 10 = 590.
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
        rect.x -= (transform.pivot.x * size.x);
        rect.y -= ((1.0f - transform.pivot.y) * size.y);
        return rect;
    }
    /// <summary>
    /// Translate the local position on a rectTransform to its canvas position. 
    /// Typically results in halving the x and y position, and adding/subtracting from the sizeDelta depending on the pivot. 
    /// </summary>
    /// <param name="localPos"></param>
    /// <returns></returns>
    public static Vector2 ToCanvasSpace(Vector2 localPos, RectTransform canvas)
    {
        Vector2 sizeDelta = canvas.sizeDelta;
        Vector2 pivot = canvas.pivot;
        Vector2 origin = new Vector2(canvas.sizeDelta.x * canvas.pivot.x, canvas.sizeDelta.y * canvas.pivot.y);

        Debug.Log("Given position " + localPos.ToString() + " on a canvas with origin at " + origin.ToString()+ " we have to make 100, 0...");
        
        // Moves x left by sizeDelta.x * pivot.x and y up by sizeDelta.y * pivot.y. With sizeDelta
        // (512,250) and pivot (0.5,0.5), (300,100) becomes (44,225).
        float newX = localPos.x - sizeDelta.x * pivot.x;
        float newY = localPos.y + sizeDelta.y * pivot.y;

        return new Vector2(newX, newY);
    }

    /// <summary>
    /// Set the right click menu to be (in)visible, associate it with a given gloveDisplay.
    /// </summary>
    /// <param name="active"></param>
    public void SetRightClickMenu(bool active, SC_DevicePanel fromPanel)
    {
        // Opening does nothing when the panel has no linked device. The lastSelectedPanel recorded
        // here is what every RightClick_ handler reads to find its target device.
        if (active)
        {
            SGDevice device;
            if (fromPanel.GetLinkedDevice(out device))
            {
                // Calibrate is always hidden and buzz always shown. Troubleshoot is shown only if
                // SC_TroubleshootVars allows it for this device.
                bool calibrationAvailable = false;
                this.calibrateBtn.gameObject.SetActive(calibrationAvailable);

                bool canBuzz = true;
                this.buzzBtn.gameObject.SetActive(canBuzz);

                bool canTestConn = SC_TroubleshootVars.TroubleshootingAvailable(device);
                this.troubleshootBtn.gameObject.SetActive(canTestConn);

                lastSelectedPanel = fromPanel;

                Vector2 pos = fromPanel.CenterPosition() + rightClickOffset;
                SetRightClickMenu(active, pos.x, pos.y);
            }
        }
        else
        {
            SetRightClickMenu(active);
        }
    }


    public void SetTooltip(bool active, SC_DevicePanel fromPanel)
    {
        if (active)
        {
            // Only one panel owns the tooltip at a time. Another panel's hover is ignored until
            // the owner releases lastHoverPanel through the inactive path. Even after taking
            // ownership, the tooltip appears only for an assigned panel that shows a firmware
            // warning.
            if (lastHoverPanel == null || (lastHoverPanel != null && fromPanel == lastHoverPanel))
            {//no last reference (lastHoverPanel is set to null when turning off the tooltip) || or they  match
                lastHoverPanel = fromPanel;
                //Set it for the given panel (and only do so if it has a firmware warning)
                if(fromPanel.Assigned && fromPanel.ShowFirmwareWarning)
                {
                    if(tooltipText != null)
                    {
                        tooltipText.text = "A firmware update is available! Access it via the 'Details' page by right-clicking this icon.";
                    }

                    float x = fromPanel.PanelTransform.anchoredPosition.x, y = fromPanel.PanelTransform.anchoredPosition.y;
                    // Placed 20 above the panel's anchored position. SetTooltip then adds
                    // toolTipOffset (0,-30), which nets 10 units below it.
                    SetTooltip(active, x, y + 20);
                }
            }
        }
        else
        {
            // Ownership is released only if the hiding panel is the owner, but the tooltip is
            // hidden whichever panel asked.
            TryClearLastHover(fromPanel);
            SetTooltip(active);
        }
    }

    public void SetTooltip(bool active)
    {
        if (tooltipPanel)
        {
            tooltipPanel.gameObject.SetActive(active);
        }
    }

    public void SetTooltip(bool active, float x, float y)
    {
        if (tooltipPanel)
        {
            tooltipPanel.anchoredPosition = new Vector2(x, y) + toolTipOffset;
            tooltipPanel.gameObject.SetActive(active);
        }
    }

    public void TryClearLastHover(SC_DevicePanel panel)
    {
        if(lastHoverPanel != null)
        {
            if (panel == lastHoverPanel)
                lastHoverPanel = null;
        }
    }

    /// <summary>
    /// Set the right click menu to be (in)visible, set the position (this order makes it hide faster.)
    /// </summary>
    /// <param name="active"></param>
    /// <param name="position"></param>
    public void SetRightClickMenu(bool active, float x, float y)
    {
        if (rightClickMenu)
        {
            this.rightClickMenu.anchoredPosition = new Vector2(x, y);
            this.rightClickMenu.gameObject.SetActive(active);
        }
        if (dismissalZone)
        {
            this.dismissalZone.gameObject.SetActive(active);
        }
    }

    private void SetupUI()
    {
        // Shrinks the window to 512x250, resets the placeholders' indicators and links them back
        // to this object. It also hides the tooltip, menu, details window and pair button, and
        // subscribes the button listeners. AddListener adds one listener per call, so calling this
        // again would double every handler.
        SC_ResolutionManager.SetScreenResolution(defaultWidth, defaultHeight);
        RectTransform panelRect = panelTemplate.GetComponent<RectTransform>();
        panelWidth = panelRect.sizeDelta.x; panelHeight = panelRect.sizeDelta.y;

        this.leftHandPlaceHolder.ShowConnected = false;
        this.rightHandPlaceHolder.ShowConnected = false;
        this.leftHandPlaceHolder.ShowFirmwareWarning = false;
        this.rightHandPlaceHolder.ShowFirmwareWarning = false;
        this.leftHandPlaceHolder.ShowingConnection = false;
        this.rightHandPlaceHolder.ShowingConnection = false;
        this.rightHandPlaceHolder.mainPanel = this;
        this.leftHandPlaceHolder.mainPanel = this;

        SetTooltip(false);
        SetRightClickMenu(false);
        this.dismissalZone.Clicked += this.DismissalZone_Clicked;

        detailBtn.onClick.AddListener(RightClick_Details);
        calibrateBtn.onClick.AddListener(RightClick_Calibrate);
        buzzBtn.onClick.AddListener(RightClick_Identify);
        troubleshootBtn.onClick.AddListener(RightClick_Troubleshoot);
        this.detailWindow.gameObject.SetActive(false);
        if(this.goPairButton != null)
        {
            goPairButton.onClick.AddListener(GoPair);
            goPairButton.gameObject.SetActive(false);
        }
        warningPopup.Showing = false;
    }


    private void GoPair()
    {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.BLEPairing);
    }


    private void DismissalZone_Clicked(object source, SC_ClickableArea.SC_ClickEvent args)
    {
        this.SetRightClickMenu(false);
    }

    /// Piece together the UI as follows: places the first connected left and right gloves first (or their placeholders), followed by any other connected devices.
    private void SortDevicePanels()
    {
        // Each connected device has its firmware version checked on every run. A connected glove
        // takes the left or right slot only while that slot is empty. Later gloves of the same
        // side join non-glove devices in freeDevices, in index order. Unconnected panels are
        // hidden.
        List<SC_DevicePanel> freeDevices = new List<SC_DevicePanel>(devicePanels.Count);
        SC_DevicePanel leftGlove = null, rightGlove = null;

        for (int i = 0; i < devicePanels.Count; i++)
        {
            SGDevice device; 
            if (devicePanels[i].GetLinkedDevice(out device) && device.IsConnected())
            {//any "connected" device
                device.CheckFirmwareVersion();
                devicePanels[i].gameObject.SetActive(true);

                if (device is HapticGlove)
                {//Gloves should be sorted by left & right particularly, if they're available.
                    bool rGlove = ((HapticGlove)device).IsRight();
                    if (rGlove && rightGlove == null)
                    {
                        rightGlove = devicePanels[i];
                    }
                    else if (!rGlove && leftGlove == null)
                    {
                        leftGlove = devicePanels[i];
                    }
                    else
                    {
                        freeDevices.Add(devicePanels[i]);
                    }
                }
                else
                {
                    freeDevices.Add(devicePanels[i]);
                }
            }
            else
            {
                devicePanels[i].gameObject.SetActive(false);
            }
        }

        List<SC_DevicePanel> displayedPanels = new List<SC_DevicePanel>(devicePanels.Count);
        SC_DevicePanel left = (leftGlove != null ? leftGlove : leftHandPlaceHolder);
        displayedPanels.Add(left);
        // A placeholder is visible only when no real glove fills its slot, so displayedPanels
        // always starts with exactly two hand slots.
        leftHandPlaceHolder.gameObject.SetActive(leftGlove == null);
        SC_DevicePanel right = (rightGlove != null ? rightGlove : rightHandPlaceHolder);
        displayedPanels.Add(right);
        rightHandPlaceHolder.gameObject.SetActive(rightGlove == null);


        for (int i = 0; i < freeDevices.Count; i++)
        {
            // Visibility follows ShowConnected, which UpdatePanel already set earlier in the same
            // UpdateUI pass.
            freeDevices[i].gameObject.SetActive(freeDevices[i].ShowConnected);
            displayedPanels.Add(freeDevices[i]);
        }
        for(int i=0; i<displayedPanels.Count; i++)
        {
            // All panels are detached and then re-attached in list order. Each is appended as the
            // last child, so the sibling order under devicesGroup follows displayedPanels.
            displayedPanels[i].PanelTransform.SetParent(null);
        }
        for (int i = 0; i < displayedPanels.Count; i++)
        {
            displayedPanels[i].PanelTransform.SetParent(devicesGroup.transform);
        }
        //Assuming we've done all that. Update our list with the panels that we actually intend to display
        this.displayedPanels = displayedPanels;
    }

    //Called every x seconds
    private void UpdateUI()
    {
        //1) Get all devices
        int iFoundDevices = 0;
        SGDevice[] foundDevices = DeviceList.GetDevices();
        //2) Update all devices
        for (int i = 0; i < devicePanels.Count; i++)
        {
            // ShowConnected is compared before and after UpdatePanel to catch a connect or a
            // disconnect. Either one fires DeviceStatusChanged once for that panel.
            bool wasConnected = devicePanels[i].ShowConnected;
            UpdatePanel(devicePanels[i], foundDevices[i]);
            if(wasConnected && !devicePanels[i].ShowConnected)
            {
                DeviceStatusChanged.Invoke();
            }
            else if(!wasConnected && devicePanels[i].ShowConnected)
            {
                DeviceStatusChanged.Invoke();
            }


            if (devicePanels[i].ShowConnected)
                iFoundDevices++;

            // The details window is refreshed only for the panel it is currently showing.
            if (detailWindow.ShowingPanel(this.devicePanels[i]))
                detailWindow.UpdateDetails(foundDevices[i], this.devicePanels[i]);
        }
        //3) (if needed) create more panels. so far we assume that the glove count can only increase.
        for (int i = devicePanels.Count; i < foundDevices.Length; i++)
        {
            Debug.Log("Found a new Device " + foundDevices[i].GetDeviceIndex() + " of type " + foundDevices[i].GetDeviceType() + " called " + foundDevices[i].GetDeviceID() + " over " + foundDevices[i].GetConnectionType() + " connection.");
            // New devices get panels appended so panel index keeps matching device index. The
            // event fires for each new device, whether or not it is connected.
            AddNewDevice(foundDevices[i]);
            this.DeviceStatusChanged.Invoke();
            if (devicePanels[i].ShowConnected)
            {
                iFoundDevices++;
            }
        }

        bool displayGrowBox = foundDevices.Length != 0;

        // Sorting and resizing happen only when at least one panel shows connected. If devices are
        // listed but none is connected, the troubleshooting branch runs and the previous layout is
        // kept.
        if (displayGrowBox && iFoundDevices > 0)
        {
            //Set the warning messsage invisible if any gloves are found.
            this.warningPopup.Showing = false;
            //4) Arrange the [devicePanels] so that any connected devices show up first.
            //   Disable all other devices.
            SortDevicePanels();

            //Resize the window to accommmodate the displayed panels, two per row.
            int rowsNeeded = Mathf.CeilToInt(displayedPanels.Count / 2f);
            // Example: 5 displayed panels need ceil(2.5) = 3 rows, so the height is 250 + 2 * 200
            // = 650. The two hand slots alone keep it at 250.
            int requiredHeight = defaultHeight + ((rowsNeeded - 1) * glovePairStep);
            SC_ResolutionManager.SetScreenResolution(defaultWidth, requiredHeight);
        }
        else
        {
            // The general trouble code decides the popup: NoErrors hides it, and any other code
            // shows its message.
            SC_ConnTroubleshoot.GeneralTroubleCode troubleCode = SC_ConnTroubleshoot.TroubleshootGeneral();
            if(troubleCode == SC_ConnTroubleshoot.GeneralTroubleCode.NoErrors)
            {
                warningPopup.Showing = false;
            }
            else
            {
                string warningMessage = SC_ConnTroubleshoot.GetMessage(troubleCode);
                warningPopup.Text = warningMessage;
                warningPopup.Showing = true;

                if(troubleCode == SC_ConnTroubleshoot.GeneralTroubleCode.NoConnections && goPairButton != null)
                {
                    // For NoConnections, if the BLE pairing logic reports at least one nearby
                    // device, the message is replaced. The pair button, which opens the BLE
                    // pairing scene, is then shown.
                    if(SC_BlePairingLogic.GetNearbyDevices(out NearbyDeviceContainer nearbyContainer) && nearbyContainer.Devices.Length > 0)
                    {
                        warningPopup.Text = "There are no Bluetooth Serial or Bluetooth Low Energy gloves paired to your system. However, there are BLE gloves nearby. Would you like to Pair with those?";
                        goPairButton.gameObject.SetActive(true);
                    }
                }
            }
            //Panel stays the same, as should DevicePanels...
        }
    }

    void UpdateDebugText(string message)
    {
        debugText.text = message;
    }

    public void ShutDown()
    {
        Application.Quit();
    }

    /// Adds a new Device Panel list via instantiation
    public void AddNewDevice(SGDevice newDevice)
    {
        SC_DevicePanel newDPanel = null;

        // The panel is created under devicesGroup and named after the device ID. Its sprites
        // change only when SC_Images has images for this device.
        GameObject panelObject = Instantiate(panelTemplate, devicesGroup.transform);
        panelObject.SetActive(true);
        newDPanel = panelObject.GetComponent<SC_DevicePanel>();

        newDPanel.mainPanel = this;
        newDPanel.gameObject.name = newDevice.GetDeviceID(); //if all else fails, put some "identifiable" information in them.
        newDPanel.DeviceText = newDevice.GetDeviceID();

        if (SC_Images.GetUIImages(newDevice, out Sprite disconnectedSprite, out Sprite connectedSprite))
        {
            newDPanel.deviceDisonnectedImage.sprite = disconnectedSprite;
            newDPanel.deviceConnectedImage.sprite = connectedSprite;
        }

            // Starting at false lets UpdatePanel treat an already connected device as a fresh
            // connection, so its firmware check runs.
            newDPanel.ShowConnected = false;
        // Index is the position in devicePanels, matching the device's position in the DeviceList
        // array. The right-click handlers treat Index > -1 as a valid panel.
        newDPanel.Index = devicePanels.Count;
        devicePanels.Add(newDPanel);
        UpdatePanel(devicePanels[devicePanels.Count - 1], newDevice);
        if(newDevice is HapticGlove)
        {
            StartCoroutine(TriggerTimeoutReset((HapticGlove)newDevice));
        }
    }

    IEnumerator TriggerTimeoutReset(HapticGlove glove)
    {
        // Queues five zero force-feedback levels and sends them. After half a second of unscaled
        // time, it clears the haptics.
        glove.QueueFFBLevels(new float[5]);
        glove.SendHaptics();
        yield return new WaitForSecondsRealtime(0.5f);
        glove.ClearHaptics();
    }

    void OnDestroy()
    {
        // Unsubscribes the listener that Start added, matching the AddListener call there.
        Nova2_FirmwareBinaries.DownloadFinished.RemoveListener(RecheckFirmwareVersions);
    }

    /// Called when a user requests details about a device (via the right-click menu)
    /// Loads & updates a popup screen with more information.
    public void RightClick_Details()
    {
        // Needs Index > -1 and a linked device. GenerateDetails builds the window for this device
        // before UpdateDetails fills in current values. UpdateUI keeps refreshing it afterwards.
        if (lastSelectedPanel && lastSelectedPanel.Index > -1)
        {
            Debug.Log("Wanting details about " + lastSelectedPanel.gameObject.name + " with index " + lastSelectedPanel.Index);

            SGDevice device;
            if (lastSelectedPanel.GetLinkedDevice(out device))
            {
                this.SetRightClickMenu(false);
                this.detailWindow.GenerateDetails(device, lastSelectedPanel);
                this.detailWindow.UpdateDetails(device, lastSelectedPanel);
                this.detailWindow.gameObject.SetActive(true);
            }
        }
    }

    public void RightClick_Calibrate()
    {
        Debug.LogError("Function not found!");
    }

    /// Called when a user wants to check which actual glove matches with a displayed device panel.
    /// Vibrates whatever device is given
    public void RightClick_Identify()
    {
        // Blocks a second request while a StretchSense or Nova1 vibration waits to be stopped. The
        // Nova2 branch starts no coroutine, so it never sets the flag.
        if (!iRoutineRuns)
        {
            if (lastSelectedPanel && lastSelectedPanel.Index > -1)
            {
                Debug.Log("Wanting to identify " + lastSelectedPanel.gameObject.name + " with index " + lastSelectedPanel.Index);

                SGDevice device;
                if(lastSelectedPanel.GetLinkedDevice(out device))
                {
                    SGCore.DeviceType type = device.GetDeviceType();
                    if (type == SGCore.DeviceType.StretchSense)
                    {
                        ((ZenroZa)device).QueueVibroLevel(Finger.Index, 0.8f);
                        ((ZenroZa)device).SendHaptics();
                        // StretchSense and Nova1 vibrations are both stopped after 0.3 s by
                        // WaitAndStopHaptics, which also holds the lock meanwhile.
                        identifyRoutine = WaitAndStopHaptics(0.3f, device);
                        StartCoroutine(identifyRoutine);
                    }
                    else if (type == SGCore.DeviceType.Nova1)
                    {
                        ((NovaGlove)device).QueueWristLevel(0.5f);
                        ((NovaGlove)device).SendHaptics();
                        identifyRoutine = WaitAndStopHaptics(0.3f, device);
                        StartCoroutine(identifyRoutine);
                    }
                    else if(type == SGCore.DeviceType.Nova2)
                    {
                        CustomWaveform wave = new CustomWaveform(1.0f, 0.3f, 80.0f);
                        ((Nova2Glove)device).SendCustomWaveform(wave, Nova2Glove.Nova2_VibroMotors.Wrist, true);
                        ((Nova2Glove)device).SendCustomWaveform(wave, Nova2Glove.Nova2_VibroMotors.PalmCenter, true);
                    }
                    else
                    {
                        Debug.Log("This device has no haptic capabilities");
                    }
                }
            }
        }
        else
        {
            Debug.Log("Already testing a device!");
        }
    }

    public void RightClick_Troubleshoot()
    {
        if (lastSelectedPanel && lastSelectedPanel.Index > -1)
        {
            SGDevice device;
            if (this.lastSelectedPanel.GetLinkedDevice(out device))
            {
                // Hands the selected panel's device to SC_TroubleshootVars. Nothing happens
                // without a valid index and a linked device.
                SC_TroubleshootVars.GoTroubleshoot(device);
            }
        }
    }

    /// Used by the RightClick_Identify function
    IEnumerator WaitAndStopHaptics(float waitTime, SGDevice device)
    {
        // The flag is set before waiting and cleared afterwards, keeping RightClick_Identify
        // locked for waitTime. StopHaptics is called only when the device is a HapticGlove.
        iRoutineRuns = true;
        yield return new WaitForSeconds(waitTime);
        if (device != null && device is HapticGlove)
        {
            ((HapticGlove)device).StopHaptics();
        }

        iRoutineRuns = false;
    }

    void OnApplicationQuit()
    {
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // SetupUI has to come before the first UpdateUI, which can already touch the tooltip,
        // menu, placeholders and popup.
        SetupUI();
        UpdateDebugText("Initialized with code " + SC_ConnectionSetup.initCode);
        UpdateUI();
        Nova2_FirmwareBinaries.DownloadFinished.AddListener(RecheckFirmwareVersions);
    }

    /// Update is called once per frame, but we only wish to run certain functions every second or so.
    void Update()
    {
        // The timer runs up to updateTime_s, then resets and calls UpdateUI; with 1 s at 60 fps
        // that is about every 60 frames. If updateTime_s is 0 or below, this branch never runs.
        if (updateTimer < updateTime_s)
        {
            updateTimer += Time.deltaTime;
            if (updateTimer >= updateTime_s)
            {
                updateTimer = 0;
                UpdateUI();
            }
        }
    }


}
