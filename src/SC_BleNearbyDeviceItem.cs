using System;
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;

/// <summary> An event to let us know that a nearby device item was clicked. </summary>
[Serializable]
public class SC_NearbyItemEvent : UnityEvent<SC_BleNearbyDeviceItem> { }

/// <summary> Script for the nearby device listing in SenseCom (internal tool), primarily concerns GUI management. </summary>
public class SC_BleNearbyDeviceItem : MonoBehaviour
{
    
    //--------------------------------------------------------------------------------------------
    // Editor Objects

    /// <summary> The GUI element that displays our device name. </summary>
    public Text textElement;

	/// <summary> The button that serves as our 'select it' button.. </summary>
	public Button itemButton;

	//--------------------------------------------------------------------------------------------
    // Events

    /// <summary> Custom event that is triggered when pressing the item button. </summary>
    public SC_NearbyItemEvent ItemClicked = new SC_NearbyItemEvent();

    
    //-------------------------------------------------------------------------------------------
    // Public Interface.

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string TitleText
	{
		// With no text element, the GameObject name stands in as the title, so the title can still
		// be read and set.
		get { return textElement != null ? textElement.text : name; }
		// Unlike the paired item, the object is renamed only when there is no text element.
		set { if (textElement != null) { textElement.text = value; } else { name = value; } }
	}

	/// <summary> Pressed when our 'select' button is clicked. Invokes the ItemClicked event. </summary>
	public void OnItemClicked()
	{
		// The item passes itself so one listener can serve every spawned item and tell them apart.
		ItemClicked.Invoke(this);
	}

	//--------------------------------------------------------------------------------------------
	// Own variables.
	
	public NearbyDeviceInfo Device { get; set; }


	/// <summary> Can be called post-spawn to setup this item as a nearby BLE device. </summary>
	/// <param name="deviceInf"> Info about the device we should manage. </param>
	public void SetupForDevice(NearbyDeviceInfo deviceInf)
	{
		Device = deviceInf;
		// The displayed name comes from Localname. The whole info is kept in Device for whoever
		// handles the click.
		TitleText = Device.Localname;
	}
	
	/// <summary> Triggered by Unity, used to register event listeners if need be. </summary>
	private void OnEnable()
	{
		// Registered here and removed in OnDisable so disabling or destroying the item leaves no
		// stale or duplicate listener.
		itemButton.onClick.AddListener(OnItemClicked);
	}

	/// <summary> Called when this item is disabled, typically because we're deleting it. </summary>
	private void OnDisable()
	{
		itemButton.onClick.RemoveListener(OnItemClicked);
	}

}
