/*
 * Initializes the SGConnect library on start and disposes it on quit. Every updateInterval seconds
 * it lists the active devices in placeHolderText, stops vibrations on the devices counted last
 * time, and vibrates the index finger of newly counted ZenroZa gloves. The first such glove is
 * kept, and each frame its first sensor angle, converted to degrees and wrapped, drives angleUI.
 */
using SGCore;
using UnityEngine;
using UnityEngine.UI;

public class SGConn_Logic : MonoBehaviour
{
    public float updateInterval = 1;

    private SGDevice[] devices = new SGDevice[0];

    public Text placeHolderText;

    private float updateTimer;

    public Slider angleUI;
    /// <summary>
    /// Device count from the previous refresh; UpdateUI uses it to tell earlier devices from new
    /// ones.
    /// </summary>
    public int lastDevices;
    private SGCore.SG.ZenroZa glove;

    // Start is called before the first frame update
    void Start()
    {
        int iSGCode = ISGConnect.Init();
        Debug.Log("Initialized with code " + iSGCode);
        updateTimer = 0;
    }

    public void UpdateUI()
    {
        int connections = DeviceList.ActiveDevices();
        string output = "SenseCom: " + connections + " Device(s)";
        if (connections > 0)
        {
            output += "\r\n";
            devices = DeviceList.GetDevices();
            for (int x = 0; x < devices.Length; x++)
            {
                output += (x + ":\t" + devices[x].GetDeviceType() + " " + devices[x].GetDeviceID() + " " + ((devices[x].IsConnected()) ? "Connected" : "Disconnected"));
                output += "\r\n";
            }

            // Devices at indices below lastDevices were already shown at the last refresh and have
            // their vibrations stopped; those from lastDevices up to the new count are treated as
            // new and get a level 0.8 index vibration.
            for (int l = 0; l < this.lastDevices; l++)
            {
                if (devices[l] is SGCore.SG.ZenroZa)
                {
                    ((SGCore.SG.ZenroZa)devices[l]).StopVibrations();
                }
            }

            for (int q = lastDevices; q < connections; q++)
            {
                if (devices[q] is SGCore.SG.ZenroZa)
                {
                    ((SGCore.SG.ZenroZa)devices[q]).QueueVibroLevel(Finger.Index, 0.8f);
                    ((SGCore.SG.ZenroZa)devices[q]).SendHaptics();
                    if (glove == null)
                    {
                        glove = ((SGCore.SG.ZenroZa)devices[q]);
                    }
                }
            }
        }
        lastDevices = connections;
        placeHolderText.text = output;
    }

    public static float NormalizeAngle(float angle)
    {
        // C# % keeps the sign of the dividend, so results land in (-180, 180]: 370 gives 10, -190
        // gives 170, and 180 stays 180.
        float rValue = angle % 360;
        if (rValue <= -180)
        {
            rValue += 360;
        }
        else if (rValue > 180)
        {
            rValue -= 360;
        }
        return rValue;
    }

    void Update()
    {
        if (updateTimer < updateInterval)
        {
            updateTimer += Time.deltaTime;
            if (updateTimer >= updateInterval)
            {
                UpdateUI();
                updateTimer = 0;
            }
        }

        SGCore.SG.SG_SensorData data;
        if (this.glove != null && glove.GetSensorData(out data) && data.ParsedValues == 20)
        {
            this.angleUI.value = NormalizeAngle(Mathf.Rad2Deg * data.SensorAngles[0][0]);
        }
    }

    private void OnApplicationQuit()
    {
        int iSGCode = ISGConnect.Dispose();
        Debug.Log("Disposed with code " + iSGCode);
    }


}
