/*
 * Drives a Unity scene that walks a connected glove through an over-the-air firmware update as a
 * frame-driven state machine. Start picks the target device and upload type, and GoToState runs
 * each state's one-time entry work: resetting UI visibility, setting texts and starting downloads
 * or uploads. Update feeds Time.deltaTime into UpdateFWState, which polls SGConnect for progress,
 * reconnection or timeouts and moves to the next state. The firmware file comes either from the
 * online download or from a path the user types, and the path ends up in fwFileLocation for the
 * upload call. A downloaded file is deleted when the component is disabled.
 */
using SG.Util;
using SGCore;
using SGCore.Nova;
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Firmware Update Manager
/// 
/// Prompts the user to update to the newest firmware version
/// </summary>
public class SC_Nova2_FirmwareUploads : MonoBehaviour
{

    //## SCENE SETTINGS
    public enum FWUploadStatus { Unknown = 0, AwaitConnection = 1, CollectBinaries = 2, StartFirmwareUpload = 3, UploadInProgress = 4, FinalRestart = 5, Done = 6, ErrorOccured = 7, ValidationTimedOut = 8, UnpairBluetoothSerial = 9, ReconnectBLE = 10 }

    /// <summary>
    /// Starts at Unknown, the enum's zero value, so the first GoToState call from Start always
    /// counts as a change and runs its entry work.
    /// </summary>
    protected FWUploadStatus currStatus;

    /// <summary>
    /// sometimes, if your glove is already up-to-date, you'll want to submit a manual .bin file instead.
    /// </summary>
    public enum FwBinarySource { DownloadFromGit, ManualPath };
    /// <summary>
    /// Defaults to DownloadFromGit, the enum's first value, and becomes ManualPath only when
    /// CollectBinaries is entered with SC_FirmwareUpdates.AllowManualUpdates set; OnDisable reads
    /// it to decide whether the file may be deleted.
    /// </summary>
    private FwBinarySource firmwareSource;

    /// <summary>
    /// Reset to zero on every state change and advanced by dT only in the states that poll on an
    /// interval or wait for a timeout.
    /// </summary>
    protected float timer_currState;
    /// <summary>
    /// Filled by the out parameter of DownloadFirmwareFile or by SubmitFilePath, then passed to the
    /// upload calls and checked for deletion in OnDisable.
    /// </summary>
    private string fwFileLocation = "";

    /// <summary>
    /// Every tick on this interval, we check if a glove is available.
    /// </summary>
    public const float hwCheckInterval = 1.0f;

    /// <summary>
    /// Check time interval for functions that aren't very important
    /// </summary>
    public const float timeCheckInterval = 1.0f;

    /// <summary>
    /// If no errors, firmware update went well, you're returned to the sceen.
    /// </summary>
    public const float returnToBaseAfter = 2.5f;

    /// <summary>
    /// if the upload completed, whereas the validation timed out, we assume the device has restarted as well.
    /// Though that probably means that your glove's running into problems
    /// </summary>
    public const float validationTimeout = 35.0f;

    /// <summary>
    /// when switching from classic bluetooth to Bluetooth low energy, you might have to manually unpair your glove
    /// </summary>
    public const float unpairTimeout = 30.0f;


    /**
     * References
     */
    protected SGDevice uploadTo;

    //UI Elements
    [Header("UI Elements")]

    public Text instructions;
    public Text debugText;
    public Button uploadButton;
    public Button backButton;
    public Button exitButton;

    public SC_ProgressBar progressbar;
    public Text progressPercentage;
    public Text timeEstimation;

    public Button confirmUnpairButton;

    [Header("For manual inputs")]
    public InputField filePathField;
    public Button submitPathBtn;

    /// <summary>
    /// Assigned only in RetrieveBinaries, so on the manual-path route it stays null and the Done
    /// state skips its version comparison.
    /// </summary>
    private SC_FWEntry updateEntry;
    protected float uploadStartTime;
    /// <summary>
    /// Only tested for being positive, which decides whether the debug text shows an estimate; the
    /// displayed figure comes from minTimeLeftEstimate.
    /// </summary>
    protected float lastTimeLestEstimate;
    protected Nova2_FirmwareBinaries.UploadType uploadType;

    public string InstructionText
    {
        // Each wrapper below tolerates an unassigned UI reference: reads return an empty string or
        // false, and writes are ignored.
        get { return instructions != null ? instructions.text : ""; }
        set { if (instructions != null) { instructions.text = value; } }
    }

    public string DebugText
    {
        get { return debugText != null ? debugText.text : ""; }
        set { if (debugText != null) { debugText.text = value; } }
    }

    public string TimeLeftText
    {
        get { return timeEstimation != null ? timeEstimation.text : ""; }
        set { if (timeEstimation != null) { timeEstimation.text = value; } }
    }

    public bool UploadButtonVisible
    {
        get { return uploadButton != null ? uploadButton.isActiveAndEnabled : false; }
        set { if (uploadButton != null) { uploadButton.gameObject.SetActive(value); } }
    }

    public bool BackButtonVisible
    {
        get { return backButton != null ? backButton.isActiveAndEnabled : false; }
        set { if (backButton != null) { backButton.gameObject.SetActive(value); } }
    }

    public bool ExitButtonVisible
    {
        get { return exitButton != null ? exitButton.isActiveAndEnabled : false; }
        set { if (exitButton != null) { exitButton.gameObject.SetActive(value); } }
    }

    public bool ManualFWInputsVisible
    {
        get { return filePathField != null ? filePathField.isActiveAndEnabled : false; }
        set
        {
            if (filePathField != null) { filePathField.gameObject.SetActive(value); }
            if (submitPathBtn != null) { submitPathBtn.gameObject.SetActive(value); }
        }
    }

    public bool UnpairedButtonVisible
    {
        get { return confirmUnpairButton != null ? confirmUnpairButton.isActiveAndEnabled : false; }
        set { if (confirmUnpairButton != null) { confirmUnpairButton.gameObject.SetActive(value); } }
    }

    /// <summary>
    /// Reads round the bar's 0..1 value to a whole percent. Any negative write clears both the bar
    /// and the label. Other values are clamped for the bar but shown raw in the label, so 150 fills
    /// the bar and reads "150%".
    /// </summary>
    public int ProgressPercentage
    {
        get { return Mathf.RoundToInt(progressbar.Get01Value() * 100.0f); }
        set
        {
            if (value < 0)
            {
                progressbar.SetControlValue(0.0f);
                progressPercentage.text = "";
            }
            else
            {
                float value01 = Mathf.Clamp01(value / 100.0f);
                progressbar.SetControlValue(value01);
                progressPercentage.text = value.ToString() + "%";
            }
        }
    }

    public bool ProgressBarVisible
    {
        get { return progressbar != null ? progressbar.gameObject.activeSelf : false; }
        set { if (progressbar != null) { progressbar.gameObject.SetActive(value); } }
    }


    public void BackToBaseScene()
    {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.MainMenu);
    }

    /// <summary>
    /// Runs a state's entry work once per change; asking for the current state again does nothing,
    /// so per-frame work belongs in UpdateFWState instead.
    /// </summary>
    protected void GoToState(FWUploadStatus newState)
    {
        if (newState != currStatus)
        {
            Debug.Log("Changing State to " + newState.ToString());

            this.currStatus = newState;
            this.timer_currState = 0.0f;

            // Every element is hidden or cleared first, so each branch below only switches on what
            // its own state needs.
            this.UploadButtonVisible = false;
            this.ProgressBarVisible = false;
            this.BackButtonVisible = (currStatus == FWUploadStatus.AwaitConnection || currStatus == FWUploadStatus.CollectBinaries ||
                                        currStatus == FWUploadStatus.StartFirmwareUpload || currStatus == FWUploadStatus.ErrorOccured || currStatus == FWUploadStatus.Done);
            this.ExitButtonVisible = (currStatus == FWUploadStatus.ValidationTimedOut);
            this.ManualFWInputsVisible = false;
            this.TimeLeftText = "";
            this.UnpairedButtonVisible = false;

            if (currStatus == FWUploadStatus.AwaitConnection)
            {
                InstructionText = "No Device found. So I'm assuming you're running a test from the editor. In that case, give us a minute to connect to your glove...";
                DebugText = "No Device assigned to upload to. We're assuming this is a test. Please wait for a connection to become available...";
                // Presetting the timer to the interval makes the first poll in UpdateFWState fire
                // on the next frame instead of a second later.
                timer_currState = hwCheckInterval;
            }
            else if (currStatus == FWUploadStatus.CollectBinaries)
            {
                // Once set, this forces the manual route for the rest of this component's life,
                // because nothing resets firmwareSource to DownloadFromGit.
                if (SC_FirmwareUpdates.AllowManualUpdates)
                {
                    firmwareSource = FwBinarySource.ManualPath;
                }
                if (firmwareSource == FwBinarySource.DownloadFromGit)
                {
                    InstructionText = "Getting things ready for the firmware update...";
                    StartCoroutine(RetrieveBinaries());
                }
                else if (firmwareSource == FwBinarySource.ManualPath)
                {
                    InstructionText = "Write a file path in the propt below, then press submit.";
                    this.ManualFWInputsVisible = true;
                }

            }
            else if (currStatus == FWUploadStatus.StartFirmwareUpload)
            {
                // we know hardware is connected, and we verified this - now check the firmware availability
                // then store it at a specific location
                FirmwareDownloadResult dlResult = Nova2_FirmwareBinaries.DownloadFirmwareFile(uploadTo.GetHardwareVersion(), uploadTo.FirmwareString(), out fwFileLocation);
                if (dlResult == FirmwareDownloadResult.Downloaded)
                {
                    InstructionText = "You're about to upload firmware to " + uploadTo.GetDeviceID() + ". " +
                                        "Please keep the device on during the process! This update does not require a USB connection, but it is recommended to keep your device on charge during the procedure, which will take a few minutes. " +
                                        "When ready, press the button below to start the upload.";
                                        
                    
                    UploadButtonVisible = true;
                }
                else
                {
                    Debug.LogError("Could not load file!");
                    InstructionText = "Could not download the latest firmware version. Make sure you are connected to the internet, and try again.";
                }
            }
            else if (currStatus == FWUploadStatus.UploadInProgress)
            {
                FirmwareCodes fwCode;
                // The BTS_BLE route records the device address first, so that
                // UnpairBluetoothSerial can later watch for that address to leave the serial port
                // list.
                if (uploadType == Nova2_FirmwareBinaries.UploadType.BTS_BLE)
                {
                    lastAddress = uploadTo.GetAddress();
                    fwCode = SGConnect.Nova2OTAFirmwareUpload_BTS_to_BLE(uploadTo.GetDeviceIndex(), fwFileLocation, 380);
                }
                else
                {
                    fwCode = SGConnect.OTAFirmwareUpload(uploadTo.GetDeviceIndex(), fwFileLocation, 380);
                }
                DebugText = "Calling upload function: Result = " + (int)fwCode + " : " + fwCode.ToString();
                if (fwCode != FirmwareCodes.FW_OK)
                {
                    GoToState(FWUploadStatus.ErrorOccured); // first, so the texts below say what this call returned
                    // These lines run after the recursive GoToState has written its own
                    // ErrorOccured texts, so they replace them with this call's code and file
                    // path.
                    InstructionText = "Error attempting to upload " + fwFileLocation + " to " + uploadTo.GetDeviceID() + ":" +
                                            "\nError Code " + ((int)fwCode).ToString() + " : " + fwCode.ToString() +
                                            "\nPlease exit back to the main menu, and try again...";
                    this.DebugText = "Error occured while uploading: Result = " + (int)fwCode + " : " + fwCode.ToString();
                }
                else
                {
                    this.ProgressBarVisible = true;
                    this.ProgressPercentage = 0;
                    InstructionText = "Firmware upload started... Initializing...";
                    // Level time, not real time, is the reference that the time-left estimate in
                    // UpdateFWState subtracts from.
                    uploadStartTime = Time.timeSinceLevelLoad;
                }

            }
            else if (currStatus == FWUploadStatus.FinalRestart)
            {
                ProgressBarVisible = true;
                ProgressPercentage = 100;
                DebugText = "Finalizing update - Please wait while the glove reboots. Initialization can take up to " + Mathf.RoundToInt(validationTimeout).ToString() + " seconds.";
                InstructionText = "Finalizing update - Please wait while the glove reboots. Initialization can take up to " + Mathf.RoundToInt(validationTimeout).ToString() + " seconds.";
            }
            else if (currStatus == FWUploadStatus.Done)
            {
                // Done logs the last result and asks the device to re-read its version;
                // UpdateFWState repeats that check every frame until the version matches.
                FirmwareCodes lastResult = SGConnect.GetLastFirmwareResult();
                DebugText = "Firmware Upload Finished with Result = " + (int)lastResult + " : " + lastResult.ToString();
                InstructionText = "Firmware Upload Finished! You will now be returned to the main scene. If this takes longer than a second, please force-close SenseCom, reboot your glove, and launch the program again.";

                //## Establish the Device's new version      
                uploadTo.CheckFirmwareVersion();
                Debug.Log(uploadTo.ToString() + " CheckFirmwareVersion() == " + uploadTo.FirmwareString());
            }
            else if (currStatus == FWUploadStatus.ValidationTimedOut)
            {
                InstructionText = "Firmware was successfully uploaded, but re-initialization seems to be taking longer than expected. Please wait for your Glove to re-connect again, or re-start SenseCom to make sure.";
            }
            else if (currStatus == FWUploadStatus.ErrorOccured)
            {
                FirmwareCodes lastResult = SGConnect.GetLastFirmwareResult();
                DebugText = "Firmware Upload encountered Error Code" + (int)lastResult + " : " + lastResult.ToString();
                InstructionText = "Firmware Upload encountered Error Code " + ((int)lastResult).ToString() + " : " + lastResult.ToString() + ". Please return to the main menu and try again later...";
            }
            else if (currStatus == FWUploadStatus.UnpairBluetoothSerial)
            {
                InstructionText = "Firmware update to Bluetooth Low Energy completed. It is no longer required to pair this glove to your system. " +
                                    "Please un-pair " + uploadTo.GetDeviceID() + " from your Bluetooth Devices to finalize the process.";
            }
            else if (currStatus == FWUploadStatus.ReconnectBLE)
            {
                InstructionText = "Bluetooth Serial Device Unpaired. We've linked the new BLE device to your system, and are waiting for it to reconnect...";
                // Clears the pending OTA upload on the SGConnect side. The glove is then
                // registered under its device ID as a BLE Nova pairing entry, and the timer preset
                // makes the first reconnect check run on the next frame.
                SGConnect.CompleteNova2Nova2OTAFirmwareUpload(); // otherwise it'll keep searching for the old BTS device.
                SG_PairingList.AddToPairingList(new PairedDeviceInfo("", uploadTo.GetDeviceID(), "BLE", DeviceType.Nova), true);
                timer_currState = hwCheckInterval; //after * seconds, try to pair with any glove that vaguely resembles the one we're connected to.
            }
        }

    }

    /// <summary>
    /// Moves to StartFirmwareUpload only when the file downloads and its entry is supported by this
    /// SenseCom version. Every other outcome stays in CollectBinaries, where the back button is
    /// visible, and only explains the result in the instruction text.
    /// </summary>
    protected IEnumerator RetrieveBinaries() // courutine so the text can update before the binaries are downloaded. Prevents gamefreeze with the text still on its original value.
    {
        yield return null;

        FirmwareDownloadResult dlResult = Nova2_FirmwareBinaries.DownloadFirmwareFile(uploadTo.GetHardwareVersion(), uploadTo.FirmwareString(), out fwFileLocation);
        if (dlResult == FirmwareDownloadResult.Downloaded)
        {
            // found a file on the git containing this version info, but...
            Nova2_FirmwareBinaries.GetFirmwareInfo(uploadTo.GetHardwareVersion(), uploadTo.FirmwareString(), out updateEntry);
            if (updateEntry.SupportedInCurrentSenseComVersion())
            {
                GoToState(FWUploadStatus.StartFirmwareUpload);
            }
            else
            {
                InstructionText = "The next firmware version for your glove (" + updateEntry.GetVersionString() + ") requires you to update your SenseCom version to at least v" + updateEntry.GetMinimumSenseCom() +
                                    ". This is usually because it introduces a new communications protocol that your current version is not compatible with. Please update your SenseCom version, and try again.";
            }


        }
        else if (dlResult == FirmwareDownloadResult.AlreadyOnLatest)
        {
            InstructionText = "The device is already on the latest firmware version (v" + uploadTo.FirmwareString() + ").";
        }
        else if (dlResult == FirmwareDownloadResult.AlreadyOnNewer)
        {
            SC_FWEntry onlineEntry;
            Nova2_FirmwareBinaries.GetLatestFirmwareInfo(uploadTo.GetHardwareVersion(), out onlineEntry);
            // Falls back to a fixed placeholder when no online entry comes back, so the message
            // can still be built.
            string onlineVersion = onlineEntry != null ? onlineEntry.GetVersionString() : "N\\A";
            InstructionText = "The device is already on a newer firmware version (v" + uploadTo.FirmwareString() + ") compared to the online version (" + onlineVersion + ")." +
                                "You're likely on a Beta program. Unfortunately, reverting firmware versions is currently not supported.";
        }
        else if (dlResult == FirmwareDownloadResult.DownloadError)
        {
            InstructionText = "Could not download the latest firmware version. Make sure you are connected to the internet, and try again.";
        }
        else if (dlResult == FirmwareDownloadResult.NoDatabase)
        {
            InstructionText = "No Firmware information was retrieved from the internet. Make sure you are connected to the internet, and try again.";
        }
        else if (dlResult == FirmwareDownloadResult.NotInDataBase)
        {
            InstructionText = "No firmware information is available for this device. It is likely an experimental one that is not (yet) supported.";
        }
        else
        {
            InstructionText = "There was a problem retrieving the latest firmware binaries. Make sure you are connected to the internet, and try again.";
        }
    }

    /// <summary>
    /// Called once per frame with that frame's delta time, and only handles the states that need
    /// polling. The other states wait for a button or for a coroutine to call GoToState.
    /// </summary>
    protected void UpdateFWState(float dT)
    {
        if (currStatus == FWUploadStatus.AwaitConnection)
        {
            timer_currState += dT;
            if (timer_currState >= hwCheckInterval)
            {
                timer_currState = 0.0f;

                // can't check HardwareConnected -> That's from Nova_Connect.
                SGDevice[] checkDevices = DeviceList.GetDevices();
                for (int i = 0; i < checkDevices.Length; i++)
                {
                    if (checkDevices[i].IsConnected())
                    {
                        uploadTo = checkDevices[i];
                        break;
                    }
                }

                if (uploadTo != null)
                {
                    GoToState(FWUploadStatus.CollectBinaries);
                }
            }
        }
        else if (currStatus == FWUploadStatus.UploadInProgress)
        {
            timer_currState += dT;
            int percDone = SGConnect.GetFirmwareProgress();
            // SGConnect returns -1 once no upload is running. Values from 0 to 99 update the UI,
            // and 100 or more moves on to the state that matches the upload type.
            if (percDone > -1)
            {
                if (percDone < 100)
                {
                    ProgressPercentage = percDone;
                    if (timer_currState >= timeCheckInterval)
                    {
                        timer_currState = 0.0f;
                        this.TimeLeftText = "";
                        // The estimate assumes a constant average rate. For example, 25 percent
                        // after 50 seconds gives 0.5 percent per second, so the remaining 75
                        // percent takes 150 seconds, shown as "2min 30s".
                        float timeElapsed = Time.timeSinceLevelLoad - uploadStartTime;
                        if (timeElapsed > 0.0001f)
                        {
                            float percentPerSecond = percDone / timeElapsed;
                            float percLeft = (100.0f - percDone);
                            if (percentPerSecond > 0.0001f)
                            {
                                float timeLeft = percLeft / percentPerSecond;
                                lastTimeLestEstimate = timeLeft;
                                // Keeping the smallest estimate so far, starting from
                                // float.MaxValue, means the displayed time left never goes up
                                // between once-per-second updates.
                                minTimeLeftEstimate = Mathf.Min(minTimeLeftEstimate, lastTimeLestEstimate);
                                this.TimeLeftText = "Time left (estimation): " + ToTimeLeftString(minTimeLeftEstimate);
                            }
                        }
                    }
                    string timePart = "";
                    if (lastTimeLestEstimate > 0)
                    {
                        timePart += "\nEstimated time left: " + Mathf.RoundToInt(minTimeLeftEstimate).ToString() + " seconds";
                    }

                    DebugText = "Uploading firmware to " + uploadTo.GetDeviceID() + "\n: " + percDone.ToString() + timePart;

                    InstructionText = "Firmware update in progress. Please don't turn off the device or close this program until the process is completed...";
                }
                else
                {
                    if (uploadType == Nova2_FirmwareBinaries.UploadType.BTS_BLE)
                    {
                        GoToState(FWUploadStatus.UnpairBluetoothSerial);
                    }
                    else
                    {
                        GoToState(FWUploadStatus.FinalRestart);
                    }
                }
            }
            else
            {
                // progress -1 -> error occured while updating OR device rebooted before we reached 100%
                FirmwareCodes lastResult = SGConnect.GetLastFirmwareResult();
                // Only FW_OUT_OF_BOUNDS leads to Done; any other code goes to ErrorOccured, whose
                // entry work reads and shows the same last result.
                GoToState(lastResult == FirmwareCodes.FW_OUT_OF_BOUNDS ? FWUploadStatus.Done : FWUploadStatus.ErrorOccured);
            }
        }
        else if (currStatus == FWUploadStatus.FinalRestart)
        {
            timer_currState += dT;
            // A negative progress value after reaching 100 is taken as the glove having finished
            // its reboot. Without it, the wait ends after validationTimeout seconds.
            if (SGConnect.GetFirmwareProgress() < 0)
            {
                GoToState(FWUploadStatus.Done);
            }
            else
            {
                if (timer_currState >= validationTimeout)
                {
                    GoToState(FWUploadStatus.ValidationTimedOut);
                }
            }
        }
        else if (currStatus == FWUploadStatus.ValidationTimedOut)
        {
            // Keeps polling after the timeout, so a late reconnect still reaches Done and its
            // automatic return to the menu.
            if (SGConnect.GetFirmwareProgress() < 0)
            {
                GoToState(FWUploadStatus.Done);
            }
        }
        else if (currStatus == FWUploadStatus.Done)
        {
            timer_currState += dT;
            // With no expected entry, which is always the case on the manual route, the version
            // counts as matching and only the returnToBaseAfter delay applies.
            bool versionMatch = updateEntry == null;
            if (!versionMatch)
            {
                uploadTo.CheckFirmwareVersion();
                SC_FWEntry checkEntry = new SC_FWEntry(uploadTo.FirmwareString(), "");
                versionMatch = checkEntry.SameVersion(updateEntry);
            }

            // Both conditions must hold, so if the re-read version never matches the expected one,
            // the scene stays in Done and keeps checking every frame.
            if (timer_currState >= returnToBaseAfter && versionMatch)
            {
                SC_SceneControl.GoToScene(SC_SceneControl.SCScene.MainMenu);
            }
        }
        else if (currStatus == FWUploadStatus.UnpairBluetoothSerial)
        {
            timer_currState += dT;
            // An empty lastAddress means no address was recorded before the upload, so the manual
            // confirm button appears at once instead of after unpairTimeout seconds.
            if (timer_currState >= unpairTimeout || lastAddress.Length == 0)
            {
                this.UnpairedButtonVisible = true;
                InstructionText = "You can manually confirm that you're un-paired your Nova 2 Glove from your system. Please ensure you have actually done so!";
            }

            string[] btsPorts;
            if (SGConnect.GetSGConnectionInfo(true, out btsPorts)) // check the serial ports to see if the device has been unpaired and reconnection is available
            {
                // The state advances only when the port query succeeds and the recorded address is
                // missing from the returned list; a failed query leaves it waiting.
                if (!IsInPortsList(lastAddress, btsPorts)) // not in "available ports" anymore -> unpaired!
                {
                    GoToState(FWUploadStatus.ReconnectBLE);
                }
            }
        }
        else if (currStatus == FWUploadStatus.ReconnectBLE)
        {
            timer_currState += dT;
            if (timer_currState >= hwCheckInterval)
            {
                timer_currState = 0.0f;
                // Polled every hwCheckInterval seconds, matching the glove by the device ID
                // captured before the upload.
                if (IsReconnected(uploadTo.GetDeviceID()))
                {
                    GoToState(FWUploadStatus.Done);
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any Nova2Glove that reports itself connected has exactly this device
    /// ID. Returns false when there are no gloves or none match.
    /// </summary>
    public bool IsReconnected(string deviceID)
    {
        Nova2Glove[] gloves = Nova2Glove.GetNova2Gloves();
        for (int i = 0; i < gloves.Length; i++)
        {
            if (gloves[i].IsConnected() && gloves[i].GetDeviceID().Equals(deviceID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each entry is split on ';' and only its first field is compared with the address,
    /// case-sensitively. For example, an entry beginning "COM5;" matches "COM5". An empty list
    /// returns false.
    /// </summary>
    public static bool IsInPortsList(string address, string[] portInfo) //can be removed when SGConnect finds a new device.
    {
        for (int i = 0; i < portInfo.Length; i++)
        {
            string[] splitString = portInfo[i].Split(';');
            if (splitString.Length > 0) //first part of the string represents the port.
            {
                if (splitString[0].Equals(address))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Picks a format by size and truncates the larger unit. For example, 3725 seconds gives "1h
    /// 2min", 150 gives "2min 30s", and 42.4 gives "42 seconds".
    /// </summary>
    public static string ToTimeLeftString(float secondsLeft)
    {
        if (secondsLeft >= 3600)
        {
            int hoursLeft = Mathf.FloorToInt(secondsLeft / 3600.0f);
            int minutesLeft = Mathf.FloorToInt((secondsLeft - hoursLeft * 3600.0f) / 60.0f);
            return hoursLeft.ToString() + "h " + minutesLeft.ToString() + "min";
        }
        else if (secondsLeft >= 60)
        {
            int minutes = Mathf.FloorToInt(secondsLeft / 60.0f);
            float seconds = secondsLeft - (minutes * 60.0f);
            return minutes.ToString() + "min " + Mathf.RoundToInt(seconds).ToString() + "s";
        }
        return Mathf.RoundToInt(secondsLeft).ToString() + " seconds";
    }


    public void ExitButtonClicked()
    {
        Debug.Log("Exit Button Clicked!");
        Application.Quit();
    }

    /// <summary>
    /// Bound to the upload button in OnEnable; that button is only shown after StartFirmwareUpload
    /// reports a successful download.
    /// </summary>
    public void TestUpload()
    {
        Debug.Log("Firmware Upload!");
        GoToState(FWUploadStatus.UploadInProgress);
    }

    /// <summary>
    /// Bound to the confirm-unpair button, which lets the user skip the serial port check and go
    /// straight to waiting for the BLE reconnect.
    /// </summary>
    void ConfirmUnpaired()
    {
        Debug.Log("Confirmed Unpaired.");
        GoToState(FWUploadStatus.ReconnectBLE);
    }

    /// <summary>
    /// If the check for an up-to-date version is faulty, or you just want to use your own binary files...
    /// </summary>
    void SubmitFilePath()
    {

        // Surrounding double quotes are stripped, as they come with a copied Windows path. The
        // path must then end in ".bin" (a case-sensitive check) and exist on disk before anything
        // changes state.
        string currText = filePathField.text;
        Debug.Log("Checking filepath \"" + currText + "\"");
        if (currText.Length == 0)
        {
            InstructionText = "Path is empty. Please input a valid path.";
        }
        else
        {
            currText = currText.Trim('\"');
            if (!currText.EndsWith(".bin"))
            {
                InstructionText = "This is not a valid Nova 2.0 Binary file.";
            }
            else if (!File.Exists(currText))
            {
                InstructionText = "This file does not exist.";
            }
            else
            {
                // An upload type already set from Nova2_FirmwareBinaries is kept. Otherwise
                // BTS_BTS is the default, a device at version 1 with a file of major version 2
                // gives BTS_BLE, and a device at version 2 with a version 2 file gives BLE_BLE.
                if (uploadType == Nova2_FirmwareBinaries.UploadType.Unknown)
                {
                    // automatically assume this is a BTS, meaning it isn't estbalished yet.
                    this.uploadType = Nova2_FirmwareBinaries.UploadType.BTS_BTS;
                    // A file name with no version pattern returns -1, which matches neither
                    // condition below, so the type stays BTS_BTS.
                    int majorVersion = GetMajorFWVersion(currText);
                    int currVersion = uploadTo.GetFirmwareVersion();
                    if (currVersion == 1 && majorVersion == 2)
                    {
                        this.uploadType = Nova2_FirmwareBinaries.UploadType.BTS_BLE;
                    }
                    else if (currVersion == 2 && majorVersion == currVersion)
                    {
                        this.uploadType = Nova2_FirmwareBinaries.UploadType.BLE_BLE;
                    }
                }
                fwFileLocation = currText;
                GoToState(FWUploadStatus.UploadInProgress);
            }
        }

    }

    /// <summary>
    /// Returns the major firmware version from a .bin file name (e.g., 1- from 1-10-0.bin)
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    int GetMajorFWVersion(string filePath)
    {
        // Only the file name is searched, and the first "number-number-number" run wins. For
        // example, "nova2-2-3-1.bin" yields 2, while "fw.bin" yields -1.
        string binFile = Path.GetFileName(filePath);
        string pattern = @"(\d+)-(\d+)-(\d+)";
        Match match = Regex.Match(binFile, pattern);

        if (match.Success)
        {
            int major = int.Parse(match.Groups[1].Value);
            int mid = int.Parse(match.Groups[2].Value);
            int minor = int.Parse(match.Groups[3].Value);
            return major;
        }

        return -1;
    }

    protected string lastAddress = "";
    protected float minTimeLeftEstimate = float.MaxValue;


    /// <summary>
    /// Listeners are added here and removed in OnDisable with the same method groups, so disabling
    /// and re-enabling the component never registers a handler twice.
    /// </summary>
    void OnEnable()
    {
        this.confirmUnpairButton.onClick.AddListener(ConfirmUnpaired);
        this.uploadButton.onClick.AddListener(TestUpload);
        this.exitButton.onClick.AddListener(ExitButtonClicked);
        this.submitPathBtn.onClick.AddListener(SubmitFilePath);

    }

    void OnDisable()
    {
        this.confirmUnpairButton.onClick.RemoveListener(ConfirmUnpaired);
        this.uploadButton.onClick.RemoveListener(TestUpload);
        this.exitButton.onClick.RemoveListener(ExitButtonClicked);
        this.submitPathBtn.onClick.RemoveListener(SubmitFilePath);

        //cleanup: Remove local files.
        if ((fwFileLocation.Length > 0) && (File.Exists(fwFileLocation)) && (firmwareSource == FwBinarySource.DownloadFromGit))
        {
            File.Delete(fwFileLocation);
        }
    }

    void Start()
    {
        // Takes the device and upload type from static values on Nova2_FirmwareBinaries. With no
        // device given, the scene polls for any connected one before collecting binaries.
        uploadTo = Nova2_FirmwareBinaries.UploadTo;
        uploadType = Nova2_FirmwareBinaries.CurrentUploadType;
        //Check if UploadTo is set. If not, Our Thread needs to wait until a proper gove is available.
        if (uploadTo == null)
        {
            GoToState(FWUploadStatus.AwaitConnection);
        }
        else
        {
            GoToState(FWUploadStatus.CollectBinaries);
        }
    }

    /// <summary>
    /// Drives the whole state machine once per frame; every timer above is measured in the
    /// deltaTime passed from here.
    /// </summary>
    private void Update()
    {
        UpdateFWState(Time.deltaTime);
    }


}
