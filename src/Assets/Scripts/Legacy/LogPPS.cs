using SGCore;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the packet rates of the glove that HapticGlove.GetGlove provides. Without a glove, the
/// text is left unchanged.
/// </summary>
public class LogPPS : MonoBehaviour
{
    public Text dbText;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        HapticGlove hg;
        if(HapticGlove.GetGlove(out hg))
        {
            dbText.text = "PPS Sent: " + hg.PacketsPerSecondSent().ToString() + "\nPPS Received: " + hg.PacketsPerSecondReceived().ToString();
        }
    }
}
