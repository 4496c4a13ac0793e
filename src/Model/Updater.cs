/*
 * Base for per-frame animations. It holds the target object and a MoveState that owners poll,
 * discarding the updater once it reads Done.
 */
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public abstract class Updater<T> : IUpdater
    {
        
        protected T _objectsToUpdate;
        protected MoveState _moveState;

        public MoveState MoveState { get { return _moveState; } } 
        public Updater(T objects)
        {
            _objectsToUpdate = objects;
        }

        public abstract void Update(GameTime time);
    }
}
