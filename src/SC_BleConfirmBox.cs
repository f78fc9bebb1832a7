/*
 * Shows a yes/no prompt: enabling it hooks its two buttons to the ConfirmClicked and
 * CanceledClicked events and turns on a blocker object, and disabling it unhooks them and hides
 * the blocker again, so these events fire only while the box is shown.
 */
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;

public class SC_BleConfirmBox : MonoBehaviour
{
    public Button confirmButtonElement;
    public Button cancelButtonElement;
    public Text textElement;

    /// <summary>
    /// Active for exactly as long as this box is enabled; OnEnable and OnDisable require it to be
    /// assigned.
    /// </summary>
    public GameObject otherElementBlocker;
    
    public UnityEvent ConfirmClicked;
    public UnityEvent CanceledClicked;

    //----------------------------------------------------------------------------------------------------------------
    // Public interface.

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string PopupText
	{
		// With no Text assigned, reads return an empty string and writes are ignored.
		get { return textElement != null ? textElement.text : ""; }
		set { if (textElement != null) { textElement.text = value; } }
	}
	
	public void OnConfirmClick()
	{
		ConfirmClicked.Invoke();
	}
	
	public void OnCancelClick()
	{
		CanceledClicked.Invoke();
	}

	//----------------------------------------------------------------------------------------------------------------
	// Unity Events.

	void OnEnable()
	{
		confirmButtonElement.onClick.AddListener(OnConfirmClick);
		cancelButtonElement.onClick.AddListener(OnCancelClick);
		otherElementBlocker.SetActive(true);
	}

	void OnDisable()
	{
		confirmButtonElement.onClick.RemoveListener(OnConfirmClick);
		cancelButtonElement.onClick.RemoveListener(OnCancelClick);
		otherElementBlocker.SetActive(false);
	}
}
