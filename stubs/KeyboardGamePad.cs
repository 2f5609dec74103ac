// Stand-in for the Xbox 360 gamepad, which these machines do not have. When one of its keys is
// first pressed it plugs in an SDL virtual game controller (MonoGame's GamePad reads it as the
// next free pad, one frame later) and, each update, presses its buttons, triggers and D-pad from
// keys that the program's text entry does not type:
//   arrows = D-pad, F1 = A, F2 = B, F3 = X, F4 = Y, F5 = LB, F6 = RB, F7 = LT, F8 = RT,
//   F9 = Back, F10 = Start, F11 = left stick click, F12 = right stick click.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Xbox360Game4
{
    public class KeyboardGamePad : GameComponent
    {
        const string Lib = "libSDL2-2.0.so.0";
        [DllImport(Lib)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Lib)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Lib)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Lib)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
        const int LeftTriggerAxis = 4;
        const int RightTriggerAxis = 5;

        // SDL's virtual controller buttons in order: A, B, X, Y, Back, Guide, Start, left stick,
        // right stick, LB, RB, D-pad up, down, left, right. The Guide button has no key.
        static readonly Keys[] buttonKeys = {
            Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F9, Keys.None, Keys.F10, Keys.F11, Keys.F12,
            Keys.F5, Keys.F6, Keys.Up, Keys.Down, Keys.Left, Keys.Right };

        IntPtr joystick;

        public KeyboardGamePad(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            if (joystick == IntPtr.Zero)
            {
                if (!Array.Exists(buttonKeys, key => key != Keys.None && keys.IsKeyDown(key)) && !keys.IsKeyDown(Keys.F7) && !keys.IsKeyDown(Keys.F8))
                {
                    return;
                }
                joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, buttonKeys.Length, 0));
            }
            for (int button = 0; button < buttonKeys.Length; button++)
            {
                SDL_JoystickSetVirtualButton(joystick, button, (byte)(keys.IsKeyDown(buttonKeys[button]) ? 1 : 0));
            }
            // A trigger rests at the axis minimum; pressed is the maximum.
            SDL_JoystickSetVirtualAxis(joystick, LeftTriggerAxis, keys.IsKeyDown(Keys.F7) ? short.MaxValue : short.MinValue);
            SDL_JoystickSetVirtualAxis(joystick, RightTriggerAxis, keys.IsKeyDown(Keys.F8) ? short.MaxValue : short.MinValue);
            base.Update(gameTime);
        }
    }
}
