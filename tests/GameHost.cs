/*
 * Hosts one Game1 for the whole test process on a background thread and gives tests three ways in:
 * jobs queued to a Driver component that runs them inside the game's update, reflection on Game1's
 * fields and methods, and an SDL virtual pad. The Game property starts everything lazily. Start
 * waits for the game object to exist, polls loading progress, plugs the pad from the game thread
 * and waits for the game to select it. Tests then block on job results or poll with WaitFor, and
 * Frames counts Driver updates so a test can let the game move on.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace selbevex.Tests
{
    /// <summary>
    /// Runs one Game1 for the whole test run on a thread of its own, as Program.Main runs it, with
    /// a virtual pad for the tests to press, and runs test code on the game thread between frames.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// The process id keeps concurrent test processes from sharing a save or network folder.
        /// </summary>
        public static readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "selbevex-tests-" + Environment.ProcessId);
        /// <summary>
        /// Set on the game thread before made is signalled in Start, so Start's caller sees it and
        /// driver once made.Wait returns.
        /// </summary>
        static Game1 game;
        static Driver driver;
        /// <summary>
        /// Guards the first Start so two callers of Game cannot create two games.
        /// </summary>
        static readonly object gate = new object();

        /// <summary>
        /// Runs before any static member of GameHost is used, so the variables are already set when
        /// Start constructs Game1. The current directory moves to the test output folder so
        /// relative paths resolve there rather than where the runner was launched.
        /// </summary>
        static GameHost()
        {
            Environment.SetEnvironmentVariable("SELBEVEX_SAVE_ROOT", SaveRoot);
            Environment.SetEnvironmentVariable("SELBEVEX_NET_DIR", Path.Combine(SaveRoot, "net"));
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        public static Game1 Game
        {
            get
            {
                // The check and Start share the lock, so only the first caller starts the game and
                // any others wait until it is running.
                lock (gate)
                {
                    if (game == null) Start();
                }
                return game;
            }
        }

        static void Start()
        {
            // made is set once game and driver exist and the Driver is registered, before game.Run
            // takes over the thread; without the wait, the polling below could run with no game.
            ManualResetEventSlim made = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                game = new Game1();
                driver = new Driver(game);
                game.Components.Add(driver);
                made.Set();
                game.Run();
            });
            // A background thread does not keep the test process alive once the runner is done.
            thread.IsBackground = true;
            thread.Start();
            made.Wait();
            // Content loading gets up to 120 s, and the counter must reach 25 before input is set
            // up.
            WaitFor(() => Get<int>("postloadedcounter") >= 25, 120);
            // The pad is plugged from inside an update on the game thread. The game then has 30 s
            // to make it pad one, and five more frames let input settle.
            Run(g => Pad.Attach());
            WaitFor(() => Game1.padselected == 1, 30);
            Frames(5);
        }

        /// <summary>Runs f on the game thread at the next update and returns its result.</summary>
        public static T Run<T>(Func<Game1, T> f)
        {
            // Reading Game first starts the game if needed, so driver exists before the job is
            // queued.
            Game1 g = Game;
            TaskLike<T> job = new TaskLike<T>(() => f(g));
            // The job runs at the start of the next Driver.Update, so Run must not be called from
            // the game thread: that thread would block waiting for an update it can no longer run.
            driver.Work.Add(job.Invoke);
            return job.Wait();
        }

        public static void Run(Action<Game1> a)
        {
            // Wraps the action so it reuses the same error and timeout handling as Run<T>.
            Run(g => { a(g); return 0; });
        }

        /// <summary>
        /// Stops playback and audition and returns to the grid editor with the cursor at the start,
        /// so a test begins from the screen the player works on.
        /// </summary>
        public static void ToEditor()
        {
            Run(g =>
            {
                Set("playMode", false);
                Call("StopAudition");
                Call("ResetToEditor", 0);
                Set("cursX", 0);
                Set("cursY", 0);
                Set("offset", 0);
            });
            // Playback may still be winding down after the reset, so this waits for inPlayCore to
            // clear and then for three frames.
            WaitFor(() => !Get<bool>("inPlayCore"), 30);
            Frames(3);
        }

        public static void Frames(int n)
        {
            // Counts from the frame reached now. If Frame is 40, Frames(2) waits until it reaches
            // 42, whatever happened earlier.
            long target = driver.Frame + n;
            WaitFor(() => driver.Frame >= target, 60);
        }

        public static void WaitFor(Func<bool> condition, double seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is tested before the deadline, so one that is already true returns at
            // once, even with zero seconds. Otherwise it is polled every 10 ms until a
            // TimeoutException names the limit.
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(10);
            }
        }

        // Reflection on Game1's own private members, so tests call the program's methods as written.
        public static T Get<T>(string name)
        {
            // The unboxing cast needs T to match the field's type exactly; reading a short field
            // as int throws InvalidCastException.
            return (T)Member(name, out object target).GetValue(target);
        }

        public static void Set(string name, object value)
        {
            Member(name, out object target).SetValue(target, value);
        }

        static FieldInfo Member(string name, out object target)
        {
            // Static and instance fields of any visibility are searched, and static ones need no
            // instance. A name with no such field leaves f null, so the next line throws a
            // NullReferenceException.
            FieldInfo f = typeof(Game1).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            target = f.IsStatic ? null : (object)game;
            return f;
        }

        public static object Call(string name, params object[] args)
        {
            // The first method whose name and parameter count match is invoked. Argument types are
            // not compared, so overloads with the same count cannot be told apart.
            foreach (MethodInfo m in typeof(Game1).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name == name && m.GetParameters().Length == args.Length)
                {
                    try
                    {
                        return m.Invoke(m.IsStatic ? null : game, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Reflection wraps whatever the method throws, so the inner exception is
                        // rethrown and the test sees the game's own error.
                        throw e.InnerException;
                    }
                }
            }
            throw new MissingMethodException(name);
        }

        /// <summary>
        /// A one-shot job: the game thread calls Invoke once, and the test thread calls Wait once.
        /// </summary>
        sealed class TaskLike<T>
        {
            readonly Func<T> f;
            readonly ManualResetEventSlim done = new ManualResetEventSlim();
            T result;
            Exception error;

            public TaskLike(Func<T> f) { this.f = f; }

            public void Invoke()
            {
                // The exception is caught so the game loop keeps running, and done is set either
                // way so Wait never hangs on a failed job.
                try { result = f(); } catch (Exception e) { error = e; }
                done.Set();
            }

            public T Wait()
            {
                // A job not run within 120 s becomes a TimeoutException. A failed job is rethrown
                // with the game's exception as the inner exception.
                if (!done.Wait(TimeSpan.FromSeconds(120))) throw new TimeoutException("game thread did not run the job");
                if (error != null) throw new Exception("on the game thread: " + error.Message, error);
                return result;
            }
        }

        /// <summary>
        /// Registered in Game.Components, so its Update runs as part of each game update.
        /// </summary>
        sealed class Driver : GameComponent
        {
            /// <summary>
            /// Filled from test threads and drained on the game thread.
            /// </summary>
            public readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
            long frame;
            /// <summary>
            /// Interlocked keeps the 64-bit read whole while tests poll it from another thread.
            /// </summary>
            public long Frame { get { return Interlocked.Read(ref frame); } }

            public Driver(Game game) : base(game) { }

            /// <summary>
            /// Runs every queued job, including any added while draining, and only then counts the
            /// frame.
            /// </summary>
            public override void Update(GameTime gameTime)
            {
                while (Work.TryTake(out Action a)) a();
                Interlocked.Increment(ref frame);
            }
        }
    }

    /// <summary>
    /// The player's pad: an SDL virtual game controller that MonoGame reads as pad one.
    /// </summary>
    public static class Pad
    {
        /// <summary>
        /// The shared-object name that the SDL2 imports below bind to.
        /// </summary>
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        /// <summary>
        /// Pad button numbers, which also index asButtons. Index 5 (BigButton) has no constant. LT
        /// and RT are trigger axes, not buttons, and Set handles them separately.
        /// </summary>
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftStick = 7, RightStick = 8,
            LB = 9, RB = 10, Up = 11, Down = 12, Left = 13, Right = 14, LT = 15, RT = 16;
        /// <summary>
        /// Handle of the pad plugged by Attach, used by Set.
        /// </summary>
        static IntPtr joystick;

        internal static void Attach()
        {
            joystick = Plug(out int index);
        }

        /// <summary>Plugs in another pad (SDL device index out) and returns its handle.</summary>
        public static IntPtr Plug(out int index)
        {
            // Attaches a virtual device of type 1 with 6 axes, 15 buttons and no hats. Axes 4 and
            // 5 are the triggers and are set to the axis minimum, the same value Set uses for
            // released.
            index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            IntPtr pad = SDL_JoystickOpen(index);
            SDL_JoystickSetVirtualAxis(pad, 4, short.MinValue);
            SDL_JoystickSetVirtualAxis(pad, 5, short.MinValue);
            SDL_JoystickUpdate();
            return pad;
        }

        public static void Unplug(int index)
        {
            // Each change is followed by SDL_JoystickUpdate so SDL processes it.
            SDL_JoystickDetachVirtual(index);
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Works on any pad returned by Plug and takes raw button numbers, with no trigger mapping.
        /// </summary>
        public static void SetOn(IntPtr pad, int button, bool down)
        {
            SDL_JoystickSetVirtualButton(pad, button, (byte)(down ? 1 : 0));
            SDL_JoystickUpdate();
        }

        public static void Set(int button, bool down)
        {
            // LT (15) and RT (16) drive axes 4 and 5: the maximum when pressed, the minimum when
            // released.
            if (button >= LT)
            {
                SDL_JoystickSetVirtualAxis(joystick, button == LT ? 4 : 5, down ? short.MaxValue : short.MinValue);
            }
            else
            {
                // Every other constant equals its virtual button number.
                SDL_JoystickSetVirtualButton(joystick, button, (byte)(down ? 1 : 0));
            }
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Indexed by Pad constant; for example, RB is 10 and maps to RightShoulder.
        /// </summary>
        static readonly Microsoft.Xna.Framework.Input.Buttons[] asButtons = {
            Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.B,
            Microsoft.Xna.Framework.Input.Buttons.X, Microsoft.Xna.Framework.Input.Buttons.Y,
            Microsoft.Xna.Framework.Input.Buttons.Back, Microsoft.Xna.Framework.Input.Buttons.BigButton,
            Microsoft.Xna.Framework.Input.Buttons.Start, Microsoft.Xna.Framework.Input.Buttons.LeftStick,
            Microsoft.Xna.Framework.Input.Buttons.RightStick, Microsoft.Xna.Framework.Input.Buttons.LeftShoulder,
            Microsoft.Xna.Framework.Input.Buttons.RightShoulder, Microsoft.Xna.Framework.Input.Buttons.DPadUp,
            Microsoft.Xna.Framework.Input.Buttons.DPadDown, Microsoft.Xna.Framework.Input.Buttons.DPadLeft,
            Microsoft.Xna.Framework.Input.Buttons.DPadRight, Microsoft.Xna.Framework.Input.Buttons.LeftTrigger,
            Microsoft.Xna.Framework.Input.Buttons.RightTrigger };

        /// <summary>Whether the game's own input state (read each frame in UpdateInput) shows the button.</summary>
        public static bool Seen(int button)
        {
            // Reads the field from the test thread, so the answer reflects the last frame in which
            // the game read input.
            return GameHost.Get<Microsoft.Xna.Framework.Input.GamePadState>("currentState").IsButtonDown(asButtons[button]);
        }

        /// <summary>
        /// Presses a button until the game has read it, then releases it until the game has read
        /// that too, as a player does. The game may wait for the release inside its update (its
        /// WaitForReleased), so this waits on the game's input state, not on frames.
        /// </summary>
        public static void Tap(int button)
        {
            Set(button, true);
            GameHost.WaitFor(() => Seen(button), 30);
            Set(button, false);
            GameHost.WaitFor(() => !Seen(button), 30);
            // Two more frames let the game act on the release before the test's next step.
            GameHost.Frames(2);
        }

        public static void Hold(int button, int frames)
        {
            // The hold counts frames from when the game first sees the press. After the release it
            // waits three frames but, unlike Tap, does not check that the release was seen.
            Set(button, true);
            GameHost.WaitFor(() => Seen(button), 30);
            GameHost.Frames(frames);
            Set(button, false);
            GameHost.Frames(3);
        }
    }
}
