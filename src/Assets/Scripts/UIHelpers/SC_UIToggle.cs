using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SC_UIToggle : SC_ClickableArea
{
    //I needed a toggle that resembles an iPhone toggle, but don't know if there was a prefab or something in the package for it.
    //so I made my own.

    public Slider slider;
    /// <summary>
    /// The value changes at once, while the slider catches up over toggleTime.
    /// </summary>
    protected bool valueTrue; //The Current Value;
    protected bool moving;
    public float toggleTime = 0.1f;
    protected float toggleSpeed = 1f;

    public bool Value { get { return valueTrue; } }

    public void SetValue(bool value, bool snap = false)
    {
        valueTrue = value;
        // The slider animates only when not snapping and not already at its target; otherwise it
        // jumps there.
        moving = !snap && toggleSpeed > 0f && ((valueTrue && slider.value != 1f) || (!valueTrue && slider.value != 0f));
        if (!moving)
            slider.value = (valueTrue) ? 1 : 0;
    }

    public bool GetValue()
    {
        return valueTrue;
    }

    public void ToggleValue()
    {
        SetValue(!GetValue());
    }

    //Handle Interactions too. 
    public override void OnPointerClick(PointerEventData ped)
    {
        if (ped.button == PointerEventData.InputButton.Left)
        {
            ToggleValue();
            // The base click fires only for the left button, after toggling, so Clicked handlers
            // read the new Value.
            base.OnPointerClick(ped);
        }
    }

    protected void UpdateSlider(float dT)
    {
        if(moving)
        {
            if(valueTrue)
            {
                // For example, toggleTime 0.1 gives a speed of 10 per second, so 0 to 1 takes 0.1
                // s.
                slider.value += dT * toggleSpeed;
                if (slider.value >= 1f)
                {
                    slider.value = 1f;
                    moving = false;
                }
            }
            else
            {
                slider.value -= dT * toggleSpeed;
                if (slider.value <= 0f)
                {
                    slider.value = 0f;
                    moving = false;
                }
            }
        }
    }

    protected void RecalcSpeed()
    { toggleSpeed = 1f / toggleTime; }

    public void Setup()
    {
        slider.minValue = 0;
        slider.maxValue = 1f;
        slider.wholeNumbers = false;
        // Snaps the slider to the current value, so a value set before Start shows without
        // animation.
        slider.value = (valueTrue) ? 1 : 0;
    }



    // Start is called before the first frame update
    void Start()
    {
        Setup();
        RecalcSpeed();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateSlider(Time.deltaTime);
    }

    /// <summary>
    /// Keeps the speed in step with toggleTime edited in the inspector.
    /// </summary>
    private void OnValidate()
    {
        RecalcSpeed();
    }
}
