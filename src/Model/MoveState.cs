/*
 * Move progress: waiting, moving, or done.
 */
namespace Block.Model
{
    public enum MoveState
    {
        Waiting,
        Moving,
        Done,
    }
}
