// Stand-in for the phone's Back key: the desktop has none, and a gamepad's Back button reads as
// pressed for as long as it is held, where one press of the phone's key read as pressed for one
// frame. This component turns each press of the keyboard's Escape key into a press of player
// one's Back button that lasts exactly one frame, on a gamepad made in SDL's virtual joystick
// driver, in the SDL library that MonoGame loaded, so GamePad.GetState reads it as a real pad's.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Block
{
    public class BackKey : GameComponent
    {
        const int BackButton = 4;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int AttachVirtual(int type, int axes, int buttons, int hats);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr Open(int deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SetVirtualButton(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void JoystickUpdate();

        readonly IntPtr _joystick;
        bool _wasDown;
        bool _isPressed;

        /// <summary>
        /// Plugs in the gamepad; MonoGame adds it when it next reads SDL's events, as the game
        /// starts.
        /// </summary>
        public BackKey(Game game)
            : base(game)
        {
            // Type 1 is a game controller, so SDL maps its buttons in the controller's order.
            int index = Export<AttachVirtual>("SDL_JoystickAttachVirtual")(1, 6, 15, 0);
            _joystick = Export<Open>("SDL_JoystickOpen")(index);
        }

        static T Export<T>(string name)
        {
            var sdl = typeof(GamePad).Assembly.GetType("Sdl");
            var library = (IntPtr)sdl.GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        public override void Update(GameTime gameTime)
        {
            bool isDown = Keyboard.GetState().IsKeyDown(Keys.Escape);
            bool press = isDown && !_wasDown;
            if (press || _isPressed)
            {
                Export<SetVirtualButton>("SDL_JoystickSetVirtualButton")(_joystick, BackButton, (byte)(press ? 1 : 0));
                Export<JoystickUpdate>("SDL_JoystickUpdate")();
            }
            _isPressed = press;
            _wasDown = isDown;
        }
    }
}
