/*
 * Raises FirstGloveConnected the first time any listed glove reports a connection, listening only
 * while the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

using SG;

public class SC_OnFirstConnect : MonoBehaviour
{
    public SG_HapticGlove[] gloves = new SG_HapticGlove[0];

    public UnityEvent FirstGloveConnected = new UnityEvent();

    /// <summary>
    /// Never reset, so the event fires at most once per component, even across disable and
    /// re-enable.
    /// </summary>
    private bool eventFired = false;

    public void GloveConnected()
    {
        if (!eventFired)
        {
            eventFired = true;
            FirstGloveConnected?.Invoke();
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < gloves.Length; i++)
        {
            if(gloves[i] != null)
            {
                gloves[i].DeviceConnected.AddListener(GloveConnected);
            }
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < gloves.Length; i++)
        {
            if (gloves[i] != null)
            {
                gloves[i].DeviceConnected.RemoveListener(GloveConnected);
            }
        }
    }
}
