// Stand-in for the maker's Unity plugin: interfaces for UI elements driven by / reporting a 0..1 value.
namespace SG
{
    /// <summary> Something that can be controlled by a value between 0 and 1. </summary>
    public interface IControlledBy01Value
    {
        void SetControlValue(float value01);
    }

    /// <summary> Something that outputs a value between 0 and 1. </summary>
    public interface IOutputs01Value
    {
        float Get01Value();
    }
}
