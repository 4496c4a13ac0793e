/*
 * Fades a fixed set of ground blocks out over half a second of game time, then marks them empty.
 * The engine calls Update each frame and drops this updater once MoveState reports Done.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Block.Model
{
    /// <summary>
    /// Updater to remove blocks
    /// </summary>
    public class BlockRemove : IUpdater
    {
        public MoveState _moveState;
        private IEnumerable<GroundBlock> _objectsToUpdate;
        public float _alpha = 1;
        public MoveState MoveState { get { return _moveState; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cube"></param>
        public BlockRemove(IEnumerable<GroundBlock> cube)
        {
            _objectsToUpdate = cube;
            foreach (GroundBlock block in _objectsToUpdate)
            {
                // The blocks stay solid while they fade, so the cube is still supported until the
                // fade ends.
                block.IsEmpty = false;
            }
        }

        /// <summary>
        /// Update the block
        /// </summary>
        /// <param name="time"></param>
        public void Update(GameTime time)
        {
            if (_moveState == MoveState.Waiting)
            {
                // Alpha falls by 1 per 500 ms, so it goes from 1 to 0 in 500 ms; a 16 ms frame
                // removes 0.032.
                _alpha -= (float)(time.ElapsedGameTime.TotalMilliseconds / 500);
                foreach (GroundBlock block in _objectsToUpdate)
                {
                    block.Alpha = _alpha;
                }
                if (_alpha <= 0)
                {
                    foreach (GroundBlock block in _objectsToUpdate)
                    {
                        // The blocks only become empty here, and the engine then re-tests whether
                        // the cube falls.
                        block.IsEmpty = true;
                    }
                    _moveState = MoveState.Done;
                }

            }
        }

    }
}
