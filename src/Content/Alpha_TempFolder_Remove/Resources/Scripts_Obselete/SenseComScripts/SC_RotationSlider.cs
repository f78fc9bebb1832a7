/*
 * Turns a target transform about one chosen local axis as a UI slider moves, mapping the slider's
 * 0 to 1 range onto a full turn. Start records the starting rotation and resets the slider, and
 * the value-changed listener is attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using SG.Util; //for SG_Util.GetAxis()

/// <summary>
/// Rotates an object based on a slider.
/// </summary>
public class SC_RotationSlider : MonoBehaviour
{
    public Slider rotationSlider;
    public Transform objectToRotate;

    private Quaternion startQuat = Quaternion.identity;

    public MoveAxis rotationAxis = MoveAxis.Y;

    private void SliderValueChanged(float newValue)
    {
        UpdateRotation(newValue);
    }

    public void UpdateRotation() { UpdateRotation(rotationSlider.value); }

    public void UpdateRotation(float value)
    {
        // The rotation is rebuilt from the stored start rotation each time, so values never
        // accumulate; for example, 0.25 gives 90 degrees.
        objectToRotate.localRotation = Quaternion.AngleAxis(360 * value, SG_Util.GetAxis(rotationAxis)) * startQuat;
    }

    // Start is called before the first frame update
    void Start()
    {
        startQuat = objectToRotate.localRotation;
        rotationSlider.minValue = 0;
        rotationSlider.maxValue = 1;
        rotationSlider.wholeNumbers = false;
        rotationSlider.value = 0;
        UpdateRotation();
    }

    private void OnEnable()
    {
        rotationSlider.onValueChanged.AddListener(SliderValueChanged);
    }

    private void OnDisable()
    {
        rotationSlider.onValueChanged.RemoveListener(SliderValueChanged);
    }

}
