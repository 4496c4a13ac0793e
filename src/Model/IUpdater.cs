/*
 * Something updated every frame that reports its move progress.
 */
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public interface IUpdater
    {
        MoveState MoveState { get; }

        void Update(GameTime time);
    }
}
