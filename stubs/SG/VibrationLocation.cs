// Stand-in for the maker's Unity plugin: the locations a vibration can be sent to, and the hand a component links to.
namespace SG
{
    /// <summary> Where on the hand a vibration is felt. </summary>
    public enum VibrationLocation
    {
        Unknown,
        Thumb_Tip,
        Index_Tip,
        Middle_Tip,
        Ring_Tip,
        Pinky_Tip,
        Palm_IndexSide,
        Palm_PinkySide,
        WholeHand
    }

    /// <summary> Which hand(s) a component links to. </summary>
    public enum HandSide
    {
        AnyHand,
        LeftHand,
        RightHand
    }
}
