using System;
using UnityEngine;

using UnityEngine.UI;

/// <summary> Handles the GUI elements we use to visualise the imu/finger sensor data during the SensorCheck tests. </summary>
public class DK1TS_SensorRow : MonoBehaviour
{
	/// <summary> Editor GUI text elements where we display any sensor rotations. </summary>
	public Text[] sensorTexts = new Text[0];
	/// <summary> Checkmark objs we use to visualise that a certain amount has been reached. </summary>
	public GameObject[] checkMarks = new GameObject[0];

	/// <summary> Text element we use to display the row name. </summary>
	public Text title;

	/// <summary> Returns/sets the text inside our Text object. </summary>
	public string TitleText
	{
		get { return title != null ? title.text : ""; }
		set { if (title != null) { title.text = value; } }
	}

	/// <summary> Updates the information displayed in an edito GUI element. </summary>
	/// <param name="index"> The element within our array that we should change </param>
	/// <param name="valueInDeg">The value, in degrees, that should be displayed. </param>
	/// <param name="showCheckmark"> Is this a relevant value, so we should show a checkmark? </param>
	public void SetValue(int index, float valueInDeg, bool showCheckmark)
	{
		// Negative indices are ignored. Each array is bounds-checked on its own, so a row may have
		// more texts than checkmarks or the reverse.
		if (index > -1)
		{
			if (sensorTexts.Length > index)
			{
				// Rounded to two decimals before display, e.g. 12.3456 shows as "12.35°".
				sensorTexts[index].text = Math.Round(valueInDeg, 2).ToString() + "°";
			}

			if (checkMarks.Length > index)
			{
				checkMarks[index].SetActive(showCheckmark);
			}
		}
	}
}
