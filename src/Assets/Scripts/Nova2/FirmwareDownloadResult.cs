/// <summary> Outcome of Nova2_FirmwareBinaries.DownloadFirmwareFile </summary>
public enum FirmwareDownloadResult
{
    /// <summary> The firmware was compared, but the outcome is not one of the below. </summary>
    Unknown,
    /// <summary> A newer firmware file was downloaded. </summary>
    Downloaded,
    /// <summary> There is a newer firmware, but its file could not be downloaded. </summary>
    DownloadError,
    /// <summary> The device already runs the latest firmware. </summary>
    AlreadyOnLatest,
    /// <summary> The device runs a newer firmware than the latest in the database. </summary>
    AlreadyOnNewer,
    /// <summary> The device's hardware or firmware is not in the database. </summary>
    NotInDataBase,
    /// <summary> The firmware database has not been downloaded (yet). </summary>
    NoDatabase
}
