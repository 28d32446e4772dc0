using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Angry_Wizards.Tests
{
    /// <summary>
    /// Runs the real game with a script: SDL virtual game controllers stand in for the pads, and the script,
    /// a game component of its own, presses their buttons and checks the game frame by frame. The script
    /// yields a number of frames to wait, or a condition to wait for.
    /// </summary>
    class GameRun : GameComponent
    {
        // SDL's virtual game controller buttons
        public const int A = 0, B = 1, Back = 4, Start = 6, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
        /// <summary>
        /// Sticks come before the triggers, so axis &lt; LeftTrigger picks out the four stick axes.
        /// </summary>
        public const int LeftX = 0, LeftY = 1, RightTrigger = 5, LeftTrigger = 4;

        /// <summary>
        /// Field order and widths follow SDL_VirtualJoystickDesc; any change breaks the native
        /// call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor, product, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, update, setPlayerIndex, rumble, rumbleTriggers, setLED, sendEffect, reserved;
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);
        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte down);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        const int MAX_WAIT = 3000;

        // A game is neither disposed (SDL's second start crashes Mesa's GLX here) nor finalized: SDL and the
        // virtual pads, attached once, stay up from one game to the next
        static IntPtr[] pads;
        static readonly List<Game> games = new List<Game>();
        readonly IEnumerator<object> script;
        readonly List<(int pad, int button, int frame)> releases = new List<(int, int, int)>();
        object waiting;
        int frame, waitedSince;

        public static string SaveFolder = Path.Combine(Path.GetTempPath(), "angry-wizards-tests");

        GameRun(Game game, Func<GameRun, IEnumerable<object>> script)
            : base(game)
        {
            if (pads == null)
            {
                pads = new IntPtr[4];
                for (int i = 0; i < 4; i++)
                {
                    // type 1 makes SDL present the pad as a game controller. The 15 buttons cover
                    // indices 0 to 14, DPadRight being the last.
                    VirtualJoystickDesc desc = new VirtualJoystickDesc { version = 1, type = 1, naxes = 6, nbuttons = 15, name = Marshal.StringToHGlobalAnsi("Test pad " + i) };
                    // The attach call returns the new device index, which SDL_JoystickOpen turns
                    // into a handle.
                    pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtualEx(ref desc));
                }
            }
            // Every run starts with all pads released, so nothing held by an earlier script
            // carries over.
            foreach (IntPtr pad in pads)
            {
                for (int button = 0; button < 15; button++)
                    SDL_JoystickSetVirtualButton(pad, button, 0);
                // Sticks at rest in the middle, triggers at rest at the bottom of their range
                for (int axis = 0; axis < 6; axis++)
                    SDL_JoystickSetVirtualAxis(pad, axis, axis < LeftTrigger ? (short)0 : short.MinValue);
            }
            this.script = script(this).GetEnumerator();
        }

        /// <summary>
        /// Starts the game as Program does, with four virtual pads, and runs the script until it ends, or until
        /// the game quits where it should.
        /// </summary>
        public static void Play(Func<GameRun, IEnumerable<object>> script, bool keepSave = false, bool quits = false)
        {
            // Relative paths the game opens resolve against the test output folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (!keepSave && Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
            StorageDevice.SaveRoot = SaveFolder;
            // The static state of Game1 outlives an earlier game in this process, so it is reset
            // before each run.
            Guide.SimulateTrialMode = true;
            Game1.quitPlz = false;
            Game1.startPlz = false;
            Game1.levelSelected = -1;

            Game1 game = new Game1();
            games.Add(game);
            // Without a fixed step, frames run as fast as they can, and waits in the script count
            // Update calls, not time.
            game.IsFixedTimeStep = false;
            GameRun run = new GameRun(game, script);
            game.Components.Add(run);
            game.Run();
            // The failure is rethrown here on the test thread with its original stack trace.
            if (run.failure != null)
                ExceptionDispatchInfo.Capture(run.failure).Throw();
            Assert.Equal(!quits, run.finished);
        }

        bool finished;
        Exception failure;

        public override void Update(GameTime gameTime)
        {
            try
            {
                Step();
            }
            catch (Exception e)
            {
                failure = e;
                // Exit makes Run return in Play, which then rethrows the failure.
                Game.Exit();
            }
        }

        void Step()
        {
            frame++;
            // This runs every frame, so the game never draws during a run, and checks go by state
            // alone.
            Game.SuppressDraw();
            // FindAll returns a copy, so removing from releases inside the loop does not disturb
            // the enumeration.
            foreach (var release in releases.FindAll(r => r.frame <= frame))
            {
                SDL_JoystickSetVirtualButton(pads[release.pad], release.button, 0);
                releases.Remove(release);
            }

            if (waiting is int frames && frame - waitedSince < frames)
                return;
            if (waiting is Func<bool> condition)
            {
                // 3000 frames at most. The failed assertion throws, and Update turns that into a
                // failure and an exit.
                Assert.True(frame - waitedSince < MAX_WAIT, "timed out waiting");
                // Once it holds, let the screens settle (a menu moves its selection 14 frames after it opens)
                if (condition())
                {
                    waiting = 15;
                    waitedSince = frame;
                }
                return;
            }

            if (script.MoveNext())
            {
                // Only an int or a Func<bool> makes the script wait. Any other value moves on at
                // the next frame.
                waiting = script.Current;
                waitedSince = frame;
            }
            else
            {
                finished = true;
                Game.Exit();
            }
        }

        /// <summary>
        /// Presses a button of a pad for a few frames; waits until it is up again.
        /// </summary>
        public object Tap(int pad, int button)
        {
            SDL_JoystickSetVirtualButton(pads[pad], button, 1);
            // The button goes up 4 frames later. Returning 8 waits 4 frames more after the
            // release.
            releases.Add((pad, button, frame + 4));
            return 8;
        }

        public object Hold(int pad, int button, bool down)
        {
            // The button stays as set until the script changes it.
            SDL_JoystickSetVirtualButton(pads[pad], button, (byte)(down ? 1 : 0));
            return 4;
        }

        public object Axis(int pad, int axis, short value)
        {
            SDL_JoystickSetVirtualAxis(pads[pad], axis, value);
            return 4;
        }

        /// <summary>
        /// From the splash, Start on pad 0 opens the main menu.
        /// </summary>
        public IEnumerable<object> ToMainMenu()
        {
            yield return Shown(Screens.Splash);
            yield return Tap(0, Start);
            yield return Shown(Screens.MainMenu);
        }

        /// <summary>
        /// From the splash, Start on pad 0, New Game, Start on the other pads, right for an ice wizard, and A:
        /// waits until the game has started (paused under the instructions at level 1).
        /// </summary>
        public IEnumerable<object> StartGame(params string[] wizards)
        {
            foreach (object step in ToMainMenu())
                yield return step;
            yield return Tap(0, A);
            yield return Shown(Screens.NewGame);
            // Each entry adds the player on that pad. Pad 0 has already joined at the main menu.
            for (int i = 0; i < wizards.Length; i++)
            {
                if (i > 0)
                    yield return Tap(i, Start);
                if (wizards[i] == "IceWizard")
                    yield return Tap(i, DPadRight);
            }
            yield return Tap(0, A);
            yield return (Func<bool>)(() => Game1.gameState == GameState.PlayGame);
        }

        /// <summary>
        /// Starts a game as StartGame does and plays on from the instructions.
        /// </summary>
        public IEnumerable<object> Play(params string[] wizards)
        {
            foreach (object step in StartGame(wizards))
                yield return step;
            yield return Shown(Screens.Instructions);
            yield return Tap(0, A);
            yield return (Func<bool>)(() => !Game1.paused);
        }

        public static Screen Screen(Screens screen)
        {
            return Game1.screenManager.screens[(int)screen];
        }

        /// <summary>
        /// Waits until the screen is shown and takes input.
        /// </summary>
        public static Func<bool> Shown(Screens screen)
        {
            // Both checks must hold, so a screen still fading in does not count.
            return () => Screen(screen).Active && Screen(screen).ScreenState == ScreenState.Active;
        }
    }
}
