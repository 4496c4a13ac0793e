/*
 * Sets up the one game the tests share and the helpers that drive it. GameFixture starts a worker
 * thread that runs queued actions in order, creates Game1 on it, and runs one frame to reach the
 * first screen. Run queues each test body on that thread, waits for it, and rethrows its exception
 * on the caller. Drive advances one shared clock in 33 ms steps, updates either the whole
 * GameManager or a single Engine, feeds touches to TouchPanel, and reaches private members through
 * reflection.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Block;
using Block.GameItem;
using Block.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Block.Tests
{
    /// <summary>
    /// The one Game1 of the test run. Its graphics device belongs to the thread that made it, so
    /// every test body runs there, through Run.
    /// </summary>
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// Actions queued here run one at a time, in order, on _thread, which is the thread that
        /// owns the graphics device.
        /// </summary>
        readonly BlockingCollection<System.Action> _work = new BlockingCollection<System.Action>();
        readonly Thread _thread;

        public Game1 Game;
        public GameItemBase StartScreen;
        public BackKey BackKey;

        public GameFixture()
        {
            // Saved progress goes to a store of this run, not the player's.
            string home = Path.Combine(Path.GetTempPath(), "block-tests-" + Guid.NewGuid());
            // A new Guid gives each run an empty folder, so nothing saved by an earlier run is
            // read back.
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);

            // GetConsumingEnumerable waits while the queue is empty and ends only after
            // CompleteAdding, so the thread lives until Dispose.
            _thread = new Thread(() => { foreach (var work in _work.GetConsumingEnumerable()) work(); });
            _thread.Start();
            // BackKey is added before the first frame so its pad already exists when the game
            // starts reading input. RunOneFrame brings up the first screen, which is kept for
            // StartOpensTheMainMenu.
            Run(() => { Game = new Game1(); Game.Components.Add(BackKey = new BackKey(Game)); Game.RunOneFrame(); StartScreen = Drive.Screen; });
        }

        /// <summary>
        /// The caller blocks until the action has run. A failure is caught on the game thread and
        /// rethrown here through ExceptionDispatchInfo, which keeps its stack trace, so xUnit
        /// reports it against the test.
        /// </summary>
        public void Run(System.Action test)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { test(); }
                    catch (Exception e) { error = e; }
                    // done is set whether the test passed or threw, so the wait below always
                    // returns.
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public void Dispose()
        {
            // The game is disposed on its own thread. After that, CompleteAdding ends the worker
            // loop, and Join waits for it to exit.
            Run(() => Game.Dispose());
            _work.CompleteAdding();
            _thread.Join();
        }
    }

    /// <summary>
    /// ICollectionFixture makes xUnit build one GameFixture for every class marked
    /// [Collection("Game")] and dispose it after all of them.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// Drives the game the way its loop does: frames of 33 ms, touches handed to TouchPanel.
    /// </summary>
    public static class Drive
    {
        public static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(33);
        /// <summary>
        /// The total is static, so game time keeps rising across tests and never restarts at zero.
        /// </summary>
        static TimeSpan _total;

        /// <summary>
        /// Two calls with 33 ms each give GameTime totals of 33 ms and then 66 ms more than before,
        /// each with an elapsed time of 33 ms.
        /// </summary>
        public static GameTime Time(TimeSpan elapsed)
        {
            _total += elapsed;
            return new GameTime(_total, elapsed);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Updates the current screen through GameManager. The Engine overloads below
                // update only the given engine.
                GameManager.Current.Update(Time(Frame));
            }
        }

        public static void Frames(Engine engine, int count)
        {
            Frames(engine, count, Frame);
        }

        public static void Frames(Engine engine, int count, TimeSpan elapsed)
        {
            for (int i = 0; i < count; i++)
            {
                engine.Update(Time(elapsed));
            }
        }

        public static void Touch(TouchLocationState state, float x, float y)
        {
            // The event is queued and then one frame runs, so the screen reads the touch in that
            // frame.
            TouchScreen.AddEvent(state, new Vector2(x, y));
            Frames(1);
        }

        public static void Tap(float x, float y)
        {
            Touch(TouchLocationState.Pressed, x, y);
            Touch(TouchLocationState.Released, x, y);
        }

        /// <summary>
        /// Holds a button until one roll starts, lets go, and waits for the roll to end.
        /// </summary>
        public static void Hold(float x, float y)
        {
            // Each of the three states gets its own frame. Twenty more frames then let the roll
            // finish.
            Touch(TouchLocationState.Pressed, x, y);
            Touch(TouchLocationState.Moved, x, y);
            Touch(TouchLocationState.Released, x, y);
            Frames(20);
        }

        /// <summary>
        /// Rolls the engine's block: L, R, F (front) and B (back), one roll each.
        /// </summary>
        public static void Roll(Engine engine, string moves)
        {
            foreach (char move in moves)
            {
                // Any character other than L, R or F is taken as Back.
                engine.MoveCube(move == 'L' ? MoveDirection.Left : move == 'R' ? MoveDirection.Right
                    : move == 'F' ? MoveDirection.Front : MoveDirection.Back);
                Frames(engine, 20);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)Find(owner.GetType(), name).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            Find(owner.GetType(), name).SetValue(owner, value);
        }

        public static object Call(object owner, string name, params object[] arguments)
        {
            return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, arguments);
        }

        static FieldInfo Find(Type type, string name)
        {
            // Walks up the base types because GetField does not return private fields declared in
            // a base class. If no type has the field, it throws MissingFieldException.
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static
                    | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return field;
            }
            throw new MissingFieldException(name);
        }

        public static GameItemBase Screen
        {
            // Reads GameManager's current item, which is null after the exit button as
            // ExitButtonEndsTheGame shows.
            get { return Field<GameItemBase>(GameManager.Current, "_currentItem"); }
        }

        public static Cube Cube(Engine engine)
        {
            return Field<Cube>(engine, "_cube");
        }

        public static Model.Block BlockAt(Engine engine, int row, int col)
        {
            // The board is indexed row first, then column.
            return engine._blocks[row, col];
        }
    }
}
