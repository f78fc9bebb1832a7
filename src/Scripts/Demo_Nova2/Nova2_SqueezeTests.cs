/*
 * Drives the glove's squeeze strap from one slider with a range of 0–100. The buttons, the hotkey
 * and the toggle only move the slider; the slider's change listener sends the normalised level to
 * the glove. Opening and closing the test put the slider back to 0. Listeners are added in
 * OnEnable and removed in OnDisable, so re-enabling the component does not stack duplicates.
 */
using UnityEngine;
using UnityEngine.UI;
using SGCore.Haptics;

public class Nova2_SqueezeTests : Nova2_TroubleshootingStep
{

    

    public SG_InputSlider strapSlider;
    public Button onButton;
    public Button offButton;
    public Button toggleBtn;

    private bool imChanging = false;
    private void SetSafely(float value)
    {
        strapSlider.SlideValue = value;
    }

    public void StrapOn()
    {
        SetSafely(100);
    }

    public void StrapOff()
    {
        SetSafely(0);
    }

    /// <summary>
    /// Any value below 100, even 99, switches the strap fully on; only exactly 100 switches it off.
    /// </summary>
    public void ToggleStrap()
    {
        if (strapSlider.SlideValue < 100) { StrapOn(); }
        else { StrapOff(); }
    }

    private void SlideValueChanged()
    {
        if (imChanging) { return; }
        // Maps the slider range 0–100 to 0–1, e.g. 50 becomes 0.50.
        float normalValue = (strapSlider.SlideValue / 100f);
        // Nothing is sent until OpenTest has stored a glove.
        if (TestGlove != null)
        {
            Debug.Log("Queueing " + normalValue.ToString("0.00"));
            TestGlove.QueueSqueezeLevel(normalValue);
            TestGlove.SendHaptics();
        }

    }

    public override void OpenTest(SGCore.HapticGlove device)
    {
        base.OpenTest(device);
        strapSlider.SlideValue = 0;
    }

    public override void CloseTest()
    {
        base.CloseTest();
        strapSlider.SlideValue = 0;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // SlideValueChanged is the only path from the slider to the glove.
        strapSlider.OnValueChanged.AddListener(SlideValueChanged);

        onButton.onClick.AddListener(StrapOn);
        offButton.onClick.AddListener(StrapOff);

        toggleBtn.onClick.AddListener(ToggleStrap);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        strapSlider.OnValueChanged.RemoveListener(SlideValueChanged);

        onButton.onClick.RemoveListener(StrapOn);
        offButton.onClick.RemoveListener(StrapOff);

        toggleBtn.onClick.RemoveListener(ToggleStrap);
    }


    public KeyCode toggleHotKey = KeyCode.Space;

    protected override void Update()
    {
        base.Update();
        // The hotkey runs the same toggle as the button, so both follow the 100-threshold rule.
        if (Input.GetKeyDown(toggleHotKey)) 
        {
            ToggleStrap();
        }
    }





}
