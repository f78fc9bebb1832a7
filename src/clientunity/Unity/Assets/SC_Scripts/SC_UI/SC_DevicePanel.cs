using SGCore;
using SGCore.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Sprite Containing Device Information, shown on the left side of the platform </summary>
public class SC_DevicePanel : MonoBehaviour
{
    /// <summary> Image displayed when a device is connected. </summary>
    public Image deviceConnectedImage;
    /// <summary> Image displayed when a device is not connected. </summary>
    public Image deviceDisonnectedImage;
    /// <summary> Icon representing which communication protocol this device is using. </summary>
    public Image connectionImage;
    /// <summary> Image that indicates that there's a firmware update for this device. </summary>
    public Image firmwareImage;
    /// <summary> Image indicating the A) The battery level of this device  or B) That this device is charging. </summary>
    public Image batteryImage;

    /// <summary> Displays the Device name on the panel </summary>
    public Text deviceText;

    /// <summary> A reference to the main panel that created this Panel, so we can coordinate </summary>
    public SC_MainLogic mainPanel;

    /// <summary>  The area where this device needs to be hovered to show details </summary>
    public SG_HoverAble hoverArea;

    /// <summary> Button linked to the right click event when on mobile and the right click area cannot be active. </summary>
    public Button rightClickAltBtn;

    private RectTransform myRect;
    public RectTransform PanelTransform
    {
        get
        {
            // Looked up once and cached.
            if (myRect == null) myRect = GetComponent<RectTransform>();
            return myRect;
        }
    }
    public Vector2 CenterPosition()
    {
        return PanelTransform.anchoredPosition;
    }

    /// <summary>
    /// -1 means unassigned. Assigned is true only for indices of 0 or more.
    /// </summary>
    private int deviceIndex = -1;
    public bool Assigned
    {
        get { return deviceIndex > -1; }
    }
    public int Index
    {
        get { return deviceIndex; }
        set { deviceIndex = value; }
    }

    /// <summary>
    /// Resolves the index against the current DeviceList on every call. Returns false when the
    /// index is out of range or the entry is null.
    /// </summary>
    public bool GetLinkedDevice(out SGDevice device)
    {
        if (deviceIndex > -1)
        {
            SGDevice[] devices = DeviceList.GetDevices();
            if (deviceIndex < devices.Length)
            {
                device = devices[deviceIndex];
                return device != null;
            }
        }
        device = null;
        return false;
    }

    public bool ShowingConnection
    {
        get { return connectionImage.gameObject.activeSelf; }
        set { connectionImage.gameObject.SetActive(value); }
    }

    public bool ShowFirmwareWarning
    {
        get { return firmwareImage.gameObject.activeSelf; }
        set { firmwareImage.gameObject.SetActive(value); }
    }
    public bool ShowConnected
    {
        get { return deviceConnectedImage.gameObject.activeSelf; }
        set 
        {
            // The two glove images are always toggled opposite to each other. Setting false also
            // hides the connection icon and firmware warning, but setting true does not restore
            // them.
            deviceConnectedImage.gameObject.SetActive(value);
            deviceDisonnectedImage.gameObject.SetActive(!value);

            if (!value)
            {
                if (ShowingConnection) ShowingConnection = value;
                if (ShowFirmwareWarning) ShowFirmwareWarning = value;
            }
        }
    }

    public bool ShowingBatteryState
    {
        get { return batteryImage.gameObject.activeSelf; }
        set { batteryImage.gameObject.SetActive(value); }
    }
    public void SetBatteryImage(bool charging)
    {
        BatterySprite = (charging) ? SC_Images.GetChargingImage() : SC_Images.GetLowBatteryImage();
    }

    public Sprite BatterySprite
    {
        get { return batteryImage.sprite; }
        set { batteryImage.sprite = value; }
    }

    public string DeviceText
    {
        get
        {
            if (deviceText != null) return deviceText.text;
            return "";
        }
        set 
        {
            if (deviceText != null) deviceText.text = value;
        }
    }

    /// <summary>
    /// Returns 0 for nothing to show, 1 for charging (checked first, even without HasBattery), and
    /// 2 when the level is below 0.2, e.g. 0.15.
    /// </summary>
    public static int ShowBatteryPanel(SGDevice device)
    {
        if (device.IsCharging()) return 1;
        float bat;
        if (device.HasBattery() && device.GetBatteryLevel(out bat))
        {
            if (bat < 0.2f) return 2;
        }
        return 0;
    }

    /// <summary> Sets the Device's battery image according to its current battery level / Charging state. </summary>
    public void UpdateBatteryImage(SGDevice device)
    {
        if (device.HasBattery())
        {
            int batteryState = ShowBatteryPanel(device);
            ShowingBatteryState = (batteryState > 0);
            // The charging sprite is used for state 1, otherwise the low-battery sprite. The image
            // is visible only for states above 0.
            SetBatteryImage(batteryState == 1);
        }
        else
        {
            ShowingBatteryState = false;
        }
    }

    /// <summary> Sets the Device's Image according to its Connection type. (Does not work if the device is charging). </summary>
    public void UpdateConnectionImage(SGDevice device)
    {
        // The connection icon is hidden whenever the battery state is showing, so call
        // UpdateBatteryImage before this.
        if (ShowingBatteryState) ShowingConnection = false;
        else
        {
            Sprite connectionSpr; bool validConnection = SC_Images.GetConnectionImage(device.GetConnectionType(), out connectionSpr);
            if (validConnection)
            {
                connectionImage.sprite = connectionSpr;
                ShowingConnection = true;
            }
            else ShowingConnection = false;
        }
    }

    /// <summary> Sets the tooltip to appear or disappear, and correctly gather the necessary information. </summary>
    public void SetTooltip(bool active)
    {
        // Does nothing when mainPanel is not assigned.
        if (mainPanel) 
        {
            mainPanel.SetTooltip(active, this);
        }
    }

    /// <summary> Opens or closes the right click menu for this panel. </summary>
    public void SetRightClickMenu(bool active)
    {
        if (mainPanel)
        {
            mainPanel.SetRightClickMenu(active, this);
        }
    }

    /// <summary> Opens or closes the right click menu at the given position. </summary>
    public void SetRightClickMenu(bool active, float x, float y)
    {
        if (mainPanel)
        {
            mainPanel.SetRightClickMenu(active, x, y);
        }
    }

    /// <summary> Called to represent a mouse right click action on a touchscreen. </summary>
    public void RightClickAlt()
    {
        SetRightClickMenu(true);
    }

    /// <summary>
    /// Added on enable and removed on disable, so the right-click handler is registered only once.
    /// </summary>
    private void OnEnable()
    {
        if (rightClickAltBtn != null)
        {
            rightClickAltBtn.onClick.AddListener(RightClickAlt);
        }
    }
    private void OnDisable()
    {
        if (rightClickAltBtn != null)
        {
            rightClickAltBtn.onClick.RemoveListener(RightClickAlt);
        }
    }


    // Use this for initialization
    void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {

	}
}
