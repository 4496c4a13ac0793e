/*
 * Tests the game through its screens as a player would. Taps and held arrows go through
 * TouchPanel, Escape through the keyboard, and the game is advanced with Drive's Frames or with
 * GameFrames through Game1's own Update. Tap positions assume the 800 by 480 back buffer checked
 * first. Most tests start from the main menu through ToMenu. Because the fixture's game lasts
 * across tests, those that change AvailableLevelIndex or _shouldExit set them back before ending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Block.GameItem;
using Block.Model;
using Microsoft.Advertising.Mobile.Xna;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static Block.Tests.Drive;

namespace Block.Tests
{
    [Collection("Game")]
    public class ScreenTests
    {
        readonly GameFixture _fixture;

        public ScreenTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        Game1 Game { get { return _fixture.Game; } }

        void ToMenu()
        {
            // The ad component is removed before the menu is launched, so the menu is always
            // entered from a game without it, whatever screen came before.
            // AdComponentIsInTheGameOnlyOnTheMainMenu checks that the menu puts it back.
            Game.Components.Remove(AdGameComponent.Current);
            Game.LaunchMainMenu();
        }

        /// <summary>
        /// Plays a level with the view unturned, as it is when the game starts.
        /// </summary>
        GameItemBase Play(int levelIndex)
        {
            ToMenu();
            Game.StartPlay(levelIndex);
            // The view tests measure their turns from this angle, so every played level starts
            // from the same one.
            SetField(Screen, "_orientationView", MathHelper.Pi / 8);
            return Screen;
        }

        [Fact]
        public void StartOpensTheMainMenu()
        {
            _fixture.Run(() =>
            {
                Assert.IsType<MainMenu>(_fixture.StartScreen);
                // Every tap position below depends on this 800 by 480 size.
                Assert.Equal(new Rectangle(0, 0, 800, 480), Game.GraphicsDevice.Viewport.Bounds);

                ToMenu();
                // Draw is protected, so it is called through reflection, and the frame is then
                // read back from the back buffer. The sampled points at heights 120, 200 and 280
                // are where the tests tap for the selector, start and exit buttons. All three
                // share one colour that is not black, while height 160 between them is black.
                Call(Game, "Draw", Time(Frame));
                var pixels = new Color[800 * 480];
                Game.GraphicsDevice.GetBackBufferData(pixels);
                Color button = pixels[120 * 800 + 310];
                Assert.NotEqual(Color.Black, button);
                Assert.Equal(button, pixels[200 * 800 + 310]);
                Assert.Equal(button, pixels[280 * 800 + 310]);
                Assert.Equal(Color.Black, pixels[160 * 800 + 310]);
            });
        }

        [Fact]
        public void BackKeyLeavesPlayAndTheSelectorThenEndsTheGame()
        {
            _fixture.Run(() =>
            {
                // From play and from the level selector alike, one Back press leads to the main
                // menu.
                Play(0);
                PressBack();
                Assert.IsType<MainMenu>(Screen);

                Game.ChooseLevel();
                PressBack();
                Assert.IsType<MainMenu>(Screen);

                // A pad's Back reads as pressed for as long as it is held: the selector goes back
                // to the menu, and the menu waits for a new press.
                Game.ChooseLevel();
                // If the menu had read the still-held button as a new press, _shouldExit would
                // already be true, and the assertion below would fail.
                HoldPadBack(1);
                GameFrames(5);
                HoldPadBack(0);
                GameFrames(1);
                Assert.IsType<MainMenu>(Screen);

                Assert.False(Field<bool>(Game, "_shouldExit"));
                PressBack();
                Assert.True(Field<bool>(Game, "_shouldExit"));
                // The flag is cleared so later tests run a game that has not been asked to exit.
                SetField(Game, "_shouldExit", false);
            });
        }

        /// <summary>
        /// Holds Escape for five frames of the game's own loop (165 ms), as SDL's key events do.
        /// </summary>
        void PressBack()
        {
            // Escape is put straight into Keyboard's internal key list, which Keyboard.GetState
            // then reports as down.
            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            keys.Add(Keys.Escape);
            // BackKey turns only the first of these five frames into a pad press. The frame after
            // that clears the pad button, and the final frame lets the key release be seen.
            GameFrames(5);
            keys.Remove(Keys.Escape);
            GameFrames(1);
        }

        /// <summary>
        /// Sets the Back button of the stand-in's pad, through its own SDL calls.
        /// </summary>
        void HoldPadBack(byte value)
        {
            // _joystick and the BackButton constant, which is 4, are read through reflection so
            // the same virtual pad and button are set.
            SdlCall("SetVirtualButton", "SDL_JoystickSetVirtualButton", Field<IntPtr>(_fixture.BackKey, "_joystick"), Field<int>(_fixture.BackKey, "BackButton"), value);
            SdlCall("JoystickUpdate", "SDL_JoystickUpdate");
        }

        static void SdlCall(string delegateType, string name, params object[] arguments)
        {
            // Builds BackKey's private Export<T> with its nested delegate type, found by name, so
            // the call goes through the same SDL library MonoGame loaded.
            MethodInfo export = typeof(BackKey).GetMethod("Export", BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(typeof(BackKey).GetNestedType(delegateType, BindingFlags.NonPublic));
            ((Delegate)export.Invoke(null, new object[] { name })).DynamicInvoke(arguments);
        }

        void GameFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Calls Game1's protected Update with the shared clock. Drive's Frames, by
                // contrast, updates only GameManager.Current.
                Call(Game, "Update", Time(Frame));
            }
        }

        [Fact]
        public void StartButtonPlaysLevelZero()
        {
            _fixture.Run(() =>
            {
                ToMenu();
                // (400,200) is the middle button, the one the colour check found at height 200. It
                // must start level 0 with the block upright at (5,6).
                Tap(400, 200);
                GamePlay play = Assert.IsType<GamePlay>(Screen);
                Assert.Equal(0, play.LevelIndex);
                Cube cube = Cube(Field<Engine>(play, "_engine"));
                Assert.Equal(new[] { 5, 6, 5, 6 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });

                // Drawing the board leaves no graphics resource behind.
                GameManager.Current.Draw(Time(Frame));
                // The count is taken after one draw, so anything the first draw creates once is
                // not counted. A second draw that left something behind would raise it.
                int resources = Field<IList>(Game.GraphicsDevice, "_resources").Count;
                GameManager.Current.Draw(Time(Frame));
                Assert.Equal(resources, Field<IList>(Game.GraphicsDevice, "_resources").Count);
            });
        }

        [Fact]
        public void LevelSelectorStepsThroughUnlockedLevelsAndStartsTheShownOne()
        {
            _fixture.Run(() =>
            {
                // With index 2 unlocked, the right arrow at (750,375) steps 0, 1, 2 and then wraps
                // to 0. The left arrow at (50,375) does not go below 0. Each step loads the shown
                // level into the selector's own engine.
                Game.AvailableLevelIndex = 2;
                ToMenu();
                Tap(400, 120);
                LevelSelector selector = Assert.IsType<LevelSelector>(Screen);
                Assert.Equal(0, Field<int>(selector, "_levelIndex"));

                Tap(50, 375);
                Assert.Equal(0, Field<int>(selector, "_levelIndex"));
                Tap(750, 375);
                Tap(750, 375);
                Assert.Equal(2, Field<int>(selector, "_levelIndex"));
                Assert.Equal(Level.Level.Levels[2].Rows.Length, Field<Engine>(selector, "_engine")._blocks.GetLength(0));
                Tap(750, 375);
                Assert.Equal(0, Field<int>(selector, "_levelIndex"));

                // Past the last level it wraps as well, even with every level unlocked.
                Game.AvailableLevelIndex = Level.Level.Levels.Length;
                // Starting at the last level with all levels unlocked, one step right wraps to 0.
                SetField(selector, "_levelIndex", Level.Level.Levels.Length - 1);
                Tap(750, 375);
                Assert.Equal(0, Field<int>(selector, "_levelIndex"));

                // Right, right, left leaves level 1 shown. Tapping the middle at (400,375) starts
                // that level.
                Tap(750, 375);
                Tap(750, 375);
                Tap(50, 375);
                Tap(400, 375);
                GamePlay play = Assert.IsType<GamePlay>(Screen);
                Assert.Equal(1, play.LevelIndex);
                Game.AvailableLevelIndex = 0;
            });
        }

        [Fact]
        public void ExitButtonEndsTheGame()
        {
            _fixture.Run(() =>
            {
                ToMenu();
                // The bottom button clears the current screen and sets the game's exit flag.
                Tap(400, 280);
                Assert.Null(Screen);
                Assert.True(Field<bool>(Game, "_shouldExit"));
                SetField(Game, "_shouldExit", false);
            });
        }

        [Fact]
        public void HeldArrowsRollTheBlockAndTurnWithTheView()
        {
            _fixture.Run(() =>
            {
                Play(0);
                Cube cube = Cube(Field<Engine>(Screen, "_engine"));
                // The arrows sit at (345,430) left, (400,375) up, (400,430) down and (455,430)
                // right. From upright at (5,6): left lies over 5,4 and 5,5; up moves it to row 4;
                // down moves it back; right stands it at (5,6) again.
                Hold(345, 430);
                Assert.Equal(new[] { 5, 4, 5, 5 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });
                Hold(400, 375);
                Assert.Equal(new[] { 4, 4, 4, 5 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });
                Hold(400, 430);
                Assert.Equal(new[] { 5, 4, 5, 5 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });
                Hold(455, 430);
                Assert.Equal(new[] { 5, 6, 5, 6 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });

                // A quarter turn to the right makes the Up arrow roll the block left.
                Tap(740, 430);
                Hold(400, 375);
                Assert.Equal(new[] { 5, 4, 5, 5 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });
            });
        }

        [Fact]
        public void ViewButtonsTurnTheViewAndSwitchTheCamera()
        {
            _fixture.Run(() =>
            {
                GameItemBase play = Play(0);
                float angle = Field<float>(play, "_orientationView");
                // (60,430) turns the view a quarter turn left and (740,430) a quarter turn right.
                // After one left and two rights the orbit view sits at angle plus Pi/2, so it
                // followed the same turns as the follow view. The last tap brings the view back to
                // angle.
                Tap(60, 430);
                Assert.Equal(angle - MathHelper.PiOver2, Field<FollowCube>(play, "_followView").OrientationAngle, 4);
                Tap(740, 430);
                Tap(740, 430);
                Assert.Equal(angle + MathHelper.PiOver2, Field<OrbitViewMode>(play, "_orbitView").OrientationAngle, 4);
                Tap(60, 430);

                Camera camera = Field<Camera>(play, "_camera");
                Assert.IsType<FollowCube>(Field<ViewMode>(camera, "_currentMode"));
                // The button at (55,55) switches the camera between the follow and orbit modes,
                // one switch per tap.
                Tap(55, 55);
                Assert.IsType<OrbitViewMode>(Field<ViewMode>(camera, "_currentMode"));
                Tap(55, 55);
                Assert.IsType<FollowCube>(Field<ViewMode>(camera, "_currentMode"));
            });
        }

        [Fact]
        public void IdleDetectionIsOffWhileTheBlockMoves()
        {
            _fixture.Run(() =>
            {
                Play(0);
                // The twenty frames let the screen settle first, so idle detection starts Enabled.
                Frames(20);
                Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.UserIdleDetectionMode);
                Touch(TouchLocationState.Pressed, 345, 430);
                Touch(TouchLocationState.Moved, 345, 430);
                Touch(TouchLocationState.Released, 345, 430);
                // Starting a roll turns idle detection off. It stays off for at least twelve more
                // frames and is back on within sixteen, once the block stops.
                Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
                Frames(12);
                Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
                Frames(4);
                Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.UserIdleDetectionMode);
            });
        }

        [Fact]
        public void AdComponentIsInTheGameOnlyOnTheMainMenu()
        {
            _fixture.Run(() =>
            {
                // The banner exists from the game's start, before any menu is shown.
                Assert.NotNull(Field<DrawableAd>(Game, "bannerAd"));
                ToMenu();
                Assert.Contains(AdGameComponent.Current, Game.Components);
                Tap(400, 120);
                // Opening the level selector or starting play removes the ad component, and Back
                // to the menu adds it again.
                Assert.DoesNotContain(AdGameComponent.Current, Game.Components);
                PressBack();
                Assert.Contains(AdGameComponent.Current, Game.Components);
                Tap(400, 200);
                Assert.DoesNotContain(AdGameComponent.Current, Game.Components);
            });
        }

        [Fact]
        public void AccelerometerRunsWhilePlayingAndTiltSteersOnlyWithoutKeys()
        {
            _fixture.Run(() =>
            {
                GameItemBase play = Play(0);
                Accelerometer accelerometer = Field<Accelerometer>(play, "_accelerometer");
                Assert.True(accelerometer.IsRunning);
                Cube cube = Cube(Field<Engine>(play, "_engine"));

                // The reading is passed straight to the accelerometer handler, and the stored
                // vector uses X, Y and Z as floats.
                AccelerometerHelper.PositionChanged(accelerometer, new AccelerometerReadingEventArgs { X = 0, Y = -1, Z = 0.5 });
                Assert.Equal(new Vector3(0, -1, 0.5f), AccelerometerHelper.Acceleration);
                // While _useKeys is true the tilt is ignored, so twenty frames leave the block at
                // column 6.
                Frames(20);
                Assert.Equal(6, cube.Col1);

                // One frame with _useKeys false is enough for the tilt of Y = -1 to start a roll.
                // Zeroing the acceleration afterwards stops another from starting. The roll ends
                // lying over columns 4 and 5, to the left.
                SetField(play, "_useKeys", false);
                Frames(1);
                SetField(play, "_useKeys", true);
                AccelerometerHelper.Acceleration = Vector3.Zero;
                Frames(20);
                Assert.Equal(new[] { 4, 5 }, new[] { cube.Col1, cube.Col2 });

                ToMenu();
                // Returning to the menu stops the accelerometer that play started.
                Assert.False(accelerometer.IsRunning);
            });
        }

        [Fact]
        public void RollingOffTheBoardFallsAndStartsTheLevelOver()
        {
            _fixture.Run(() =>
            {
                Cube cube = Cube(Field<Engine>(Play(6), "_engine"));
                // On level 6, up from the start lays the block over rows 1 and 2 in column 2, and
                // down stands it back on the start at (3,2).
                Hold(400, 375);
                Assert.Equal(CubeState.Waiting, cube.State);
                Assert.Equal(new[] { 1, 2, 2, 2 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });
                Hold(400, 430);

                // Down from the start lays the block over a hole and a tile.
                Touch(TouchLocationState.Pressed, 400, 430);
                Touch(TouchLocationState.Moved, 400, 430);
                Touch(TouchLocationState.Released, 400, 430);
                // The roll lays the block over a hole, so fourteen frames in it is falling. Thirty
                // frames later the level has started over, with the block upright at (3,2) and
                // height 1.
                Frames(14);
                Assert.Equal(CubeState.Falling, cube.State);
                Frames(30);
                Assert.Equal(CubeState.Waiting, cube.State);
                Assert.Equal(new[] { 3, 2, 3, 2 }, new[] { cube.Row1, cube.Col1, cube.Row2, cube.Col2 });
                Assert.Equal(1f, cube.Position.Y);
            });
        }

        [Fact]
        public void StandingOnTheExitLoadsTheNextLevelWithItsTheme()
        {
            _fixture.Run(() =>
            {
                Game.AvailableLevelIndex = 0;
                GamePlay play = (GamePlay)Play(0);
                // This route solves level 0: each L is the left arrow and each B the up arrow.
                foreach (char move in "LLLBBLBB")
                {
                    Hold(move == 'L' ? 345 : 400, move == 'L' ? 430 : 375);
                }
                Assert.Equal(1, play.LevelIndex);
                // Reaching the exit loads level 1 with its own theme and unlocks it.
                Assert.Equal("Carreaux01", Game.CurrentTheme.Ground.Name);
                Assert.Equal(1, Game.AvailableLevelIndex);

                // Finishing the last level wraps to level 0 and brings back level 0's theme.
                SetField(play, "_levelIndex", Level.Level.Levels.Length - 1);
                Call(play, "GotoNextLevel");
                Assert.Equal(0, play.LevelIndex);
                Assert.Equal("papier", Game.CurrentTheme.Ground.Name);
                Game.AvailableLevelIndex = 0;
            });
        }

        [Fact]
        public void ProgressIsSavedOnlyOnANewLevelAndReadAtStart()
        {
            _fixture.Run(() =>
            {
                Game.AvailableLevelIndex = 4;
                // The saved progress is 4, so finishing level 2 unlocks nothing new and must leave
                // it at 4.
                Game.SaveState();
                Call(Play(2), "GotoNextLevel");
                Assert.Equal(4, Game.AvailableLevelIndex);

                Game.AvailableLevelIndex = 0;
                // Clearing the value and loading again shows that 4 was kept in the save.
                Call(Game, "LoadState");
                Assert.Equal(4, Game.AvailableLevelIndex);

                // Finishing level 4 reaches level 5, which is new, so the saved value becomes 5.
                Call(Play(4), "GotoNextLevel");
                Game.AvailableLevelIndex = 0;
                Call(Game, "LoadState");
                Assert.Equal(5, Game.AvailableLevelIndex);
                Game.AvailableLevelIndex = 0;
            });
        }
    }
}
