using System;
using System.IO;
using System.Reflection;
using DimensionalDungeon;
using SdlDotNet.Core;
using SdlDotNet.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DimensionalDungeon.Tests
{
    /// <summary>Runs Program.Main as a user does: answers the menu, lets it tick, then presses Escape.</summary>
    static class Game
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>Returns what Main printed.</summary>
        public static string Start(string menuAnswers, int ticks = 1)
        {
            foreach (FieldInfo field in typeof(Events).GetFields(Hidden))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    field.SetValue(null, null);
            Program.width = 1280;
            Program.height = 720;
            Program.bestZoom = 2;
            int count = 0;
            Events.Tick += (sender, args) =>
            {
                if (++count == ticks)
                    Press(Key.Escape);
                else if (count > ticks + 100)
                    Events.QuitApplication();
            };
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetIn(new StringReader(menuAnswers));
            Console.SetOut(printed);
            try
            {
                typeof(Program).GetMethod("Main", Hidden).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(output);
            }
            Assert.True(count <= ticks, "Escape did not end the program");
            return printed.ToString();
        }

        /// <summary>Starts a map from the tests' data, as the only map of the menu.</summary>
        public static void StartTestMap(string file)
        {
            Assembly assembly = Program.assembly;
            Tuple<string, string>[] maps = Program.maps;
            Program.assembly = typeof(Game).Assembly;
            Program.maps = new[] { Tuple.Create(file, file) };
            try
            {
                Start("0\n");
            }
            finally
            {
                Program.assembly = assembly;
                Program.maps = maps;
            }
        }

        /// <summary>Asserts that the world holds the tiles a text map's rows give, portal lines left out.</summary>
        public static void AssertTilesOf(string textMap)
        {
            AssertTiles(new StreamReader(Tools.LoadFile("CustomMaps/" + textMap)).ReadToEnd().Replace('e', ' ').Split('\n'));
        }

        /// <summary>Asserts the tiles row by row: '#' wall, '~' tile type 2, ' ' ground.</summary>
        public static void AssertTiles(params string[] rows)
        {
            for (int y = 0; y < rows.Length && !rows[y].StartsWith("p"); y++)
                for (int x = 0; x < rows[y].Length; x++)
                    Assert.Equal(" #~".IndexOf(rows[y][x]), Array.IndexOf(Program.world.tileTypes, Program.world.tiles[x, y].TileType));
        }

        /// <summary>Raises the key event the way the window does.</summary>
        public static void Press(Key key)
        {
            typeof(Events).GetMethod("OnKeyboardDown", Hidden).Invoke(null, new object[] { new KeyboardEventArgs(key) });
        }
    }
}
