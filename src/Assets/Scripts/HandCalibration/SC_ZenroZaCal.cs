/*
 * Links connected ZenroZa gloves to the left and right tracked hands, walks each linked glove
 * through a fixed sequence of calibration poses, and applies the collected poses to the gloves.
 * Update drives the work through CalStage. In Initialize it waits until at least one glove is
 * linked. In CalibrateActive it feeds frame time to each SingleGloveCalibration. Done stops all
 * work. Each SingleGloveCalibration holds one CalibrationPose per SGCalPoses entry and moves on
 * only after the current one has captured a glove pose, and gloves keep being linked during
 * CalibrateActive so a late glove still joins.
 */
using SG;
using SGCore;
using SGCore.Calibration;
using SGCore.Kinematics;
using SGCore.SG;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SC_ZenroZaCal : MonoBehaviour
{
    //A script that handles hand calibration;
    [Header("Calibration Components")]
    public SG_TrackedHand leftHand;
    public SG_TrackedHand rightHand;

    /// <summary>
    /// Moves Initialize, then CalibrateActive, then Done; within this class only ResetCalibration
    /// sets it back to Initialize.
    /// </summary>
    protected CalStage calibrationStage = CalStage.Initialize;
    /// <summary>
    /// Null until CheckLinkGlove finds a connected glove of matching handedness; a null calibrator
    /// means that hand takes no part in the calibration.
    /// </summary>
    protected SingleGloveCalibration leftCalibration;
    protected SingleGloveCalibration rightCalibration;

    [Header("UI Components")]
    public Text instructionText;
    public Text leftHandInstr;
    public Text rightHandInstr;

    public int CalibrationStage
    {
        // Casts the enum, so callers see 0 for Initialize, 1 for CalibrateActive and 2 for Done.
        get { return (int)calibrationStage; }
    }

    public void SetHandModel(SG_TrackedHand hand, bool visible)
    {
        // A missing hand or a missing model makes this do nothing.
        if (hand != null && hand.handModel != null)
            hand.handModel.gameObject.SetActive(visible);
    }

    public void ResetCalibration()
    {
        this.calibrationStage = CalStage.Initialize;
        // The next Update relinks through CheckLinkGlove, which builds new SingleGloveCalibration
        // objects, so every pose starts uncollected; the UI texts are left as they are.
        leftCalibration = null; //link the gloves again, with fresh poses
        rightCalibration = null;
    }

    /// <summary> Check if the hand is linked. </summary>
    protected void CheckLinkGlove(SG_TrackedHand hand, ref SingleGloveCalibration calibrator)
    {
        // The ref parameter lets one method fill either leftCalibration or rightCalibration; a
        // non-null value means that hand is already linked, so the per-frame call returns at once
        // after the first link.
        if (hand == null || calibrator != null)
            return; //no hand to link, or already linked.

        // Handedness comes from reference equality with rightHand, so any other hand, leftHand
        // included, looks for a left glove.
        bool rightHanded = (hand == rightHand);
        ZenroZa[] gloves = DeviceList.GetDevices<ZenroZa>();
        for (int i = 0; i < gloves.Length; ++i)
        {
            // The first connected glove of the matching side is taken; any others are ignored.
            if (gloves[i].IsConnected() && gloves[i].IsRight() == rightHanded)
            {
                calibrator = new SingleGloveCalibration(gloves[i]);
                SetHandModel(hand, true);
                Debug.Log("Linked " + gloves[i].GetDeviceID() + " to the " + (rightHanded ? "right" : "left") + " hand.");
                return;
            }
        }
    }

    /// <summary> Once every linked glove has all its poses, apply them to the gloves and end the calibration. </summary>
    protected void FinishCalibration()
    {
        // Both sides must be finished or absent. Update calls this as soon as the right side is
        // done or absent, so this check is what holds off while the left hand is still collecting.
        if ((leftCalibration != null && !leftCalibration.CalibrationFinished()) || (rightCalibration != null && !rightCalibration.CalibrationFinished()))
            return; //wait for the other hand.

        // The non-short-circuit & makes sure the right glove is still applied when the left one
        // fails, and the result is true only if both succeed; left false and right true gives
        // false, with both hand texts updated.
        bool applied = ApplyCalibration(leftCalibration, leftHandInstr) & ApplyCalibration(rightCalibration, rightHandInstr);
        instructionText.text = applied ? "Calibration complete!" : "Could not apply the calibration. Please try again.";
        // Set whatever the outcome, so a failed application is not retried; ResetCalibration is
        // needed to start over.
        calibrationStage = CalStage.Done;
    }

    /// <summary> Apply the poses a glove has collected to that glove. </summary>
    protected bool ApplyCalibration(SingleGloveCalibration calibrator, Text handInstr)
    {
        // A hand with no linked glove counts as success, so a one-handed calibration can still
        // report complete.
        if (calibrator == null)
            return true;
        // GetPoses hands over one slot per pose in SGCalPoses order.
        bool applied = calibrator.zenroZa.ApplyCalibration(calibrator.GetPoses());
        handInstr.text = applied ? "Calibrated!" : "Calibration failed.";
        Debug.Log((applied ? "Applied calibration to " : "Could not apply calibration to ") + calibrator.zenroZa.GetDeviceID());
        return applied;
    }

    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        if (calibrationStage != CalStage.Done)
        { //If we haven't linked a glove before
            // Both hands are checked on every frame until Done, so a glove that connects after
            // calibration started is linked too.
            CheckLinkGlove(leftHand, ref leftCalibration);
            CheckLinkGlove(rightHand, ref rightCalibration);
            if (calibrationStage == CalStage.Initialize)
            {//If we found at least one.
                if (leftCalibration != null || rightCalibration != null)
                { //We found at least one glove; Start the calibration process for those gloves
                    calibrationStage = CalStage.CalibrateActive;
                    instructionText.text = "";
                    Debug.Log("Found at least one glove; lets get started.");
                }
            }
            else if (calibrationStage == CalStage.CalibrateActive)
            {
                // Each linked hand advances on its own, and its status text shows the current
                // pose's progress.
                if (leftCalibration != null)
                {
                    leftCalibration.UpdateCalibration(Time.deltaTime);
                    leftHandInstr.text = leftCalibration.GetStatus();
                }

                if (rightCalibration != null)
                {
                    rightCalibration.UpdateCalibration(Time.deltaTime);
                    rightHandInstr.text = rightCalibration.GetStatus();
                }

                // Only the right side is tested here; FinishCalibration checks the left side
                // itself.
                if (rightCalibration == null || rightCalibration.CalibrationFinished())
                {
                    FinishCalibration();
                }
            }
        }
    }

    /// <summary>
    /// The order sets both the index in SingleGloveCalibration.poses and the order in which poses
    /// are collected, ThumbsUp first and ThumbRing last; All is not a pose, and its value 6 is the
    /// pose count.
    /// </summary>
    public enum SGCalPoses
    {
        ThumbsUp,
        HandOpen,
        HandClose,
        ThumbIndex,
        ThumbMiddle,
        ThumbRing,
        All
    }

    protected enum CalStage
    {
        Initialize, CalibrateActive, Done
    }

    //calibrationPose: the pose, with an additional list that tells Zenroza wheter or not to use additional finger information

    protected class CalibrationPose
    {
        /// <summary>
        /// π/60 radians is 3 degrees.
        /// </summary>
        public static float thresholdOffset = (float)Math.PI / 60f; //3 degrees over constraint before we raise an indicator;

        /// <summary>
        /// Seconds a finger's angle must stay within maxDeviation (π/72 rad, 2.5 degrees) for its
        /// SG_StabilityChecker to read steady.
        /// </summary>
        protected static float stableTime = 0.10f;
        protected static float maxDeviation = (float)Math.PI / 72f;

        /// <summary>
        /// Seconds of continuous stability after which LowerStandards turns on; zero or negative
        /// disables it, since every check tests for a value above 0.
        /// </summary>
        protected float stableOverrideTime = -1f;
        protected float overrideTimer = 0f;
        /// <summary>
        /// Widens each range bound by π/36 rad (5 degrees) while LowerStandards is on.
        /// </summary>
        protected static float easierValues = (float)Math.PI / 36f;

        protected static float easierPinch = 5;

        /// <summary>
        /// Seconds the pose must hold before it is captured; while LowerStandards is on, failed
        /// frames stop resetting the timer, so the time can add up over interruptions.
        /// </summary>
        public float poseTime;
        protected float _poseTimer;

        public bool RequiresPinch
        {
            get
            {
                // Only the pinch constructor sets pinchTo; a pinchTo of 0 reads as no pinch.
                return pinchTo != 0;
            }
        }

        public bool RequiresRange
        {
            get { return minTotalAngles != null || maxTotalAngles != null; }
        }

        public SG_GlovePose finalPose;
        /// <summary>
        /// Per finger: -1 below the minimum, 1 above the maximum, 0 inside; CheckRange writes it
        /// for relevant fingers only and CurrentResults shows it.
        /// </summary>
        public int[] fingerInRange = new int[5];
        public bool[] relevantFingers;

        public bool stableRequired;
        public float[] minTotalAngles;
        public float[] maxTotalAngles;
        public float pinchDistance = 1000;
        public Finger pinchTo = 0;

        public bool isStable;
        /// <summary>
        /// One slot per finger, null where the finger is not relevant.
        /// </summary>
        protected SG_StabilityChecker[] flexionStabilities = new SG_StabilityChecker[5];
        public float lastPinchDist = 1000;
        public bool PoseReady()
        {
            return (finalPose != null);
        }

        public void ResetTimer() { this._poseTimer = 0; }

        public bool LowerStandards
        {
            // True only while overrideTimer has reached stableOverrideTime; any unstable frame
            // drops overrideTimer to 0 and turns it off again.
            get { return (stableOverrideTime > 0) && (overrideTimer >= stableOverrideTime); }
        }

        public float GetTimeRatio()
        {
            // Holding 0.5 s of a 1 s pose gives 0.5; a zero poseTime gives 1 once captured and 0
            // before, without dividing.
            if (poseTime != 0)
                return _poseTimer / poseTime;
            return (PoseReady()) ? 1 : 0;
        }

        public string CurrentResults()
        {
            // Built piece by piece: collecting progress or "Collected", then the stability,
            // override, range and pinch parts that apply to this pose.
            string output = ((finalPose == null) ? "Collecting (" + Math.Round(_poseTimer, 2) + "/" + Math.Round(poseTime, 2) + "): " : "Collected: ");

            if (stableRequired)
            {
                output += "Stable: " + ((isStable) ? "Yes [" : "No [");
                // The separators assume five stabilizers, one per finger; a 1 means that finger's
                // checker is steady, and a null checker shows as 0.
                for (int i = 0; i < flexionStabilities.Length; ++i)
                    output += ((flexionStabilities[i] != null && flexionStabilities[i].IsSteady) ? "1" : "0") + ((i < 4) ? ", " : "] ");
            }

            if (stableOverrideTime > 0)
                output += "Override: " + Math.Round(overrideTimer, 2) + "/" + Math.Round(stableOverrideTime, 2) + "): ";

            if (RequiresRange)
            {
                output += "Range: [";
                for (int i = 0; i < fingerInRange.Length; ++i)
                    output += fingerInRange[i] + ((i < 4) ? ", " : "] ");
            }

            if (RequiresPinch)
                output += "Pinch: " + Math.Round(lastPinchDist) + " / " + pinchDistance + " -> " + ((lastPinchDist <= pinchDistance) ? "Pinching" : "Not Pinching");

            return output;
        }

        protected static SG_StabilityChecker[] GenerateStabilizers(bool[] fingers)
        {
            // One SG_StabilityChecker per relevant finger, all with the shared maxDeviation and
            // stableTime; irrelevant fingers get null, which CheckStability skips.
            SG_StabilityChecker[] stabilities = new SG_StabilityChecker[fingers.Length];
            for (int i = 0; i < fingers.Length; ++i)
                stabilities[i] = (fingers[i]) ? new SG_StabilityChecker(maxDeviation, stableTime) : null;
            return stabilities;
        }

        protected bool[] CheckFingers(bool[] fingers)
        {
            // Always returns five entries, thumb first, and missing entries or a null input become
            // false; {true, true} becomes {true, true, false, false, false}.
            if (fingers == null)
                return new bool[5];

            bool[] output = new bool[5];
            for (int i = 0; i < 5; ++i)
                output[i] = (fingers.Length > i) ? fingers[i] : false;

            return output;
        }

        public CalibrationPose(bool[] fingers, float pTime, float[] minAngles = null, float[] maxAngles = null, bool mustBeStable = true, float giveUpAfter = -1)
        {
            // Range-based pose: fingers marks which fingers are checked, minAngles and maxAngles
            // give per-finger limits in radians, and giveUpAfter becomes stableOverrideTime.
            this.relevantFingers = CheckFingers(fingers);
            this.poseTime = pTime;
            this.minTotalAngles = minAngles;
            this.maxTotalAngles = maxAngles;
            this.stableRequired = mustBeStable;
            this.flexionStabilities = GenerateStabilizers(relevantFingers);
            stableOverrideTime = giveUpAfter;
        }

        public CalibrationPose(float pTime, Finger pinchFinger, float pinchDist, bool mustBeStable = true, float giveUpAfter = -1)
        {
            this.poseTime = pTime;
            pinchTo = pinchFinger;
            pinchDistance = pinchDist;
            this.stableRequired = mustBeStable;
            // The thumb and the pinch finger are tracked for stability; the thumb is slot 0,
            // matching JointPositions[0] in CheckPinch.
            this.relevantFingers = new bool[] { true, false, false, false, false };
            relevantFingers[(int)pinchFinger] = true;
            this.flexionStabilities = GenerateStabilizers(relevantFingers);
            stableOverrideTime = giveUpAfter;
        }

        public bool CheckRange(Vect3D[] totalAngles)
        {
            bool withinRange = true;
            // With no limits at all, every pose is in range; a missing per-finger limit defaults
            // to -10 or 10 radians, wider than a full turn (2π ≈ 6.28).
            if (minTotalAngles != null || maxTotalAngles != null)
            {
                // Expects at most five entries in totalAngles, since relevantFingers and
                // fingerInRange have five.
                for (int i = 0; i < totalAngles.Length; ++i)
                {
                    if (relevantFingers[i])
                    {
                        float min = (minTotalAngles != null && minTotalAngles.Length > i) ? minTotalAngles[i] : -10f;
                        float max = (maxTotalAngles != null && maxTotalAngles.Length > i) ? maxTotalAngles[i] : 10f;

                        min = (LowerStandards) ? min - easierValues : min;
                        max = (LowerStandards) ? max + easierValues : max;

                        // Only the y component is compared, the same value the stability checkers
                        // get. For HandOpen the index limits are ±0.349 rad, and LowerStandards
                        // widens them to ±0.436 rad, so an index at 0.4 rad reads 1 normally and 0
                        // with lowered standards.
                        if (totalAngles[i].y < min)
                        {
                            fingerInRange[i] = -1;
                            withinRange = false;
                        }
                        else if (totalAngles[i].y > max)
                        {
                            fingerInRange[i] = 1;
                            withinRange = false;
                        }
                        else
                            fingerInRange[i] = 0;

                    }

                }
            }
            return withinRange;
        }

        public bool CheckStability(Vect3D[] totalAngles, float dT)
        {
            bool allStable = true;
            // There is no early exit, so every tracked finger's checker gets this frame's sample
            // even when another finger is already unsteady.
            for (int i = 0; i < totalAngles.Length; ++i)
            {
                if (flexionStabilities[i] != null)
                {
                    flexionStabilities[i].CheckStability(totalAngles[i].y, dT);
                    if (!flexionStabilities[i].IsSteady)
                        allStable = false;
                }
            }

            return allStable;
        }

        public bool CheckPinch(SG_GlovePose glovePose)
        {
            if (RequiresPinch)
            {
                int pinchFinger = (int)pinchTo;
                // Measures between the last joint of the pinch finger and the last joint of the
                // thumb; if either list is empty, or no pinch is required, the check passes.
                if (glovePose.JointPositions[0].Length > 0 && glovePose.JointPositions[pinchFinger].Length > 0)
                {
                    // A gap of 30 against ThumbIndex's limit of 35 counts as pinching, and a gap
                    // of 40 does not.
                    lastPinchDist = (glovePose.JointPositions[pinchFinger][glovePose.JointPositions[pinchFinger].Length - 1] - glovePose.JointPositions[0][glovePose.JointPositions[0].Length - 1]).Magnitude();
                    return (lastPinchDist <= pinchDistance); //You need to exceed it
                }
            }
            return true;
        }

        public void CheckForPose(SG_GlovePose glovePose, float dT)
        {
            // Once captured, the pose stays fixed, and later frames cannot replace finalPose.
            if (PoseReady())
                return;//We're already done.

            //1. Convert from axis to Angles.
            Vect3D[] totalAngles = glovePose.TotalGloveAngles; //Saves time

            //2. Check Stability
            isStable = CheckStability(totalAngles, dT);
            // The override clock runs only while stable, stops adding once it reaches
            // stableOverrideTime, and restarts from 0 on any unstable frame.
            if (stableOverrideTime > 0)
            { //2.1 Check if we don't need to be stable any more
                if (isStable)
                { //count this duration
                    if (overrideTimer < stableOverrideTime)
                        overrideTimer += dT;
                }
                else
                    overrideTimer = 0;

            }
            //3: Check Range
            bool withinRange = CheckRange(totalAngles);
            //4. Check Pinch
            bool pinching = CheckPinch(glovePose);

            //5. Check if we have the correct pose, or if it's true enough
            if (withinRange && isStable && pinching)
            {//Pose is True; start checking timer.
                _poseTimer += dT;
                if (_poseTimer >= poseTime)
                {//We did it!
                    // Keeps the glove pose of the frame in which the hold time was reached.
                    finalPose = glovePose;//Whoop Whoop!s
                }
            }
            else
            {
                // Reached only while stable, because an unstable frame has already zeroed
                // overrideTimer. Lowered standards therefore let a stable pose that misses range
                // or pinch keep its progress instead of restarting, and the message is logged on
                // each such frame.
                if (LowerStandards)
                {
                    Debug.Log("You're stable for some time... Lowering the standards and trying again");
                    return;
                }
                ResetTimer();
            }
        }
    }


    protected class SingleGloveCalibration
    {
        /// <summary> The glove we're calibrating; </summary>
        public ZenroZa zenroZa;
        /// <summary> An array of calibration poses; </summary>
        public CalibrationPose[] poses = new CalibrationPose[0];

        public int currentPose;

        public SingleGloveCalibration(ZenroZa device)
        {
            this.zenroZa = device;
            ResetCalibration();
        }

        public void ResetCalibration()
        {
            currentPose = 0;
            // Sized by SGCalPoses.All, one slot per pose, and indexed by enum value rather than by
            // the order of the assignments below.
            poses = new CalibrationPose[(int)SGCalPoses.All];

            // All limits are in radians; ±20 degrees is about ±0.349.
            float flexMin = -20f * (float)Math.PI / 180f;
            float flexMax = 20f * (float)Math.PI / 180f;

            // π radians (180 degrees) is the minimum total angle used below for curled fingers.
            float restAng = (float)Math.PI;
            float tol = 5f * (float)Math.PI / 180f;

            float thumbsUp = 135f * (float)Math.PI / 180f;

            // HandOpen needs the four fingers within ±20 degrees and ignores the thumb. Every pose
            // here holds for 1 s, must be stable, and lowers standards after 2.5 s of stability.
            poses[((int)SGCalPoses.HandOpen)] = new CalibrationPose(new bool[] { false, true, true, true, true }, 1f, new float[] { -10f, flexMin, flexMin, flexMin, flexMin }, new float[] { 10f, flexMax, flexMax, flexMax, flexMax }, true, 2.5f);
            // HandClose needs the thumb at 135 degrees (2.356 rad) or more and the fingers at 180
            // degrees or more, with no upper limit.
            poses[((int)SGCalPoses.HandClose)] = new CalibrationPose(new bool[] { true, true, true, true, true }, 1f, new float[] { thumbsUp, restAng, restAng, restAng, restAng }, null, true, 2.5f);
            // ThumbsUp needs the thumb at no more than 5 degrees while the fingers stay curled
            // past 180 degrees.
            poses[((int)SGCalPoses.ThumbsUp)] = new CalibrationPose(new bool[] { true, true, true, true, true }, 1f, new float[] { -10, restAng, restAng, restAng, restAng }, new float[] { tol, 10f, 10f, 10f, 10f }, true, 2.5f);

            // Pinch poses need the last thumb joint within 35 of the chosen finger's last joint
            // (37.5 for the ring finger), in the units of the glove's joint positions.
            poses[((int)SGCalPoses.ThumbIndex)] = new CalibrationPose(1, Finger.Index, 35, true, 2.5f);
            poses[((int)SGCalPoses.ThumbMiddle)] = new CalibrationPose(1, Finger.Middle, 35, true, 2.5f);
            poses[((int)SGCalPoses.ThumbRing)] = new CalibrationPose(1, Finger.Ring, 37.5f, true, 2.5f);
        }
        public SG_GlovePose[] GetPoses()
        {
            SG_GlovePose[] poseDB = new SG_GlovePose[poses.Length];

            for (int i = 0; i < poses.Length; ++i)
                poseDB[i] = (poses[i] != null) ? poses[i].finalPose : null;
            return poseDB;
        }

        public void UpdateCalibration(float dT)
        {

            // Once currentPose passes the end, nothing more happens.
            if (currentPose < poses.Length)
            { //If I do have calibration poses; SHOULD BE TRUE!

                // A null slot is skipped with an error so the sequence can still finish.
                if (poses[currentPose] == null)
                {
                    Debug.LogError("Found a pose that is NULL, skipping...");
                    ++currentPose;
                    return;
                }

                if (zenroZa.IsConnected())
                {//We're on a zenroZa
                    SG_GlovePose glovePose;
                    // A frame in which no pose can be read neither advances nor resets the current
                    // pose.
                    if (zenroZa.GetGlovePose(out glovePose))
                    {//We successfully read our Pose

                        poses[currentPose].CheckForPose(glovePose, dT);

                        if (poses[currentPose].PoseReady())
                        {
                            Debug.Log("Found a pose for " + ((SGCalPoses)currentPose).ToString());
                            // At most one pose is completed per frame, and the next pose starts
                            // checking on the following frame.
                            ++currentPose; //On to the next one.
                        }
                    }
                }
                else
                    poses[currentPose].ResetTimer();
            }
        }

        public string GetStatus()
        {
            if (CalibrationFinished())
                return "Finished!";

            // CalibrationFinished is checked first, so currentPose is within the array here.
            return poses[currentPose].CurrentResults();
        }

        public bool CalibrationFinished()
        {
            return currentPose >= poses.Length;
        }

    }






}
