// Stand-in for the Xbox 360 gamepad, which these machines do not have. Like the console's pad it
// is read on its own, outside the game loop: a background thread polls the X server's keyboard
// every few milliseconds, plugs in an SDL virtual game controller when one of its keys is first
// pressed (MonoGame's GamePad reads it as the next free pad), and sets the controller's buttons,
// triggers and D-pad from keys that the program's text entry does not type:
//   arrows = D-pad, F1 = A, F2 = B, F3 = X, F4 = Y, F5 = LB, F6 = RB, F7 = LT, F8 = RT,
//   F9 = Back, F10 = Start, F11 = left stick click, F12 = right stick click.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Xbox360Game4
{
    public class KeyboardGamePad : GameComponent
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();

        const string X11 = "libX11.so.6";
        [DllImport(X11)] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport(X11)] static extern int XCloseDisplay(IntPtr display);
        [DllImport(X11)] static extern int XQueryKeymap(IntPtr display, byte[] keys);
        [DllImport(X11)] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
        const int LeftTriggerAxis = 4;
        const int RightTriggerAxis = 5;

        // X keysyms of SDL's virtual controller buttons in order: A, B, X, Y, Back, Guide, Start,
        // left stick, right stick, LB, RB, D-pad up, down, left, right (the Guide has no key),
        // then the left and right triggers.
        static readonly int[] keysyms = {
            0xFFBE, 0xFFBF, 0xFFC0, 0xFFC1, 0xFFC6, 0, 0xFFC7, 0xFFC8, 0xFFC9,
            0xFFC2, 0xFFC3, 0xFF52, 0xFF54, 0xFF51, 0xFF53,
            0xFFC4, 0xFFC5 };
        const int ButtonCount = 15;

        Thread poller;
        volatile bool stopped;

        public KeyboardGamePad(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            poller = new Thread(Poll);
            poller.IsBackground = true;
            poller.Start();
            base.Initialize();
        }

        void Poll()
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero) return;
            byte[] keycodes = new byte[keysyms.Length];
            for (int i = 0; i < keysyms.Length; i++)
            {
                keycodes[i] = keysyms[i] == 0 ? (byte)0 : XKeysymToKeycode(display, (IntPtr)keysyms[i]);
            }
            byte[] keymap = new byte[32];
            bool[] down = new bool[keysyms.Length];
            IntPtr joystick = IntPtr.Zero;
            while (!stopped)
            {
                XQueryKeymap(display, keymap);
                bool any = false;
                for (int i = 0; i < keysyms.Length; i++)
                {
                    down[i] = keycodes[i] != 0 && (keymap[keycodes[i] >> 3] & (1 << (keycodes[i] & 7))) != 0;
                    any |= down[i];
                }
                if (joystick == IntPtr.Zero && any)
                {
                    joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, ButtonCount, 0));
                }
                if (joystick != IntPtr.Zero)
                {
                    for (int button = 0; button < ButtonCount; button++)
                    {
                        SDL_JoystickSetVirtualButton(joystick, button, (byte)(down[button] ? 1 : 0));
                    }
                    // A trigger rests at the axis minimum; pressed is the maximum.
                    SDL_JoystickSetVirtualAxis(joystick, LeftTriggerAxis, down[ButtonCount] ? short.MaxValue : short.MinValue);
                    SDL_JoystickSetVirtualAxis(joystick, RightTriggerAxis, down[ButtonCount + 1] ? short.MaxValue : short.MinValue);
                    SDL_JoystickUpdate();
                }
                Thread.Sleep(5);
            }
            XCloseDisplay(display);
        }

        protected override void Dispose(bool disposing)
        {
            stopped = true;
            if (poller != null) poller.Join();
            base.Dispose(disposing);
        }
    }
}
