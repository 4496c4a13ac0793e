/*
 * Draws a level exit as a half-height textured box: its four sides use the theme's ground texture,
 * and its top and bottom use the theme's exit texture. Each instance reads both textures from
 * game.CurrentTheme when constructed. One static vertex buffer holding all six faces is built by
 * the first instance and reused by every later one. Render draws that buffer in two vertex ranges,
 * switching the effect texture between them, and then restores the effect's World matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Block.Model
{
    public class ExitBlock : Block
    {
        /// <summary>
        /// Shared by all ExitBlock instances and built on the device of the first one created. It
        /// holds 36 vertices, six per face.
        /// </summary>
        private static VertexBuffer _cubeBuffer;
        private Texture2D _texture;
        private Texture2D _topTexture;

        public ExitBlock(Game1 game, char id) : base(game, id)
        {
            // Texture references are read once here, so a later change of CurrentTheme does not
            // alter an existing block.
            _texture = game.CurrentTheme.Ground;
                _topTexture = game.CurrentTheme.Exit;
            Initialize();
        }

        public void Initialize()
        {
            // Only the first construction allocates the buffer; later instances reuse it.
            if (_cubeBuffer == null)
            {
                _cubeBuffer = BuildBuffer();
            }
        }

        public VertexBuffer BuildBuffer()
        {
            // Box corners: 1 unit wide and deep, centred on the block in x and z, but only 0.5
            // high, with the top at y = 0 and the bottom at y = -0.5.
            Vector3 frontTL = new Vector3(-0.5f, 0f, 0.5f);
            Vector3 frontBL = new Vector3(-0.5f, -0.5f, 0.5f);
            Vector3 frontBR = new Vector3(0.5f, -0.5f, 0.5f);
            Vector3 frontTR = new Vector3(0.5f, 0f, 0.5f);
            Vector3 backTL = new Vector3(-0.5f, 0f, -0.5f);
            Vector3 backBL = new Vector3(-0.5f, -0.5f, -0.5f);
            Vector3 backBR = new Vector3(0.5f, -0.5f, -0.5f);
            Vector3 backTR = new Vector3(0.5f, 0f, -0.5f);

            Vector3 frontNormal = new Vector3(0f, 0f, 1f);
            Vector3 backNormal = new Vector3(0f, 0f, -1f);
            Vector3 topNormal = new Vector3(0f, 1f, 0f);
            Vector3 bottomNormal = new Vector3(0f, -1f, 0f);
            Vector3 leftNormal = new Vector3(-1f, 0f, 0f);
            Vector3 rightNormal = new Vector3(1f, 0f, 0f);

            // Coordinates as given: tl (0,0), tr (0,1), bl (1,0), br (1,1). On the front face
            // frontTR takes (1,0) and frontBL takes (0,1), so u grows to the right and v grows
            // downward.
            Vector2 tl = new Vector2(0, 0);
            Vector2 tr = new Vector2(0, 1);
            Vector2 bl = new Vector2(1, 0);
            Vector2 br = new Vector2(1, 1);

            // Faces in fixed order (front, back, left, right, top, bottom), each as two triangles
            // of three vertices. Render depends on this order, since vertices 0 to 23 are the
            // sides and 24 to 35 are the top and bottom. Reordering faces would change which
            // texture lands where.
            VertexPositionNormalTexture[] verts = 
            {
                new VertexPositionNormalTexture(frontTL, frontNormal, tl),
                new VertexPositionNormalTexture(frontTR, frontNormal, bl),
                new VertexPositionNormalTexture(frontBL, frontNormal, tr),
                new VertexPositionNormalTexture(frontBL, frontNormal, tr),
                new VertexPositionNormalTexture(frontTR, frontNormal, bl),
                new VertexPositionNormalTexture(frontBR, frontNormal, br),

                new VertexPositionNormalTexture(backTR, backNormal, tl),
                new VertexPositionNormalTexture(backTL, backNormal, bl),
                new VertexPositionNormalTexture(backBR, backNormal, tr),
                new VertexPositionNormalTexture(backBR, backNormal, tr),
                new VertexPositionNormalTexture(backTL, backNormal, bl),
                new VertexPositionNormalTexture(backBL, backNormal, br),

                new VertexPositionNormalTexture(backTL, leftNormal, tl),
                new VertexPositionNormalTexture(frontTL, leftNormal, bl),
                new VertexPositionNormalTexture(backBL, leftNormal, tr),
                new VertexPositionNormalTexture(backBL, leftNormal, tr),
                new VertexPositionNormalTexture(frontTL, leftNormal, bl),
                new VertexPositionNormalTexture(frontBL, leftNormal, br),

                new VertexPositionNormalTexture(frontTR, rightNormal, tl),
                new VertexPositionNormalTexture(backTR, rightNormal, bl),
                new VertexPositionNormalTexture(frontBR, rightNormal, tr),
                new VertexPositionNormalTexture(frontBR, rightNormal, tr),
                new VertexPositionNormalTexture(backTR, rightNormal, bl),
                new VertexPositionNormalTexture(backBR, rightNormal, br),

                new VertexPositionNormalTexture(backTL, topNormal, tl),
                new VertexPositionNormalTexture(backTR, topNormal, bl),
                new VertexPositionNormalTexture(frontTL, topNormal, tr),
                new VertexPositionNormalTexture(frontTL, topNormal, tr),
                new VertexPositionNormalTexture(backTR, topNormal, bl),
                new VertexPositionNormalTexture(frontTR, topNormal, br),

                new VertexPositionNormalTexture(frontBL, bottomNormal, tl),
                new VertexPositionNormalTexture(frontBR, bottomNormal, bl),
                new VertexPositionNormalTexture(backBL, bottomNormal, tr),
                new VertexPositionNormalTexture(backBL, bottomNormal, tr),
                new VertexPositionNormalTexture(frontBR, bottomNormal, bl),
                new VertexPositionNormalTexture(backBR, bottomNormal, br),
            
            };

            // create a VertexBuffer and return it
            VertexBuffer buffer = new VertexBuffer(_device,
                typeof(VertexPositionNormalTexture), verts.Length, BufferUsage.WriteOnly);
            buffer.SetData(verts);

            return buffer;
        }

        public override void Render(BasicEffect effect)
        {
            // Saved so the translation below applies only to this draw, and the caller's World is
            // put back at the end.
            Matrix oldWorld = effect.World;
            effect.Alpha = Alpha;

            // Composes the existing world transform with a translation to this block's Position.
            effect.World = oldWorld * Matrix.CreateTranslation(Position);


            effect.Texture = _texture;
            effect.TextureEnabled = true;
            _device.SetVertexBuffer(_cubeBuffer);
            foreach 
               (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // 8 triangles from vertex 0 cover 24 vertices: the front, back, left and right
                // faces.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 8);
            }


            // Second pass with the exit texture; TextureEnabled is still on from the first draw.
            effect.Texture = _topTexture;
            foreach
               (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Starts at vertex 24; 4 triangles cover 12 vertices, the top and bottom faces.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 24, 4);
            }

            // Restoring World keeps later blocks drawn with this effect from inheriting this
            // block's translation.
            effect.World = oldWorld;
        }


    }
}
