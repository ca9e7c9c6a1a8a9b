// Stand-in for SDL.NET's Surface, written from what DimensionalDungeon calls; it is not SDL.NET.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SdlDotNet.Graphics
{
    /// <summary>
    /// A block of 32-bit ARGB pixels, kept in an array. A surface made by size or by Convert() has
    /// no alpha channel, like an SDL display surface: every colour read from it has alpha 255. A
    /// surface made from a Bitmap keeps the Bitmap's alpha until Convert().
    /// </summary>
    public class Surface
    {
        const int Opaque = unchecked((int)0xFF000000);

        internal readonly int[] pixels;
        readonly bool hasAlpha;
        Color transparentColor;

        public Surface(int width, int height, int bitsPerPixel = 32)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
            pixels = new int[width * height];
        }

        public Surface(Surface surface) : this(surface, surface.hasAlpha)
        {
        }

        Surface(Surface surface, bool hasAlpha) : this(surface.Width, surface.Height, surface.BitsPerPixel)
        {
            this.hasAlpha = hasAlpha;
            surface.pixels.CopyTo(pixels, 0);
            transparentColor = surface.transparentColor;
            Transparent = surface.Transparent;
        }

        public Surface(Bitmap bitmap) : this(bitmap.Width, bitmap.Height)
        {
            hasAlpha = true;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * Width, Width);
            bitmap.UnlockBits(data);
        }

        public int Width { get; }
        public int Height { get; }
        public int BitsPerPixel { get; }

        /// <summary>The colour key: with Transparent set, Blit skips source pixels of its RGB.</summary>
        public Color TransparentColor
        {
            get { return hasAlpha ? transparentColor : Color.FromArgb(255, transparentColor); }
            set { transparentColor = value; }
        }
        public bool Transparent { get; set; }

        Color Read(int x, int y)
        {
            int argb = pixels[y * Width + x];
            return Color.FromArgb(hasAlpha ? argb : argb | Opaque);
        }

        public Color GetPixel(Point point)
        {
            return Read(point.X, point.Y);
        }

        public Color[,] GetColors(Rectangle rectangle)
        {
            Color[,] colors = new Color[rectangle.Width, rectangle.Height];
            for (int y = 0; y < rectangle.Height; y++)
                for (int x = 0; x < rectangle.Width; x++)
                    colors[x, y] = Read(rectangle.X + x, rectangle.Y + y);
            return colors;
        }

        /// <summary>Writes colors[x, y] at position + (x, y); what falls outside is left out.</summary>
        public void SetPixels(Point position, Color[,] colors)
        {
            for (int y = 0; y < colors.GetLength(1); y++)
                for (int x = 0; x < colors.GetLength(0); x++)
                {
                    int px = position.X + x, py = position.Y + y;
                    if (px >= 0 && px < Width && py >= 0 && py < Height)
                        pixels[py * Width + px] = colors[x, y].ToArgb();
                }
        }

        public void Fill(Color color)
        {
            int argb = color.ToArgb();
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = argb;
        }

        /// <summary>
        /// Copies the source's RGB with its top-left corner at destination, clipped to this surface.
        /// </summary>
        public void Blit(Surface source, Point destination)
        {
            int key = source.transparentColor.ToArgb() & ~Opaque;
            int startX = System.Math.Max(0, -destination.X), endX = System.Math.Min(source.Width, Width - destination.X);
            int startY = System.Math.Max(0, -destination.Y), endY = System.Math.Min(source.Height, Height - destination.Y);
            for (int y = startY; y < endY; y++)
                for (int x = startX; x < endX; x++)
                {
                    int rgb = source.pixels[y * source.Width + x] & ~Opaque;
                    if (!source.Transparent || rgb != key)
                        pixels[(destination.Y + y) * Width + destination.X + x] = rgb | Opaque;
                }
        }

        /// <summary>A copy in the display format, which has no alpha channel.</summary>
        public Surface Convert()
        {
            return new Surface(this, false);
        }

        /// <summary>Shows the pixels in the window when this is the screen; other surfaces have nothing to show.</summary>
        public void Update()
        {
            Video.Show(this);
        }
    }
}
