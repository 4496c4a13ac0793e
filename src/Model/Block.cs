/*
 * Abstract grid block that keeps the game and its graphics device for subclasses. It also holds a
 * position, a character id and flags for visibility and emptiness. Subclasses supply Render and
 * may override Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Block.Model
{
    public abstract class Block
    {
        #region Properties

        protected Game1 _game;

        protected GraphicsDevice _device;


        protected bool _isDefaultEmpty = false;
        public bool IsDefaultEmpty
        {
            get { return _isDefaultEmpty; }
            set { _isDefaultEmpty = value; }
        }

        public bool IsVisible { get; set; }

        public Vector3 Position;

        private bool _isEmpty = false;
        public bool IsEmpty
        {
            get { return _isEmpty; }
            // Setting IsEmpty also sets Alpha, to 0 when empty and 1 otherwise. Renderers that
            // copy Alpha into the effect therefore draw an empty block fully transparent. Alpha
            // stays writable on its own afterwards.
            set { _isEmpty = value; Alpha = _isEmpty?0 : 1; }
        }

        protected char _id;
        public char Id { get { return _id; } }

        public abstract void Render(BasicEffect effect);

        #endregion

        public float Alpha = 1;

        public Block(Game1 game, char id)
        {
            _id = id;

            _game = game;
            _device = game.GraphicsDevice;
        }

        /// <summary>
        /// Treats a null slot and an empty block alike, so callers need only one test.
        /// </summary>
        public static bool IsNullOrEmpty(Block b)
        {
            return b == null || b.IsEmpty;
        }

        public virtual void Update(GameTime gameTime)
        {

        }
    }
}
