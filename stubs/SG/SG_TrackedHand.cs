// Stand-in for the maker's Unity plugin: a hand in the scene, with its model and the glove that drives it.
using UnityEngine;

namespace SG
{
    public class SG_TrackedHand : MonoBehaviour
    {
        /// <summary> The hand this is. Its glove links to a glove of this hand. </summary>
        public HandSide handSide = HandSide.RightHand;
        /// <summary> The glove of this hand. Set its connectsToType to link only to one kind of glove. </summary>
        public SG_HapticGlove gloveHardware;
        /// <summary> The visible hand model. </summary>
        public Transform handModel;

        /// <summary> Shows or hides the hand model. </summary>
        public bool HandModelEnabled
        {
            get { return handModel != null && handModel.gameObject.activeSelf; }
            set { if (handModel != null) { handModel.gameObject.SetActive(value); } }
        }

        /// <summary> Plays a custom waveform on the motor at a location of this hand's glove. </summary>
        public bool SendCustomWaveform(SG_CustomWaveform waveform, VibrationLocation location)
        {
            return gloveHardware != null && gloveHardware.SendCustomWaveform(waveform, location);
        }

        void Awake()
        {
            if (gloveHardware == null)
            {
                gloveHardware = gameObject.AddComponent<SG_HapticGlove>();
            }
            gloveHardware.connectsTo = handSide;
        }
    }
}
