using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Block.Tests
{
    /// <summary>
    /// A gamepad made in SDL's virtual joystick driver, in the SDL library that MonoGame loaded,
    /// so GamePad.GetState reads its Back button as it reads a real pad's.
    /// </summary>
    public static class VirtualGamePad
    {
        const int BackButton = 4;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int AttachVirtual(int type, int axes, int buttons, int hats);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr Open(int deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SetVirtualButton(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void Update();

        static IntPtr _joystick;

        static T Export<T>(string name)
        {
            var sdl = typeof(GamePad).Assembly.GetType("Sdl");
            var library = (IntPtr)sdl.GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        public static void SetBack(bool pressed)
        {
            if (_joystick == IntPtr.Zero)
            {
                // Type 1 is a game controller, so SDL maps its buttons in the controller's order.
                int index = Export<AttachVirtual>("SDL_JoystickAttachVirtual")(1, 6, 15, 0);
                _joystick = Export<Open>("SDL_JoystickOpen")(index);
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { index });
            }
            Export<SetVirtualButton>("SDL_JoystickSetVirtualButton")(_joystick, BackButton, (byte)(pressed ? 1 : 0));
            Export<Update>("SDL_JoystickUpdate")();
        }
    }
}
