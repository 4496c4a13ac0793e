/*
 * Main menu screen with three buttons that share one texture and one font. Update first quits on a
 * fresh Back press. It then tests each newly pressed touch against every button: Start calls
 * StartPlay with 0, Choose level calls ChooseLevel, and Exit passes null to
 * GameManager.Current.Start before quitting. OnStart records the state of Back so that a press
 * still held when the menu opens is ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Block.GameItem
{
    public class MainMenu : GameItemBase
    {
        Button _startButton;
        Button _chooseLevelButton;
        Button _exitButton;
        SpriteFont _font;
        /// <summary>
        /// Back state seen by the previous Update, or by OnStart. Only a change from released to
        /// pressed counts as a press, so holding the key does not quit.
        /// </summary>
        bool _backWasPressed;

        public MainMenu(Game1 game)
            : base(game)
        {
            _font = game.Content.Load<SpriteFont>("defaultFont");
            // All three buttons sit at X 400 and are stacked by Y: Choose level at 120, Start at
            // 200 and Exit at 280.
            _startButton = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("largeButton"), new Vector2(400, 200), "Start", _font);
            _chooseLevelButton = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("largeButton"), new Vector2(400, 120), "Choose level", _font);
            _exitButton = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("largeButton"), new Vector2(400, 280), "Exit", _font);
        }

        public override void Draw(GameTime gameTime)
        {
            Game.SpriteBatch.Begin();

            _startButton.Draw();
            _chooseLevelButton.Draw();
            _exitButton.Draw();

            Game.SpriteBatch.End();
        }

        public override void OnStart()
        {
            // A Back press still held from the screen that opened the menu is not a new press.
            _backWasPressed = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            base.OnStart();
        }

        public override void Update(GameTime gameTime)
        {
            // On the phone the hardware Back key reports as the Back button of player one's
            // gamepad; a new press of it from the menu quits.
            bool backPressed = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            if (backPressed && !_backWasPressed)
                Game.Exit();
            _backWasPressed = backPressed;

            var touches = TouchPanel.GetState();
            if (touches.Count > 0)
            {
                foreach (TouchLocation loc in touches)
                {
                    // Only touches in the Pressed state count, so a finger held on a button acts
                    // once rather than on every frame.
                    if (loc.State == TouchLocationState.Pressed)
                    {
                        // Each button is tested on its own, with no else between the tests, so a
                        // single touch position is checked against all three.
                        if (_startButton.HitTest(loc.Position))
                        {
                            Game.StartPlay( 0 );
                        }

                        if (_chooseLevelButton.HitTest(loc.Position))
                        {
                            Game.ChooseLevel();
                        }

                        if (_exitButton.HitTest(loc.Position))
                        {
                            GameManager.Current.Start(null);
                            Game.Exit();
                        }
                    }

                }
            }
        }
    }
}
