/*
 * Ground block drawn as a unit cube, with the theme's side texture on its four sides and the
 * ground texture on its top and bottom. Both textures are taken from the current theme when the
 * block is built. The cube's vertex buffer is static: the first instance builds it and every later
 * one shares it. Render skips blocks that are not visible and restores the caller's world matrix.
 * Update advances an optional updater and drops it once its MoveState is Done.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public class GroundBlock : Block
    {
        /// <summary>
        /// Static, so all ground blocks share one buffer, created on the graphics device of
        /// whichever ground block is built first.
        /// </summary>
        static VertexBuffer _cubeBuffer;
        /// <summary>
        /// Both textures are read from the theme once, in the constructor, so a later change of
        /// CurrentTheme does not alter a block that already exists.
        /// </summary>
        Texture2D _texture;
        Texture2D _sideTexture;

        /// <summary>
        /// Optional per-block animator. While it is non-null it is advanced on each Update, and it
        /// is cleared once it reports Done.
        /// </summary>
        Updater<GroundBlock> _updater;
        
        public GroundBlock(Game1 game, char id)
            : base(game, id)
        {
            _texture = game.CurrentTheme.Ground;
            _sideTexture = game.CurrentTheme.GroundSide;
            Initialize();
        }

        public void Initialize()
        {
            // Only the first GroundBlock builds the buffer; later instances find it already set
            // and reuse it.
            if (_cubeBuffer == null)
            {
                _cubeBuffer = BuildBuffer();
            }
        }

        public VertexBuffer BuildBuffer()
        {
            // Same extents as the other cubes: -0.5 to 0.5 in X and Z and -1 to 0 in Y, so
            // Position is the centre of the top face.
            Vector3 TopLeftFront = new Vector3(-0.5f, 0, 0.5f);
            Vector3 BottomLeftFront = new Vector3(-0.5f, -1, 0.5f);
            Vector3 TopRightFront = new Vector3(0.5f, 0, 0.5f);
            Vector3 BottomRightFront = new Vector3(0.5f, -1, 0.5f);
            Vector3 TopLeftBack = new Vector3(-0.5f, 0, -0.5f);
            Vector3 TopRightBack = new Vector3(0.5f, 0, -0.5f);
            Vector3 BottomLeftBack = new Vector3(-0.5f, -1, -0.5f);
            Vector3 BottomRightBack = new Vector3(0.5f, -1, -0.5f);

            Vector3 NormalFront = new Vector3(0, 0, 1);
            Vector3 NormalBack = new Vector3(0, 0, -1);
            Vector3 NormalTop = new Vector3(0, 1, 0);
            Vector3 NormalBottom = new Vector3(0, -1, 0);
            Vector3 NormalLeft = new Vector3(-1, 0, 0);
            Vector3 NormalRight = new Vector3(1, 0, 0);

            var uv1 = new Vector2(0, 0);
            var uv2 = new Vector2(0, 1);
            var uv3 = new Vector2(1, 0);
            var uv4 = new Vector2(1, 1);

            // Render depends on this order. Vertices 0 to 23 are the sides, 24 to 29 the top and
            // 30 to 35 the bottom. On the top and bottom, uv (0,0) sits at the left corner and
            // (1,1) at the right, with u running along X and v along Z.
            var _vertices = new VertexPositionNormalTexture[] {
                // Front face.
                new VertexPositionNormalTexture(TopLeftFront, NormalFront, uv1),
                new VertexPositionNormalTexture(TopRightFront, NormalFront, uv3),
                new VertexPositionNormalTexture(BottomLeftFront, NormalFront, uv2),
                new VertexPositionNormalTexture(BottomLeftFront, NormalFront, uv2),
                new VertexPositionNormalTexture(TopRightFront, NormalFront, uv3),
                new VertexPositionNormalTexture(BottomRightFront, NormalFront, uv4),
                // Back face.
                new VertexPositionNormalTexture(TopRightBack, NormalBack, uv1),
                new VertexPositionNormalTexture(TopLeftBack, NormalBack, uv3),
                new VertexPositionNormalTexture(BottomRightBack, NormalBack, uv2),
                new VertexPositionNormalTexture(BottomRightBack, NormalBack, uv2),
                new VertexPositionNormalTexture(TopLeftBack, NormalBack, uv3),
                new VertexPositionNormalTexture(BottomLeftBack, NormalBack, uv4),
                // Left face.
                new VertexPositionNormalTexture(TopLeftBack, NormalLeft, uv1),
                new VertexPositionNormalTexture(TopLeftFront, NormalLeft, uv3),
                new VertexPositionNormalTexture(BottomLeftBack, NormalLeft, uv2),
                new VertexPositionNormalTexture(BottomLeftBack, NormalLeft, uv2),
                new VertexPositionNormalTexture(TopLeftFront, NormalLeft, uv3),
                new VertexPositionNormalTexture(BottomLeftFront, NormalLeft, uv4),
                // Right face.
                new VertexPositionNormalTexture(TopRightFront, NormalRight, uv1),
                new VertexPositionNormalTexture(TopRightBack, NormalRight, uv3),
                new VertexPositionNormalTexture(BottomRightFront, NormalRight, uv2),
                new VertexPositionNormalTexture(BottomRightFront, NormalRight, uv2),
                new VertexPositionNormalTexture(TopRightBack, NormalRight, uv3),
                new VertexPositionNormalTexture(BottomRightBack, NormalRight, uv4),
                // Top face.
                new VertexPositionNormalTexture(TopLeftBack, NormalTop, uv1),
                new VertexPositionNormalTexture(TopRightBack, NormalTop, uv3),
                new VertexPositionNormalTexture(TopLeftFront, NormalTop, uv2),
                new VertexPositionNormalTexture(TopLeftFront, NormalTop, uv2),
                new VertexPositionNormalTexture(TopRightBack, NormalTop, uv3),
                new VertexPositionNormalTexture(TopRightFront, NormalTop, uv4),
                // Bottom face.
                new VertexPositionNormalTexture(BottomLeftFront, NormalBottom, uv1),
                new VertexPositionNormalTexture(BottomRightFront, NormalBottom, uv3),
                new VertexPositionNormalTexture(BottomLeftBack, NormalBottom, uv2),
                new VertexPositionNormalTexture(BottomLeftBack, NormalBottom, uv2),
                new VertexPositionNormalTexture(BottomRightFront, NormalBottom, uv3),
                new VertexPositionNormalTexture(BottomRightBack, NormalBottom, uv4),

 

            };

            VertexBuffer buffer = new VertexBuffer(_device, typeof(VertexPositionNormalTexture), _vertices.Length, BufferUsage.WriteOnly);
            buffer.SetData(_vertices);
            return buffer;
        }
        public override void Render(BasicEffect effect)
        {
            // IsVisible starts false, so a ground block draws nothing and leaves the effect
            // untouched until IsVisible is set to true.
            if (!IsVisible) { return; }
            
            var world = effect.World;
            effect.World *= Matrix.CreateTranslation(Position);
            effect.TextureEnabled = true;
            effect.LightingEnabled = true;
            // Vertex colour is forced off because the effect is shared and this buffer carries no
            // colours.
            effect.VertexColorEnabled = false;
            // Copies the block's Alpha into the effect, so a block marked empty, with alpha 0, is
            // drawn fully transparent.
            effect.Alpha = Alpha;

            _device.SetVertexBuffer(_cubeBuffer);
            effect.Texture = _sideTexture;
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws 8 triangles from vertex 0, the four sides, with the side texture.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 8);
            }

            effect.Texture = _texture;
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws 4 triangles from vertex 24, covering both top and bottom, with the ground
                // texture.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 24, 4);
            }

            // Restores the caller's world matrix so the next block's translation starts from the
            // same base.
            effect.World = world;

        }

        public override void Update(GameTime gameTime)
        {
            if (_updater != null)
            {
                _updater.Update(gameTime);
                // After MoveState reaches Done the updater is released, so later calls do nothing
                // until a new one is set.
                if (_updater.MoveState == MoveState.Done)
                    _updater = null;
            }
        }
    }
}
