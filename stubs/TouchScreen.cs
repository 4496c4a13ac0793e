// Stand-in for the phone's touch screen: MonoGame's desktop build feeds no touch input, so this
// component hands the mouse's left button to TouchPanel as one finger, through MonoGame's
// internal TouchPanel.AddEvent.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Block
{
    public class TouchScreen : GameComponent
    {
        const int FingerId = 1;

        static readonly MethodInfo _addEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        bool _wasDown;

        public TouchScreen(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool isDown = mouse.LeftButton == ButtonState.Pressed;
            if (isDown || _wasDown)
            {
                TouchLocationState state = !isDown ? TouchLocationState.Released
                    : _wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed;
                AddEvent(state, new Vector2(mouse.X, mouse.Y));
            }
            _wasDown = isDown;
        }

        /// <summary>
        /// Hands one event of the finger to TouchPanel, as the phone's touch screen did.
        /// </summary>
        public static void AddEvent(TouchLocationState state, Vector2 position)
        {
            _addEvent.Invoke(null, new object[] { FingerId, state, position });
        }
    }
}
