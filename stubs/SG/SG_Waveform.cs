// Stand-in for the maker's Unity plugin: waveform assets for the gloves' vibration motors.
using UnityEngine;

namespace SG
{
    /// <summary> A simple vibration for the DK1 (ZenroZa): one amplitude for some time. </summary>
    public class SG_Waveform : ScriptableObject
    {
        public VibrationLocation intendedLocation = VibrationLocation.Index_Tip;
        /// <summary> Vibration strength, 0 .. 1. </summary>
        public float amplitude = 1f;
        public float duration_s = 0.2f;
    }

    /// <summary> A waveform for a Nova / Nova 2 vibration motor. </summary>
    public class SG_CustomWaveform : ScriptableObject
    {
        public VibrationLocation intendedMotor = VibrationLocation.WholeHand;
        /// <summary> Vibration strength, 0 .. 1. </summary>
        public float amplitude = 1f;
        public float duration_s = 0.2f;
        /// <summary> Vibration frequency in Hz. </summary>
        public float frequency = 80f;

        /// <summary> How long this waveform plays, in seconds. </summary>
        public float Duration
        {
            get { return duration_s; }
        }
    }
}
