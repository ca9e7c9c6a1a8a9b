// Stand-in for SDL.NET's Events, written from what DimensionalDungeon calls; it is not SDL.NET.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace SdlDotNet.Core
{
    /// <summary>
    /// This stub's tick carries no data, unlike SDL.NET's TickEventArgs, which reports timing such
    /// as SecondsElapsed.
    /// </summary>
    public static class Events
    {
        static bool quit;

        public static int TargetFps { get; set; } = 60;
        /// <summary>The ticks raised over the last whole second.</summary>
        public static int Fps { get; private set; }

        public static event EventHandler<TickEventArgs> Tick;
        public static event EventHandler<Input.KeyboardEventArgs> KeyboardDown;
        public static event EventHandler<Input.KeyboardEventArgs> KeyboardUp;
        public static event EventHandler<Input.MouseButtonEventArgs> MouseButtonDown;
        public static event EventHandler<QuitEventArgs> Quit;
        public static event EventHandler<Graphics.VideoResizeEventArgs> VideoResize;

        /// <summary>
        /// Hands the window's events on and raises Tick about TargetFps times a second, until
        /// QuitApplication is called (before or during the run).
        /// </summary>
        public static void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double nextTick = 0;
            long secondStart = 0;
            int frames = 0;
            while (!quit)
            {
                Application.DoEvents();
                double now = clock.Elapsed.TotalMilliseconds;
                if (quit || now < nextTick)
                {
                    Thread.Sleep(1);
                    continue;
                }
                nextTick = Math.Max(nextTick + 1000.0 / TargetFps, now);
                Tick?.Invoke(null, new TickEventArgs());
                frames++;
                if (clock.ElapsedMilliseconds - secondStart >= 1000)
                {
                    Fps = frames;
                    frames = 0;
                    secondStart = clock.ElapsedMilliseconds;
                }
            }
            quit = false;
        }

        public static void QuitApplication()
        {
            quit = true;
        }

        internal static void OnKeyboardDown(Input.KeyboardEventArgs args) => KeyboardDown?.Invoke(null, args);
        internal static void OnKeyboardUp(Input.KeyboardEventArgs args) => KeyboardUp?.Invoke(null, args);
        internal static void OnMouseButtonDown(Input.MouseButtonEventArgs args) => MouseButtonDown?.Invoke(null, args);
        internal static void OnQuit(QuitEventArgs args) => Quit?.Invoke(null, args);
        internal static void OnVideoResize(Graphics.VideoResizeEventArgs args) => VideoResize?.Invoke(null, args);
    }

    public class TickEventArgs : EventArgs
    {
    }

    public class QuitEventArgs : EventArgs
    {
    }

    public struct Vector
    {
        public float X, Y, Z;

        public Vector(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public static Vector operator +(Vector a, Vector b) => new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector operator -(Vector a, Vector b) => new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector operator *(Vector a, float factor) => new Vector(a.X * factor, a.Y * factor, a.Z * factor);
    }
}
