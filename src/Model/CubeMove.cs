/*
 * Rolls a Cube a quarter turn about a pivot offset by Side, then bakes the result into the cube's
 * position, rotation, move tables and grid indices and sets it back to Waiting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Block.Model
{
    public class CubeMove : Updater<Cube>
    {
        const float MoveSpeed = 0.004f;
        
        float _transitionAngle;
        Vector3 _transitionRotation;

        MoveInfo _moveInfo;

        public CubeMove(Cube cube, MoveInfo moveInfo) : base(cube)
        {
            _objectsToUpdate = cube;
            _objectsToUpdate.State = CubeState.Moving;
            _moveInfo = moveInfo;
        }

        public override void Update(GameTime time)
        {
            if (_moveState == MoveState.Done) return;

            // At 0.004 rad per millisecond, π/2 (≈1.571) is reached after about 393 ms, around 25
            // frames of 16 ms. The clamp makes the last frame land exactly on a quarter turn.
            _transitionAngle += MoveSpeed * (float)time.ElapsedGameTime.TotalMilliseconds;
            if (_transitionAngle >= MathHelper.PiOver2)
            {
                _transitionAngle = MathHelper.PiOver2;
                _moveState = MoveState.Done;
            }

            _transitionRotation = _moveInfo.Rotation * _transitionAngle;
            // With XNA row vectors the vertex is shifted by Side, rotated, then shifted back, so
            // the box turns about the point -Side relative to its own frame.
            _objectsToUpdate.TransitionMatrix = 
                Matrix.CreateTranslation(_moveInfo.Side) *
                Matrix.CreateRotationX(_transitionRotation.X) * 
                Matrix.CreateRotationY(_transitionRotation.Y) *
                Matrix.CreateRotationZ(_transitionRotation.Z) *
                Matrix.CreateTranslation(-_moveInfo.Side) ;
            
            // On the final frame the roll becomes lasting state. TransitionMatrix returns to
            // identity while Position gains DeltaPosition and RotationMatrix takes the same X, Y,
            // Z turns, in the order the transition matrix used.
            if (_moveState == MoveState.Done)
            {
                _objectsToUpdate.TransitionMatrix = Matrix.Identity;
                _objectsToUpdate.Position +=  _moveInfo.DeltaPosition;

                _objectsToUpdate.RotateX(_transitionRotation.X);
                _objectsToUpdate.RotateY(_transitionRotation.Y);
                _objectsToUpdate.RotateZ(_transitionRotation.Z);

                _objectsToUpdate.BackMove = _moveInfo.BackMove;
                _objectsToUpdate.FrontMove = _moveInfo.FrontMove;
                _objectsToUpdate.RightMove = _moveInfo.RightMove;
                _objectsToUpdate.LeftMove = _moveInfo.LeftMove;

                _objectsToUpdate.Col1 += _moveInfo.DeltaCol1;
                _objectsToUpdate.Col2 += _moveInfo.DeltaCol2;
                _objectsToUpdate.Row1 += _moveInfo.DeltaRow1;
                _objectsToUpdate.Row2 += _moveInfo.DeltaRow2;

                _objectsToUpdate.State = CubeState.Waiting;
            }
        }
    }
}
