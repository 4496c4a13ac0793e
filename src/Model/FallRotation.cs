/*
 * Identity or one of four rotations applied while a cube falls.
 */
namespace Block.Model
{
    public enum FallRotation
    {
        Identity,
        RotationZ,
        RotationX,
        RotationXBack,
        RotationZBack
    };
}
