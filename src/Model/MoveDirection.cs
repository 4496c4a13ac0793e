/*
 * Four move directions: front, back, left and right.
 */
namespace Block.Model
{
    public enum MoveDirection
    {
        Front,
        Back,
        Left,
        Right,
    };
}
