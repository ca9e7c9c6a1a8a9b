/*
 * Tests drawing, texture rotation and conversion, the map menu, movement keys and zoom through
 * Program's static fields. TheSeenWorldDraws sets the screen fields and builds a World and Player
 * by hand. The other tests enter menu input through Game.Start and send keys through Game.Press,
 * then read Program's state or screen pixels. Texture gives one tile of a single colour in the
 * converted form the World is given.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using DimensionalDungeon;
using SdlDotNet.Graphics;
using SdlDotNet.Input;
using Xunit;

namespace DimensionalDungeon.Tests
{
    public class GameTests
    {
        static Surface Texture(Color color)
        {
            Surface surface = new Surface(Program.pixelsPerUnit, Program.pixelsPerUnit);
            surface.Fill(color);
            return Tools.ConvertSurface(surface);
        }

        [Fact]
        public void TheSeenWorldDraws()
        {
            // No Game.Start runs in this test, so the screen fields the drawing reads are set
            // here.
            Program.width = 1280;
            Program.height = 720;
            Program.screenSize = 22.5f;
            // x across, y down: the player at (1, 1) sees the wall at (2, 1) and not the cell behind it.
            int[,] map = new int[5, 3];
            for (int x = 0; x < 5; x++) map[x, 0] = map[x, 2] = 1;
            map[0, 1] = map[2, 1] = map[4, 1] = 1;
            Program.world = new World(new[] { "player", "ground", "wall" }, new[] { Texture(Color.Red), Texture(Color.Gray), Texture(Color.White) },
                new[] { new World.TileType("ground", true, true), new World.TileType("wall", false, false) }, map, new List<System.Tuple<Point, Point, bool>>());
            Program.player = new Player("player", 1, 1);
            Program.player.UpdateSeenTiles();
            Surface screen = new Surface(Program.width, Program.height);
            Program.world.Draw(screen, 0, 0);

            // The three points are 32 pixels apart, one in each of cells 1, 2 and 3 of row 1. They
            // are the red player, the white wall, and the unseen cell behind the wall, which stays
            // black.
            Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(new Point(40, 40)).ToArgb());
            Assert.Equal(Color.White.ToArgb(), screen.GetPixel(new Point(72, 40)).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(new Point(104, 40)).ToArgb());
        }

        [Fact]
        public void TexturesKeepTheirPixelsWhenTurnedOrConverted()
        {
            // A 2x1 texture, red then blue, turns a quarter clockwise into a 1x2 one.
            Surface wide = new Surface(2, 1);
            // The array's first index is x, so colors[0, 0] is red and colors[1, 0] is blue.
            wide.SetPixels(new Point(0, 0), new[,] { { Color.Red }, { Color.Blue } });
            Surface turned = Tools.GenerateSurfaceRotations(wide)[1];
            Assert.Equal(new Size(1, 2), new Size(turned.Width, turned.Height));
            // After the quarter turn, blue, the right-hand pixel, ends up at the bottom.
            Assert.Equal(Color.Blue.ToArgb(), turned.GetPixel(new Point(0, 1)).ToArgb());

            // A texture that already has the key colour keeps its pixels.
            Surface keyed = new Surface(new Bitmap(1, 1)) { TransparentColor = Color.FromArgb(0, 0, 0, 1) };
            keyed.Fill(Color.Red);
            Assert.Equal(Color.Red.ToArgb(), Tools.ConvertSurface(keyed).GetPixel(new Point(0, 0)).ToArgb());
        }

        [Fact]
        public void TheMenuAsksAgainThenStartsTheChosenMap()
        {
            // The empty line, "map", "6" and "-1" are each rejected and the menu asks again. The
            // fifth prompt takes 0, which selects DefaultMap.txt.
            string printed = Game.Start("\nmap\n6\n-1\n0\n", ticks: 3);

            Assert.Equal(5, Regex.Matches(printed, "Enter a number for a map:").Count);
            Game.AssertTilesOf("DefaultMap.txt");
            // The player is drawn where the camera's last frame put it.
            int playerX = (int)(-Program.camera.position.X * Program.PixelUnitSize) + (Program.width - Program.UnitSize) / 2 + Program.player.PixelX;
            int playerY = (int)(-Program.camera.position.Y * Program.PixelUnitSize) + (Program.height - Program.UnitSize) / 2 + Program.player.PixelY;
            Assert.Equal(Color.Red.ToArgb(), Program.Screen.GetPixel(new Point(playerX, playerY)).ToArgb());
        }

        [Fact]
        public void MovementKeysStepThePlayerAndWallsStopIt()
        {
            Game.Start("0\n");
            Player player = Program.player;

            // A and W leave the player at (1, 1). D and S then move one cell each, to (2, 2).
            Game.Press(Key.A);
            Game.Press(Key.W);
            Assert.Equal(new Point(1, 1), new Point(player.x, player.y));
            Game.Press(Key.D);
            Game.Press(Key.S);
            Assert.Equal(new Point(2, 2), new Point(player.x, player.y));
        }

        [Fact]
        public void ZoomKeysDoubleAndHalveWithinOneToTwenty()
        {
            Game.Start("0\n");
            Assert.Equal(2, Program.Zoom);

            // Zoom goes from 2 to 1, then the second Minus is held at the floor of 1.
            Game.Press(Key.Minus);
            Game.Press(Key.Minus);
            Assert.Equal(1, Program.Zoom);
            // Five presses go 1→2→4→8→16, then stay at 16 because 32 would pass the ceiling of 20.
            for (int i = 0; i < 5; i++)
                Game.Press(Key.Equals);
            Assert.Equal(16, Program.Zoom);
            // The wall texture must be resized to the new UnitSize.
            Assert.Equal(Program.UnitSize, Program.world.surfaces["wall"][0].Width);
        }
    }
}
