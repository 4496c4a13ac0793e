/*
 * Shows a level preview screen: the chosen level turns slowly under an orbiting camera, with
 * buttons to page left or right and to start play. OnStart builds a new camera, orbit view and
 * engine, then loads level 0. Update turns the orbit, checks the Back button and handles touch
 * releases to change level or start play. Draw renders the engine scene first and the button
 * sprites over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Block.Model;
using Block.Level;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Block.GameItem
{
    public class LevelSelector : GameItemBase
    {
        #region Fields
        
        int _levelIndex;
        Engine _engine;
        Camera _camera;
        OrbitViewMode _orbitView;

        Button _btnLeft;
        Button _btnRight;
        Button _btnStart;

        #endregion

        public LevelSelector(Game1 game)
            : base(game)
        {
            SpriteFont font = game.Content.Load<SpriteFont>("defaultFont");
            // These positions are button centres; Button shifts each one by half its texture size.
            _btnLeft = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnLeft"),
                new Vector2(50, 375));
            _btnRight = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnRight"),
                new Vector2(750, 375));
            _btnStart = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("largeButton"),
                new Vector2(400, 375), "Start", font);
        }


        public override void OnStart()
        {
            _levelIndex = 0;
            _camera = new Camera();
            _engine = new Engine(Game, _camera);
            _orbitView = new OrbitViewMode();
            _camera.SetViewMode(_orbitView);

            LoadLevel(0);
            base.OnStart();
        }

        private void LoadLevel(int levelIndex)
        {
            _levelIndex = levelIndex;
            var currentLevel = Level.Level.Levels[_levelIndex];
            _engine.Run(currentLevel);
            // The orbit distance comes from the level, and the angle resets to 0 so every preview
            // starts from the same orientation.
            _orbitView.Distance = currentLevel.CameraDistance;
            _orbitView.OrientationAngle = 0;

        }

        #region Draw & Update

        public override void Draw(GameTime gameTime)
        {
            _engine.Render();

            Game.SpriteBatch.Begin();
            _btnLeft.Draw();
            _btnRight.Draw();
            _btnStart.Draw();
            Game.SpriteBatch.End();

            Game.RestoreDepthBuffer();
        }

        public override void Update(GameTime gameTime)
        {
            // Rotation is scaled by frame time at Pi/5000 radians per millisecond, so a full turn
            // of 2*Pi takes 10,000 ms, about ten seconds, whatever the frame rate.
            _orbitView.OrientationAngle += MathHelper.Pi / 5000 * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _camera.Update(gameTime);

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Game.LaunchMainMenu();

            var touchActions = TouchPanel.GetState();

            foreach (var action in touchActions)
            {
                // Only released touches act, and both level-change branches break out of the loop,
                // so one frame moves at most one level.
                if (action.State == TouchLocationState.Released)
                {
                    if (_btnRight.HitTest(action.Position))
                    {
                        _levelIndex += 1;
                        // Wraps to the first level when the index passes the last level or
                        // Game.AvailableLevelIndex; with AvailableLevelIndex 2, pressing right on
                        // index 2 gives 3, which resets to 0.
                        if (_levelIndex >= Level.Level.Levels.Length || _levelIndex > Game.AvailableLevelIndex)
                            _levelIndex = 0;
                        LoadLevel(_levelIndex);
                        break;
                    }
                    else if (_btnLeft.HitTest(action.Position))
                    {
                        _levelIndex -= 1;
                        // Left clamps at zero instead of wrapping round to the last level.
                        if (_levelIndex <= 0)
                            _levelIndex = 0;
                        LoadLevel(_levelIndex);
                        break;
                    }
                    else if (_btnStart.HitTest(action.Position))
                    {
                        // This branch has no break, so StartPlay runs for every released touch
                        // over Start in the same frame.
                        Game.StartPlay(_levelIndex);
                    }
                }
            }
        }

        #endregion
    }

    
}
