// Stand-in for SDL.NET's Video, written from what DimensionalDungeon calls; it is not SDL.NET.
using System;

namespace SdlDotNet.Graphics
{
    public static class Video
    {
        static ScreenWindow window;
        static Surface screen;

        /// <summary>
        /// Returns a new screen surface of this size, shown in the one window: made on the first
        /// call, resized on later ones.
        /// </summary>
        public static Surface SetVideoMode(int width, int height, int bitsPerPixel, bool resizable, bool openGL, bool fullScreen, bool hardwareSurface)
        {
            screen = new Surface(width, height, bitsPerPixel);
            if (window == null || window.IsDisposed)
                window = new ScreenWindow();
            window.SetScreen(width, height, resizable);
            return screen;
        }

        public static string WindowCaption
        {
            get { return window.Text; }
            set { window.Text = value; }
        }

        internal static void Show(Surface surface)
        {
            if (surface == screen)
                window.Draw(surface.pixels);
        }
    }

    public class VideoResizeEventArgs : EventArgs
    {
        public VideoResizeEventArgs(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}

namespace SdlDotNet.Graphics.Sprites
{
    // src/ names this namespace in its using lines and calls nothing in it; this class only makes it exist.
    static class NamespaceHolder
    {
    }
}
