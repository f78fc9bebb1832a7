// Stand-in for the maker's Unity plugin: a component linked to a connected haptic glove (DK1, Nova or Nova 2) of its hand.
using System.Collections;
using SG.Util;
using SGCore;
using SGCore.Haptics;
using SGCore.Nova;
using UnityEngine;

namespace SG
{
    public class SG_HapticGlove : MonoBehaviour
    {
        /// <summary> The hand of the glove to link to. </summary>
        public HandSide connectsTo = HandSide.AnyHand;
        /// <summary> The kind of glove to link to; UNKNOWN links to any kind. </summary>
        public SGCore.DeviceType connectsToType = SGCore.DeviceType.UNKNOWN;

        /// <summary> Fires when a glove is linked and connected, also after a reconnect. </summary>
        public SGEvent DeviceConnected = new SGEvent();

        protected HapticGlove linkedGlove = null;
        protected bool wasConnected = false;

        public bool IsConnected()
        {
            CheckForDevices();
            return wasConnected;
        }

        /// <summary> Links to the first connected glove of our hand and kind when we have none (or ours disconnected). </summary>
        public void CheckForDevices()
        {
            if (linkedGlove == null || !linkedGlove.IsConnected())
            {
                foreach (HapticGlove glove in HapticGlove.GetHapticGloves(true))
                {
                    if (Matches(glove))
                    {
                        linkedGlove = glove;
                        break;
                    }
                }
            }
            bool connected = linkedGlove != null && linkedGlove.IsConnected();
            bool justConnected = connected && !wasConnected;
            wasConnected = connected;
            if (justConnected)
            {
                Debug.Log(this.name + " linked to " + linkedGlove.GetDeviceID());
                DeviceConnected.Invoke();
            }
        }

        protected bool Matches(HapticGlove glove)
        {
            bool sideOk = connectsTo == HandSide.AnyHand || glove.IsRight() == (connectsTo == HandSide.RightHand);
            return sideOk && (connectsToType == SGCore.DeviceType.UNKNOWN || glove.GetDeviceType() == connectsToType);
        }

        /// <summary> Vibrates a location of the hand at an amplitude (0..1) for duration_s seconds. </summary>
        public bool SendLegacyWaveform(SG_Waveform waveform, float amplitude, float duration_s, VibrationLocation location)
        {
            return Vibrate(amplitude, duration_s, 80f, location);
        }

        /// <summary> Plays a custom waveform on the motor at a location of the hand. </summary>
        public bool SendCustomWaveform(SG_CustomWaveform waveform, VibrationLocation location)
        {
            return waveform != null && Vibrate(waveform.amplitude, waveform.Duration, waveform.frequency, location);
        }

        /// <summary> Sends a vibration to the linked glove: a waveform on a Nova motor, a finger vibration level on a DK1. False if there is no such motor. </summary>
        protected bool Vibrate(float amplitude, float duration_s, float frequency, VibrationLocation location)
        {
            if (!IsConnected())
            {
                return false;
            }
            CustomWaveform wave = new CustomWaveform(amplitude, duration_s, frequency);
            if (linkedGlove is Nova2Glove)
            {
                switch (location)
                {
                    case VibrationLocation.Thumb_Tip: return ((Nova2Glove)linkedGlove).SendCustomWaveform(wave, Nova2Glove.Nova2_VibroMotors.Thumb);
                    case VibrationLocation.Index_Tip: return ((Nova2Glove)linkedGlove).SendCustomWaveform(wave, Nova2Glove.Nova2_VibroMotors.Index);
                    case VibrationLocation.Palm_IndexSide:
                    case VibrationLocation.Palm_PinkySide: return ((Nova2Glove)linkedGlove).SendCustomWaveform(wave, Nova2Glove.Nova2_VibroMotors.PalmCenter);
                    case VibrationLocation.WholeHand: return ((Nova2Glove)linkedGlove).SendCustomWaveform(wave, Nova2Glove.Nova2_VibroMotors.Wrist);
                }
            }
            else if (linkedGlove is NovaGlove)
            {
                switch (location)
                {
                    case VibrationLocation.Thumb_Tip: return ((NovaGlove)linkedGlove).SendCustomWaveform(wave, NovaGlove.Nova_VibroMotors.Thumb);
                    case VibrationLocation.Index_Tip: return ((NovaGlove)linkedGlove).SendCustomWaveform(wave, NovaGlove.Nova_VibroMotors.Index);
                    case VibrationLocation.Palm_IndexSide:
                    case VibrationLocation.Palm_PinkySide:
                    case VibrationLocation.WholeHand: return ((NovaGlove)linkedGlove).SendCustomWaveform(wave, NovaGlove.Nova_VibroMotors.Wrist);
                }
            }
            else if (linkedGlove is SGCore.SG.ZenroZa && location >= VibrationLocation.Thumb_Tip && location <= VibrationLocation.Pinky_Tip)
            {
                Finger finger = (Finger)(location - VibrationLocation.Thumb_Tip);
                SG_HapticTimer.Run(VibrateFinger((SGCore.SG.ZenroZa)linkedGlove, finger, amplitude, duration_s));
                return true;
            }
            return false;
        }

        /// <summary> A DK1 has no waveforms: we set the finger's vibration level, and reset it after the duration. </summary>
        protected static IEnumerator VibrateFinger(SGCore.SG.ZenroZa glove, Finger finger, float amplitude, float duration_s)
        {
            glove.QueueVibroLevel(finger, amplitude);
            glove.SendHaptics();
            yield return new WaitForSeconds(duration_s);
            glove.QueueVibroLevel(finger, 0);
            glove.SendHaptics();
        }

        protected virtual void Update()
        {
            CheckForDevices();
        }
    }

    /// <summary> Runs timed haptics on an object that stays active across scenes, so they also end when the glove's object is inactive or gone. </summary>
    internal class SG_HapticTimer : MonoBehaviour
    {
        private static SG_HapticTimer instance;

        public static void Run(IEnumerator routine)
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("SG_HapticTimer");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<SG_HapticTimer>();
            }
            instance.StartCoroutine(routine);
        }
    }
}
