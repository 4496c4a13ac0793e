/*
 * Draws a thin fragile floor tile and runs at most one animation on it, a FragileWave shake or a
 * BlockFall drop. The animation is stored in _updater and cleared once it reports Done or
 * ClearUpdate is called. The tile is a slab whose top face lies at Y 0, drawn at Position with the
 * inherited Alpha and skipped while invisible. BlockFall marks the block empty when it is created,
 * and after that both StartOscillation and StartFall do nothing.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public class FragileBlock : Block
    {
        private Texture2D _texture;
        /// <summary>
        /// Per-instance buffer, unlike Cube's shared static one. Initialize fills it once from the
        /// constructor.
        /// </summary>
        private VertexBuffer _cubeBuffer;

        Updater<FragileBlock> _updater;

        Matrix _oscillationMatrix = Matrix.Identity;

        public FragileBlock(Game1 game, char id)
            : base(game, id)
        {
            _texture = game.CurrentTheme.Fragile;
            _device = game.GraphicsDevice;

            Initialize();
        }

        public void Initialize()
        {
            if (_cubeBuffer == null)
                _cubeBuffer = BuildBuffer();
        }

        /// <summary>
        /// Builds a slab 1 unit wide and deep, running from Y 0 down to -0.2, with 36 vertices in
        /// the order front, back, top, bottom, left, right. Render draws all of them with one
        /// texture.
        /// </summary>
        public VertexBuffer BuildBuffer()
        {
            var frontTopLeft = new Vector3(-.5f, 0f, .5f);
            var frontBottomLeft = new Vector3(-.5f, -.2f, .5f);
            var frontBottomRight = new Vector3(.5f, -.2f, .5f);
            var frontTopRight = new Vector3(.5f, 0f, .5f);

            var backTopLeft = new Vector3(-.5f, 0f, -.5f);
            var backBottomLeft = new Vector3(-.5f, -.2f, -.5f);
            var backBottomRight = new Vector3(.5f, -.2f, -.5f);
            var backTopRight = new Vector3(.5f, 0f, -.5f);

            var frontNormal = new Vector3(0f, 0f, 1f);
            var backNormal = new Vector3(0f, 0f, -1f);
            var topNormal = new Vector3(0f, 1f, 0f);
            var bottomNormal = new Vector3(0f, -1f, 0f);
            var leftNormal = new Vector3(-1, 0, 0);
            var rightNormal = new Vector3(1, 0, 0);

            var topLeft = new Vector2(0, 0);
            var topRight = new Vector2(1, 0);
            var bottomLeft = new Vector2(0, 1);
            var bottomRight = new Vector2(1, 1);

            // On the four side faces, the texture coordinates of the lower vertices are multiplied
            // by 0.2, while the top and bottom faces use the full 0–1 range.
            VertexPositionNormalTexture[] vertices = 
            {
                //front
                new VertexPositionNormalTexture(frontTopLeft, frontNormal, topLeft),
                new VertexPositionNormalTexture(frontTopRight, frontNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomLeft, frontNormal, topRight * .2f),
                new VertexPositionNormalTexture(frontBottomLeft, frontNormal,topRight * .2f),
                new VertexPositionNormalTexture(frontTopRight, frontNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomRight, frontNormal, bottomRight*.2f),

                //back
                new VertexPositionNormalTexture(backTopRight, backNormal, topLeft),
                new VertexPositionNormalTexture(backTopLeft, backNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomRight, backNormal, topRight * .2f),
                new VertexPositionNormalTexture(backBottomRight, backNormal, topRight * .2f),
                new VertexPositionNormalTexture(backTopLeft, backNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomLeft, backNormal, bottomRight*.2f),

                //top
                new VertexPositionNormalTexture(backTopLeft, topNormal, topLeft),
                new VertexPositionNormalTexture(backTopRight, topNormal, bottomLeft),
                new VertexPositionNormalTexture(frontTopLeft, topNormal, topRight),
                new VertexPositionNormalTexture(frontTopLeft, topNormal, topRight),
                new VertexPositionNormalTexture(backTopRight, topNormal, bottomLeft),
                new VertexPositionNormalTexture(frontTopRight, topNormal, bottomRight),

                //bottom
                new VertexPositionNormalTexture(frontBottomLeft, bottomNormal, topLeft),
                new VertexPositionNormalTexture(frontBottomRight, bottomNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomLeft, bottomNormal, topRight),
                new VertexPositionNormalTexture(backBottomLeft, bottomNormal, topRight),
                new VertexPositionNormalTexture(frontBottomRight, bottomNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomRight, bottomNormal, bottomRight),

                //left
                new VertexPositionNormalTexture(backTopLeft, leftNormal, topLeft),
                new VertexPositionNormalTexture(frontTopLeft, leftNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomLeft, leftNormal, topRight * .2f),
                new VertexPositionNormalTexture(backBottomLeft, leftNormal, topRight * .2f),
                new VertexPositionNormalTexture(frontTopLeft, leftNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomLeft, leftNormal, bottomRight*.2f),

                //Right
                new VertexPositionNormalTexture(frontTopRight, rightNormal, topLeft),
                new VertexPositionNormalTexture(backTopRight, rightNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomRight, rightNormal, topRight * .2f),
                new VertexPositionNormalTexture(frontBottomRight, rightNormal, topRight * .2f),
                new VertexPositionNormalTexture(backTopRight, rightNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomRight, rightNormal, bottomRight*.2f),
            };

            // Returns a new buffer instead of storing it; Initialize assigns it to _cubeBuffer.
            var cubeBuffer = new VertexBuffer(_device, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            cubeBuffer.SetData(vertices);
            return cubeBuffer;
        }

        /// <summary>
        /// Advances the current animation and drops it once it reports Done, so a finished
        /// FragileWave or BlockFall is not updated again.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (_updater != null)
            {
                _updater.Update(gameTime);
                if (_updater.MoveState == MoveState.Done)
                {
                    _updater = null;
                }
            }
        }

        public override void Render(BasicEffect effect)
        {
            // Invisible blocks, such as one that finished a BlockFall, are not drawn.
            if (!IsVisible) return;

            var currentWorld = effect.World;
            effect.Alpha = Alpha;
            // Unlike Cube.Render, this multiplies onto the effect's existing World instead of
            // replacing it. The saved value is restored after drawing.
            effect.World *= Matrix.CreateTranslation(Position) * _oscillationMatrix;

            effect.TextureEnabled = true;
            effect.LightingEnabled = true;
            effect.VertexColorEnabled = false;
            effect.Texture = _texture;

            _device.SetVertexBuffer(_cubeBuffer);
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // 12 triangles from vertex 0 draw all 36 vertices, every face, with the same
                // texture.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);
            }
            effect.World = currentWorld;
        }

        /// <summary>
        /// Does nothing for a hidden or empty block. Otherwise it replaces whatever animation is
        /// stored, which restarts the shake.
        /// </summary>
        internal void StartOscillation()
        {
            if (!IsVisible || IsEmpty) return;
            
            _updater = new FragileWave(this);
        }


        /// <summary>
        /// Skipped if the block is already empty. Because the BlockFall constructor sets IsEmpty, a
        /// second call during or after the fall does nothing.
        /// </summary>
        internal void StartFall()
        {
            if (IsEmpty) return;

            _updater = new BlockFall(this);
        }

        /// <summary>
        /// Drops the animation without finishing it, so Position keeps whatever offset the last
        /// step left.
        /// </summary>
        internal void ClearUpdate()
        {
            _updater = null;
        }
    }
}
