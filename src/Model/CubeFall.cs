/*
 * Tumbles a Cube downward. Each Update spins it about X or Z by 0.01 rad per millisecond in the
 * chosen direction and lowers it with a speed that grows every millisecond. Once Y drops below
 * -20, the cube is marked Dead and the updater reports Done.
 */
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public class CubeFall : Updater<Cube>
    {
        FallRotation _fallRotation;

        Vector3 _fallSpeed = new Vector3(0f, -0.0001f, 0f);
        Vector3 _fallAcceleration = new Vector3(0f, -0.0001f, 0f);

        public CubeFall(Cube cube, FallRotation fallRotation)
            : base(cube)
        {
            _fallRotation = fallRotation;
            _objectsToUpdate.State = CubeState.Falling;
        }


        public override void Update(GameTime time)
        {
            var angle = 0.01f * (float)time.ElapsedGameTime.TotalMilliseconds;
            switch (_fallRotation)
            {
                case FallRotation.RotationX:
                    _objectsToUpdate.RotateX(angle);
                    break;
                case FallRotation.RotationXBack:
                    _objectsToUpdate.RotateX(-angle);
                    break;
                case FallRotation.RotationZ:
                    _objectsToUpdate.RotateZ(angle);
                    break;
                case FallRotation.RotationZBack:
                    _objectsToUpdate.RotateZ(-angle);
                    break;
            }

            // Position moves with the speed from before this frame's increase. Example at 16 ms
            // frames: the first step moves -0.0016 and speed becomes -0.0017, so the next step
            // moves -0.0272.
            _objectsToUpdate.Position += _fallSpeed * (float)time.ElapsedGameTime.TotalMilliseconds;
            _fallSpeed += _fallAcceleration * (float)time.ElapsedGameTime.TotalMilliseconds;

            if (_objectsToUpdate.Position.Y < -20f)
            {
                _objectsToUpdate.State = CubeState.Dead;
                _moveState = MoveState.Done;
            }
        }
    }
}
