/*
 * Draws a textured sprite button, optionally with a text label centred over it, and tests whether
 * a screen point falls inside it. Both constructors turn the given centre point into the top-left
 * corner that Draw and HitTest both use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Block
{
    public class Button
    {
        #region Fields
        
        Vector2 _position;
        Texture2D _texture;
        string _text;
        SpriteFont _font;
        SpriteBatch _spriteBatch;

        Vector2 _textOrigin = Vector2.Zero;
        #endregion

        public Button(SpriteBatch spriteBatch, Texture2D image, Vector2 position)
        {
            _texture = image;
            _spriteBatch = spriteBatch;
            _position.X = position.X - _texture.Width / 2f;
            _position.Y = position.Y - _texture.Height / 2f;
        }

        public Button(SpriteBatch spriteBatch, Texture2D image, Vector2 position, string text, SpriteFont font)
            : this(spriteBatch, image, position)
        {
            _font = font;
            _text = text;
            _textOrigin = _font.MeasureString(text);
            // Centring example: a 200-wide texture with an 80-wide label gives an X offset of (200
            // - 80) / 2 = 60, and adding _position then moves that offset into screen space.
            _textOrigin.X = (_texture.Width - _textOrigin.X) / 2;
            _textOrigin.Y = (_texture.Height - _textOrigin.Y) / 2;
            _textOrigin = Vector2.Add(_textOrigin, _position);
        }

        #region Methods

        public bool HitTest(Vector2 point)
        {
            // The comparisons are strict, so a point exactly on the border counts as a miss.
            return (point.X > _position.X && point.X < _position.X + _texture.Width
                && point.Y > _position.Y && point.Y < _position.Y + _texture.Height);
        }

        public void Draw()
        {
            _spriteBatch.Draw(_texture, _position, Color.White);
            if (!string.IsNullOrEmpty(_text))
            {
                _spriteBatch.DrawString(_font, _text, _textOrigin, Color.White);
            }
        }
        #endregion
    }
}
