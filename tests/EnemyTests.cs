/*
 * Tests how an enemy finds its way to the player and chases it. The first test starts the default
 * map from the menu and drives World.Update by hand, setting Program's timing fields so that each
 * update moves the enemy one step along FindPath. It checks the enemy's position, its drawn colour
 * and that the player cannot walk into it. The second test checks FindPath's twenty-tile limit and
 * that it returns null when the target is walled in.
 */
using System;
using System.Drawing;
using System.Linq;
using DimensionalDungeon;
using SdlDotNet.Graphics;
using SdlDotNet.Input;
using Xunit;

namespace DimensionalDungeon.Tests
{
    public class EnemyTests
    {
        [Fact]
        public void TheEnemyChasesRoundTheWallAndStopsNextToThePlayer()
        {
            Game.Start("0\n");
            Enemy enemy = Program.world.Entities.OfType<Enemy>().Single();
            Player player = Program.player;
            Func<Point> at = () => new Point(enemy.x, enemy.y);
            Func<int> stepsLeft = () => enemy.FindPath(enemy.x, enemy.y, player.x, player.y).Count;
            Func<int> drawnColour = () =>
            {
                Surface screen = new Surface(Program.width, Program.height);
                Program.world.Draw(screen, 0, 0);
                return screen.GetPixel(new Point(enemy.PixelX, enemy.PixelY)).ToArgb();
            };
            // DefaultMap.txt: a wall stands between the enemy and the player, who cannot see it yet.
            Assert.True(stepsLeft() > Math.Abs(enemy.x - player.x) + Math.Abs(enemy.y - player.y));
            Assert.NotEqual(Color.Orange.ToArgb(), drawnColour());

            // With delay at zero, the first update gets half a tick's deltaTime and must leave the
            // enemy in place. The loop then gives each update a full tick.
            Program.delay = 0;
            Program.deltaTime = Program.betweenTickDelay / 2000f;
            Point start = at();
            Program.world.Update();
            Assert.Equal(start, at());
            // Each update must cut the path by one. For example, a path of 5 takes four updates to
            // reach 1, which is one cell from the player.
            for (int left = stepsLeft(); left > 1; left--)
            {
                Program.world.Update();
                Program.deltaTime = Program.betweenTickDelay / 1000f;
                Assert.Equal(left - 1, stepsLeft());
            }
            // An update made while the enemy is already adjacent must not move it.
            Point beside = at();
            Program.world.Update();
            Assert.Equal(beside, at());
            Assert.Equal(1, Math.Abs(enemy.x - player.x) + Math.Abs(enemy.y - player.y));
            Assert.Equal(Color.Orange.ToArgb(), drawnColour());

            Point playerAt = new Point(player.x, player.y);
            // The key points from the player toward the enemy, for example D when the enemy is to
            // the east. The enemy blocks the step, so the player stays.
            Game.Press(enemy.x > player.x ? Key.D : enemy.x < player.x ? Key.A : enemy.y > player.y ? Key.S : Key.W);
            Assert.Equal(playerAt, new Point(player.x, player.y));
        }

        [Fact]
        public void NoPathWhenThePlayerIsWalledOffOrOverTwentyTilesAway()
        {
            Game.Start("5\n");
            // Tardis.png: an open field from (1, 1) to (12, 14), with a closed hut over (5..7, 4..5).
            Enemy enemy = new Enemy("enemy", "enemy", x: 1, y: 1);

            // From (1, 1), (12, 10) is 11 + 9 = 20 tiles, which is within the limit. (12, 11) is
            // 21 tiles and gives null, as does (6, 4) inside the closed hut.
            Assert.Equal(20, enemy.FindPath(1, 1, 12, 10).Count);
            Assert.Null(enemy.FindPath(1, 1, 12, 11));
            Assert.Null(enemy.FindPath(1, 1, 6, 4));
        }
    }
}
