/*
 * Cube lifecycle: moving, waiting, falling, or dead.
 */
namespace Block.Model
{
    public enum CubeState
    {
        Moving,
        Waiting,
        Falling,
        Dead
    }
}
