// Stand-in for the maker's Unity plugin: the calibration sequence of the Nova / Nova 2 gloves, storing each hand's calibration profile.
using System.Collections;
using System.Collections.Generic;
using SGCore;
using SGCore.Nova;
using SGCore.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SG
{
    public class SG_CalibrationVoid : MonoBehaviour
    {
        /// <summary> Tells the user which pose to make. </summary>
        public Text instructionText;
        /// <summary> The poses the user makes in turn; the sensors' range is gathered while they do. </summary>
        public string[] poses = new string[] { "Open your hand and stretch your fingers", "Make a fist" };
        /// <summary> How long each pose is held, in seconds. </summary>
        public float poseTime = 3f;

        /// <summary> Fires once the profiles of all calibrated hands are stored. </summary>
        public UnityEvent CalibrationCompleted = new UnityEvent();

        /// <summary> Status line per hand: left, right. </summary>
        protected string[] handStatus = new string[2];

        public string InstructionText
        {
            get { return instructionText != null ? instructionText.text : ""; }
            set { if (instructionText != null) { instructionText.text = value; } }
        }

        /// <summary> The first connected Nova or Nova 2 of each hand. </summary>
        protected static List<HapticGlove> GetGlovesToCalibrate()
        {
            HapticGlove[] found = new HapticGlove[2];
            foreach (HapticGlove glove in HapticGlove.GetHapticGloves(true))
            {
                int hand = glove.IsRight() ? 1 : 0;
                if ((glove is NovaGlove || glove is Nova2Glove) && found[hand] == null)
                {
                    found[hand] = glove;
                }
            }
            List<HapticGlove> res = new List<HapticGlove>();
            foreach (HapticGlove glove in found)
            {
                if (glove != null)
                {
                    res.Add(glove);
                }
            }
            return res;
        }

        protected IEnumerator Calibrate()
        {
            List<HapticGlove> gloves = GetGlovesToCalibrate();
            if (gloves.Count == 0)
            {
                InstructionText = "Connect a Nova or Nova 2 glove to calibrate it.";
                yield return new WaitUntil(() => GetGlovesToCalibrate().Count > 0);
                gloves = GetGlovesToCalibrate();
            }
            List<Coroutine> routines = new List<Coroutine>();
            foreach (HapticGlove glove in gloves)
            {
                routines.Add(StartCoroutine(CalibrateHand(glove)));
            }
            foreach (Coroutine routine in routines)
            {
                yield return routine;
            }
            Debug.Log("Calibration completed");
            CalibrationCompleted.Invoke();
        }

        /// <summary> Takes a glove through the poses, gathering each sensor's min/max, then stores them as its hand's profile. </summary>
        protected IEnumerator CalibrateHand(HapticGlove glove)
        {
            int hand = glove.IsRight() ? 1 : 0;
            string handName = glove.IsRight() ? "Right hand" : "Left hand";
            glove.ResetCalibration();
            SensorNormalization normalizer = glove.GetSensorNormalizer();
            foreach (string pose in poses)
            {
                for (float t = 0; t < poseTime; t += Time.deltaTime)
                {
                    SetStatus(hand, handName + ": " + pose + " (" + Mathf.CeilToInt(poseTime - t) + ")");
                    float[] values;
                    if (glove.GetNormalizedSensorValues(out values))
                    {
                        normalizer.UpdateNormalization(values);
                    }
                    yield return null;
                }
            }
            bool stored = OnDiskCalibration.StoreProfile(new OnDiskCalibration(glove.GetDeviceType(), glove.IsRight(), normalizer.Serialize()));
            SetStatus(hand, handName + (stored ? ": calibrated." : ": could not store the calibration."));
            Debug.Log((stored ? "Stored the calibration of " : "Could not store the calibration of ") + glove.GetDeviceID());
        }

        protected void SetStatus(int hand, string status)
        {
            handStatus[hand] = status;
            string text = "";
            foreach (string line in handStatus)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    text += (text.Length > 0 ? "\n" : "") + line;
                }
            }
            InstructionText = text;
        }

        void Start()
        {
            StartCoroutine(Calibrate());
        }
    }
}
