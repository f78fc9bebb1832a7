/*
 * Runs a state machine that uploads a firmware file to one connected glove through SGConnect and
 * reports progress in UI elements. Start chooses the first state depending on whether the static
 * uploadTo device is set. Update then feeds frame time into UpdateFWState, which polls for
 * hardware or for upload progress and calls GoToState to move on. GoToState resets the per-state
 * timer and the UI visibility, sets the texts for the new state and, on entering UploadInProgress,
 * starts the upload itself. The upload button calls TestUpload to start it, and once Done is
 * reached the scene returns to the main menu after a short delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SGCore;

/// <summary>
/// Handles Firmware Uploads
/// </summary>
public class SC_FirmwareUpload : MonoBehaviour
{
    /// <summary>
    /// A normal run goes AwaitConnection, StartFirmwareUpload, UploadInProgress, FinalRestart,
    /// Done, while ErrorOccured and ValidationTimedOut are side exits; Unknown is the default value
    /// of currStatus, so the first GoToState call always counts as a change.
    /// </summary>
    public enum FWUploadStatus { Unknown, AwaitConnection, StartFirmwareUpload, UploadInProgress, FinalRestart, Done, ErrorOccured, ValidationTimedOut}

    protected FWUploadStatus currStatus;
    /// <summary>
    /// Seconds spent in the current state; GoToState zeroes it, and UpdateFWState adds frame time
    /// only in the states that time something.
    /// </summary>
    protected float timer_currState;

    /// <summary>
    /// Seconds between device polls while in AwaitConnection.
    /// </summary>
    public const float hwCheckInterval = 1.0f;
    /// <summary>
    /// Seconds between time-left estimates during UploadInProgress.
    /// </summary>
    public const float timeCheckInterval = 1.0f;
    /// <summary>
    /// Seconds spent in Done before BackToBaseScene is called.
    /// </summary>
    public const float returnToBaseAfter = 2.5f;
    /// <summary>
    /// Seconds in FinalRestart before giving up and entering ValidationTimedOut.
    /// </summary>
    public const float validationTimeout = 35;

    /// <summary>
    /// Static, so it is shared by every instance and keeps its value beyond this component; Start
    /// uses a null value to decide to wait for hardware.
    /// </summary>
    protected static SGDevice uploadTo;

    [Header("UI Elements")]
    public Text instructions;
    public Text debugText;
    public Button uploadButton;
    public Button backButton;
    public SC_ProgressBar progressbar;
    public Text progressPercentage;
    public Text timeEstimation;
    public InputField filePathField;

    /// <summary>
    /// The UI wrappers from here on tolerate unassigned references: getters return "" or false and
    /// setters do nothing.
    /// </summary>
    public string InstructionText {
        get {
            if (instructions == null) { return ""; }
            return instructions.text;
        }
        set {
            if (instructions != null) { instructions.text = value; }
        }
    }

    public string DebugText {
        get {
            if (debugText == null) { return ""; }
            return debugText.text;
        }
        set {
            if (debugText != null) { debugText.text = value; }
        }
    }

    public string TimeLeftText {
        get {
            if (timeEstimation == null) { return ""; }
            return timeEstimation.text;
        }
        set {
            if (timeEstimation != null) { timeEstimation.text = value; }
        }
    }

    public bool UploadButtonVisible {
        get {
            if (uploadButton == null) { return false; }
            // The getter uses isActiveAndEnabled, so it can read false right after setting true if
            // a parent object is inactive.
            return uploadButton.isActiveAndEnabled;
        }

        set {
            if (uploadButton != null) { uploadButton.gameObject.SetActive(value); }
        }
    }

    public bool BackButtonVisible {
        get {
            if (backButton == null) { return false; }
            return backButton.isActiveAndEnabled;
        }

        set {
            if (backButton != null) { backButton.gameObject.SetActive(value); }
        }
    }


    public bool FilePathVisible {
        get {
            if (filePathField == null) { return false; }
            return filePathField.isActiveAndEnabled;
        }
        set {
            if (filePathField != null) { filePathField.gameObject.SetActive(value); }
        }
    }

    public string FilePathText {
        get {
            if (filePathField == null) { return ""; }
            return filePathField.text;
        }
        set {
            if (filePathField != null) { filePathField.text = value; }
        }
    }


    /// <summary>
    /// Unlike the other wrappers, this one assumes progressbar and progressPercentage are assigned;
    /// e.g. 45 sets the bar to 0.45 and the label to "45%", while 150 clamps the bar to 1 but the
    /// label reads "150%".
    /// </summary>
    public int ProgressPercentage {
        get {
            float fl = progressbar.Get01Value();
            return Mathf.RoundToInt(fl * 100);
        }
        set {
            // Any negative value clears both the bar and the label instead of showing a
            // percentage.
            if (value < 0) {
                // Reset / Disable Progress Bar
                progressbar.SetControlValue(0.0f);
                progressPercentage.text = "";
                return;
            }
            float fl = Mathf.Clamp01(value / 100.0f);
            progressbar.SetControlValue(fl);
            progressPercentage.text = value.ToString() + "%";
        }
    }

    public bool ProgressBarVisible {
        get {
            if (progressbar == null) { return false; }
            // Uses activeSelf, so it reports true even when a parent object is inactive.
            return progressbar.gameObject.activeSelf;
        }
        set {
            if (progressbar != null) { progressbar.gameObject.SetActive(value); }

        }
    }

    public void BackToBaseScene() {
        SC_SceneControl.GoToScene(SC_SceneControl.SCScene.MainMenu);
    }


    /// <summary>
    /// Does nothing when asked for the current state; otherwise it hides the upload button,
    /// progress bar, file path and time text, and shows the back button only in states where
    /// leaving is allowed.
    /// </summary>
    protected void GoToState(FWUploadStatus newState) {
        if (newState != currStatus) {
            Debug.Log("Changing State to " + newState.ToString());
            currStatus = newState;
            timer_currState = 0;
            UploadButtonVisible = false;
            ProgressBarVisible = false;
            BackButtonVisible = (currStatus == FWUploadStatus.AwaitConnection ||
                currStatus == FWUploadStatus.StartFirmwareUpload ||
                currStatus == FWUploadStatus.ErrorOccured ||
                currStatus == FWUploadStatus.ValidationTimedOut);
            TimeLeftText = "";
            FilePathVisible = false;

            if (currStatus == FWUploadStatus.AwaitConnection) {
                InstructionText = "No Device found. So I'm assuming you're running a test from the editor. In that case, give us a minute to connect to your glove...";
                DebugText = "No Device assigned to upload to. We're assuming this is a test. Please wait for a connection to become available...";
                // Preloading the timer to hwCheckInterval makes the very next UpdateFWState call
                // poll devices instead of waiting a full interval.
                timer_currState = hwCheckInterval;
            }
            else if (currStatus == FWUploadStatus.StartFirmwareUpload) {
                uploadTo.FirmwareOlderThan(1, 1, true);

                string fn = FilePathText;

                InstructionText = "You're about to upload firmware to " + uploadTo.GetDeviceID() + " - which is running firmware version " + uploadTo.FirmwareString() + ". " +
                    "Fill in the path to your file, and press the Upload button to continue. Please keep the device on during the firmware upload process!";
                DebugText = "Ready to upload firmware " + fn + " to " + uploadTo.GetDeviceID() + " - which is running " + uploadTo.FirmwareString() + ".\nPress the button to continue...";
                UploadButtonVisible = true;
                FilePathVisible = true;
            }
            else if (currStatus == FWUploadStatus.UploadInProgress) {
                string fileName = FilePathText;
                // Strips spaces and double quotes from both ends, so a pasted value such as `
                // "fw.bin" ` becomes fw.bin.
                fileName = fileName.Trim(' ').Trim('\"');

                FirmwareCodes uploadResult = SGConnect.OTAFirmwareUpload(uploadTo.GetDeviceIndex(), fileName, 380);
                DebugText = "Calling upload function: Result = " + (int)uploadResult + " : " + uploadResult.ToString();

                // Only WORKING means the upload started; any other code leads to ErrorOccured.
                if (uploadResult != FirmwareCodes.WORKING) {
                    GoToState(FWUploadStatus.ErrorOccured); // first, so the texts below say what this call returned
                    InstructionText = "Error attempting to upload " + fileName + " to " + uploadTo.GetDeviceID() + ":\nError Code " + (int)uploadResult + " : " + uploadResult.ToString() + "\nPlease exit back to the main menu, and try again...";
                    DebugText = "Error occured while uploading: Result = " + (int)uploadResult + " : " + uploadResult.ToString();
                }
                else {
                    ProgressBarVisible = true;
                    ProgressPercentage = 0;
                    InstructionText = "Firmware upload started... Initializing...";
                    // Recorded only on a successful start; UpdateFWState divides progress by the
                    // time since this moment to estimate the rate.
                    uploadStartTime = Time.timeSinceLevelLoad;
                }
            }
            else if (currStatus == FWUploadStatus.FinalRestart) {
                ProgressBarVisible = true;
                ProgressPercentage = 100;
                DebugText = "Finalizing update - Please wait while the glove reboots. Initialization can take up to " + (Mathf.RoundToInt(validationTimeout)).ToString() + " seconds.";
                InstructionText = "Finalizing update - Please wait while the glove reboots. Initialization can take up to " + (Mathf.RoundToInt(validationTimeout)).ToString() + " seconds.";
            }
            else if (currStatus == FWUploadStatus.Done) {
                FirmwareCodes result = SGConnect.GetLastFirmwareResult();
                DebugText = "Firmware Upload Finished with Result = " + (int)result + " : " + result.ToString();
                InstructionText = "Firmware Upload Finished! You will now be returned to the main scene...";
                uploadTo.CheckFirmwareVersion();
            }
            else if (currStatus == FWUploadStatus.ValidationTimedOut) {
                InstructionText = "Firmware was successfully uploaded, but re-initialization seems to be taking longer than expected. Please wait for your Glove to re-connect again, or re-start SenseCom to make sure.";
            }
            else if (currStatus == FWUploadStatus.ErrorOccured) {
                FirmwareCodes result = SGConnect.GetLastFirmwareResult();
                DebugText = "Firmware Upload encountered Error Code" + (int)result + " : " + result.ToString();
                InstructionText = "Firmware Upload encountered Error Code " + (int)result + " : " + result.ToString() + ". Please return to the main menu and try again later...";
            }
        }
    }


    /// <summary>
    /// Time.timeSinceLevelLoad at the moment the upload started.
    /// </summary>
    protected float uploadStartTime;
    /// <summary>
    /// The most recent time-left estimate in seconds; it stays 0 until the first estimate, and the
    /// debug text shows it between estimates.
    /// </summary>
    protected float lastTimeLestEstimate;
    protected void UpdateFWState(float dT) {
        if (currStatus == FWUploadStatus.AwaitConnection) {
            timer_currState += dT;

            if (timer_currState >= hwCheckInterval) {
                timer_currState = 0;
                // Upon hardware connection, go to upload scene
                SGDevice[] devs = DeviceList.GetDevices();
                // Takes the first connected device in list order; if none is connected, uploadTo
                // stays as it was and the poll repeats after another interval.
                for (int d = 0; d < devs.Length; d++) {
                    if (devs[d].IsConnected()) {
                        uploadTo = devs[d];
                        break;
                    }
                }

                // Skip to next scene
                if (uploadTo != null) {
                    GoToState(FWUploadStatus.StartFirmwareUpload);
                }
            }
        }
        else if (currStatus == FWUploadStatus.UploadInProgress) {
            timer_currState += dT;
            // Values from 0 to 99 are shown as progress, 100 or more means the transfer is
            // complete, and a negative value means no upload is running, so the last result
            // decides between Done and ErrorOccured.
            int progr = SGConnect.GetFirmwareProgress();

            if (progr > -1) {
                if (progr >= 100) {
                    GoToState(FWUploadStatus.FinalRestart);
                }
                else {
                    ProgressPercentage = progr;

                    if (timer_currState >= timeCheckInterval) {
                        timer_currState = 0;

                        // Cleared first so an old estimate disappears if the guards below skip a
                        // new one.
                        TimeLeftText = "";
                        float secondsPassed = (Time.timeSinceLevelLoad - uploadStartTime);
                        if (secondsPassed > 0.0001f) {

                            // E.g. 40% after 80 s gives 0.5% per second; with 60% left that is 120
                            // s, shown as "2min 0s"; the guards avoid dividing by zero right after
                            // the start or while progress is still 0.
                            float percentPerSecond = progr / secondsPassed;
                            float percentLeft = 100 - progr;
                            if (percentPerSecond > 0.0001f) {
                                float secondsLeft = percentLeft / percentPerSecond;
                                lastTimeLestEstimate = secondsLeft;
                                TimeLeftText = "Time left (estimation): " + ToTimeLeftString(secondsLeft);
                            }
                        }
                    }


                    string dbgString = "Uploading " + FilePathText + " to " + uploadTo.GetDeviceID() + "\n: " + progr.ToString();
                    if (lastTimeLestEstimate > 0) {
                        dbgString += "\nEstimated time left: " + (Mathf.RoundToInt(lastTimeLestEstimate)).ToString() + " seconds";
                    }
                    DebugText = dbgString;

                    InstructionText = "Firmware update in progress. Please don't turn off the device or close this program until the process is completed...";
                }
            }
            else {
                FirmwareCodes result = SGConnect.GetLastFirmwareResult();
                // FINISHED leads to Done; any other result leads to ErrorOccured.
                GoToState(result == FirmwareCodes.FINISHED ? FWUploadStatus.Done : FWUploadStatus.ErrorOccured);
            }
        }
        else if (currStatus == FWUploadStatus.FinalRestart) {
            timer_currState += dT;

            // Reaching Done resets the timer to 0, so the timeout check below cannot also fire in
            // that frame.
            if (SGConnect.GetFirmwareProgress() < 0) {
                GoToState(FWUploadStatus.Done);
            }

            // After validationTimeout seconds (35) without the progress turning negative.
            if (timer_currState >= validationTimeout) {
                GoToState(FWUploadStatus.ValidationTimedOut);
            }
        }
        else if (currStatus == FWUploadStatus.ValidationTimedOut) {
            // Validation timed out, but let's still hope we're good...
            if (SGConnect.GetFirmwareProgress() < 0) {
                // Keeps polling with no time limit, so a late finish still reaches Done and
                // returns to the main menu.
                GoToState(FWUploadStatus.Done);
            }
        }
        else if (currStatus == FWUploadStatus.Done) {
            timer_currState += dT;

            // After returnToBaseAfter seconds (2.5) in Done.
            if (timer_currState >= returnToBaseAfter) {
                // Go To Base Scene
                BackToBaseScene();
            }
        }
    }

    /// <summary>
    /// E.g. 3725 gives 1 hour and floor(125/60) = 2 minutes, so "1h 2min"; 125.6 gives "2min 6s";
    /// 59.6 is below 60 yet rounds to "60 seconds".
    /// </summary>
    public static string ToTimeLeftString(float secondsLeft) {
        if (secondsLeft >= 3600.0f) {
            int hours = Mathf.FloorToInt(secondsLeft / 3600);
            int minutes = Mathf.FloorToInt((secondsLeft-hours*3600)/60);

            return hours.ToString() + "h " + minutes.ToString() + "min";
        }
        else if (secondsLeft >= 60.0f) {
            int min = Mathf.FloorToInt(secondsLeft / 60);
            float rem = secondsLeft - min * 60;

            return min.ToString() + "min " + Mathf.RoundToInt(rem).ToString() + "s";
        }
        return Mathf.RoundToInt(secondsLeft).ToString() + " seconds";
    }

    public void TestUpload() {
        Debug.Log("Testing Firmware Upload!");
        // Entering UploadInProgress reads the file path and starts the upload; pressing again
        // while already in that state does nothing.
        GoToState(FWUploadStatus.UploadInProgress);
    }


    private void OnEnable() {
        // Added on enable and removed on disable, so re-enabling the component does not register
        // the listener twice.
        uploadButton.onClick.AddListener(TestUpload);
    }

    private void OnDisable() {
        uploadButton.onClick.RemoveListener(TestUpload);
    }

    // Use this for initialization
    void Start()
    {
        // Cleared before the first GoToState, so StartFirmwareUpload's debug text shows an empty
        // file name.
        FilePathText = "";

        // With no device yet, the scene polls for one; otherwise it goes straight to asking for
        // the file path.
        if (uploadTo == null) {
            GoToState(FWUploadStatus.AwaitConnection);
        }
        else {
            GoToState(FWUploadStatus.StartFirmwareUpload);
        }
    }

    // Update is called once per frame
    void Update() { 
        // The frame time drives every state timer.
        UpdateFWState(Time.deltaTime);
    }
}
