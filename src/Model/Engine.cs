/*
 * Runs one level of the block-rolling game. Run selects the theme, builds a grid of blocks from
 * the level's text rows, and places the cube on the start cell through ResetLevel. Each Update
 * advances the cube, camera, fragile and chrono blocks and any queued hide or show updaters. When
 * a move or an updater ends, the two cells under the cube's halves are looked up: TestFall decides
 * whether and how the cube falls, and HitBlock applies exit, switch, fragile and chrono effects.
 * Switch and chrono actions queue BlockRemove and BlockAppear updaters, and the LevelCompleted and
 * LevelFailed events report the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Block.Level;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Block.Model
{
    /// <summary>
    /// Engine of the game. Compute all update and all asked rendering.
    /// </summary>
    public class Engine
    {
        #region Fields

        /// <summary>
        /// Starts as Done and becomes Playing only in Run; Update skips work only in Pause, so Done
        /// does not stop updates.
        /// </summary>
        private EngineState _state = EngineState.Done;
        private Cube _cube;
        private Game1 _game;
        private Matrix ViewMatrix = Matrix.Identity;
        public float ViewOrientation;
        /// <summary>
        /// Indexed [row, col]; a cell stays null where the level character has no definition.
        /// </summary>
        public Block[,] _blocks;

        /// <summary>
        /// These three lists are rebuilt by each ParseLevel and hold the blocks that need per-frame
        /// updates or switch grouping.
        /// </summary>
        private List<SwitchBlock> _switches = new List<SwitchBlock>();
        private List<FragileBlock> _fragiles = new List<FragileBlock>();
        private List<ChronoBlock> _chronos = new List<ChronoBlock>();

        private int _columnCount;
        private int _rowCount;
        private int _startRow;
        private int _startColumn;
        /// <summary>
        /// Offsets that center the grid on the world origin; with 7 columns _origineX is -3, so
        /// columns 0 to 6 map to x from -3 to 3.
        /// </summary>
        private int _origineX;
        private int _origineY;

        /// <summary>
        /// Hide and show animations still running; they are removed once they report Done.
        /// </summary>
        private List<IUpdater> _updaters = new List<IUpdater>();
        
        #endregion

        public event EventHandler LevelCompleted;

        public event EventHandler LevelFailed;

        public EngineState State { get { return _state; } }

        public Camera Camera { get { return _camera; } set { _camera = value; } }
        
        private Camera _camera;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="game"></param>
        public Engine(Game1 game, Camera camera)
        {
            _game = game;
            _camera = camera;
            _cube = new Cube(this, _game);
        }

        /// <summary>
        /// Specify the level to be playing.
        /// </summary>
        /// <param name="level"></param>
        internal void Run(Level.Level level)
        {
            _game.SelectTheme(level.Theme);
            _state = EngineState.Playing;
            ParseLevel(level);
            ResetLevel();
        }

        private void NotifyLevelCompleted()
        {
            if (LevelCompleted != null)
            {
                LevelCompleted(this, EventArgs.Empty);
            }
        }

        private void NotifyFailed()
        {
            if (LevelFailed != null)
            {
                LevelFailed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Prepare the level
        /// </summary>
        /// <param name="level"></param>
        private void ParseLevel(Level.Level level)
        {
            // The width is the longest row, so shorter rows leave their trailing cells null.
            _columnCount = level.Rows.Max(l => l.Length);
            _rowCount = level.Rows.Length;

            _origineX = -(_columnCount >> 1);
            _origineY = -(_rowCount >> 1);

            _blocks = new Block[_rowCount, _columnCount];
            _switches.Clear();
            _chronos.Clear();
            _fragiles.Clear();

            for (int row = 0; row < level.Rows.Length; row++)
            {
                string line = level.Rows[row];
                for (int col = 0; col < line.Length; col++)
                {
                    Block block = null;
                    char id = line[col];
                    // Characters without a definition leave the cell null, so the cube finds no
                    // block there.
                    if (level.Definitions.ContainsKey(id))
                    {
                        LevelItem lv = level.Definitions[id];
                        if (lv is Ground)
                        {
                            Ground g = lv as Ground;
                            if (!g.IsFragile)
                            {
                                // IsDefaultEmpty is kept so that ResetLevel can restore the
                                // ground's starting state.
                                block = new GroundBlock(_game, id)
                                {
                                    Position = new Vector3(_origineX + col, 0, _origineY + row),
                                    IsEmpty = g.IsEmpty,
                                    IsDefaultEmpty = g.IsEmpty
                                };
                            }
                            else
                            {
                                block = new FragileBlock(_game, id)
                                {
                                    Position = new Vector3(_origineX + col, 0, _origineY + row),
                                    IsEmpty = g.IsEmpty,
                                };
                                _fragiles.Add((FragileBlock)block);
                            }
                        }
                        if (lv is Chrono)
                        {
                            Chrono c = lv as Chrono;
                            block = new ChronoBlock(_game, c.Time, id)
                            {
                                Position = new Vector3(_origineX + col, 0, _origineY + row),
                                IsEmpty = false,
                                Action = c.Action,
                            };
                            _chronos.Add((ChronoBlock)block);
                        }
                        if (lv is Exit)
                        {
                            block = new ExitBlock(_game, id)
                            {
                                Position = new Vector3(_origineX + col, 0, _origineY + row),
                            };
                        }
                        if (lv is Switch)
                        {
                            Switch s = lv as Switch;
                            block = new SwitchBlock(_game, id)
                            {
                                LimitWeight = s.LimitWeight,
                                Position = new Vector3(_origineX + col, 0, _origineY + row),
                                OnAction = s.OnAction,
                                OffAction = s.OffAction,
                                State = s.InitialState,
                                DefaultState = s.InitialState,
                            };
                            _switches.Add(block as SwitchBlock);
                        }
                        // The start cell is remembered for ResetLevel and is built as plain
                        // ground.
                        if (lv is Start)
                        {
                            _startColumn = col;
                            _startRow = row;
                            block = new GroundBlock(_game, id)
                            {
                                Position = new Vector3(_origineX + col, 0, _origineY + row),
                            }; 
                        }
                        if (block != null)
                        {
                            _blocks[row, col] = block;
                        }

                    }
                }
            }
        }

        public void Pause()
        {
            // Pause is entered only from Playing, and Resume returns only from Pause.
            if (_state == EngineState.Playing)
            {
                _state = EngineState.Pause;
            }
        }

        public void Resume()
        {
            if (_state == EngineState.Pause)
            {
                _state = EngineState.Playing;
            }
        }

        /// <summary>
        /// Update the engine
        /// </summary>
        /// <param name="gameTime"></param>
        internal void Update(GameTime gameTime)
        {
            // While paused nothing advances, chrono timers and fading blocks included.
            if (_state == EngineState.Pause)
            {
                return;
            }
            
            _cube.Update(gameTime);
            _camera.Update(gameTime);

            foreach (FragileBlock fragile in _fragiles)
            {
                fragile.Update(gameTime);
            }

            foreach (ChronoBlock chrono in _chronos)
            {
                chrono.Update(gameTime);
            }

            // Iterates a copy because finished updaters are removed from _updaters inside the
            // loop; changing the list while enumerating it directly would throw.
            foreach (IUpdater up in _updaters.ToArray())
            {
                up.Update(gameTime);
                if (up.MoveState == MoveState.Done)
                {
                    _updaters.Remove(up);
                    // A finished hide or show can remove or add support under the cube, so the
                    // fall test is repeated for its current cells.
                    Block b1 = null;
                    Block b2 = null;
                    GetTouchingBlocks(ref b1, ref b2);
                    TestFall(b1, b2);
                }
            }

            // A triggered chrono is put back to Stop and runs its action once; since StartChrono
            // only starts a stopped clock, stepping on it again restarts it.
            foreach (ChronoBlock chrono in _chronos)
            {
                if(chrono.State == ChronoBlock.ClockState.Triggered)
                {
                    chrono.State = ChronoBlock.ClockState.Stop;
                    RunAction(chrono.Action);
                }
            }
            switch (_cube.State)
            {
                case CubeState.Moving:
                case CubeState.Waiting:
                case CubeState.Falling:                
                    break;
                // LevelFailed is raised on every Update while the cube stays Dead.
                case CubeState.Dead:
                    NotifyFailed();
                    break;
            }
        }

        /// <summary>
        /// Run the switch action
        /// </summary>
        /// <param name="switchBlock"></param>
        /// <param name="weight"></param>
        private void Switch(SwitchBlock switchBlock, int weight)
        {
            // The pressed switch flips to the opposite of its own state. With LimitWeight 2, a
            // cube lying across it (weight 1) does nothing, while a standing cube (weight 2)
            // toggles it.
            SwitchState switchState = SwitchState.Off;

            if (weight < switchBlock.LimitWeight)
            {
                return;
            }

            if (switchBlock.State == SwitchState.Off)
            {
                switchState = SwitchState.On;
            }

            // Every switch sharing the Id gets the same new state, so linked switches stay in
            // step.
            foreach (SwitchBlock s in _switches)
            {
                if (s.Id == switchBlock.Id)
                {
                    s.State = switchState;
                }
            }

            switch (switchState)
            {
                case SwitchState.Off:
                    RunAction(switchBlock.OffAction);
                    break;
                case SwitchState.On:
                    RunAction(switchBlock.OnAction);
                    break;
            }
        }

        /// <summary>
        /// Execute an level action
        /// </summary>
        /// <param name="action"></param>
        private void RunAction(Level.Action action)
        {
            // SetEmptyGround hides or shows every ground block whose Id matches; OfType walks the
            // whole grid and skips null cells.
            if (action is SetEmptyGround)
            {
                SetEmptyGround seg = action as SetEmptyGround;
                if (seg.IsEmpty)
                {
                    RemoveBlocks(_blocks.OfType<GroundBlock>().Where(b => b.Id == seg.Id));
                }
                else
                {
                    AppearBlocks(_blocks.OfType<GroundBlock>().Where(b => b.Id == seg.Id));
                }
            }
            if (action is ActionList)
            {
                ActionList actionList = action as ActionList;
                // Nested lists run recursively, in their listed order.
                foreach (Level.Action act in actionList.Actions)
                {
                    RunAction(act);
                }
            }
        }

        /// <summary>
        /// Remove blocs
        /// </summary>
        /// <param name="blocks"></param>
        private void RemoveBlocks(IEnumerable<GroundBlock> blocks)
        {
            // ToArray fixes the selection now, so the updater works on the blocks matched at this
            // moment.
            _updaters.Add(new BlockRemove(blocks.ToArray()));
        }

        private void AppearBlocks(IEnumerable<GroundBlock> blocks)
        {
            _updaters.Add(new BlockAppear(blocks.ToArray()));
        }

        public FollowCube CreateFollowView()
        {
            return new FollowCube(_cube);
        }

        public void ResetLevel()
        {
            // The cube is placed one unit above the start cell with both halves on that cell, so
            // it starts standing.
            _cube.Position = new Vector3(_origineX + _startColumn, 1, _origineY + _startRow);
            _cube.Col2 = _cube.Col1 = _startColumn;
            _cube.Row2 = _cube.Row1 = _startRow;
            _cube.Reset();
            // Hide and show animations still running belong to the play that ended.
            _updaters.Clear();

            foreach (Block block in _blocks)
            {
                SwitchBlock sw = block as SwitchBlock;
                if (sw != null)
                {
                    sw.State = sw.DefaultState;
                }
                GroundBlock ground = block as GroundBlock;
                if (ground != null)
                {
                    // Ground emptiness and visibility return to the values parsed from the level.
                    ground.IsEmpty = block.IsDefaultEmpty;
                    ground.IsVisible = !block.IsDefaultEmpty;
                }

                FragileBlock fragile = block as FragileBlock;
                if (fragile != null)
                {
                    // Fragile blocks drop any pending motion, become visible again and return to
                    // ground height Y = 0.
                    fragile.ClearUpdate();
                    fragile.IsEmpty = fragile.IsDefaultEmpty;
                    fragile.IsVisible = true;
                    fragile.Position.Y = 0;
                }
                ChronoBlock chrono = block as ChronoBlock;
                if (chrono != null)
                {
                    // Clocks are stopped and their needles are reset.
                    chrono.State = ChronoBlock.ClockState.Stop;
                    chrono.NeedleAngle = 0;
                }
            }
        }

        private void TestFall(Block b1, Block b2)
        {
            // If both halves lack support the cube drops straight down, and if both have support
            // it stays. Only a lying cube with one unsupported half reaches the tipping cases,
            // because a standing cube has the same block for b1 and b2.
            if (Block.IsNullOrEmpty(b2) && Block.IsNullOrEmpty(b1))
            {
                _cube.Fall(FallRotation.Identity);
                return;
            }
            if (!Block.IsNullOrEmpty(b2) && !Block.IsNullOrEmpty(b1))
            {
                return;
            }
            // Equal columns mean the cube lies along a column, spanning two rows.
            if (_cube.Col1 == _cube.Col2)
            {
                // Row1 is the back half; it tips back when that half is unsupported.
                if (Block.IsNullOrEmpty(b1))
                {
                    _cube.Fall(FallRotation.RotationXBack);
                    return;
                }
                if (Block.IsNullOrEmpty(b2))
                {
                    _cube.Fall(FallRotation.RotationX);
                    return;
                }
            }
            else
            {
                // Otherwise the cube lies along a row; the unsupported half picks the direction of
                // the Z rotation.
                if (Block.IsNullOrEmpty(b1))
                {
                    _cube.Fall(FallRotation.RotationZ);
                    return;
                }
                if (Block.IsNullOrEmpty(b2))
                {
                    _cube.Fall(FallRotation.RotationZBack);
                    return;
                }
            }
        }

        /// <summary>
        /// Compute block where were the cube.
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        private void GetTouchingBlocks(ref Block b1, ref Block b2)
        {
            b1 = GetBlock(_cube.Row1, _cube.Col1);
            b2 = GetBlock(_cube.Row2, _cube.Col2);

        }

        /// <summary>
        /// Get the Block according to the column and the row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private Block GetBlock(int row, int col)
        {
            // Cells outside the grid return null, the same as an undefined cell.
            if (row < 0 || row >= _rowCount) return null;
            if (col < 0 || col >= _columnCount) return null;
            return _blocks[row, col];
        }

        /// <summary>
        /// Render all
        /// </summary>
        public void Render()
        {
            // A new effect and projection are built on each call, and the effect is disposed at its
            // end; the aspect ratio follows the current viewport.
            BasicEffect basicEffect = new BasicEffect(_game.GraphicsDevice);
            float fieldOfView = MathHelper.ToRadians(45);
            // A 45 degree field of view, with near and far planes at 1 and 100 units.
            basicEffect.Projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, (float)_game.GraphicsDevice.Viewport.Width / _game.GraphicsDevice.Viewport.Height, 1F, 100F);
            basicEffect.View = _camera.ViewMatrix;
            basicEffect.EnableDefaultLighting();

            _cube.Render(basicEffect);

            foreach (Block block in _blocks)
            {
                if (block != null)
                {
                    block.Render(basicEffect);
                }
            }
            basicEffect.Dispose();
        }

        internal void MoveCube(MoveDirection moveDirection)
        {
            // Input is ignored unless the cube is at rest.
            if (_cube.State == CubeState.Waiting)
            {
                _cube.Move(moveDirection);
            }
        }

        internal void MoveDone(Cube cube)
        {
            Block b1 = null;
            Block b2 = null;
            GetTouchingBlocks(ref b1, ref b2);
            // Only a cube that settled into Waiting is resolved; any other state means it is still
            // moving or already falling.
            switch (_cube.State)
            {
                case CubeState.Waiting:
                    break;
                default:
                    return;
            }
            TestFall(b1, b2);
            // When both halves share one cell the cube is standing, and its full weight of 2 goes
            // onto that single block.
            if (b2 == b1)
            {
                if (!Block.IsNullOrEmpty(b1))
                {
                    HitBlock(b1, 2);
                }
                return;
            }

            // After each move in which the cube ends lying, every fragile block not under it
            // starts oscillating.
            foreach (FragileBlock fragile in _fragiles)
            {
                if (fragile != b1 && fragile != b2)
                {
                    fragile.StartOscillation();
                }
            }

            // Each lying half presses its block with weight 1, which is too little for exits and
            // fragile blocks.
            if (!Block.IsNullOrEmpty(b1))
            {
                HitBlock(b1, 1);
            }
            if (!Block.IsNullOrEmpty(b2))
            {
                HitBlock(b2, 1);
            }
        }

        /// <summary>
        /// Called after a move for each block touched by the cube.
        /// Execute what the cube needs to do according to the block touching.
        /// </summary>
        /// <param name="block"></param>
        /// <param name="weight"></param>
        private void HitBlock(Block block, int weight)
        {
            // The level is completed only when the cube stands upright on the exit.
            if (block is ExitBlock && weight > 1)
            {
                NotifyLevelCompleted();
            }
            if (block is SwitchBlock)
            {
                Switch((SwitchBlock)block, weight);
            }
            // A standing cube breaks a fragile block; the block falls and the cube drops straight
            // down with it.
            if (block is FragileBlock && weight > 1)
            {
                FragileBlock fragile = block as FragileBlock;
                fragile.StartFall();
                _cube.Fall(FallRotation.Identity);
            }
            if (block is ChronoBlock)
            {
                StartChrono((ChronoBlock)block);
            }
        }

        private void StartChrono(ChronoBlock chronoBlock)
        {
            // Only a stopped clock is started, so hitting a running chrono does not reset its
            // timer.
            if (chronoBlock.State == ChronoBlock.ClockState.Stop)
            {
                chronoBlock.State = ChronoBlock.ClockState.Running;
            }
        }

    }
}
