/*
 * Camera that eases toward the position and target of its current view mode on each update and
 * rebuilds its view matrix from them.
 */
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public class Camera
    {
        public Matrix ViewMatrix;

        ViewMode _currentMode;
        Vector3 _lookAt;
        Vector3 _position;
        Vector3 _lookAtSpeed;
        Vector3 _positionSpeed;
        
        public void SetViewMode(ViewMode mode)
        {
            _currentMode = mode;
        }

        public void Update(GameTime gameTime)
        {
            // Until SetViewMode is called, Update returns here and ViewMatrix keeps its default
            // value.
            if (_currentMode == null) return;

            // Closes a fraction 0.005 per millisecond of the remaining gap. At 16 ms the factor is
            // 0.08, so 8% of the distance is covered that frame. At 200 ms the factor reaches 1,
            // and longer frames overshoot the target.
            var factor = 0.005f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _positionSpeed = factor * (_currentMode.Position - _position);
            _lookAtSpeed = factor * (_currentMode.LookAt - _lookAt);
            _position += _positionSpeed;
            _lookAt += _lookAtSpeed;
            ViewMatrix = Matrix.CreateLookAt(_position, _lookAt, Vector3.Up);
        }

        public Camera()
        {
        }
    }
}
