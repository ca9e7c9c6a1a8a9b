using System;
using System.Drawing;

namespace DimensionalDungeon
{
    /// <summary>
    /// Field of view by recursive shadowcasting, split into eight octants that each map local
    /// (distance, offset) coordinates onto the grid. Seen tiles are recorded in
    /// Program.world.tilesseen, and portals shift the sampling position as rays pass through them.
    /// </summary>
    public static class ShadowCaster
    {
        /// <summary>
        /// Scans all eight octants out to radius. Each octant begins at distance 0 with no portal
        /// offset.
        /// </summary>
        public static void ShadowCast(int originX, int originY, int radius)
        {
            // Each octant starts between the axis (bottom) and the diagonal (top). With
            // (radius + 1, 0) and (1, 1) for radius 5, the starting row bound at i = 0 is
            // ceil(-6 / 11) = 0 and the ending one is ceil(-1 / 1) = -1, which Math.Max lifts to 0,
            // so only the origin cell is scanned there.
            Vector top = new Vector(1, 1),
                   bottom = new Vector(radius + 1, 0f);
            for (int i = 0; i < 8; ++i) RecursiveShadowCasting(originX, originY, radius, bottom, top, 0, 0, 0, i);
        }


        public struct Vector
        {
            public float X, Y;

            public Vector(float x, float y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Scans one octant from row distance to radius. Cells k run from the lower slope bound up
        /// to the upper one, and offsetX/offsetY carry the accumulated portal displacement. When an
        /// opaque cell follows open ones, the call recurses past it with a narrowed upper bound.
        /// The loop stops after any row that ends blocked.
        /// </summary>
        public static void RecursiveShadowCasting(int originX, int originY, int radius, Vector bottomVector, Vector topVector, int distance, int offsetX, int offsetY, int octant)
        {
            for (int i = distance; i <= radius; i++)
            {
                bool? rayBlocked = null;
                // j is the highest cell on row i under topVector, and k starts at the lowest cell
                // above bottomVector, never below 0. If the start is greater than j, the row is
                // empty.
                for (int j = (int)Math.Ceiling((2f * topVector.Y * i + topVector.Y - i - topVector.X) / (2f * topVector.X - 1f)), k = Math.Max((int)Math.Ceiling((2f * bottomVector.Y * i + bottomVector.Y - i - bottomVector.X) / (2f * bottomVector.X - 1f)), 0); k <= j; k++)
                {
                    bool nextOpaque = GetOpaque(i, k, originX, originY, offsetX, offsetY, octant);

                    // On the last cell of a blocked row, this checks for a portal one step back on
                    // the diagonal with up set, then re-tests opacity through the shifted offset.
                    if (k == j && i != 1 && !GetOpaque(i - 1, k - 1, originX, originY, offsetX, offsetY, octant) && rayBlocked == true)
                    {
                        Point p = GetPortal(i - 1, k - 1, originX, originY, offsetX, offsetY, octant, true);
                        offsetX += p.X;
                        offsetY += p.Y;
                        nextOpaque = GetOpaque(i, k, originX, originY, offsetX, offsetY, octant);
                    }

                    if (rayBlocked.HasValue)
                    {
                        if (nextOpaque && rayBlocked == false)
                        {
                            rayBlocked = true;
                            // The recursion keeps the portal shift found at the open cell just
                            // before the wall, so the narrowed scan samples the same space as the
                            // open run.
                            Point p = GetPortal(i, k - 1, originX, originY, offsetX, offsetY, octant);
                            // The new upper bound passes through (i + 1, k), so the child only
                            // covers the open cells below this wall, starting on the next row.
                            RecursiveShadowCasting(originX, originY, radius, bottomVector, new Vector(i + 1, k), i + 1, offsetX + p.X, offsetY + p.Y, octant);
                        }
                        else if (!nextOpaque && rayBlocked == true)
                        {
                            rayBlocked = false;
                            // The lower bound moves up to the first open cell after a wall, which
                            // narrows the rest of this octant's scan.
                            bottomVector = new Vector(i, k);
                        }
                    }
                    else rayBlocked = nextOpaque;

                    // Crossing the row's last open cell can enter a portal, and later rows are
                    // sampled through it. Row 0 is excluded because the origin is handled after
                    // the loop.
                    if (!nextOpaque && i != 0 && k == j)
                    {
                        Point p = GetPortal(i, k, originX, originY, offsetX, offsetY, octant);
                        offsetX += p.X;
                        offsetY += p.Y;
                    }

                    // Every scanned cell is recorded, opaque ones included, so walls that bound
                    // the view are seen as well.
                    SetFOV(i, k, originX, originY, offsetX, offsetY, octant);
                }

                if (rayBlocked == true) break;
                // At the origin, octants 3 to 6 take the portal on the origin cell. This lets the
                // octants that look toward negative axes pick up a portal whose edge lies on the
                // origin tile.
                if (i == 0 && octant > 2 && octant < 7)
                {
                    Point p = GetPortal(0, 0, originX, originY, offsetX, offsetY, octant);
                    offsetX += p.X;
                    offsetY += p.Y;
                }
                // The same origin check with up set, limited to octants whose upward target
                // direction from GetPortal works out to 2 or 3. For octant 0, ((0 + 1) / 2 + 1) %
                // 4 = 1, so that octant is skipped.
                if (i == 0) if (((octant + 1) / 2 + (octant % 2 == 0 ? 1 : -1)) % 4 > 1)
                    {
                        Point p = GetPortal(0, 0, originX, originY, offsetX, offsetY, octant, true);
                        offsetX += p.X;
                        offsetY += p.Y;
                    }
            }
        }
        private static bool IsInRadius(int x, int y, int length)
        {
            return x + y == length || !((2 * x - 1) * (2 * x - 1) + (2 * y - 1) * (2 * y - 1) > 4 * length * length);
        }

        /// <summary>
        /// Maps octant coordinates to world coordinates and tests for blocking. The player's own
        /// tile never counts as opaque.
        /// </summary>
        public static bool GetOpaque(int x, int y, int originX, int originY, int offsetX, int offsetY, int octant)
        {
            int i = 0;
            int j = 0;
            switch (octant)
            {
                case 0: { i = x; j = y; break; }
                case 1: { i = y; j = x; break; }
                case 2: { i = -y; j = x; break; }
                case 3: { i = -x; j = y; break; }
                case 4: { i = -x; j = -y; break; }
                case 5: { i = -y; j = -x; break; }
                case 6: { i = y; j = -x; break; }
                case 7: { i = x; j = -y; break; }
            }
            i = i + originX + offsetX;
            j = j + originY + offsetY;
            return !Program.world.TileIsTransparent(i, j) && !(i == Program.player.x && j == Program.player.y);
        }

        /// <summary>
        /// The key is the tile position before the portal offset and the value is the actual tile
        /// after it, so tiles seen through a portal appear in place around the player. The first
        /// tile stored for a key is kept, and offset positions outside the tile array are ignored.
        /// </summary>
        public static void SetFOV(int x, int y, int originX, int originY, int offsetX, int offsetY, int octant)
        {
            int i = 0;
            int j = 0;
            switch (octant)
            {
                case 0: { i = x; j = y; break; }
                case 1: { i = y; j = x; break; }
                case 2: { i = -y; j = x; break; }
                case 3: { i = -x; j = y; break; }
                case 4: { i = -x; j = -y; break; }
                case 5: { i = -y; j = -x; break; }
                case 6: { i = y; j = -x; break; }
                case 7: { i = x; j = -y; break; }
            }
            i += originX;
            j += originY;
            int tileX = i + offsetX,
                tileY = j + offsetY;
            if (tileX >= 0 && tileX < Program.world.tiles.GetLength(0) && tileY >= 0 && tileY < Program.world.tiles.GetLength(1) && !Program.world.tilesseen.ContainsKey(new Point(i, j)))
                Program.world.tilesseen.Add(new Point(i, j), Program.world.tiles[tileX, tileY]);
        }

        /// <summary>
        /// Returns the displacement of a portal on this cell's edge. octantTarget is a side index
        /// from 0 to 3, taken from the octant and turned one step either way when up is set. Sides
        /// 2 and 3 look up the neighbouring cell at -1 on x or y, so the portal sits on a shared
        /// edge.
        /// </summary>
        public static Point GetPortal(int x, int y, int originX, int originY, int offsetX, int offsetY, int octant, bool up = false)
        {
            int i = 0;
            int j = 0;
            switch (octant)
            {
                case 0: { i = x; j = y; break; }
                case 1: { i = y; j = x; break; }
                case 2: { i = -y; j = x; break; }
                case 3: { i = -x; j = y; break; }
                case 4: { i = -x; j = -y; break; }
                case 5: { i = -y; j = -x; break; }
                case 6: { i = y; j = -x; break; }
                case 7: { i = x; j = -y; break; }
            }

            int octantTarget = ((octant + 1) / 2 + (up ? octant % 2 == 0 ? 1 : -1 : 0)) % 4;
            int offsetPosX = i + originX + offsetX + (octantTarget == 2 ? -1 : 0),
                offsetPosY = j + originY + offsetY + (octantTarget == 3 ? -1 : 0);
            return Program.world.GetPortal(offsetPosX, offsetPosY, octantTarget);
        }
    }
}
