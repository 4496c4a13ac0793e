/*
 * Renders a floor-switch block: a half-height textured slab with a smaller button column on top,
 * whose texture and height follow its On or Off state. The slab and button vertex buffers are
 * static, built by the first instance's Initialize with the inherited _device and then shared by
 * every SwitchBlock. Render adds the block's position to the effect's world matrix, draws the slab
 * with lighting, then the button without, and puts the caller's world matrix back at the end.
 */
using Block.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Block.Model
{
    public class SwitchBlock : Block
    {
        Texture2D _groundTexture;
        Texture2D _buttonOnTexture;
        Texture2D _buttonOffTexture;

        int _limitWeight;


        /// <summary>
        /// Shared by all instances; both stay null until the first Initialize, and the null checks
        /// stop later instances from building them again.
        /// </summary>
        static VertexBuffer _cubeBuffer;
        static VertexBuffer _buttonBuffer;

        public Action OnAction;
        public Action OffAction;

        /// <summary>
        /// Render reads this to choose the button texture and height; a value that is neither On
        /// nor Off draws the slab with no button.
        /// </summary>
        public SwitchState State { get; set; }

        public SwitchState DefaultState { get; set; }


        public SwitchBlock(Game1 game, char id)
            : base(game, id)
        {
            // The textures are read from game.CurrentTheme once, here, so later changes to the
            // theme's properties do not reach this block.
            _groundTexture = game.CurrentTheme.Ground;
            _buttonOnTexture = game.CurrentTheme.ButtonOnTexture;
            _buttonOffTexture = game.CurrentTheme.ButtonOffTexture;
            Initialize();
        }

        public void Initialize()
        {
            if (_cubeBuffer == null)
            {
                _cubeBuffer = BuildBuffer();
            }

            if (_buttonBuffer == null)
            {
                _buttonBuffer = BuildButton();
            }
        }

        /// <summary>
        /// Builds a column 0.8 wide and deep and 0.25 tall, centred on x and z and rising from
        /// local y 0. Each half-extent is 0.4, which leaves a 0.1 margin on every side of the
        /// unit-wide slab. Six faces of two triangles each give 36 vertices, which is why Render
        /// draws 12 primitives from this buffer.
        /// </summary>
        private VertexBuffer BuildButton()
        {
            // Buttons is a sqare column a little smallers than a block

            float buttonDim = 0.4f;
            float buttonHeight = 0.25f;

            // Corner names read top or bottom, left or right, front or back, with front at +z; TLF
            // is (-0.4, 0.25, 0.4), and BLF shares its x and z at y 0.
            Vector3 TLF = new Vector3(-buttonDim, buttonHeight, +buttonDim);
            Vector3 BLF = new Vector3(-buttonDim, 0, +buttonDim);
            Vector3 BRF = new Vector3(+buttonDim, 0, +buttonDim);
            Vector3 TRF = new Vector3(+buttonDim, buttonHeight, +buttonDim);

            Vector3 TLB = new Vector3(-buttonDim, buttonHeight, -buttonDim);
            Vector3 BLB = new Vector3(-buttonDim, 0, -buttonDim);
            Vector3 BRB = new Vector3(+buttonDim, 0, -buttonDim);
            Vector3 TRB = new Vector3(+buttonDim, buttonHeight, -buttonDim);

            Vector3 front = new Vector3(0, 0, 1);
            Vector3 back = new Vector3(0, 0, -1);
            Vector3 top = new Vector3(0, 1, 0);
            Vector3 bottom = new Vector3(0, -1, 0);
            Vector3 left = new Vector3(-1, 0, 0);
            Vector3 right = new Vector3(1, 0, 0);

            // Each face maps v = 1 to its top edge and v = 0 to its bottom edge, so the whole
            // texture is stretched over every face.
            Vector2 texTL = new Vector2(0, 1);
            Vector2 texBL = new Vector2(0, 0);
            Vector2 texTR = new Vector2(1, 1);
            Vector2 texBR = new Vector2(1, 0);

            VertexPositionNormalTexture[] vertices;

            // Every face is wound clockwise as seen from outside. XNA's default counter-clockwise
            // culling treats those triangles as front faces, so swapping two vertices of a
            // triangle would hide it from outside. The back, left and right faces change which
            // corners count as TL or TR to keep the same winding when viewed from their own side.
            vertices = new VertexPositionNormalTexture[]   
            {
                // Front Face
                new VertexPositionNormalTexture(TLF, front, texTL),                                    
                new VertexPositionNormalTexture(TRF, front, texTR),                                    
                new VertexPositionNormalTexture(BLF, front, texBL),                                    

                new VertexPositionNormalTexture(BLF, front, texBL),                                    
                new VertexPositionNormalTexture(TRF, front, texTR),                                    
                new VertexPositionNormalTexture(BRF, front, texBR),

                // Back Face
                new VertexPositionNormalTexture(TRB, back, texTL),                                    
                new VertexPositionNormalTexture(TLB, back, texTR),                                    
                new VertexPositionNormalTexture(BRB, back, texBL),                                    

                new VertexPositionNormalTexture(BRB, back, texBL), 
                new VertexPositionNormalTexture(TLB, back, texTR), 
                new VertexPositionNormalTexture(BLB, back, texBR),

                // Left Face
                new VertexPositionNormalTexture(TLB, left, texTL), 
                new VertexPositionNormalTexture(TLF, left, texTR), 
                new VertexPositionNormalTexture(BLB, left, texBL), 

                new VertexPositionNormalTexture(BLB, left, texBL), 
                new VertexPositionNormalTexture(TLF, left, texTR), 
                new VertexPositionNormalTexture(BLF, left, texBR),

                // Right Face
                new VertexPositionNormalTexture(TRF, right, texTL), 
                new VertexPositionNormalTexture(TRB, right, texTR), 
                new VertexPositionNormalTexture(BRF, right, texBL), 

                new VertexPositionNormalTexture(BRF, right, texBL), 
                new VertexPositionNormalTexture(TRB, right, texTR), 
                new VertexPositionNormalTexture(BRB, right, texBR),

                // Top Face
                new VertexPositionNormalTexture(TLB, top, texTL), 
                new VertexPositionNormalTexture(TRB, top, texTR), 
                new VertexPositionNormalTexture(TLF, top, texBL), 

                new VertexPositionNormalTexture(TLF, top, texBL), 
                new VertexPositionNormalTexture(TRB, top, texTR), 
                new VertexPositionNormalTexture(TRF, top, texBR),

                // Bottom Face
                new VertexPositionNormalTexture(BLF, bottom, texTL), 
                new VertexPositionNormalTexture(BRF, bottom, texTR), 
                new VertexPositionNormalTexture(BLB, bottom, texBL), 

                new VertexPositionNormalTexture(BLB, bottom, texBL), 
                new VertexPositionNormalTexture(BRF, bottom, texTR), 
                new VertexPositionNormalTexture(BRB, bottom, texBR), 
            };

            // Built on the device the base class provides; WriteOnly suits a buffer that is filled
            // once and only drawn from afterwards.
            VertexBuffer buffer = new VertexBuffer(_device,
                                                    typeof(VertexPositionNormalTexture),
                                                    vertices.Length,
                                                    BufferUsage.WriteOnly);

            buffer.SetData(vertices);

            return buffer;
        }

        /// <summary>
        /// Builds the slab the button sits on. It spans x and z from -0.5 to 0.5 but y only from
        /// -0.5 to 0, so its top face lies on the block's local origin, the same plane the button
        /// column rises from. The vertex list and winding match BuildButton. Top and bottom come
        /// before left and right here, which does not matter because Render draws all 12 triangles
        /// together.
        /// </summary>
        public VertexBuffer BuildBuffer()
        {
            // Create the vertices of the cube faces.
            Vector3 TLF = new Vector3(-0.5f, 0, 0.5f);

            Vector3 BLF = new Vector3(-0.5f, -0.5f, 0.5f);
            Vector3 BRF = new Vector3(+0.5f, -0.5f, 0.5f);
            Vector3 TRF = new Vector3(+0.5f, 0, 0.5f);

            Vector3 TLB = new Vector3(-0.5f, 0, -0.5f);
            Vector3 BLB = new Vector3(-0.5f, -0.5f, -0.5f);
            Vector3 BRB = new Vector3(+0.5f, -0.5f, -0.5f);
            Vector3 TRB = new Vector3(+0.5f, 0, -0.5f);

            Vector3 front = new Vector3(0, 0, 1);
            Vector3 back = new Vector3(0, 0, -1);
            Vector3 top = new Vector3(0, 1, 0);
            Vector3 bottom = new Vector3(0, -1, 0);
            Vector3 left = new Vector3(-1, 0, 0);
            Vector3 right = new Vector3(1, 0, 0);

            Vector2 texTL = new Vector2(0, 1);
            Vector2 texBL = new Vector2(0, 0);
            Vector2 texTR = new Vector2(1, 1);
            Vector2 texBR = new Vector2(1, 0);

            VertexPositionNormalTexture[] vertices;

            vertices = new VertexPositionNormalTexture[]   
            {                
                new VertexPositionNormalTexture(TLF, front, texTL),                                    
                new VertexPositionNormalTexture(TRF, front, texTR),                                    
                new VertexPositionNormalTexture(BLF, front, texBL),                                    

                new VertexPositionNormalTexture(BLF, front, texBL),                                    
                new VertexPositionNormalTexture(TRF, front, texTR),                                    
                new VertexPositionNormalTexture(BRF, front, texBR),

                new VertexPositionNormalTexture(TRB, back, texTL),                                    
                new VertexPositionNormalTexture(TLB, back, texTR),                                    
                new VertexPositionNormalTexture(BRB, back, texBL),                                    

                new VertexPositionNormalTexture(BRB, back, texBL), 
                new VertexPositionNormalTexture(TLB, back, texTR), 
                new VertexPositionNormalTexture(BLB, back, texBR),

                new VertexPositionNormalTexture(TLB, top, texTL), 
                new VertexPositionNormalTexture(TRB, top, texTR), 
                new VertexPositionNormalTexture(TLF, top, texBL), 

                new VertexPositionNormalTexture(TLF, top, texBL), 
                new VertexPositionNormalTexture(TRB, top, texTR), 
                new VertexPositionNormalTexture(TRF, top, texBR),

                new VertexPositionNormalTexture(BLF, bottom, texTL), 
                new VertexPositionNormalTexture(BRF, bottom, texTR), 
                new VertexPositionNormalTexture(BLB, bottom, texBL), 

                new VertexPositionNormalTexture(BLB, bottom, texBL), 
                new VertexPositionNormalTexture(BRF, bottom, texTR), 
                new VertexPositionNormalTexture(BRB, bottom, texBR), 

                new VertexPositionNormalTexture(TLB, left, texTL), 
                new VertexPositionNormalTexture(TLF, left, texTR), 
                new VertexPositionNormalTexture(BLB, left, texBL), 

                new VertexPositionNormalTexture(BLB, left, texBL), 
                new VertexPositionNormalTexture(TLF, left, texTR), 
                new VertexPositionNormalTexture(BLF, left, texBR),

                new VertexPositionNormalTexture(TRF, right, texTL), 
                new VertexPositionNormalTexture(TRB, right, texTR), 
                new VertexPositionNormalTexture(BRF, right, texBL), 

                new VertexPositionNormalTexture(BRF, right, texBL), 
                new VertexPositionNormalTexture(TRB, right, texTR), 
                new VertexPositionNormalTexture(BRB, right, texBR),
            };

            // Create a new VertexBuffer, and copy our vertex data into it.
            VertexBuffer buffer = new VertexBuffer(_device,
                                                   typeof(VertexPositionNormalTexture),
                                                   vertices.Length,
                                                   BufferUsage.WriteOnly);
            // SetData copies the 36-vertex array into the GPU buffer; the local array is not
            // needed after this.
            buffer.SetData(vertices);

            // Return the finished product.
            return buffer;
        }

        public override void Render(BasicEffect effect)
        {
            // The caller's world matrix is saved so it can be put back at the end; without that,
            // each block's translation would pile onto the next object drawn with the same effect.
            Matrix _oldWorld = effect.World;

            // With XNA's row-vector convention, multiplying on the right applies the Position
            // translation after whatever transform the effect already holds.
            effect.World *= Matrix.CreateTranslation(Position);

            effect.TextureEnabled = true;
            effect.LightingEnabled = true;
            effect.VertexColorEnabled = false;

            effect.Texture = _groundTexture;
            // Alpha comes from the base Block and applies to both the slab and the button.
            effect.Alpha = Alpha;

            _device.SetVertexBuffer(_cubeBuffer);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // 12 triangles use the 36 vertices starting at index 0, which covers the whole
                // buffer.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);
            }

            // Lighting stays off when Render returns; only World is restored, so texture, lighting
            // and alpha settings carry over to whatever the caller draws next.
            effect.LightingEnabled = false;

            if (State == SwitchState.On)
            {
                effect.Texture = _buttonOnTexture;
                _device.SetVertexBuffer(_buttonBuffer);

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);
                }
            }

            if (State == SwitchState.Off)
            {
                // A pressed button sits lower in the block
                effect.World *= Matrix.CreateTranslation(new Vector3(0, -0.1f, 0));
                // After the 0.1 drop, the column's top sits at y 0.15 instead of 0.25, and its
                // lower 0.1 lies inside the slab.
                effect.Texture = _buttonOffTexture;
                _device.SetVertexBuffer(_buttonBuffer);

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);
                }
            }

            // Undoes both the block translation and any button offset in one step.
            effect.World = _oldWorld;
        }


        public int LimitWeight
        {
            get
            {
                return _limitWeight;
            }
            set
            {
                _limitWeight = value;
            }
        }
    }
}
