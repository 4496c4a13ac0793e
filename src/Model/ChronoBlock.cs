/*
 * Clock block: a textured cube whose top and bottom show a dial, with a red needle that turns once
 * per period while the clock runs. Update advances the needle in proportion to the elapsed
 * milliseconds. After a full turn it resets the needle to 0 and sets State to Triggered; this
 * class only stores Action. Render draws the cube sides, the dial faces and the needle in turn on
 * one shared effect, then puts the effect's world matrix back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Block.Model
{
    public class ChronoBlock : Block
    {
        /// <summary>
        /// Only Running advances the needle; Stop and Triggered both leave it where it is.
        /// </summary>
        public enum ClockState { Stop, Running, Triggered }
        public Level.Action Action { get; set; }
        public ClockState State { get; set; }

        /// <summary>
        /// Per-instance buffers, each built once in Initialize. The cube buffer holds 36 vertices,
        /// six faces of two triangles each, and the needle buffer holds 6 vertices, two triangles.
        /// </summary>
        private VertexBuffer _cubeBuffer;
        private VertexBuffer _needleBuffer;

        /// <summary>
        /// Length of one full needle turn in milliseconds, because Update scales the step by
        /// elapsed milliseconds.
        /// </summary>
        private float _time;
        /// <summary>
        /// Needle rotation in radians. It grows from 0 to just past 2π and then resets.
        /// </summary>
        public float NeedleAngle;

        public ChronoBlock(Game1 game, float time, char id)
            : base(game, id)
        {
            _time = time;
            Initialize();
        }
        
        public void Initialize()
        {
            // The null checks let Initialize run again without rebuilding either buffer.
            if (_cubeBuffer == null)
                _cubeBuffer = BuildBuffer();
            if (_needleBuffer == null)
                _needleBuffer = BuildNeedle();
        }

        VertexBuffer BuildNeedle()
        {
            // The needle is two flat triangles at height 0.1, just above the cube top at y = 0. A
            // long point reaches 0.5 toward +Z and a short tail reaches -0.2 toward -Z, both on a
            // base 0.16 wide.
            Vector3 Extremite = new Vector3(-0.08f, 0.1f, 0);
            Vector3 Haut = new Vector3(0f, 0.1f, 0.5f);
            Vector3 Extremite2 = new Vector3(0.08f, 0.1f, 0);
            Vector3 Bas = new Vector3(0f, 0.1f, -0.2f);

            Color UneCouleur = Color.Red;

            var _vertices = new VertexPositionColor[] {
                new VertexPositionColor(Extremite, UneCouleur),
                new VertexPositionColor(Extremite2, UneCouleur),
                new VertexPositionColor(Haut, UneCouleur),
                new VertexPositionColor(Extremite, UneCouleur),
                new VertexPositionColor(Bas, UneCouleur),
                new VertexPositionColor(Extremite2, UneCouleur),
            };

            VertexBuffer buffer = new VertexBuffer(_device, typeof(VertexPositionColor), _vertices.Length, BufferUsage.WriteOnly);
            buffer.SetData(_vertices);
            return buffer;
        }

        public VertexBuffer BuildBuffer()
        {
            // The cube spans -0.5 to 0.5 in X and Z and -1 to 0 in Y, so Position marks the centre
            // of its top face.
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

            // Render depends on this order. Vertices 0 to 23 (triangles 0 to 7) are the four
            // sides, 24 to 29 the top and 30 to 35 the bottom. The top and bottom put uv (1,1) at
            // the left-back corner and (0,0) at the right-front, which sets how the dial image
            // sits under the needle.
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
                new VertexPositionNormalTexture(TopLeftBack, NormalTop, uv4),
                new VertexPositionNormalTexture(TopRightBack, NormalTop, uv3),
                new VertexPositionNormalTexture(TopLeftFront, NormalTop, uv2),
                new VertexPositionNormalTexture(TopLeftFront, NormalTop, uv2),
                new VertexPositionNormalTexture(TopRightBack, NormalTop, uv3),
                new VertexPositionNormalTexture(TopRightFront, NormalTop, uv1),
                // Bottom face.
                new VertexPositionNormalTexture(BottomLeftFront, NormalBottom, uv4),
                new VertexPositionNormalTexture(BottomRightFront, NormalBottom, uv3),
                new VertexPositionNormalTexture(BottomLeftBack, NormalBottom, uv2),
                new VertexPositionNormalTexture(BottomLeftBack, NormalBottom, uv2),
                new VertexPositionNormalTexture(BottomRightFront, NormalBottom, uv3),
                new VertexPositionNormalTexture(BottomRightBack, NormalBottom, uv1),
            };

            VertexBuffer buffer = new VertexBuffer(_device, typeof(VertexPositionNormalTexture), _vertices.Length, BufferUsage.WriteOnly);
            buffer.SetData(_vertices);
            return buffer;
        }

        public override void Render(BasicEffect effect)
        {
            // The caller's world matrix is saved and restored at the end, so translations do not
            // pile up across blocks that share the effect.
            var world = effect.World;
            effect.Alpha = Alpha;
            // The translation is multiplied after the caller's world matrix, so the block is
            // placed at Position on top of whatever transform the caller set.
            effect.World *= Matrix.CreateTranslation(Position);
            effect.TextureEnabled = true;
            effect.LightingEnabled = true;
            effect.Texture = _game.CurrentTheme.CubeSide;

            _device.SetVertexBuffer(_cubeBuffer, 0);
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws 8 triangles from vertex 0, the four sides, with the theme's side texture.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 8);
            }

            effect.Texture = _game.CurrentTheme.Cadran;
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws 4 triangles from vertex 24, which covers both the top and the bottom face,
                // with the dial texture.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 24, 4);
            }

            // The rotation is multiplied on the left, so the needle turns about the vertical axis
            // through the block's top centre before the translation. Negating the angle makes a
            // growing NeedleAngle turn the needle clockwise as seen from above.
            effect.World = Matrix.CreateRotationY(-NeedleAngle ) * effect.World;
            _device.SetVertexBuffer(_needleBuffer, 0);
            // The needle vertices carry colour but no normals or texture coordinates. Texture and
            // lighting are therefore switched off and vertex colour switched on.
            effect.TextureEnabled = false;
            effect.VertexColorEnabled = true;
            effect.LightingEnabled = false;
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            // The needle pass turned lighting off and vertex colours on; both are switched back
            // here so the effect is usable by the next block.
            effect.VertexColorEnabled = false;
            effect.EnableDefaultLighting();

            effect.World = world;
        }


        public override void Update(GameTime gameTime)
        {
            if( State != ClockState.Running )
                return;

            // Adds the share of a turn that elapsed this frame. With _time 3000 and a 16 ms frame
            // the step is 2π/3000×16 ≈ 0.0335 rad, so a full turn takes about 188 frames, or 3
            // seconds.
            NeedleAngle += MathHelper.TwoPi / _time * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Once past a full turn, the angle snaps to 0 and the excess is dropped. State becomes
            // Triggered, and the needle stays still until State is set to Running again.
            if (NeedleAngle > MathHelper.TwoPi)
            {
                NeedleAngle = 0;
                State = ClockState.Triggered;
            }
        }
    }
}
