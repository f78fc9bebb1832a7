// Stand-in for the maker's Unity plugin: the model of a DK1 (ZenroZa) glove, linked to a DK1 of its hand.
using UnityEngine;

namespace SG.Util
{
    public class SG_DK1Model : MonoBehaviour
    {
        /// <summary> The hand this model shows. </summary>
        public HandSide handSide = HandSide.RightHand;
        /// <summary> The DK1 glove this model shows. </summary>
        public SG_HapticGlove zenroZaDK1;

        void Awake()
        {
            if (zenroZaDK1 == null)
            {
                zenroZaDK1 = gameObject.AddComponent<SG_HapticGlove>();
            }
            zenroZaDK1.connectsTo = handSide;
            zenroZaDK1.connectsToType = SGCore.DeviceType.ZenroZa_DK1;
        }
    }
}
