// Stand-in for SDL.NET's window, written from what DimensionalDungeon calls; it is not SDL.NET.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SdlDotNet.Graphics;
using SdlDotNet.Input;

namespace SdlDotNet
{
    /// <summary>The window: shows the screen's pixels and hands its input to Events.</summary>
    class ScreenWindow : Form
    {
        Bitmap bitmap;

        internal void SetScreen(int width, int height, bool resizable)
        {
            bitmap?.Dispose();
            bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            FormBorderStyle = resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            ClientSize = new Size(width, height);
            if (!Visible)
                Show();
        }

        /// <summary>libgdiplus copies a Bitmap's memory when it is made, so the pixels are copied in at each draw.</summary>
        internal void Draw(int[] pixels)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            for (int y = 0; y < bitmap.Height; y++)
                Marshal.Copy(pixels, y * bitmap.Width, data.Scan0 + y * data.Stride, bitmap.Width);
            bitmap.UnlockBits(data);
            Refresh();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(bitmap, 0, 0);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Core.Events.OnKeyboardDown(new KeyboardEventArgs((Key)e.KeyCode));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            Core.Events.OnKeyboardUp(new KeyboardEventArgs((Key)e.KeyCode));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Core.Events.OnMouseButtonDown(new MouseButtonEventArgs());
        }

        /// <summary>The user's close is handed to Events.Quit; the program decides whether to end.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Core.Events.OnQuit(new Core.QuitEventArgs());
            }
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            if (bitmap != null && ClientSize != bitmap.Size && ClientSize.Width > 0 && ClientSize.Height > 0)
                Core.Events.OnVideoResize(new VideoResizeEventArgs(ClientSize.Width, ClientSize.Height));
        }
    }
}
