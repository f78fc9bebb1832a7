using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using SG;
using SG.Util;
using SGCore;
using SGCore.Util;

using UnityEngine.UI;

//----------------------------------------------------------------------------------------------------------------------

[Serializable]
public class NearbyDeviceInfo
{
	public string Address { get; set; }
	public string Localname { get; set; }

	///<summary> Returns true if the name's match. </summary>
	public bool Equals(NearbyDeviceInfo other)
	{
		// Matches by name only, ignoring case and address, so two devices with the same name count
		// as one. A null Localname throws.
		return Localname.Equals(other.Localname, StringComparison.OrdinalIgnoreCase);
	}
	
	public NearbyDeviceInfo(string addr, string name)
	{
		Localname = name;
		Address = addr;
	}
}

[Serializable]
public class NearbyDeviceContainer
{
	public NearbyDeviceInfo[] Devices { get; set; }

	/// <summary>
	/// Starts empty so callers can read Devices.Length even when nothing was parsed.
	/// </summary>
	public NearbyDeviceContainer() { Devices = new NearbyDeviceInfo[0]; }
}

/// <summary>
/// Scene listing paired BLE devices and nearby unpaired ones. Pairing and unpairing go through a
/// confirm box.
/// </summary>
public class SC_BlePairingLogic : MonoBehaviour
{
    //------------------------------------------------------------------------------------------------------------------
    // Editor Objects
    
    /// <summary> The parent of the Paired device item(s). </summary>
    public RectTransform pairedDevicesParent;
    /// <summary> The template used for spawning paired items. </summary>
    public SC_BlePairedDeviceItem pairedDeviceTemplate;
    
    /// <summary> The parent of the items we use for nearby BLE devices. </summary>
    public RectTransform nearbyDeviceParent;
    /// <summary> The template used for spawning nearby devices that may be pair-able. </summary>
    public SC_BleNearbyDeviceItem nearbyDeviceTemplate;
	/// <summary> The infinite loop used to check for nearby devices </summary>
	private Coroutine nearbyRoutine;


	//------------------------------------------------------------------------------------------------------------------
    // Editor Objects: Confirm-Box
    
    public SC_BleConfirmBox confirmBox;
    /// <summary>
    /// Set together with the matching active item before the confirm box is shown; PopupConfirm
    /// acts on it.
    /// </summary>
    protected ConfirmMode confMode;
    private SC_BlePairedDeviceItem activePairedItem;
    private SC_BleNearbyDeviceItem activeNearbyItem;

	/// <summary> What the confirm box is currently asking for. </summary>
	protected enum ConfirmMode
	{
		Unknown,
		UnpairDevice,
		PairDevice
	}

  //------------------------------------------------------------------------------------------------------------------
  // Editor Objects: Debug

  public Text jsonDebug;
	

	//------------------------------------------------------------------------------------------------------------------
	// Button Interface

	public void ReturnToMain()
	{
		SC_SceneControl.GoToScene(SC_SceneControl.SCScene.MainMenu);
	}

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string JsonDebugText
	{
		get { return jsonDebug != null ? jsonDebug.text : ""; }
		set { if (jsonDebug != null) { jsonDebug.text = value; } }
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Nearby device updating.

	/// <summary> How often (in seconds) to run our check to update our list of nearby BLE devices. </summary>
	public static float nearbyUpdateTime = 2f;

	/// <summary> While true, our coroutine keeps checking for nearby devices. </summary>
	private bool updateNearby = true;

	/// <summary> A list of the paired devices we have spawned. </summary>
	private List<SC_BlePairedDeviceItem> pairedItems = new List<SC_BlePairedDeviceItem>();

	/// <summary> A list of the nearby devices we .have spawned. </summary>
	private List<SC_BleNearbyDeviceItem> nearbyItems = new List<SC_BleNearbyDeviceItem>();

	/// <summary> Last time we checked, what nearby devices were there? </summary>
	private NearbyDeviceContainer lastNearbyDevices = new NearbyDeviceContainer();
	
	/// <summary> Wait for (nearbyUpdateTime seconds), then request an update from the SGConnect subsystem,
	/// and update the list of nearby BLE devices if need be.
	/// Stops whenever we close the window. </summary>
	private IEnumerator UpdateNearbyDevices()
	{
		// Reset on each enable. The first UpdateFullGUI, run with an empty container, removes
		// nearby items left from an earlier enable.
		updateNearby = true;
		lastNearbyDevices = new NearbyDeviceContainer();
		UpdateFullGUI();
		do
		{
			// Waits first, so the first nearby list appears only after nearbyUpdateTime seconds (2
			// s by default).
			yield return new WaitForSeconds(nearbyUpdateTime);
			NearbyDeviceContainer newDevices;
			// When the query fails, the last list is kept and the GUI is left untouched.
			if (GetNearbyDevices(out newDevices))
			{
				lastNearbyDevices = newDevices;
				UpdateFullGUI();
			}
		} while (updateNearby && enabled);
	}

	/// <summary> Compares the items in our nearby devices list to those in our lastNearbyDevices.
	/// Adds new items for those in our lastNearbyDevices container. </summary>
	private void UpdateFullGUI()
	{
		// 1. Check for nearby devices that still exist
	   int itemIndex = 0;
	   // The index advances only when nothing was removed, because RemoveAt shifts the next item
	   // into the current slot.
	   while (itemIndex < nearbyItems.Count)
	   {
		   int pairedIndex = PairedItemIndex(nearbyItems[itemIndex].Device);
		   int newDeviceIndex = ItemIndex(lastNearbyDevices, nearbyItems[itemIndex]);
		   // Items that have since been paired are removed too, so a device never shows in both
		   // lists.
		   if (newDeviceIndex == -1 || pairedIndex > -1) // can't find in the last batch, or was paired.
		   {
			   DeleteNearbyItem(itemIndex);
		   }
		   else
		   {
			   itemIndex++;
		   }
	   }

		// 2. Check for new devices
		for (int i = 0; i < lastNearbyDevices.Devices.Length; i++)
		{
			
			NearbyDeviceInfo device = lastNearbyDevices.Devices[i];
			int pairedIndex = PairedItemIndex(device);
			int nearbyIndex = NearbyListIndex(device);
			// Duplicate names in one batch add a single item, because NearbyListIndex already sees
			// the item added earlier in this loop.
			if (pairedIndex < 0 && nearbyIndex < 0)
			{
				SC_BleNearbyDeviceItem nearby = Instantiate(nearbyDeviceTemplate.gameObject, nearbyDeviceParent)
					.GetComponent<SC_BleNearbyDeviceItem>();
				nearby.SetupForDevice(device);
				nearby.ItemClicked.AddListener(NearbyItemClicked);
				nearby.gameObject.SetActive(true);
				nearbyItems.Add(nearby);
			}
		}

		// 3. Update the Connection status of Paired Items.
		ConnectionStatus[] connStates = DeviceList.GetConnectionStates();
		foreach (SC_BlePairedDeviceItem item in pairedItems)
		{
			int connIndex = StatusIndex(connStates, item.DeviceInf);
			// LastTestState is cast to ENovaBleState; values that map to no case give an empty
			// string.
			item.ConnectionText = connIndex > -1 ? GetConnectionText((ENovaBleState)connStates[connIndex].LastTestState) : "";
		}
	}

	/// <summary> Returns the index of a glove in our device list that matches the given pairing info, or -1 if it doesn't exist. </summary>
	/// <param name="gloves"> All gloves we know. </param>
	/// <param name="info"> The info we wish to find in our Paired Devices file. </param>
	/// <returns> The index of the glove in our HapticGlove list, or -1 if it doesn't exist. </returns>
	private int GloveIndex(HapticGlove[] gloves, PairedDeviceInfo info)
	{
		for (int i = 0; i < gloves.Length; i++)
		{
			// Exact, case-sensitive comparison of the device ID with the paired name.
			if (gloves[i].GetDeviceID().Equals(info.Localname))
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>  Returns the index of a status item in our SGCore.Util list that contains a pairing info item. </summary>
	/// <param name="states"> A list of all devices we know. </param>
	/// <param name="info"> The Pairing info object we wish to find. </param>
	/// <returns> The index of the status item in the states list, or -1 if it wasn't found. </returns>
	private int StatusIndex(ConnectionStatus[] states, PairedDeviceInfo info)
	{
		for (int i = 0; i < states.Length; i++)
		{
			// Exact, case-sensitive comparison of the status Address with the paired Localname.
			if (states[i].Address.Equals(info.Localname))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary> Generic conversion </summary>
	/// <param name="state"> The state that we should convert. </param>
	/// <returns></returns>
	private static string GetConnectionText(ENovaBleState state)
	{
		// Unlisted states show no text.
		switch (state)
		{
			case ENovaBleState.Connected:
			{
				return "Connected";
			}
			case ENovaBleState.ScanningUnConnected:
			case ENovaBleState.ScanningConnected:
			{
				return "Scanning for device...";
			}
			case ENovaBleState.FailedToConnect:
			case ENovaBleState.AttemptingToReconnect:
			{
				return "Awaiting connection attempt";
			}
			case ENovaBleState.AttemptingConnection:
			case ENovaBleState.AttemptingAdvertisement:
			case ENovaBleState.AttemptingToScan:
			{
				return "Connecting...";
			}
			case ENovaBleState.AttemptingToUpdate:
			{
				return "Attempting to update device";
			}
			case ENovaBleState.FailedAdvertisement:
			case ENovaBleState.FailedSubscription:
			{
				return "Failed to susbscribe. Retrying...";
			}
			case ENovaBleState.Disconnected:
			{
				return "Disconnected";
			}
			default:
			{
				return "";
			}
		}
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Nearby Device Pair-Control

	/// <summary> What was the last item to be clicked? </summary>
    private void NearbyItemClicked(SC_BleNearbyDeviceItem item)
    {
	    // Once clicked, you can confirm that you want to pair/connect.
	    activeNearbyItem = item;
		// The mode is set before the box is shown, so confirming knows to pair.
		confMode = ConfirmMode.PairDevice;
	    ShowConfirmBox("Are you sure you want to pair with " + item.Device.Localname + "?");
    }

    private int NearbyListIndex(NearbyDeviceInfo device)
    {
	    for (int i = 0; i < nearbyItems.Count; i++)
	    {
		    if (nearbyItems[i].Device.Equals(device))
		    {
			    return i;
		    }
	    }

	    return -1;
    }

	/// <summary> Returns the index of the provided nearby device inside the container,
	/// and returns -1 if it doesn't exist. </summary>
	/// <param name="devices"> The container of all device data we got from BLESense. </param>
	/// <param name="item"> The object that we wish to search for. </param>
	/// <returns> The index of the item in the container, or -1 if it doesn't exist. </returns>
	public static int ItemIndex(NearbyDeviceContainer devices, SC_BleNearbyDeviceItem item)
	{
		for (int i = 0; i < devices.Devices.Length; i++)
		{
			if (devices.Devices[i].Equals(item.Device))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary> Returns the index of an element in our paired items list. </summary>
	/// <param name="device"> The device we want to know. </param>
	/// <returns> The index of this device in our paired items list, or -1 if it doesn't exist. </returns>
	private int PairedItemIndex(NearbyDeviceInfo device)
	{
		for (int i = 0; i < pairedItems.Count; i++)
		{
			if (pairedItems[i].MatchesDevice(device))
			{
				return i;
			}
		}
		return -1;
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Paired Device Pair-Control

	/// <summary> Triggered whenever clicking on the item, an external pairing method should be called. </summary>
	/// <param name="item"> The object we wish to pair with. </param>
	private void PairedItemClicked(SC_BlePairedDeviceItem item)
	{
	}

	/// <summary> Triggered whenever clicking on the item, an external pairing method should be called. </summary>
	/// <param name="item"> The object we wish to pair with. </param>
	private void UnpairedItemClicked(SC_BlePairedDeviceItem item)
	{
		confMode = ConfirmMode.UnpairDevice;
		activePairedItem = item;
		ShowConfirmBox("Are you sure you want to un-pair " + item.DeviceInf.Localname + "?");

	}

	/// <summary> Removes an item from our paired devices list GUI. </summary>
	/// <param name="item"> The item we wish to remove </param>
	private void UnpairFrom(SC_BlePairedDeviceItem item)
	{
		int index = pairedItems.ListIndex(item);
		// Items not found in the list are ignored.
		if (index > -1)
		{
			// Removed from the stored pairing list first, then listeners are detached before
			// Destroy so no click reaches a destroyed item.
			SG_PairingList.RemoveFromPairingList(item.DeviceInf, true);
			item.ItemClicked.RemoveListener(PairedItemClicked);
			item.UnpairClicked.RemoveListener(UnpairedItemClicked);
			pairedItems.RemoveAt(index);
			Destroy(item.gameObject);
		}
	}
	
	//------------------------------------------------------------------------------------------------------------------

	/// <summary> Returns a list of nearby BLE devices, and the device info. </summary>
	public static bool GetNearbyDevices(out NearbyDeviceContainer container)
	{
		// The container is never null on return, even when the query fails.
		container = new NearbyDeviceContainer();
		bool success = false;

		string rawJson;
		if (SGConnect.GetNearbyBLEDevices(out rawJson))
		{
			// An empty string counts as success with no devices. Malformed JSON is logged and also
			// returns success with an empty list, so callers clear their nearby list instead of
			// keeping the old one.
			if (rawJson.Length > 0)
			{
				try
				{
					container = JsonConvert.DeserializeObject<NearbyDeviceContainer>(rawJson);
				}
				catch (Exception e)
				{
					Debug.LogError("Exception occured trying to deserialize JSON from back-end:\n"
					               + e.Message + "\nJSON String:\n" + rawJson);
					container = new NearbyDeviceContainer();
				}
			}
			success = true;
		}

		return success;
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Paired devices.

	/// <summary> Loads in the paired device list to populate our 'Paired' list. </summary>
	private void LoadPairedList()
	{
		// Only entries stored under "BLE" are shown.
		PairedDeviceInfo[] devices = SG_PairingList.GetDevices("BLE");
		for (int i = 0; i < devices.Length; i++)
		{
			CreatePairedItem(devices[i]);
		}
	}


    //-------------------------------
    // Popup confirm
    // The logic for the 'confirm to pair' popup.

	private void ShowConfirmBox(string text)
	{
		confirmBox.PopupText = text;
		confirmBox.gameObject.SetActive(true);
	}

	private void HideConfirmBox()
	{
		confirmBox.gameObject.SetActive(false);
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Pairing and Unpairing:
	
	/// <summary> The confirmation window has been clicked. </summary>
	private void PopupConfirm()
	{
		Debug.Log("Called Confirm");
		if (confMode == ConfirmMode.UnpairDevice)
		{
			UnpairFrom(activePairedItem);
		}

		if (confMode == ConfirmMode.PairDevice)
		{
			PairWith(activeNearbyItem);
		}

		HideConfirmBox();
		// Reset after acting, so the mode never outlives one confirmation.
		confMode = ConfirmMode.Unknown;
	}
	
	/// <summary> Adds an item to the paired devices list GUI. </summary>
	/// <param name="info"> The item we wish to add to the paired devices list. This stuff wont be saved. </param>
	private void CreatePairedItem(PairedDeviceInfo info)
    {
		// The paired info is wrapped as NearbyDeviceInfo so MatchesDevice can be reused; a device
		// already listed is not added twice.
		int pairIndex = PairedItemIndex(new NearbyDeviceInfo(info.Address, info.Localname));
		if (pairIndex < 0)
		{
			SC_BlePairedDeviceItem paired = Instantiate(pairedDeviceTemplate.gameObject, pairedDevicesParent)
				.GetComponent<SC_BlePairedDeviceItem>();
			paired.SetupForDevice(info);
			paired.UnPairButtonEnabled = true;
			paired.ItemClicked.AddListener(PairedItemClicked);
			paired.UnpairClicked.AddListener(UnpairedItemClicked);
			paired.gameObject.SetActive(true);
			pairedItems.Add(paired);
		}
    }

	/// <summary> Adds the selected nearby device to the pairing list and moves it to the paired list. </summary>
	/// <param name="nearby"> The device we want to pair with. </param>
    private void PairWith(SC_BleNearbyDeviceItem nearby)
	{
		int nearbyIndex = nearbyItems.ListIndex(nearby);
		if (nearbyIndex > -1)
		{
			Debug.Log("Confirm clicked. Attempring to pair with " + nearby.Device.Localname);
			// The type comes from the advertised name: names containing "Nova 2" in any case
			// become NOVA_2_GLOVE, all others UNKNOWN.
			SGCore.DeviceType deviceType = nearby.Device.Localname.Contains("Nova 2", StringComparison.OrdinalIgnoreCase)
				? SGCore.DeviceType.NOVA_2_GLOVE : SGCore.DeviceType.UNKNOWN;
			PairedDeviceInfo pairInfo = new PairedDeviceInfo(nearby.Device.Address, nearby.Device.Localname, "BLE", deviceType);
			Debug.Log("Adding to txt file and notify SGConnect " + nearby.Device.Localname);
			// Saved and registered before the GUI moves the item from the nearby list to the
			// paired list.
			SG_PairingList.AddToPairingList(pairInfo, true);
			Debug.Log("Added and registered " + nearby.Device.Localname);
			CreatePairedItem(pairInfo);
			// Unity defers Destroy to the end of the frame, so nearby is still readable by the log
			// below.
			DeleteNearbyItem(nearbyIndex);
			Debug.Log("Done adding " + nearby.Device.Localname);
		}
	}

	private void PopupCancel()
	{
		Debug.Log("Called Cancel");
		HideConfirmBox();
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Item Deletion.
		
	/// <summary> Removes an item from our list of Nearby devices. </summary>
	/// <param name="index"> The index of the item we wish to remove. </param>
	private void DeleteNearbyItem(int index)
	{
		if (index < 0 || index > nearbyItems.Count) { return; }
		SC_BleNearbyDeviceItem toRemove = nearbyItems[index];
		// Listener detached before Destroy so the template callback never fires on a destroyed
		// item.
		toRemove.ItemClicked.RemoveListener(NearbyItemClicked);
		nearbyItems.RemoveAt(index);
		Destroy(toRemove.gameObject);
	}

	//------------------------------------------------------------------------------------------------------------------
    // Enabling and Disabling the window:

    private void OnEnable()
    {
	    // Restarted on every enable; the coroutine resets its own list.
	    nearbyRoutine = StartCoroutine(UpdateNearbyDevices());
	    confirmBox.ConfirmClicked.AddListener(PopupConfirm);
	    confirmBox.CanceledClicked.AddListener(PopupCancel);
    }
    
    private void OnDisable()
    {
	    // Cleared before stopping, so the loop condition also ends any pass that resumes.
	    updateNearby = false;
	    if (nearbyRoutine != null)
	    {
		    StopCoroutine(nearbyRoutine);
	    }
	    nearbyRoutine = null;
	    confirmBox.ConfirmClicked.RemoveListener(PopupConfirm);
	    confirmBox.CanceledClicked.RemoveListener(PopupCancel);
    }

	private void Start()
	{
		// Templates stay hidden; clones are activated explicitly when created.
		nearbyDeviceTemplate.gameObject.SetActive(false);
		pairedDeviceTemplate.gameObject.SetActive(false);
		LoadPairedList();
		
		HideConfirmBox();
	}
}
