using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Updates a text field with the correct port information, every now and then
/// </summary>
public class SG_PortScan : MonoBehaviour
{
    /// <summary> The time between two updates, in seconds. </summary>
    public float updateInterval = 1f;                   

    /// <summary> Variable containing the port information. </summary>
    public Text placeHolderText;                        

    private float updateTimer = 0f;

    /// <summary>
    /// Ports are separated by a blank line. placeHolderText must be assigned.
    /// </summary>
    void UpdateUI()
    {
        string str = "";
        string[] ports; bool hasPorts = ISGConnect.GetPortInfo(true, out ports); 
        if (hasPorts)
        {
            for (int i = 0; i < ports.Length; i++)
            {
                str += ports[i] + "\r\n\r\n";
            }
        }
        placeHolderText.text = str;
    }

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        // The first refresh happens only after a full updateInterval, not at start, and the timer
        // then restarts from 0.
        if (updateTimer < updateInterval)
        {
            updateTimer += Time.deltaTime;
            if (updateTimer >= updateInterval)
            {
                UpdateUI();
                updateTimer = 0;
            }
        }
    }
	
}
