/*
 * Abstract base for screens driven by the game loop. It keeps the game and its content manager for
 * subclasses, which must supply Draw and Update and may override OnStart and OnStop.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Block.GameItem
{
    public abstract class GameItemBase
    {
        ContentManager _content;
        Game1 _game;

        protected ContentManager Content { get { return _content; } }
        protected Game1 Game { get { return _game; } }

        public GameItemBase(Game1 game)
        {
            _content = game.Content;
            _game = game;
        }

        public abstract void Draw(GameTime gameTime);

        public abstract void Update(GameTime gameTime);

        public virtual void OnStart() { }

        public virtual void OnStop() { }
    }
}
