/*
 * Shakes a fragile block up and down on a sine wave whose amplitude shrinks 10% on each Update.
 * After more than 1000 ms it ends and sets Y back to 0.
 */
using Microsoft.Xna.Framework;
using System;

namespace Block.Model
{
    public class FragileWave : Updater<FragileBlock>
    {
        static Random _random = new Random();

        float _angle;
        float _angleStep;
        float _amp = .1f;
        
        public FragileWave(FragileBlock block)
            : base(block) 
        {
            // Amplitude starts between 0.1 and 0.12. At π/10 per millisecond, the sine repeats
            // every 20 ms.
            _amp = (float)_random.NextDouble() / 50f + .1f;
            _angleStep = MathHelper.Pi/10;
        }

        public override void Update(GameTime time)
        {
            if (_moveState == MoveState.Done) return;

            _angle += (float)time.ElapsedGameTime.TotalMilliseconds;

            _amp *= .9f;
            _objectsToUpdate.Position.Y = (float)Math.Sin(_angle * _angleStep) * _amp;

            if (_angle > 1000)
            {
                _moveState = MoveState.Done;
                _objectsToUpdate.Position.Y = 0;
            }
        }
    }
}
