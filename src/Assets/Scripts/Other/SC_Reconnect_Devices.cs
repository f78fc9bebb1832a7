/*
 * Polls the device connection states on timers and shows a rescan button while at least one
 * connection exists and any has a LastTestState of 11. Pressing it releases idle connections,
 * shows a scan popup and locks the button for popupLifeTime seconds before checking again.
 * Separately, a short idle popup appears once per idle period: static showIdle is cleared when the
 * popup appears and set again only once a check finds no idle connection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using SG;

using SGCore;
using SGCore.Util;


public class SC_Reconnect_Devices : MonoBehaviour
{
    protected bool activationLocked = false;

    public Button scanBtn;
    public GameObject scanPopup;

    public GameObject idlePopup;

    /// <summary>
    /// Seconds since the last state check, or since a rescan started while locked.
    /// </summary>
    protected float timer_check = 0f;
    public static float checkTime = 1f;

    public static float idlePopupLifeTime = 2.5f;
    public SC_ProgressBar idleScanBar;

    public static float idleCheckTime = 0.2f;
    /// <summary>
    /// Static, like showIdle, so every instance shares one idle popup cycle.
    /// </summary>
    protected static float timer_idleCheck = 0f;

    public static float popupLifeTime = 2.5f;
    public SC_ProgressBar progressionBar;

    protected static bool showIdle = true;

    public bool RescanPopupState
    {
        get
        {
            if(scanPopup != null)
            {
                return scanPopup.activeSelf;
            }
            return false;
        }
        set
        {
            if (scanPopup != null)
            {
                scanPopup.SetActive(value);
            }
        }
    }

    public bool IdlePopupState
    {
        get
        {
            if (idlePopup != null)
            {
                return idlePopup.activeSelf;
            }
            return false;
        }
        set
        {
            if (idlePopup != null)
            {
                idlePopup.SetActive(value);
            }
        }
    }

    public bool ButtonInteractable
    {
        get
        {
            if(scanBtn != null)
            {
                return scanBtn.interactable;
            }
            return false;
        }
        set
        {
            if(scanBtn != null)
            {
                scanBtn.interactable = value;
                // Text color follows interactability, using the color captured in Start.
                CurrentTextColor = value?originalColor:disabledTxtColor;
            }
        }
    }

    public bool ButtonVisible
    {
        get
        {
            if(scanBtn != null)
            {
                return scanBtn.gameObject.activeSelf;
            }
            return false;
        }
        set
        {
            if (scanBtn != null)
            {
                scanBtn.gameObject.SetActive(value);
            }
        }
    }

    protected Text btnText;
    public Color disabledTxtColor = Color.gray;
    protected Color originalColor = Color.white;
    public Color CurrentTextColor
    {
        get
        {
            if(btnText != null)
            {
                return btnText.color;
            }
            return Color.white;
        }
        set
        {
            if (btnText != null)
            {
                btnText.color = value;
            }
        }
    }


    public static bool AnyIdleConnections(ConnectionStatus[] states)
    {
        for (int i = 0; i < states.Length; i++)
        {
            if (states[i].LastTestState == 11)
            {
                return true;
            }
        }
        return false;
    }

    public void CheckButtonState(int connectionAmount,bool anyIdle)
    {
        // Both conditions must hold, e.g. two connections with none idle keeps the button hidden.
        bool show = (connectionAmount > 0) & anyIdle;
        ButtonVisible = show;
        ButtonInteractable = !activationLocked;
        // Restarts the check interval, so the next poll comes checkTime seconds later.
        timer_check = 0f; //every X seconds, check the state of the device.
    }

    public void CheckIdlePopup(int noConnections, bool anyIdle)
    {
        // First idle sighting while armed: show the popup once and disarm until no connection is
        // idle.
        if (showIdle && anyIdle)
        {
            showIdle = false;
            StartCoroutine(ShowIdlePopup());
            timer_idleCheck = 0;
        }
        else if (!showIdle)
        {
            if (!anyIdle)
            {
                showIdle = true;
            }
        }

    }

    public void RescanDevices()
    {
        if (activationLocked == false)
        {
            // Idle connections are released first; the button stays disabled and the scan popup
            // visible until Update unlocks after popupLifeTime.
            SGConnect.ReleaseIdleConnections();
            ButtonInteractable = false;
            IdlePopupState = false;
            RescanPopupState = true;
            activationLocked = true;
            timer_check = 0;
        }
    }

    private IEnumerator ShowIdlePopup()
    {
        IdlePopupState = true;
        yield return new WaitForSeconds(idlePopupLifeTime);
        IdlePopupState = false;
    }

    private void Start()
    {
        ButtonVisible = false;
        // Timers start at their limits so the first Update polls at once instead of after a full
        // interval.
        timer_idleCheck = idleCheckTime;
        timer_check = checkTime;

        if (btnText == null)
        {
            if (scanBtn != null)
            {
                btnText = scanBtn.GetComponentInChildren<Text>();
            }
        }
        // Captured before any disabling so re-enabling the button restores the authored text
        // color.
        originalColor = CurrentTextColor;
    }

    public void Update()
    {
        timer_check += Time.deltaTime;
        if (activationLocked)
        {
            // RescanDevices zeroed timer_check, so this waits popupLifeTime, 2.5 s by default,
            // after the rescan.
            if (timer_check >= popupLifeTime) //show an ongoing rescan for x seconds. Disable this once it's done.
            {
                var states = DeviceList.GetConnectionStates();
                bool anyIdle = AnyIdleConnections(states);

                RescanPopupState = false;
                activationLocked = false;

                CheckButtonState(states.Length,anyIdle);
            }
        }
        else
        {
            if (timer_check >= checkTime)
            {
                var states = DeviceList.GetConnectionStates();
                bool anyIdle = AnyIdleConnections(states);

                CheckButtonState(states.Length, anyIdle);
                //idle popups
                if (showIdle)
                {
                    CheckIdlePopup(states.Length, anyIdle);
                }
            }
        }


        // While disarmed, this branch looks for the idle state clearing so the popup can be armed
        // again.
        if (!showIdle) //check idle loops slower.
        {
            timer_idleCheck += Time.deltaTime;
            if (timer_idleCheck >= idleCheckTime)
            {
                var states = DeviceList.GetConnectionStates();
                bool anyIdle = AnyIdleConnections(states);
                CheckIdlePopup(states.Length, anyIdle);
            }
           
        }
    }

    void OnEnable()
    {
        RescanPopupState = false;
        IdlePopupState = false;
        if(scanBtn != null)
            scanBtn.onClick.AddListener(RescanDevices);
        timer_check = checkTime; //force him in the scan loop.
    }

    void OnDisable()
    {
        RescanPopupState = false;
        IdlePopupState = false;
        if (scanBtn != null)
            scanBtn.onClick.RemoveListener(RescanDevices);
    }
}
