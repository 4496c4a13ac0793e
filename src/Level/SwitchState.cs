/*
 * Two states for a switch, on or off.
 */
namespace Block.Level
{
    public enum SwitchState
    {
        On,
        Off,
    }
}
