/*
 * Stores the latest accelerometer reading in a shared static vector that other code can poll;
 * PositionChanged has the shape of an event handler for sensor readings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices.Sensors;

namespace Block
{
    public static class AccelerometerHelper
    {
        public static Vector3 Acceleration;

        public static void PositionChanged(object sender, AccelerometerReadingEventArgs e)
        {
            Acceleration.X = (float)e.X;
            Acceleration.Y = (float)e.Y;
            Acceleration.Z = (float)e.Z;
        }
    }
}
