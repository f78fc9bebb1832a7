/*
 * Builds a sample firmware order on start, with a default hardware entry pointing at v1.2.3 and a
 * "Nova v2.1" entry pointing at v1.2.5, and logs its JSON form, passing true to ToJSONString.
 */
using UnityEngine;

public class Tst_FWJson : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SC_FirmwareOrder_HardwareVersion defaultVersion = new SC_FirmwareOrder_HardwareVersion("Default", new SC_FWEntry[] { new SC_FWEntry("v1.2.3", "Nova2-fw-1-2-3.bin") });
        SC_FirmwareOrder_HardwareVersion[] hardwareVersions = new SC_FirmwareOrder_HardwareVersion[]
        {
            new SC_FirmwareOrder_HardwareVersion("Nova v2.1", new SC_FWEntry[] { new SC_FWEntry("v1.2.5", "Nova2-fw-1-2-5.bin") })
        };
        SC_FirmwareOrder_Device deviceOrder = new SC_FirmwareOrder_Device(defaultVersion, hardwareVersions);
        Debug.Log(deviceOrder.ToJSONString(true));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
