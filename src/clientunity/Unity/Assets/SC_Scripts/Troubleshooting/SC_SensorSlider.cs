using UnityEngine;
using UnityEngine.UI;

/// <summary> Shows information on a single sensor </summary>
public class SC_SensorSlider : MonoBehaviour
{
    /// <summary> Displays the name of this sensor </summary>
    public Text titleText;
    /// <summary> Displays the sensor's minimum value </summary>
    public Text minValText;
    /// <summary> Displays the sensor's maximum value </summary>
    public Text maxValText;
    /// <summary> Displays the sensor's current valus as text </summary>
    public Text currValText;
    /// <summary> Displays the sensor's current value as a slider </summary>
    public Slider valueSlider;
    /// <summary> If active, this sensor is being touched. </summary>
    public GameObject checkMark;

    public string Title
    {
        get { return titleText.text; }
        set { titleText.text = value; }
    }
    /// <summary>
    /// Toggles the check mark object directly.
    /// </summary>
    public bool ShowCheckMark
    {
        get { return checkMark.activeSelf; }
        set { checkMark.SetActive(value); }
    }

    public float MinValue
    {
        get { return valueSlider.minValue; }
        // Keeps the label in step with the slider's range.
        set { valueSlider.minValue = value; minValText.text = value.ToString(); }
    }

    public float MaxValue
    {
        get { return valueSlider.maxValue; }
        set { valueSlider.maxValue = value; maxValText.text = value.ToString(); }
    }

    public float SliderValue
    {
        get { return valueSlider.value; }
        set { valueSlider.value = value; currValText.text = value.ToString(); }
    }


    /// <summary>
    /// The range is set before the value, so the slider clamps currValue against the new range.
    /// </summary>
    public void UpdateSlider(float currValue, float _minValue, float _maxValue)
    {
        MinValue = _minValue;
        MaxValue = _maxValue;
        SliderValue = currValue;
    }

    /// <summary>
    /// Writes the slider value directly, so currDisplayVal replaces the numeric label instead of
    /// being overwritten by it.
    /// </summary>
    public void UpdateSlider(float currValue, float _minValue, float _maxValue, string currDisplayVal)
    {
        MinValue = _minValue;
        MaxValue = _maxValue;
        valueSlider.value = currValue;
        currValText.text = currDisplayVal;
    }

}
