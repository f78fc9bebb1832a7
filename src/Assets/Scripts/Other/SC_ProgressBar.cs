/*
 * Shows a 0 to 1 value as the fill bar's width relative to that bar's width captured in Awake,
 * e.g. base width 200 and value 0.5 give width 100.
 */
using UnityEngine;



using SG;

public class SC_ProgressBar : MonoBehaviour, IControlledBy01Value, IOutputs01Value
{
    public RectTransform fillBar;

    private float baseWidth = 1f;

    /// <summary> how full the progress bar is [0 - 1] </summary>
    public float ProgressBarFill
    {
        get
        {
            return (fillBar.sizeDelta.x / baseWidth);
        }
        set
        {
            // Values are not clamped, so 1.5 makes the bar wider than its base.
            fillBar.sizeDelta = new Vector2(baseWidth * value, fillBar.sizeDelta.y);
        }
    }

    public float Get01Value()
    {
        return ProgressBarFill;
    }

    public void SetControlValue(float value01)
    {
        ProgressBarFill = value01;
    }

    void Awake()
    {
        baseWidth = fillBar.sizeDelta.x;
    }
}
