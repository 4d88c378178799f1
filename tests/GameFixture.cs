using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using GE;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GE.Tests
{
    /// <summary>
    /// SDL's keycodes of the game's keys.
    /// </summary>
    public enum SdlKey
    {
        Space = ' ',
        D1 = '1',
        D2 = '2',
        A = 'a',
        D = 'd',
        Right = 0x4000004F,
        Left = 0x40000050,
        Down = 0x40000051,
        Up = 0x40000052,
    }

    /// <summary>
    /// One GeGame for all the tests, run on a thread of its own. Its ScreenManager is taken off the
    /// clock: the tests step it with made-up GameTime between the game's real frames, in which SDL
    /// delivers the key events that they push.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public const double Frame = 0.05;

        public GeGame Game;
        public ScreenManager Manager;
        /// <summary>
        /// The screens as GeGame left them when it started.
        /// </summary>
        public List<string> StartScreens;

        readonly BlockingCollection<Action> steps = new BlockingCollection<Action>();
        readonly Thread thread;
        TimeSpan total;
        Exception failure;

        [StructLayout(LayoutKind.Explicit, Size = 56)]
        struct SdlKeyboardEvent
        {
            [FieldOffset(0)] public uint type;
            [FieldOffset(12)] public byte state;
            [FieldOffset(16)] public int scancode;
            [FieldOffset(20)] public int sym;
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(ref SdlKeyboardEvent e);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_GetScancodeFromKey(int key);

        class Driver : GameComponent
        {
            readonly GameFixture fixture;
            public Driver(GameFixture fixture) : base(fixture.Game) { this.fixture = fixture; }

            /// <summary>
            /// Carries out one step a frame, so that SDL hands on the keys pushed by a step before
            /// the next one runs.
            /// </summary>
            public override void Update(GameTime gameTime)
            {
                Action step;
                if (fixture.steps.TryTake(out step))
                    step();
            }
        }

        public GameFixture()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            ManualResetEventSlim started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new GeGame();
                    Game.IsFixedTimeStep = false;
                    Manager = Game.Components.OfType<ScreenManager>().Single();
                    Manager.Enabled = false;
                    Manager.Visible = false;
                    Game.Components.Add(new Driver(this));
                    steps.Add(() =>
                    {
                        StartScreens = Screens.Select(s => s.GetType().Name).ToList();
                        started.Set();
                    });
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
            });
            thread.Start();
            started.Wait(TimeSpan.FromMinutes(2));
            if (failure != null)
                throw failure;
        }

        /// <summary>
        /// Runs an action on the game's thread between two frames and waits for it.
        /// </summary>
        public void Do(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            steps.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the game stopped taking steps");
            if (error != null)
                throw new Exception("step failed", error);
        }

        /// <summary>
        /// Updates and draws the screens through the given game time, a frame at a time, or until
        /// the condition holds. Returns whether it holds.
        /// </summary>
        public bool Step(double seconds, Func<bool> until = null)
        {
            bool holds = false;
            Do(() =>
            {
                for (double t = 0; t < seconds && !holds; t += Frame)
                {
                    total += TimeSpan.FromSeconds(Frame);
                    GameTime gameTime = new GameTime(total, TimeSpan.FromSeconds(Frame));
                    Manager.Update(gameTime);
                    Game.GraphicsDevice.Clear(Color.Black);
                    Manager.Draw(gameTime);
                    holds = until != null && until();
                }
            });
            return holds;
        }

        void Push(SdlKey key, uint type)
        {
            SdlKeyboardEvent e = new SdlKeyboardEvent();
            e.type = type;
            e.state = (byte)(type == 0x300 ? 1 : 0);
            e.sym = (int)key;
            Do(() =>
            {
                e.scancode = SDL_GetScancodeFromKey(e.sym);
                Assert.Equal(1, SDL_PushEvent(ref e));
            });
        }

        public void KeyDown(SdlKey key) { Push(key, 0x300); }
        public void KeyUp(SdlKey key) { Push(key, 0x301); }

        /// <summary>
        /// Presses and releases a key, a frame of game time each.
        /// </summary>
        public void Press(SdlKey key)
        {
            KeyDown(key);
            Step(Frame);
            KeyUp(key);
            Step(Frame);
        }

        public List<GameScreen> Screens
        {
            get { return new List<GameScreen>(Field<List<GameScreen>>(Manager, "screens")); }
        }

        public GameScreen Screen(string typeName)
        {
            return Screens.LastOrDefault(s => s.GetType().Name == typeName);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Puts the title screen back as GeGame starts with it.
        /// </summary>
        public void ShowTitle()
        {
            Do(() =>
            {
                foreach (GameScreen screen in Screens)
                    Manager.RemoveScreen(screen);
                Manager.AddScreen(new MainMenuScreen(), PlayerIndex.One);
            });
        }

        /// <summary>
        /// Starts a game from the title with Space, skips the intro with another, and lets the
        /// WAVE 0 banner and the play field's fade-in pass.
        /// </summary>
        public GameScreen NewGame()
        {
            ShowTitle();
            Press(SdlKey.Space);
            Press(SdlKey.Space);
            Step(6);
            return Screen("GameplayScreen");
        }

        public void Dispose()
        {
            if (failure == null && thread.IsAlive)
            {
                steps.Add(() => Game.Exit());
                thread.Join(TimeSpan.FromSeconds(30));
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
