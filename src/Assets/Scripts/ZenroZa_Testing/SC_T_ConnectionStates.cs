/*
 * Every updateTick seconds, lists SGCore's connection states in a text element, one per line, or a
 * fixed message when there are none.
 */
using UnityEngine;
using UnityEngine.UI;

public class SC_T_ConnectionStates : MonoBehaviour
{
    public float updateTick = 0.2f;
    float timer;

    public Text uiText;
    public string UIText
    {
        get { return (uiText != null) ? uiText.text : ""; }
        set
        {
            if(uiText != null)
                uiText.text = value;
        }
    }

    public void UpdateUI()
    {
        SGCore.Util.ConnectionStatus[] allStates = SGCore.DeviceList.GetConnectionStates();
        string newText = "No active connections";
        if (allStates.Length != 0)
        {
            newText = "";
            for (int i = 0; i < allStates.Length; ++i)
            {//Enumaretor to string; 
                newText += allStates[i].ToString();
                // A line break goes only between entries, not after the last.
                if (i < allStates.Length - 1)
                    newText += "\r\n";
            }
        }

        UIText = newText;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Turns the SG_Core connection-state flag on while this object exists; OnDestroy turns it
        // off again.
        SG.SG_Core.andr_checkConnectionStates = true;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if(timer >= updateTick)
        {
            // Resets to zero rather than subtracting, so any time past the tick is dropped.
            timer = 0;
            UpdateUI();
        }
    }

    private void OnDestroy()
    {
        SG.SG_Core.andr_checkConnectionStates = false;
    }
}
