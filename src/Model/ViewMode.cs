/*
 * View modes give the Camera a position to move to and a point to look at. OrbitViewMode circles
 * the origin at a set distance and angle, raised to a height equal to that distance. FollowCube
 * does the same around a cube's position, but its values change only when Refresh or the
 * OrientationAngle setter runs.
 */
using System;
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public abstract class ViewMode
    {
        public Vector3 LookAt;
        public Vector3 Position;

        protected ViewMode()
        {
        }
    }

    public class OrbitViewMode : ViewMode
    {
        float _orientationAngle;

        float _distance = 5;
        public float Distance
        {
            get { return _distance; }
            set { _distance = value; Refresh(); }
        }

        public float OrientationAngle
        {
            get { return _orientationAngle; }
            set { _orientationAngle = value; Refresh(); }
        }

        public OrbitViewMode()
        {
            Refresh();
        }

        void Refresh()
        {
            LookAt = Vector3.Zero;
            // With distance 5 and angle 0 the camera sits at (0, 5, 5), 45 degrees above the
            // ground plane and looking at the origin. Changing the angle moves it around the Y
            // axis.
            Position = new Vector3(_distance * (float)Math.Sin(_orientationAngle), _distance, _distance * (float)Math.Cos(_orientationAngle));
        }
    }
    
    public class FollowCube : ViewMode
    {
        Cube _cube;
        /// <summary>
        /// Static, so every FollowCube uses the same distance.
        /// </summary>
        static float _distance = 5;
        float _orientationAngle;

        /// <summary>
        /// The constructor does not call Refresh, so LookAt and Position stay at zero until Refresh
        /// or the OrientationAngle setter runs.
        /// </summary>
        public FollowCube(Cube cube)
        {
            _cube = cube;
        }

        public float OrientationAngle
        {
            get { return _orientationAngle; }
            set { _orientationAngle = value; Refresh(); }
        }

        public void Refresh()
        {
            LookAt = _cube.Position;
            Position = _cube.Position + new Vector3(_distance * (float)Math.Sin(_orientationAngle), _distance, _distance * (float)Math.Cos(_orientationAngle));
        }
    }
}
