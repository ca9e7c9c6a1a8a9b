/*
 * Entry point and global state for the game. Main asks on the console for one of the listed maps
 * and opens the window with its SDL event handlers. It parses the map from a PNG (one pixel per
 * tile) or a text file into a tile grid, portals and enemy spots. It then creates the world,
 * player, enemies and camera and runs the event loop. Each Tick smooth-damps the camera toward the
 * player and draws the world centred on it; Zoom comes from window size and screenSize, which the
 * minus and equals keys double or halve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SdlDotNet;
using SdlDotNet.Core;
using SdlDotNet.Graphics;
using SdlDotNet.Graphics.Sprites;
using SdlDotNet.Input;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace DimensionalDungeon
{
	public class Program
	{

		public static int width = 1280;
		public static int height = 720;
		public static int Zoom
		{
			get
			{
				// Integer scale from world pixels to screen pixels. Example: a 1280x720 window
				// with screenSize 22.5 gives round(720 / 22.5 / 16) = 2.
				return (int)Math.Round(Math.Min(width, height) / Program.screenSize / Program.pixelsPerUnit);
			}
		}
		public static int UnitSize
		{
			get
			{
				return Program.pixelsPerUnit * Zoom;
			}
		}
		public static int PixelUnitSize
		{
			get
			{
				// Flooring an integer changes nothing, so this equals UnitSize (32 at zoom 2).
				return (int)Math.Floor((float)Program.UnitSize);
			}
		}
		public static Assembly assembly = Assembly.GetExecutingAssembly();

		public static Player player;
		public static List<Enemy> enemies = new List<Enemy>();
		public static string title = "DimensionalDungeon";
		public static Camera camera;

		public static float bestZoom = 2;
		public static float screenSize;
		public static float smoothTime = 300;
		public static int MaxFPS = 100;

		public const int pixelsPerUnit = 16;
		public static int oldZoom;

		public static Color missingTextureColor = Color.FromArgb(0, 255, 29, 206);
		public static int playerSightDistance = 16;

		public static float deltaTime;
		public static float delay = 0;
		public static bool quit = false;
		public static int betweenTickDelay = 50;

		public static Stopwatch watch;

		public static World world;
		public static Surface Screen;

		static void Main(string[] args)
		{
			// Appends the libs folder under the working directory to PATH, with a Windows
			// separator, so native libraries there can be found.
			Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("PATH") + ";" + Directory.GetCurrentDirectory() + "\\libs");
			for (int i = 0; i < maps.Length; i++)
			{
				Console.WriteLine(maps[i].Item1 + " : " + i);
			}
			Console.WriteLine();
			string numRead = "";
			int num = 0;
			// Asks again until the input parses as an integer that indexes maps; an empty line or
			// out-of-range number repeats the prompt.
			while (numRead == "" || Int32.TryParse(numRead, out num) == false || num>=maps.Length || num<0)
			{
				Console.WriteLine("Enter a number for a map:");
				numRead = Console.ReadLine();
			}
			mapName = maps[num].Item2;

			Program.Screen = Video.SetVideoMode(width, height, 32, true, false, false, true);
			Video.WindowCaption = Program.title;
			Events.TargetFps = Program.MaxFPS;
			Events.Quit += Program.QuitApplication;
			Events.VideoResize += Program.VideoResize;
			Events.Tick += Program.Tick;
			Events.KeyboardDown += Program.KeyboardDown;
			Events.KeyboardUp += Program.KeyboardUp;
			Events.MouseButtonDown += Program.MouseDown;
			// Integer division runs first: 720 / 16 = 45 tiles, over bestZoom 2 gives screenSize
			// 22.5 for the default window. Zoom then evaluates back to 2, and bestZoom takes that
			// value.
			Program.screenSize = Math.Min(width, height) / Program.pixelsPerUnit / bestZoom;
			Program.oldZoom = Program.Zoom;
			Program.bestZoom = Program.Zoom;
			// One 16x16 surface is refilled per tile kind, and each fill goes through
			// Tools.ConvertSurface before the next colour overwrites it.
			Surface surface = new Surface(Program.pixelsPerUnit, Program.pixelsPerUnit);
			surface.Fill(Color.Red);
			Surface playerSurface = Tools.ConvertSurface(surface);
			surface.Fill(Color.Gray);
			Surface groundSurface = Tools.ConvertSurface(surface);
			surface.Fill(Color.White);
			Surface wallSurface = Tools.ConvertSurface(surface);
			surface.Fill(Color.Cyan);
			Surface coolSurface = Tools.ConvertSurface(surface);
			surface.Fill(Color.Orange);
			Surface enemySurface = Tools.ConvertSurface(surface);
			// These empty defaults remain if the extension is neither .png nor .txt, and the
			// player then starts at (1,1).
			int[,] map = new int[0, 0];
			List<Tuple<Point, Point, bool>> portals = new List<Tuple<Point, Point, bool>>();
			List<Point> enemyLocations = new List<Point>();

			int playerX = 1;
			int playerY = 1;

			if (Path.GetExtension(mapName) == ".png")
			{
				Color[,] mapImage;
				using (StreamReader reader = new StreamReader(Tools.LoadFile("CustomMaps/" + mapName)))
				using (Bitmap bmp = new Bitmap(reader.BaseStream))
				{
					mapImage = new Color[bmp.Width, bmp.Height];
					for (int y = 0; y < mapImage.GetLength(1); y++)
					{
						for (int x	= 0; x < mapImage.GetLength(0); x++)
						{
							mapImage[x, y] = bmp.GetPixel(x, y);
						}
					}
				}

				map = new int[mapImage.GetLength(0), mapImage.GetLength(1)];

				Dictionary<Color, List<Point>> portalLocations = new Dictionary<Color, List<Point>>();

				for (int y = 0; y < map.GetLength(1); y++)
				{
					for (int x = 0; x < map.GetLength(0); x++)
					{
						Color color = mapImage[x, y];
						// Colours compare by full ARGB: black is wall (1), cyan is cool (2), and
						// anything else is ground (0). Red marks the player start, and every other
						// ground colour is collected as a possible portal end.
						if (color.ToArgb() == Color.Black.ToArgb())
						{
							map[x, y] = 1;
						}
						else if (color.ToArgb() == Color.Cyan.ToArgb())
						{
							map[x, y] = 2;
						}
						else
						{
							map[x, y] = 0;
							if (color.ToArgb() == Color.Red.ToArgb())
							{
								playerX = x;
								playerY = y;
							}
							else
							if (portalLocations.ContainsKey(color))
							{
								portalLocations[color].Add(new Point(x, y));
							}
							else
							{
								portalLocations.Add(color, new List<Point> { new Point(x, y) });
							}
						}
					}
				}
				foreach (KeyValuePair<Color, List<Point>> portalPair in portalLocations)
				{
					// A colour becomes a portal only when it appears on exactly two pixels;
					// colours seen once or three or more times add nothing. The flag, which the
					// text format sets with 'h', is true when the colour's blue component is
					// non-zero.
					if (portalPair.Value.Count == 2)
					{
						portals.Add(new Tuple<Point, Point, bool>(portalPair.Value[0], portalPair.Value[1], portalPair.Key.B != 0));
					}
				}
			}
			else if (Path.GetExtension(mapName) == ".txt")
			{
				char[] mapChars;
				using (StreamReader reader = new StreamReader(Tools.LoadFile("CustomMaps/" + mapName)))
				{
					
					mapChars = new char[reader.BaseStream.Length];
					reader.Read(mapChars, 0, (int)reader.BaseStream.Length);
				}
				List<List<int>> mapLines = new List<List<int>> { new List<int> { } };
				int maxWidth = 0;
				int row = 0;
				for (int i = 0; i < mapChars.Length;)
				{
					// Tile codes: '#' wall 1, ' ' ground 0, '~' cool 2, 'e' ground with an enemy
					// at this column and row. Any other character, such as the '\r' of Windows
					// line ends, adds no tile.
					char ch = mapChars[i++];
					if (ch == '#')
						mapLines[row].Add(1);
					else if (ch == ' ')
						mapLines[row].Add(0);
					else if (ch == '~')
						mapLines[row].Add(2);
					else if (ch == 'e')
					{
						enemyLocations.Add(new Point(mapLines[row].Count, row));
						mapLines[row].Add(0);
					}
					else if (ch == '\n')
					{
						// A line starting with 'p' after a newline is a portal definition of the
						// form p<flag>x1,y1:x2,y2, where flag 'h' makes a horizontal portal, one walked
						// through along x. Non-digit characters inside the numbers are skipped.
						if (i < mapChars.Length && mapChars[i] == 'p')
						{
							while (i < mapChars.Length && mapChars[i] == 'p')
							{
								i++;
								// The flag character is consumed whatever it is; only 'h' sets the
								// flag.
								bool horizontal = mapChars[i++] == 'h';
								string x1 = "";
								string y1 = "";
								string x2 = "";
								string y2 = "";
								while (mapChars[i++] != ',')
								{
									if (char.IsDigit(mapChars[i - 1]))
									{
										x1 += mapChars[i - 1];
									}
								}
								while (mapChars[i++] != ':')
								{
									if (char.IsDigit(mapChars[i-1]))
									{
										y1 += mapChars[i - 1];
									}
								}
								while (mapChars[i++] != ',')
								{
									if (char.IsDigit(mapChars[i - 1]))
									{
										x2 += mapChars[i - 1];
									}
								}
								while (i < mapChars.Length && mapChars[i++] != '\n')
								{
									if (char.IsDigit(mapChars[i - 1]))
									{
										y2 += mapChars[i - 1];
									}
								}
								// Example: the line "ph3,4:10,4" gives ends (3,4) and (10,4) with
								// the flag true.
								portals.Add(new Tuple<Point, Point, bool>(new Point(int.Parse(x1), int.Parse(y1)), new Point(int.Parse(x2), int.Parse(y2)),horizontal));
							}
							// A tile row after the portal lines steps back onto the newline before
							// it, which ends the row above the portal lines.
							if (i < mapChars.Length)
								i--;
						}
						else
						{
							// A plain newline closes the row and tracks the widest row for the
							// grid width.
							maxWidth = Math.Max(maxWidth, mapLines[row].Count);
							mapLines.Add(new List<int>());
							row++;
						}
					}
				}
				// The last row is never closed by the newline branch, so its width is counted
				// here.
				maxWidth = Math.Max(maxWidth, mapLines[row].Count);
				map = new int[maxWidth, mapLines.Count];
				for (int y = 0; y < mapLines.Count; y++)
				{
					for (int x = 0; x < maxWidth; x++)
					{
						// Short rows are padded with ground. Example: rows of 5, 3 and 5 tiles
						// give a 5x3 grid whose middle row ends with two ground tiles.
						if (x < mapLines[y].Count)
							map[x, y] = mapLines[y][x];
						else
							map[x, y] = 0;
					}
				}
			}

				
			//start world
			world = new World(new string[] { "player", "ground", "wall", "cool", "enemy" }, new Surface[] { playerSurface, groundSurface, wallSurface, coolSurface, enemySurface }, new World.TileType[]
			{
				new World.TileType("ground",true,true),
				new World.TileType("wall",false,false),
				new World.TileType("cool",false,true),
			}, map, portals);

			//creation of all beginning entities
			player = new Player("player", playerX, playerY);
			// Each Enemy registers itself with the world and with enemies in its constructors, so
			// no variable is kept.
			foreach (Point enemyLocation in enemyLocations)
				new Enemy("enemy", "enemy", x: enemyLocation.X, y: enemyLocation.Y);
			// The snap distance is half a screen pixel in tile units (0.5 / 32 at zoom 2). The
			// smoothTime passed here is replaced every tick by a value from UnitSize.
			camera = new Camera(new Vector(0, 0, 0), smoothTime, 0.5f / Program.UnitSize);



			Program.watch = Stopwatch.StartNew();

			// Sets visibility for the start tile before the first draw.
			player.UpdateSeenTiles();

			Program.world.Draw(Program.Screen, 0, 0);	//prestarts the window display for faster loading
			Program.Screen.Update();

			Events.Run();
		}

		#region EventMethods
		public static void QuitApplication(object sender, QuitEventArgs args)
		{
			Events.QuitApplication();
		}

		public static void VideoResize(object sender, VideoResizeEventArgs args)
		{
			Program.width = args.Width;
			Program.height = args.Height;
			Program.Screen = Video.SetVideoMode(width, height, 32, true, false, false, true);
			// Keeps bestZoom, so a larger window shows the same zoom over more tiles.
			Program.SetScreenSize(Math.Min(width, height) / Program.pixelsPerUnit / Program.bestZoom);
		}

		public static void Tick(object sender, TickEventArgs args)
		{
			watch.Stop();
			// Elapsed stopwatch ticks over ticks per second give seconds since the last frame.
			deltaTime = (float)watch.ElapsedTicks / Stopwatch.Frequency;
			watch.Restart();

			// Example: UnitSize 32 gives 0.0625; SmoothDamp only smooths while this stays below 1,
			// that is while UnitSize is under 512.
			camera.smoothTime = 1 / 512f * Program.UnitSize;
			camera.position = camera.SmoothDamp(new Vector(player.x, player.y, camera.position.Z));
			Screen.Fill(Color.Black);
			world.Update();
			// Puts the camera's tile at the window centre: its pixel position is subtracted and
			// half the window minus one tile is added. Example: camera (10,5), UnitSize 32,
			// 1280x720 gives (-320+624, -160+344) = (304,184).
			world.Draw(Screen,
				(int)((-((camera.position.X * PixelUnitSize)) + (width - Program.UnitSize) / 2)),
				(int)((-(camera.position.Y * PixelUnitSize)) + (height - Program.UnitSize) / 2));
			Screen.Update();
			Video.WindowCaption = "Fps: " + Events.Fps.ToString();
			if (Program.quit)
				Events.QuitApplication();
		}

		/// <summary>
		/// Defers quitting: the flag is read at the end of the next Tick.
		/// </summary>
		public static void Quit(int delay)
		{
			betweenTickDelay = delay;
			quit = true;
		}

		//method that allows to easily change the setting
		public static void SetScreenSize(float size)
		{
			// Only a real change rebuilds surfaces and recomputes Zoom, which both oldZoom and
			// bestZoom then take.
			if (Program.screenSize != size)
			{
				Program.screenSize = size;
				world.UpdateSurfaces();
				Program.oldZoom = Program.Zoom;
				Program.bestZoom = Program.Zoom;
			}
		}

		public static void KeyboardDown(object sender, KeyboardEventArgs args)
		{
			if (args.Key == Key.Escape)
				Events.QuitApplication();
			else if (args.Key == Key.Minus)
			{
				// Minus doubles screenSize, roughly halving Zoom, unless half the zoom truncates
				// below 1. Example: Zoom 2 gives 1, so it doubles; Zoom 1 gives 0 and nothing
				// changes.
				SetScreenSize(((int)(0.5f * Program.Zoom) < 1) ? Program.screenSize : 2 * Program.screenSize);
			}
			else if (args.Key == Key.Equals)
			{
				// Equals halves screenSize, roughly doubling Zoom, unless doubling would pass 20.
				// Example: Zoom 10 gives 20 and halves; Zoom 11 gives 22 and nothing changes.
				SetScreenSize(2 * Program.Zoom > 20 ? Program.screenSize : 0.5f * Program.screenSize);
			}
		}

		public static void KeyboardUp(object sender, KeyboardEventArgs args)
		{
		}

		public static void MouseDown(object sender, MouseButtonEventArgs args)
		{
		}

		#endregion

		/// <summary>
		/// Each entry pairs a menu label with a file name under CustomMaps; the player types the
		/// index printed beside the label.
		/// </summary>
		public static Tuple<string, string>[] maps =
		{
			new Tuple<string, string>("Normal Room","DefaultMap.txt"),
			new Tuple<string, string>("NonEuclidean demonstration (good...well... demonstation)", "NonEuclidean.png"),
			new Tuple<string, string>("Infinite Map","InfiniteMap.txt"),
			new Tuple<string, string>("All Connected","AllConnected.png"),
			new Tuple<string, string>("Original Concept (second best)","Original.png"),
			new Tuple<string, string>("Tardis but not really + secret but not really (best)","Tardis.png"),
		};
		/// <summary>
		/// Main overwrites this with the console choice before any map is loaded.
		/// </summary>
		public static string mapName = "AllConnected.png";
	}
}
