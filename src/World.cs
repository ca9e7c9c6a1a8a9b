/*
 * Holds a grid dungeon level: a tile grid whose cells index a shared table of tile types, lookup
 * tables for horizontal and vertical portals, sets of four surfaces per texture name, and lists of
 * objects and entities. The constructor builds all of these and then calls UpdateSurfaces to make
 * zoomed copies. TileIsTraversable and TileIsTransparent combine bounds, tile type and object
 * positions, and GetPortal turns a portal lookup into a coordinate offset. Update ticks entities
 * at a fixed rate, and Draw blits seen tiles and then entities. Tile and GetPortal read the global
 * Program.world, so they only give correct results when that is this World.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using SdlDotNet.Core;
using SdlDotNet.Graphics;
using SdlDotNet.Graphics.Sprites;
using SdlDotNet.Input;

namespace DimensionalDungeon
{
    public class World
    {
        /// <summary>
        /// Indexed [x, y]: the first dimension is the width and the second is the height.
        /// </summary>
        public Tile[,] tiles;
        public TileType[] tileTypes;
        /// <summary>
        /// Draw renders only the cells in this map, not the whole grid.
        /// </summary>
        public Dictionary<Point, Tile> tilesseen;
        /// <summary>
        /// Each tuple is (first end, second end, horizontal). The constructor splits these into
        /// portaldicts.
        /// </summary>
        public List<Tuple<Point, Point, bool>> portals;
        /// <summary>
        /// In order: horizontal forward, horizontal reversed, vertical forward, vertical reversed.
        /// Each maps one portal end to the other.
        /// </summary>
        public Tuple<Dictionary<Point, Point>,
            Dictionary<Point, Point>,
            Dictionary<Point, Point>,
            Dictionary<Point, Point>> portaldicts;
        /// <summary>
        /// Unzoomed rotation sets. UpdateSurfaces rebuilds surfaces from these, so repeated zoom
        /// changes never scale an already scaled image.
        /// </summary>
        public Dictionary<string, Surface[]> originalSurfaces;
        public Dictionary<string, Surface[]> surfaces;
        public List<Object> Objects;
        public List<Entity> Entities;
        public struct Tile {
            /// <summary>
            /// An index into Program.world.tileTypes, not into this World's own table.
            /// </summary>
            int tileType;
            public Tile(int tileType=0)
            {
                this.tileType = tileType;
            }

            public TileType TileType {
                get {
                    return Program.world.tileTypes[tileType];
                }
            }

            //Implicit conversions
            public static implicit operator Tile(int i) => new Tile(i);
            /// <summary>
            /// Returns the whole surface set for the tile's type. The next operator returns only
            /// element 0, which is the same one Draw uses.
            /// </summary>
            public static implicit operator Surface[] (Tile tile) => Program.world.surfaces[tile.TileType.surface];
            public static implicit operator Surface(Tile tile) => Program.world.surfaces[tile.TileType.surface][0];
            
        }
        public class TileType
        {
            public string surface;
            public bool traversable;
            public bool transparent;

            public TileType(string surface, bool traversable, bool transparent)
            {
                this.surface = surface;
                this.traversable = traversable;
                this.transparent = transparent;
            }
        }

        /// <summary>
        /// The tiles grid, the textures array and textureNames must line up: textures[i] belongs to
        /// textureNames[i].
        /// </summary>
        public World(string[] textureNames, Surface[] textures, TileType[] tileTypes, int[,] tiles, List<Tuple<Point, Point, bool>> portals, List<Object> Objects = null, List<Entity> Entities = null)
        {
            this.tileTypes = tileTypes;

            int width = tiles.GetLength(0);
            int height = tiles.GetLength(1);
            this.tiles = new Tile[width, height];
            Dictionary<Point, Point> horizontalPortals, horizontalPortalsReversed, verticalPortals, verticalPortalsReversed;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Uses the implicit int-to-Tile conversion. Each value is kept as an index and
                    // only checked when TileType is read.
                    this.tiles[x, y] = tiles[x, y];
                }
            tilesseen = new Dictionary<Point, Tile>();
            this.portals = portals;
            horizontalPortals = new Dictionary<Point, Point>();
            horizontalPortalsReversed = new Dictionary<Point, Point>();
            verticalPortals = new Dictionary<Point, Point>();
            verticalPortalsReversed = new Dictionary<Point, Point>();
            foreach (Tuple<Point, Point, bool> tuple in portals)
            {
                // Both ends go in as keys, so a portal works in either direction. Dictionary.Add
                // throws on a duplicate key, so an endpoint can appear only once per orientation.
                if (tuple.Item3)
                {
                    horizontalPortals.Add(tuple.Item1, tuple.Item2);
                    horizontalPortalsReversed.Add(tuple.Item2, tuple.Item1);
                }
                else
                {
                    verticalPortals.Add(tuple.Item1, tuple.Item2);
                    verticalPortalsReversed.Add(tuple.Item2, tuple.Item1);
                }
            }
            portaldicts = new Tuple<Dictionary<Point, Point>, Dictionary<Point, Point>, Dictionary<Point, Point>, Dictionary<Point, Point>>(horizontalPortals, horizontalPortalsReversed, verticalPortals, verticalPortalsReversed);
            originalSurfaces = new Dictionary<string, Surface[]>();
            for (int i = 0; i < textureNames.Length; i++)
            {
                // Each texture gets a rotation set built and reordered by Tools. UpdateSurfaces
                // later reads indices 0 to 3, so each set needs at least four surfaces.
                originalSurfaces.Add(textureNames[i], Tools.FlipCircularArray<Surface>(Tools.GenerateSurfaceRotations(textures[i], true), true, false));
            }
            // Has to run after originalSurfaces is filled, because it is the only place surfaces
            // is created.
            UpdateSurfaces();
            if (Objects == null)
            {
                this.Objects = new List<Object>();
            }
            else
            {
                this.Objects = Objects;
            }
            if (Entities == null)
            {
                this.Entities = new List<Entity>();
            }
            else
            {
                this.Entities = Entities;
            }
        }

        /// <summary>
        /// A cell blocks if it is off the grid, if its tile type is not traversable, or if any
        /// Object sits on it. Entities are not checked. The object scan is linear in Objects.
        /// </summary>
        public bool TileIsTraversable(int x, int y)
        {
            if (0 > x || x >= tiles.GetLength(0) || 0 > y || y >= tiles.GetLength(1))
                return false;
            if (!tiles[x,y].TileType.traversable)
                return false;
            foreach (Object obj in Objects)
            {
                if (obj.x == x && obj.y == y)
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Uses the same three tests as TileIsTraversable but checks the transparent flag. Any
        /// Object on a cell blocks it, whatever the object is.
        /// </summary>
        public bool TileIsTransparent(int x, int y)
        {
            if (0 > x || x >= tiles.GetLength(0) || 0 > y || y >= tiles.GetLength(1))
                return false;
            if (!tiles[x, y].TileType.transparent)
                return false;
            foreach (Object obj in Objects)
            {
                if (obj.x == x && obj.y == y)
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Returns the offset that takes a mover through a portal, or (0, 0) when there is none.
        /// Directions 0 and 2 use the horizontal tables, and 1 and 3 use the vertical ones.
        /// Directions 0 and 1 look up the cell itself; 2 and 3 look up the next cell toward +x or
        /// +y. The forward table is checked before the reversed one.
        /// </summary>
        public Point GetPortal(int x, int y, int dir)
        {
            Point newcoords;
            switch(dir)
            {
                case 0:
                    newcoords = new Point(x,y);
                    if (Program.world.portaldicts.Item1.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item1[newcoords];
                        return new Point(coords.X - x, coords.Y - y);
                    }
                    else if (Program.world.portaldicts.Item2.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item2[newcoords];
                        return new Point(coords.X - x, coords.Y - y);
                    }
                    else
                        return new Point(0, 0);
                case 1:
                    newcoords = new Point(x, y);
                    if (Program.world.portaldicts.Item3.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item3[newcoords];
                        return new Point(coords.X - x, coords.Y - y);
                    }
                    else if (Program.world.portaldicts.Item4.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item4[newcoords];
                        return new Point(coords.X - x, coords.Y - y);
                    }
                    else
                        return new Point(0, 0);
                case 2:
                    // The offset is measured from the neighbour (x+1, y). For example, with a
                    // horizontal portal ((3,4),(10,2)), calling GetPortal(2,4,2) gives (10-2-1,
                    // 2-4) = (7,-2), and (3,4) + (7,-2) = (10,2).
                    newcoords = new Point(x+1, y);
                    if (Program.world.portaldicts.Item1.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item1[newcoords];
                        return new Point(coords.X - x - 1, coords.Y - y);
                    }
                    else if (Program.world.portaldicts.Item2.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item2[newcoords];
                        return new Point(coords.X - x - 1, coords.Y - y);
                    }
                    else
                        return new Point(0, 0);
                case 3:
                    newcoords = new Point(x, y + 1);
                    if (Program.world.portaldicts.Item3.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item3[newcoords];
                        return new Point(coords.X - x, coords.Y - y - 1);
                    }
                    else if (Program.world.portaldicts.Item4.ContainsKey(newcoords))
                    {
                        Point coords = Program.world.portaldicts.Item4[newcoords];
                        return new Point(coords.X - x, coords.Y - y - 1);
                    }
                    else
                        return new Point(0, 0);
                // Any direction outside 0 to 3 behaves as if there were no portal.
                default:
                    return new Point(0,0);
            }
        }

        public void UpdateSurfaces()
        {
            // Replaces the whole dictionary rather than editing it, so every call picks up the
            // current Program.Zoom.
            surfaces = new Dictionary<string, Surface[]>();
            foreach (string tile in originalSurfaces.Keys)
            {
                Surface[] newSurfaceGroup = new Surface[4];
                for(int i = 0; i < 4; i++)
                {
                    newSurfaceGroup[i] = Tools.ConvertSurface(Tools.CreateZoomedSurface(originalSurfaces[tile][i], Program.Zoom));
                }
                surfaces.Add(tile, newSurfaceGroup);
            }
        }

        public void Update()
        {
            // Frame times are counted in milliseconds, and every entity ticks once each
            // betweenTickDelay.
            Program.delay += Program.deltaTime * 1000;
            // At most one tick runs per call. The remainder carries over, so extra time is spent
            // on later frames. For example, with betweenTickDelay 100 and delay 90, a 0.05 s frame
            // brings delay to 140; one tick runs and 40 is left.
            if (Program.delay >= Program.betweenTickDelay)
            {
                Program.delay -= Program.betweenTickDelay;
                foreach (Entity entity in Entities)
                    entity.Tick();
            }
        }

        public void Draw(Surface surface, int destX, int destY)
        {

            foreach (KeyValuePair<Point, Tile> tileData in tilesseen)
            {
                int x = tileData.Key.X;
                int y = tileData.Key.Y;
                Tile tile = tileData.Value;
                // A tile is drawn when its UnitSize-wide span reaches the screen: its right edge
                // is at 0 or beyond and its left edge is before the width. Tiles that only partly
                // show are still blitted.
                if (
                    0 <= destX + (x + 1) * Program.UnitSize && destX + x * Program.UnitSize < Program.width &&
                    0 <= destY + (y + 1) * Program.UnitSize && destY + y * Program.UnitSize < Program.height
                    )
                {
                    // Uses rotation 0 of the tile type's surface set.
                    surface.Blit(surfaces[tile.TileType.surface][0], new Point(
                        destX + x * Program.UnitSize,
                        destY + y * Program.UnitSize
                        ));
                }
            }
            // Only an entity's top-left pixel is tested, so it is skipped once that corner leaves
            // the screen even if the rest would show. Entities other than the player are drawn
            // only on seen cells.
            foreach (Entity entity in Entities)
            {
                // Entities are drawn after the tiles, so they appear on top of them.
                if ((entity == Program.player || tilesseen.ContainsKey(new Point(entity.x, entity.y))) &&
                    0 <= destX + entity.PixelX && destX + entity.PixelX < Program.width &&
                    0 <= destY + entity.PixelY && destY + entity.PixelY < Program.height)
                {
                    surface.Blit(surfaces[entity.surface][0], new Point(
                        destX + entity.PixelX,
                        destY + entity.PixelY
                        ));
                }
            }

        }
    }
}
