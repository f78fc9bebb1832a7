// Stand-in for the maker's device API (SGCore): its enums, with every spelling that the SenseCom scripts use.
namespace SGCore
{
    /// <summary> The kind of device. Scripts spell the same kind differently; those names share a value. The first name of each value is what ToString() gives. </summary>
    public enum DeviceType
    {
        UNKNOWN = 0,
        BETA = 1,
        ZenroZa_DK1 = 2, StretchSense = 2, ZENROZA = 2, SenseCommDK1 = 2,
        Nova1 = 3, NOVA1 = 3, NOVA = 3, SenseCommNova = 3, SG_HapticGlove_Nova = 3,
        Nova2 = 4, NOVA2 = 4, NOVA_2_GLOVE = 4, BLE_SenseCommNova = 4, SG_HapticGlove_Nova_2 = 4, Nova = 4,
    }

    /// <summary> The fingers of a hand, thumb first. </summary>
    public enum Finger
    {
        Thumb = 0,
        Index,
        Middle,
        Ring,
        Pinky
    }

    /// <summary> Results of a firmware upload. A started (running) upload is FW_OK / WORKING, a completed one FINISHED / FW_OUT_OF_BOUNDS (its progress went past 100%). </summary>
    public enum FirmwareCodes
    {
        FW_OK = 0, WORKING = 0,
        FINISHED = 1, FW_OUT_OF_BOUNDS = 1,
        FW_BUSY = 2,            // another upload is still running
        FW_NO_DEVICE = 3,       // no connected device at that index
        FW_FILE_ERROR = 4,      // the .bin file is missing, unreadable or names no version
        FW_WRONG_DEVICE = 5,    // a BTS to BLE upload to something other than a Nova 2 on Bluetooth serial
        FW_DISCONNECTED = 6,    // the device disconnected during the upload
    }

    /// <summary> LastTestState of a BLE connection. The upper names are SC_ConnTroubleshoot's, the lower ones SC_BlePairingLogic's; names of the same state share a value. </summary>
    public enum ENovaBleState
    {
        SCANNING = 0,
        DEVICE_NOT_FOUND = 1,
        CONNECTING = 2,
        CONNECT_FAILED = 3,
        CONNECTED = 4,
        SUBSCRIBING = 5,
        FAIL_GET_SGDEVICE = 6,
        FAIL_GET_INFO = 7,
        FAIL_SUSCRIBE_CHAR = 8,
        READY = 9,
        FW_UPLOADING = 10,
        DISCONNECTED = 11,      // also the idle state (LastTestState 11) until SGConnect.ReleaseIdleConnections

        ScanningUnConnected = SCANNING,
        AttemptingToReconnect = DEVICE_NOT_FOUND,
        AttemptingConnection = CONNECTING,
        FailedToConnect = CONNECT_FAILED,
        FailedSubscription = FAIL_SUSCRIBE_CHAR,
        Connected = READY,
        AttemptingToUpdate = FW_UPLOADING,
        Disconnected = DISCONNECTED,
        ScanningConnected = 12,
        AttemptingAdvertisement = 13,
        AttemptingToScan = 14,
        FailedAdvertisement = 15,
    }
}
