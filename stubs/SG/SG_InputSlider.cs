// Stand-in for the maker's Unity plugin: a titled slider going from 0 to 100 (global namespace, as the plugin's example widget).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SG_InputSlider : MonoBehaviour
{
    /// <summary> The UI slider this script wraps. </summary>
    public Slider slider;
    /// <summary> Text above the slider. </summary>
    public Text titleText;

    /// <summary> Fires when the slider value changes, either through code or by the user. </summary>
    public UnityEvent OnValueChanged = new UnityEvent();

    private bool linked = false;

    /// <summary> The slider value, 0 .. 100. </summary>
    public float SlideValue
    {
        get { return slider != null ? slider.value : 0; }
        set
        {
            LinkSlider();
            if (slider != null) { slider.value = value; }
        }
    }

    public string Title
    {
        get { return titleText != null ? titleText.text : ""; }
        set { if (titleText != null) { titleText.text = value; } }
    }

    /// <summary> Sets the slider's range and listens to it, once. </summary>
    private void LinkSlider()
    {
        if (linked || slider == null)
        {
            return;
        }
        linked = true;
        slider.minValue = 0;
        slider.maxValue = 100;
        slider.onValueChanged.AddListener(SliderMoved);
    }

    private void SliderMoved(float value)
    {
        OnValueChanged.Invoke();
    }

    void Awake()
    {
        LinkSlider();
    }
}
