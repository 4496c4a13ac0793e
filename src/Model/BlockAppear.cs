/*
 * Fades a group of ground blocks into view. The constructor makes each block visible but still
 * empty. Each Update while the state is Waiting adds elapsed milliseconds over 500 to one shared
 * alpha and copies it to every block. Once alpha reaches 1 the blocks stop being empty and the
 * state becomes Done, so later calls do nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Block.Model
{
    /// <summary>
    /// Updater to show blocks that were hidden
    /// </summary>
    public class BlockAppear : IUpdater
    {
        public MoveState _moveState;
        public float _alpha;
        private IEnumerable<GroundBlock> _objectsToUpdate;
        public MoveState MoveState { get { return _moveState; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cube"></param>
        public BlockAppear(IEnumerable<GroundBlock> cube)
        {
            _objectsToUpdate = cube;
            foreach (GroundBlock block in _objectsToUpdate)
            {
                block.IsEmpty = true;
                block.IsVisible = true;
            }
        }

        /// <summary>
        /// Update the blocks
        /// </summary>
        /// <param name="time"></param>
        public void Update(GameTime time)
        {
            if (_moveState == MoveState.Waiting)
            {
                // A 33 ms frame adds 0.066, so the 16th such frame takes alpha from 0.99 to 1.056,
                // which ends the fade.
                _alpha += (float)(time.ElapsedGameTime.TotalMilliseconds / 500);
                foreach (GroundBlock block in _objectsToUpdate)
                {
                    block.Alpha = _alpha;
                }
                if (_alpha >= 1)
                {
                    foreach (GroundBlock block in _objectsToUpdate)
                    {
                        block.IsEmpty = false;
                    }
                    _moveState = MoveState.Done;
                }

            }
        }
    }
}
