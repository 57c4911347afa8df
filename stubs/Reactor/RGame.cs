// Stand-in for the Reactor engine's game loop (RGame) and engine object (REngine).
// Reactor is not here: this plain replacement runs the game's frames at 60 a second,
// with the pads from the pad script (RInput) and the screen as text (RScreen2D).
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;

namespace Reactor
{
    public enum CONST_REACTOR_XBOX_RESOLUTION
    {
        CONST_REACTOR_XBOX_RESOLUTION_1080P
    }

    public enum CONST_REACTOR_WATERMARK_POSITION
    {
        CONST_REACTOR_WATERMARK_POSITION_TOPRIGHT
    }

    public class REngine
    {
        public static REngine Instance { get; private set; }

        private Viewport viewport;

        public REngine()
        {
            Instance = this;
        }

        public void Init3DGame(int Width, int Height, bool Fullscreen)
        {
            viewport = new Viewport(0, 0, Width, Height);
        }

        public Viewport GetViewport()
        {
            return viewport;
        }

        public void AddToLog(string Text)
        {
            Console.Error.WriteLine(Text);
        }

        // Settings of the real screen and window: taken, and nothing changes here.
        public void SetXBox360Resolution(CONST_REACTOR_XBOX_RESOLUTION Resolution)
        {
        }

        public void ShowMouse(bool Show)
        {
        }

        public void SetWatermarkPosition(CONST_REACTOR_WATERMARK_POSITION Position)
        {
        }

        public void ShowFPS(bool Show)
        {
        }

        public void AllowEscapeQuit(bool Allow)
        {
        }
    }

    public class RGame : IDisposable
    {
        private bool exiting;
        private int frame;

        public REngine Reactor { get; private set; }

        public RGame()
        {
            Reactor = new REngine();
        }

        public virtual void Init()
        {
        }

        public virtual void Load()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Render()
        {
        }

        public virtual void Render2D()
        {
        }

        public void Exit()
        {
            exiting = true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Init, Load, then one frame after another, 60 a second, until Exit or the end of the pad script.
        /// The pads take the script's first line before Load.
        /// </summary>
        public void Run()
        {
            Init();
            bool running = RInput.Instance.NextFrame();
            Load();
            Stopwatch clock = Stopwatch.StartNew();
            while (running)
            {
                running = Frame();
                TimeSpan wait = TimeSpan.FromTicks(frame * TimeSpan.TicksPerSecond / 60) - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// One frame: Update, Render, Render2D, then the pads step to the next frame.
        /// Returns false once the game has exited or the pad script has ended.
        /// </summary>
        public bool Frame()
        {
            Update();
            Render();
            Render2D();
            RScreen2D.Instance.EndFrame(++frame);
            return !exiting && RInput.Instance.NextFrame();
        }
    }
}
