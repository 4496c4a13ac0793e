/*
 * Tests the board engine on its own, with no screens. Each test builds a level, either a small
 * board written as a row string or one of the game's own levels, and runs it in a new Engine on
 * the fixture's game thread. The test then drives it with Drive's Roll and Frames and reads
 * private state through reflection. Roll gives each move 20 frames of 33 ms. The assertions treat
 * that as enough for a roll to settle, and falls and fades get extra frames before they are
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Block.Level;
using Block.Model;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static Block.Tests.Drive;

namespace Block.Tests
{
    /// <summary>
    /// Joining the "Game" collection hands this class the one shared GameFixture, whose thread owns
    /// the graphics device every Engine here needs.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        readonly GameFixture _fixture;

        public EngineTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A new Engine and Camera for each test keep one board's state from carrying into the
        /// next.
        /// </summary>
        Engine Run(Level.Level level)
        {
            var engine = new Engine(_fixture.Game, new Camera());
            engine.Run(level);
            return engine;
        }

        /// <summary>
        /// A board from rows split by '|': x ground, S start, E exit, f fragile, t hidden ground.
        /// </summary>
        static Level.Level Board(string rows, params KeyValuePair<char, LevelItem>[] more)
        {
            // Characters with no entry here, such as the spaces in the fall cases, are the cells
            // the tests use as holes. Extra items are added with Dictionary.Add, so reusing one of
            // these five letters would throw.
            var definitions = new Dictionary<char, LevelItem>
            {
                { 'x', new Ground() },
                { 'S', new Start() },
                { 'E', new Exit() },
                { 'f', new Ground { IsFragile = true } },
                { 't', new Ground { IsEmpty = true } },
            };
            foreach (var item in more)
            {
                definitions.Add(item.Key, item.Value);
            }
            // Splitting on '|' turns "1x1S|t" into two rows, so 't' sits at row 1, column 0.
            return new Level.Level { Theme = ThemeId.Paper, Rows = rows.Split('|'), Definitions = definitions, CameraDistance = 5 };
        }

        /// <summary>
        /// The order Row1, Col1, Row2, Col2 matches the expected arrays in the assertions.
        /// </summary>
        static int[] Cells(Cube cube)
        {
            return new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 };
        }

        /// <summary>
        /// The block starts upright at (3,3) on a 7 by 7 board. L and R change columns, F adds rows
        /// and B subtracts them. For example, "L" lays it over columns 1 and 2, "LL" stands it at
        /// column 0, and "LR" brings it back to (3,3).
        /// </summary>
        [Theory]
        [InlineData("L", 3, 1, 3, 2)]
        [InlineData("R", 3, 4, 3, 5)]
        [InlineData("F", 4, 3, 5, 3)]
        [InlineData("B", 1, 3, 2, 3)]
        [InlineData("LL", 3, 0, 3, 0)]
        [InlineData("LR", 3, 3, 3, 3)]
        [InlineData("LF", 4, 1, 4, 2)]
        [InlineData("LB", 2, 1, 2, 2)]
        [InlineData("FF", 6, 3, 6, 3)]
        [InlineData("FB", 3, 3, 3, 3)]
        [InlineData("FL", 4, 2, 5, 2)]
        [InlineData("FR", 4, 4, 5, 4)]
        public void EachRollCoversTheRightCellsAndMovesTheBlockOverThem(string moves, int row1, int col1, int row2, int col2)
        {
            _fixture.Run(() =>
            {
                Engine engine = Run(Board("xxxxxxx|xxxxxxx|xxxxxxx|xxxSxxx|xxxxxxx|xxxxxxx|xxxxxxx"));
                Cube cube = Cube(engine);
                Roll(engine, moves);
                Assert.Equal(CubeState.Waiting, cube.State);
                Assert.Equal(new[] { row1, col1, row2, col2 }, Cells(cube));
                // The expected world X is the mean column minus 3, so the centre cell sits at the
                // origin. For "L", that is -3 + 1.5 = -1.5.
                Assert.Equal(-3 + (col1 + col2) / 2f, cube.Position.X, 4);
                Assert.Equal(-3 + (row1 + row2) / 2f, cube.Position.Z, 4);
                // An upright block's centre is 1 above the board and a lying one's is 0.5, which
                // is how the two cells being equal shows up.
                Assert.Equal(row1 == row2 && col1 == col2 ? 1f : 0.5f, cube.Position.Y, 4);
            });
        }

        /// <summary>
        /// In the first four cases the roll lays the block with one half on a space, and the
        /// expected rotation tips it toward that half. A left half gives RotationZ, right gives
        /// RotationZBack, back gives RotationXBack and front gives RotationX. "S" rolled left puts
        /// both halves off the board and expects Identity. "xxS" puts both on ground, so the block
        /// must not fall.
        /// </summary>
        [Theory]
        [InlineData("S", "L", FallRotation.Identity)]
        [InlineData("x xS", "L", FallRotation.RotationZ)]
        [InlineData("Sx x", "R", FallRotation.RotationZBack)]
        [InlineData("x| |x|S", "B", FallRotation.RotationXBack)]
        [InlineData("S|x| |x", "F", FallRotation.RotationX)]
        [InlineData("xxS", "L", null)]
        public void ABlockFallsTowardItsUnsupportedHalf(string rows, string moves, FallRotation? rotation)
        {
            _fixture.Run(() =>
            {
                Engine engine = Run(Board(rows));
                Cube cube = Cube(engine);
                Roll(engine, moves);
                // The null case only checks that the roll ended normally, since there is no fall
                // to inspect.
                if (rotation == null)
                {
                    Assert.Equal(CubeState.Waiting, cube.State);
                    return;
                }
                Assert.Equal(CubeState.Falling, cube.State);
                // The cube's _cubeUpdate must be a CubeFall here; any other updater makes the cast
                // inside Field throw.
                Assert.Equal(rotation, Field<FallRotation>(Field<CubeFall>(cube, "_cubeUpdate"), "_fallRotation"));

                int failed = 0;
                // The handler is added only after the fall has begun, so it counts the failure the
                // fall itself raises within the next 20 frames, and the cube must end Dead.
                engine.LevelFailed += (sender, e) => failed++;
                Frames(engine, 20);
                Assert.Equal(CubeState.Dead, cube.State);
                Assert.True(failed > 0);
            });
        }

        /// <summary>
        /// "ExS" rolled left lays the block over columns 0 and 1, covering the exit while lying,
        /// and expects no completion. "ExxS" needs two rolls to stand the block upright on column
        /// 0, and expects exactly one.
        /// </summary>
        [Theory]
        [InlineData("ExS", "L", 0)]
        [InlineData("ExxS", "LL", 1)]
        public void OnlyAnUprightBlockCompletesTheLevelOnTheExit(string rows, string moves, int completions)
        {
            _fixture.Run(() =>
            {
                Engine engine = Run(Board(rows));
                int completed = 0;
                engine.LevelCompleted += (sender, e) => completed++;
                Roll(engine, moves);
                Assert.Equal(completions, completed);
            });
        }

        [Fact]
        public void SwitchesNeedTheirWeightAndToggleWithTheirTwins()
        {
            _fixture.Run(() =>
            {
                // With LimitWeight 2, a block lying with one half on a switch does not press it,
                // but an upright block does. Both '1' cells share this one definition, which the
                // twin assertions show acting together.
                var lever = new Switch
                {
                    LimitWeight = 2,
                    InitialState = SwitchState.Off,
                    OnAction = new SetEmptyGround { Id = 't', IsEmpty = false },
                    OffAction = new SetEmptyGround { Id = 't', IsEmpty = true },
                };
                Engine engine = Run(Board("1x1S|t", new KeyValuePair<char, LevelItem>('1', lever)));
                var pressed = (SwitchBlock)BlockAt(engine, 0, 0);
                var twin = (SwitchBlock)BlockAt(engine, 0, 2);
                Model.Block bridge = BlockAt(engine, 1, 0);
                // Hidden ground starts both empty and unseen, so the block could not cross it yet.
                Assert.True(bridge.IsEmpty);
                Assert.False(bridge.IsVisible);

                // The first L lays the block over columns 1 and 2, putting half of it on the twin
                // at column 2, which stays Off. The second L stands the block on column 0 and
                // turns both switches On.
                Roll(engine, "L");
                Assert.Equal(SwitchState.Off, twin.State);

                Roll(engine, "L");
                Assert.Equal(SwitchState.On, pressed.State);
                Assert.Equal(SwitchState.On, twin.State);
                // The bridge comes in as a fade, so extra frames let it finish before its
                // emptiness is checked.
                Frames(engine, 10);
                Assert.False(bridge.IsEmpty);
                Assert.True(bridge.IsVisible);

                // Lying back over the twin does not toggle it. Standing on column 0 again turns
                // both switches Off, and the bridge empties once more.
                Roll(engine, "R");
                Assert.Equal(SwitchState.On, twin.State);
                Roll(engine, "L");
                Assert.Equal(SwitchState.Off, pressed.State);
                Assert.Equal(SwitchState.Off, twin.State);
                Frames(engine, 10);
                Assert.True(bridge.IsEmpty);
            });
        }

        [Fact]
        public void PressingTheSwitchOnLevel7FadesTheBridgeIn()
        {
            _fixture.Run(() =>
            {
                // On level 7, one roll back puts the block on the switch at (6,1). The bridge at
                // (3,1) and (4,1) then fades in.
                Engine engine = Run(Level.Level.Levels[7]);
                Model.Block[] bridge = { BlockAt(engine, 3, 1), BlockAt(engine, 4, 1) };
                Assert.All(bridge, b => Assert.False(b.IsVisible));

                engine.MoveCube(MoveDirection.Back);
                Frames(engine, 20);
                Assert.Equal(SwitchState.On, ((SwitchBlock)BlockAt(engine, 6, 1)).State);
                // Twenty frames after the move the bridge is seen but still empty, with alpha
                // strictly between 0 and 1, so the fade is caught mid-way.
                Assert.All(bridge, b => Assert.True(b.IsVisible && b.IsEmpty && b.Alpha > 0 && b.Alpha < 1));

                Frames(engine, 10);
                Assert.All(bridge, b => Assert.False(b.IsEmpty));
                // Rolling back twice crosses the now solid bridge. The block ending Waiting rather
                // than Falling shows it held.
                Roll(engine, "BB");
                Assert.Equal(CubeState.Waiting, Cube(engine).State);
            });
        }

        [Fact]
        public void FragileTilesHoldALyingBlockAndBreakUnderAnUprightOne()
        {
            _fixture.Run(() =>
            {
                Engine engine = Run(Level.Level.Levels[4]);
                int completed = 0, failed = 0;
                engine.LevelCompleted += (sender, e) => completed++;
                // Resetting inside the handler makes a fall send the board back to its start,
                // which the second half of the test depends on.
                engine.LevelFailed += (sender, e) => { failed++; engine.ResetLevel(); };
                // "LLFRRF" is a full solution of level 4 that keeps the fragile tiles under a
                // lying block, and must complete the level exactly once.
                Roll(engine, "LLFRRF");
                Assert.Equal(1, completed);

                engine.ResetLevel();
                var broken = (FragileBlock)BlockAt(engine, 1, 2);
                // After "LF" the lying block rests on fragile tiles without breaking them, and the
                // tile at (2,2) shows a FragileWave as its updater.
                Roll(engine, "LF");
                Assert.False(BlockAt(engine, 1, 3).IsEmpty);
                Assert.IsType<FragileWave>(Field<object>(BlockAt(engine, 2, 2), "_updater"));

                // Standing upright on the fragile tile at (1,2) breaks it: it empties and drops
                // below the board while the block falls. After the fall, the reset from the
                // handler restores it whole, seen and back at height 0.
                Roll(engine, "L");
                Assert.True(broken.IsEmpty);
                Assert.Equal(CubeState.Falling, Cube(engine).State);
                Assert.True(broken.Position.Y < 0);
                Frames(engine, 20);
                Assert.Equal(1, failed);
                Assert.False(broken.IsEmpty);
                Assert.True(broken.IsVisible);
                Assert.Equal(0f, broken.Position.Y);
            });
        }

        [Fact]
        public void AClockRunsItsActionOnceWhenItsTimeIsUp()
        {
            _fixture.Run(() =>
            {
                // The clock at (3,11) on level 12 is started by one roll back.
                Engine engine = Run(Level.Level.Levels[12]);
                var clock = (ChronoBlock)BlockAt(engine, 3, 11);
                var updaters = Field<List<IUpdater>>(engine, "_updaters");
                Roll(engine, "B");
                Assert.Equal(ChronoBlock.ClockState.Running, clock.State);
                // The using disposes the effect, a graphics resource, on the same thread that made
                // it.
                using (var effect = new BasicEffect(_fixture.Game.GraphicsDevice))
                {
                    clock.Render(effect);
                    Assert.False(effect.VertexColorEnabled);
                }

                // One-second frames step the clock in whole seconds. It still runs after 21 of
                // them and nothing has been queued, and the 22nd stops it and queues exactly one
                // updater.
                Frames(engine, 21, TimeSpan.FromSeconds(1));
                Assert.Equal(ChronoBlock.ClockState.Running, clock.State);
                Assert.Empty(updaters);
                Frames(engine, 1, TimeSpan.FromSeconds(1));
                Assert.Equal(ChronoBlock.ClockState.Stop, clock.State);
                Assert.Single(updaters);

                // The next frame runs the clock's action. It empties every ground tile with Id 'x'
                // and drops the block, after which the updater list is empty again.
                Frames(engine, 1, TimeSpan.FromSeconds(1));
                Assert.All(engine._blocks.OfType<GroundBlock>().Where(b => b.Id == 'x'), b => Assert.True(b.IsEmpty));
                Assert.Equal(CubeState.Falling, Cube(engine).State);
                Frames(engine, 5);
                Assert.Empty(updaters);
            });
        }

        [Fact]
        public void ResetPutsTilesSwitchesAndClocksBack()
        {
            _fixture.Run(() =>
            {
                // The switch needs only an upright block, turns the 't' bridge solid, and has no
                // action for Off.
                var lever = new Switch { LimitWeight = 1, InitialState = SwitchState.Off, OnAction = new SetEmptyGround { Id = 't', IsEmpty = false } };
                var clock = new Chrono { Time = 60000 };
                // The row reads, by column: 0 fragile, 1 and 2 ground, 3 switch, 4 clock, 5
                // ground, 6 start, with the bridge below column 0.
                Engine engine = Run(Board("fxx1CxS|t", new KeyValuePair<char, LevelItem>('1', lever), new KeyValuePair<char, LevelItem>('C', clock)));
                engine.LevelFailed += (sender, e) => engine.ResetLevel();
                var fragile = BlockAt(engine, 0, 0);
                var pressed = (SwitchBlock)BlockAt(engine, 0, 3);
                var chrono = (ChronoBlock)BlockAt(engine, 0, 4);
                var bridge = BlockAt(engine, 1, 0);

                // From column 6, the first L lies over the clock at 4 and 5 and starts it. The
                // second stands on the switch at 3, turning it On and showing the bridge. The
                // third lies over 1 and 2, and the fourth stands on the fragile tile at 0, which
                // breaks.
                Roll(engine, "LLL");
                Assert.Equal(ChronoBlock.ClockState.Running, chrono.State);
                Assert.Equal(SwitchState.On, pressed.State);
                Assert.True(bridge.IsVisible);
                Roll(engine, "L");
                Assert.True(fragile.IsEmpty);
                Frames(engine, 20);

                // The failure handler reset the level, so the block is back upright at (0,6) and
                // the tile, switch, bridge and clock are all in their starting state, with the
                // needle at 0.
                Assert.Equal(new[] { 0, 6, 0, 6 }, Cells(Cube(engine)));
                Assert.Equal(CubeState.Waiting, Cube(engine).State);
                Assert.False(fragile.IsEmpty);
                Assert.Equal(0f, fragile.Position.Y);
                Assert.Equal(SwitchState.Off, pressed.State);
                Assert.True(bridge.IsEmpty);
                Assert.False(bridge.IsVisible);
                Assert.Equal(ChronoBlock.ClockState.Stop, chrono.State);
                Assert.Equal(0f, chrono.NeedleAngle);

                // A reset while the bridge fades in stops the fade.
                Roll(engine, "L");
                // This move stands the block on the switch again. Thirteen frames later the bridge
                // is part way through fading in.
                engine.MoveCube(MoveDirection.Left);
                Frames(engine, 13);
                Assert.True(bridge.IsVisible && bridge.IsEmpty);
                engine.ResetLevel();
                Frames(engine, 20);
                Assert.True(bridge.IsEmpty);
                Assert.False(bridge.IsVisible);
            });
        }

        [Fact]
        public void PauseStopsTheEngineUntilResume()
        {
            _fixture.Run(() =>
            {
                // Level 0 starts the block upright at (5,6).
                Engine engine = Run(Level.Level.Levels[0]);
                Cube cube = Cube(engine);
                engine.MoveCube(MoveDirection.Left);
                engine.Pause();
                // While paused, twenty frames move nothing: the roll stays Moving and its first
                // cell is still column 6.
                Frames(engine, 20);
                Assert.Equal(EngineState.Pause, engine.State);
                Assert.Equal(CubeState.Moving, cube.State);
                Assert.Equal(6, cube.Col1);

                engine.Resume();
                Frames(engine, 20);
                // After Resume the same roll finishes, lying over columns 4 and 5.
                Assert.Equal(new[] { 5, 4, 5, 5 }, Cells(cube));
            });
        }
    }
}
