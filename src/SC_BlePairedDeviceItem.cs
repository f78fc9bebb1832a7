using System;
using UnityEngine;
using UnityEngine.Events;
using SG.Util;

using UnityEngine.UI;

/// <summary> An event to let us know that a paired device item was clicked. </summary>
[Serializable]
public class SC_PairedItemEvent : UnityEvent<SC_BlePairedDeviceItem> { }

/// <summary> Script for the paired device listing, primarily concerns GUI management. </summary>
public class SC_BlePairedDeviceItem : MonoBehaviour
{
	//--------------------------------------------------------------------------------------------
	// Editor Objects

	/// <summary> The button that serves as our 'select it' button. </summary>
	public Button ItemButton;

	/// <summary> The button used to un-pair this device. </summary>
	public Button UnpairButton;

	/// <summary> The GUI element that displays our device name. </summary>
	public Text ItemTitle;

	/// <summary> The GUI element that displays our connection state. </summary>
	public Text ConnectionTextElement;

	//--------------------------------------------------------------------------------------------
	// Events

	/// <summary> Triggered when pressing the item button. </summary>
	public SC_PairedItemEvent ItemClicked = new SC_PairedItemEvent();

	/// <summary> Triggered when pressing the un-pair button. </summary>
	public SC_PairedItemEvent UnpairClicked = new SC_PairedItemEvent();

	//--------------------------------------------------------------------------------------------
	// Public Interface.

	/// <summary> Returns/sets the device name; also renames this object. </summary>
	public string Title
	{
		get { return ItemTitle != null ? ItemTitle.text : name; }
		set
		{
			if (ItemTitle != null) { ItemTitle.text = value; }
			// The object is always renamed, even when ItemTitle exists, so the item can be found
			// by device name in the hierarchy.
			name = value;
		}
	}

	/// <summary> Returns/sets the connection state text. </summary>
	public string ConnectionText
	{
		get { return ConnectionTextElement != null ? ConnectionTextElement.text : ""; }
		set { if (ConnectionTextElement != null) { ConnectionTextElement.text = value; } }
	}

	/// <summary> Shows or hides the un-pair button. </summary>
	public bool UnPairButtonEnabled
	{
		// UnpairButton is not null-checked and must be assigned.
		get { return UnpairButton.gameObject.activeSelf; }
		set { UnpairButton.gameObject.SetActive(value); }
	}

	/// <summary> The paired device this item represents. </summary>
	public PairedDeviceInfo DeviceInf { get; set; }

	/// <summary> Returns true if the nearby device has the same name as our paired device. </summary>
	public bool MatchesDevice(NearbyDeviceInfo device)
	{
		// Matches by name only, with an ordinal case-insensitive comparison, so "Glove-L" matches
		// "glove-l". DeviceInf must be set through SetupForDevice first. Two devices with the same
		// name both match the same item.
		return device.Localname.Equals(DeviceInf.Localname, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary> Can be called post-spawn to setup this item as a paired device. </summary>
	/// <param name="deviceInfo"> Info about the device we should manage. </param>
	public void SetupForDevice(PairedDeviceInfo deviceInfo)
	{
		DeviceInf = deviceInfo;
		Title = deviceInfo.Localname;
		// The connection state starts blank until the caller sets it.
		ConnectionText = "";
	}

	private void SelfBtnClicked()
	{
		// The item passes itself so a shared listener knows which device was chosen.
		ItemClicked.Invoke(this);
	}

	private void UnpairBtnClicked()
	{
		UnpairClicked.Invoke(this);
	}

	private void OnEnable()
	{
		// Both listeners are removed in OnDisable, so repeated enabling never stacks duplicates.
		ItemButton.onClick.AddListener(SelfBtnClicked);
		UnpairButton.onClick.AddListener(UnpairBtnClicked);
	}

	private void OnDisable()
	{
		ItemButton.onClick.RemoveListener(SelfBtnClicked);
		UnpairButton.onClick.RemoveListener(UnpairBtnClicked);
	}
}
