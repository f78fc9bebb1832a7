/*
 * Shows a live dump of the SGCore back end and every active device in a UI text element,
 * rebuilding the whole string each frame, and offers a way back to the main menu.
 */
using UnityEngine;

using SGCore;
using UnityEngine.UI;


public class SC_DeepDebug : MonoBehaviour
{
    [SerializeField]
    private Text debugTextElement;

    /// <summary>
    /// Reads return an empty string and writes are dropped when no text element is assigned.
    /// </summary>
    public string DebugText
    {
        get
        {
            if(debugTextElement != null)
            {
                return debugTextElement.text;
            }
            return "";
        }
        set
        {
            if(debugTextElement != null)
            {
                debugTextElement.text = value;
            }
        }
    }

    public void BackToMain()
    {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.MainMenu);
    }

    void Start()
    {
        DebugText = "Initializing....";
    }

    // Update is called once per frame
    void Update()
    {
        string textDump = "Getting device strings from " + Library.GetBackEndType()+"\n";
        int DeviceCount = DeviceList.ActiveDevices();

        textDump += "\nActive Devices: " + DeviceCount;
        // One entry per active device index, each separated from the last by a blank line.
        for (int i = 0; i < DeviceCount; i++)
        {
            string devStr = DeviceList.GetDeviceString(i, "device" + i);
            textDump += "\n\n" + i + ":\t" + devStr;
        }

        DebugText = textDump;
    }
}
