/*
 * Draws a tall textured box and animates it through one active updater at a time. Move picks the
 * MoveInfo table for a direction and installs a CubeMove, and Fall installs a CubeFall. Each
 * Update advances that updater, and when it reports Done the cube drops it and calls
 * Engine.MoveDone. Render builds the world matrix from the settled rotation, the in-progress
 * transition and the position. All cubes share one static vertex buffer, built when the first cube
 * is constructed.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Block.Model
{
    public class Cube
    {
        /// <summary>
        /// Shared by every Cube and built once by the first Initialize call, using that cube's
        /// graphics device. Render relies on the order of faces inside it.
        /// </summary>
        private static VertexBuffer _cubeBuffer;
        private GraphicsDevice _device;
        private Texture2D _texture;
        private Texture2D _topTexture;
        public CubeState State
        {
            get { return _state; }
            set
            {
                _state = value;
            }
        }
        /// <summary>
        /// Render composes these as RotationMatrix * TransitionMatrix * translation(Position).
        /// RotationMatrix holds the settled orientation. TransitionMatrix holds the partial roll of
        /// a running CubeMove, which sets it back to identity when the move ends.
        /// </summary>
        public Vector3 Position = Vector3.Zero;
        public Matrix TransitionMatrix = Matrix.Identity;
        public Matrix RotationMatrix = Matrix.Identity;
        private CubeState _state = CubeState.Waiting ;

        /// <summary>
        /// Row and column indices. Each is shifted by the matching MoveInfo delta when a CubeMove
        /// finishes; this class only stores them.
        /// </summary>
        public int Row1;
        public int Row2;
        public int Col1;
        public int Col2;
        /// <summary>
        /// Move for each direction. A finished CubeMove replaces all four with the tables carried
        /// by the MoveInfo it ran, so they follow the current orientation. Reset restores these
        /// starting values.
        /// </summary>
        public MoveInfo LeftMove = MoveInfo.DownLeft;
        public MoveInfo RightMove = MoveInfo.DownRight;
        public MoveInfo FrontMove = MoveInfo.DownFront;
        public MoveInfo BackMove = MoveInfo.DownBack;
        /// <summary>
        /// Running sum of the angles passed to the Rotate methods, kept beside RotationMatrix and
        /// zeroed by Reset.
        /// </summary>
        private Vector3 _rotation;

        /// <summary>
        /// The running animation, or null when idle. Move ignores input while it is set.
        /// </summary>
        private Updater<Cube> _cubeUpdate;
        private Engine _engine;

        /// <summary>
        /// Post-multiplies, so with XNA's row vectors the new turn is applied after the existing
        /// orientation.
        /// </summary>
        public void RotateX(float x)
        {
            _rotation.X += x;
            RotationMatrix *= Matrix.CreateRotationX(x);
        }

        public void RotateY(float y)
        {
            _rotation.Y += y;
            RotationMatrix *= Matrix.CreateRotationY(y);
        }

        public void RotateZ(float z)
        {
            _rotation.Z += z;
            RotationMatrix *= Matrix.CreateRotationZ(z);
        }

        /// <summary>
        /// Reads the side and tip textures from the game's current theme and stores the device
        /// before Initialize, because BuildBuffer needs _device.
        /// </summary>
        public Cube(Engine engine, Game1 game)
        {
            _engine = engine;
            var theme = game.CurrentTheme;
            _device = game.GraphicsDevice;
            _texture = theme.CubeSide;
            _topTexture = theme.CubeTip;

            Initialize();
        }

        /// <summary>
        /// Builds the static buffer only if no cube has built it yet, so later cubes reuse the
        /// first one's buffer.
        /// </summary>
        public void Initialize()
        {
            if (_cubeBuffer == null)
            {
                BuildBuffer();
            }
        }

        /// <summary>
        /// Fills 36 vertices, two triangles per face, for a box centred on the origin that is 1
        /// unit wide and deep and 2 units tall (Y from -1 to 1). The four side faces come first
        /// (vertices 0–23), then top and bottom (24–35). Render draws these two ranges with
        /// different textures, so reordering the faces changes which ones get the tip texture.
        /// </summary>
        public void BuildBuffer()
        {
            var frontTopLeft = new Vector3(-.5f, 1f, .5f);
            var frontBottomLeft = new Vector3(-.5f, -1f, .5f);
            var frontBottomRight = new Vector3(.5f, -1f, .5f);
            var frontTopRight = new Vector3(.5f, 1f, .5f);

            var backTopLeft = new Vector3(-.5f, 1f, -.5f);
            var backBottomLeft = new Vector3(-.5f, -1f, -.5f);
            var backBottomRight = new Vector3(.5f, -1f, -.5f);
            var backTopRight = new Vector3(.5f, 1f, -.5f);

            var frontNormal = new Vector3(0f, 0f, 1f);
            var backNormal = new Vector3(0f, 0f, -1f);
            var topNormal = new Vector3(0f, 1f, 0f);
            var bottomNormal = new Vector3(0f, -1f, 0f);
            var leftNormal = new Vector3(-1, 0, 0);
            var rightNormal = new Vector3(1, 0, 0);

            var topLeft = new Vector2(0, 0);
            var topRight = new Vector2(0, 1);
            var bottomLeft = new Vector2(1, 0);
            var bottomRight = new Vector2(1, 1);

            VertexPositionNormalTexture[] vertices = 
            {
                //front
                new VertexPositionNormalTexture(frontTopLeft, frontNormal, topLeft),
                new VertexPositionNormalTexture(frontTopRight, frontNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomLeft, frontNormal, topRight),
                new VertexPositionNormalTexture(frontBottomLeft, frontNormal,topRight),
                new VertexPositionNormalTexture(frontTopRight, frontNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomRight, frontNormal, bottomRight),

                //back
                new VertexPositionNormalTexture(backTopRight, backNormal, topLeft),
                new VertexPositionNormalTexture(backTopLeft, backNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomRight, backNormal, topRight),
                new VertexPositionNormalTexture(backBottomRight, backNormal, topRight),
                new VertexPositionNormalTexture(backTopLeft, backNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomLeft, backNormal, bottomRight),

                //left
                new VertexPositionNormalTexture(backTopLeft, leftNormal, topLeft),
                new VertexPositionNormalTexture(frontTopLeft, leftNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomLeft, leftNormal, topRight),
                new VertexPositionNormalTexture(backBottomLeft, leftNormal, topRight),
                new VertexPositionNormalTexture(frontTopLeft, leftNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomLeft, leftNormal, bottomRight),

                //Right
                new VertexPositionNormalTexture(frontTopRight, rightNormal, topLeft),
                new VertexPositionNormalTexture(backTopRight, rightNormal, bottomLeft),
                new VertexPositionNormalTexture(frontBottomRight, rightNormal, topRight),
                new VertexPositionNormalTexture(frontBottomRight, rightNormal, topRight),
                new VertexPositionNormalTexture(backTopRight, rightNormal, bottomLeft),
                new VertexPositionNormalTexture(backBottomRight, rightNormal, bottomRight),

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
            };
            _cubeBuffer = new VertexBuffer(_device, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            _cubeBuffer.SetData(vertices);
        }

        public void Render(BasicEffect effect)
        {
            // The incoming World is saved and restored at the end, so later draws with the same
            // effect are unaffected. Alpha is forced to 1 for the cube.
            var currentWorld = effect.World;
            effect.Alpha = 1.0f;
            // Example: with no move running, TransitionMatrix is identity, so the box is only
            // rotated about its centre and then moved to Position.
            effect.World = RotationMatrix * TransitionMatrix * Matrix.CreateTranslation(Position);

            //Draw Sides
            effect.Texture = _texture;
            effect.TextureEnabled = true;
            _device.SetVertexBuffer(_cubeBuffer);
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // 8 triangles from vertex 0 cover 24 vertices, which are the four side faces.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 0, 8);
            }

            //Draw top
            effect.Texture = _topTexture;
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // 4 triangles from vertex 24 cover the last 12 vertices, which are the top and
                // bottom faces, drawn with the tip texture.
                _device.DrawPrimitives(PrimitiveType.TriangleList, 24, 4);
            }

            effect.World = currentWorld;
        }

        /// <summary>
        /// Advances the active updater. When it finishes, the field is cleared before
        /// Engine.MoveDone runs, so a Move or Fall started from that callback is not blocked by the
        /// finished updater.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (_cubeUpdate != null)
            {
                _cubeUpdate.Update(gameTime);

                if (_cubeUpdate.MoveState == MoveState.Done)
                {
                    _cubeUpdate = null;
                    _engine.MoveDone(this);
                }
            }
        }

        /// <summary>
        /// Ignored while an updater runs. Each direction wraps the current table for that side in a
        /// new CubeMove, whose constructor also sets the state to Moving.
        /// </summary>
        public void Move(MoveDirection moveDirection)
        {
            if (_cubeUpdate != null) return;

            switch (moveDirection)
            {
                case MoveDirection.Back:
                    _cubeUpdate = new CubeMove(this, BackMove);
                    break;
                case MoveDirection.Front:
                    _cubeUpdate = new CubeMove(this, FrontMove);
                    break;
                case MoveDirection.Left:
                    _cubeUpdate = new CubeMove(this, LeftMove);
                    break;
                case MoveDirection.Right:
                    _cubeUpdate = new CubeMove(this, RightMove);
                    break;
            }
            _state = CubeState.Moving;
        }

        /// <summary>
        /// Unlike Move, this replaces any running updater without checking it.
        /// </summary>
        internal void Fall(FallRotation fallRotation)
        {
            _cubeUpdate = new CubeFall(this, fallRotation);
        }

        /// <summary>
        /// Resets rotation, state and move tables. Position, TransitionMatrix, the cell indices
        /// and any running updater are left unchanged.
        /// </summary>
        internal void Reset()
        {
            _rotation = Vector3.Zero;
            RotationMatrix = Matrix.Identity;
            _state = CubeState.Waiting;
            LeftMove = MoveInfo.DownLeft;
            RightMove = MoveInfo.DownRight;
            FrontMove = MoveInfo.DownFront;
            BackMove = MoveInfo.DownBack;
        }
    }
}
