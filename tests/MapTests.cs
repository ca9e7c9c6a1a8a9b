using System;
using System.Collections.Generic;
using System.Drawing;
using DimensionalDungeon;
using SdlDotNet.Input;
using Xunit;

namespace DimensionalDungeon.Tests
{
    public class MapTests
    {
        static Tuple<Point, Point, bool> Portal(int x1, int y1, int x2, int y2, bool alongX)
        {
            return Tuple.Create(new Point(x1, y1), new Point(x2, y2), alongX);
        }

        [Fact]
        public void ATextMapGivesItsTilesAndPortalLines()
        {
            Game.Start("2\n");

            Game.AssertTilesOf("InfiniteMap.txt");
            Assert.Equal(new[] { Portal(0, 5, 18, 5, true), Portal(7, 14, 7, 0, false) }, Program.world.portals);

            // Tile rows after portal lines go on the map; the last row is the widest.
            Game.StartTestMap("PortalLines.txt");

            Game.AssertTiles("##### ", "#   # ", "#   # ", "######");
            Assert.Equal(new[] { Portal(3, 1, 3, 2, true), Portal(2, 1, 2, 2, false) }, Program.world.portals);
        }

        [Fact]
        public void APngMapGivesTilesStartAndPortalsByColour()
        {
            // Rules.png (in the tests' data): a colour once and one three times are ground, not portals.
            //   #######     Q once, R three times, P twice with blue, V twice without blue
            //   #QP~RP#
            //   #RR@VV#
            //   #######
            Game.StartTestMap("Rules.png");

            Game.AssertTiles("#######", "#  ~  #", "#     #", "#######");
            Assert.Equal(new Point(3, 2), new Point(Program.player.x, Program.player.y));
            Assert.Equal(new[] { Portal(2, 1, 5, 1, true), Portal(4, 2, 5, 2, false) }, Program.world.portals);
        }

        [Fact]
        public void WalkingOntoAPortalEndGoesOnFromTheOtherEnd()
        {
            Game.Start("2\n");
            Player player = Program.player;
            List<Point> visited = new List<Point>();
            List<float> playerToCamera = new List<float>();
            string keys = "SSSSAADDDDDDDDWWWWWWS";
            foreach (char key in keys)
            {
                Game.Press((Key)key);
                visited.Add(new Point(player.x, player.y));
                playerToCamera.Add(player.x - Program.camera.position.X + player.y - Program.camera.position.Y);
            }

            // (0, 5) and (18, 5) join moves along x; (7, 0) and (7, 14) join moves along y.
            Assert.Equal(new Point(0, 5), visited[4]);
            Assert.Equal(new Point(17, 5), visited[5]);  // west from (0, 5)
            Assert.Equal(new Point(0, 5), visited[6]);   // east onto (18, 5)
            Assert.Equal(new Point(7, 0), visited[18]);
            Assert.Equal(new Point(7, 13), visited[19]); // north from (7, 0)
            Assert.Equal(new Point(7, 0), visited[20]);  // south onto (7, 14)
            // The camera jumps with the player, so the view moves one step at a time.
            for (int i = 1; i < keys.Length; i++)
                Assert.InRange(Math.Abs(playerToCamera[i] - playerToCamera[i - 1]), 0.999f, 1.001f);

            Program.world.tiles[7, 13] = 1;
            Game.Press(Key.W);
            Assert.Equal(new Point(7, 0), new Point(player.x, player.y));
        }

        [Fact]
        public void TheViewThroughAPortalShowsTheFarSide()
        {
            Game.Start("2\n");
            World world = Program.world;

            foreach (Point from in new[] { new Point(7, 13), new Point(17, 5) })
            {
                Program.player.x = from.X;
                Program.player.y = from.Y;
                Program.player.UpdateSeenTiles();
                // Past the end at (18, 5) lie the cells from (0, 5) on; past (7, 14), those from (7, 0) on.
                for (int step = 1; step <= 14; step++)
                {
                    Point seen = from.X == 17 ? new Point(17 + step, 5) : new Point(7, 13 + step);
                    Point far = from.X == 17 ? new Point(step - 1, 5) : new Point(7, step - 1);
                    Assert.Same(world.tiles[far.X, far.Y].TileType, world.tilesseen[seen].TileType);
                }
            }
            Assert.Equal("cool", world.tilesseen[new Point(27, 7)].TileType.surface);
        }
    }
}
