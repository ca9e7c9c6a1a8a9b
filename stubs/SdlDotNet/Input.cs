// Stand-in for SDL.NET's input types, written from what DimensionalDungeon calls; it is not SDL.NET.
using System;

namespace SdlDotNet.Input
{
    /// <summary>The keys src/ binds, with the values of System.Windows.Forms.Keys.</summary>
    public enum Key
    {
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        LeftArrow = 37,
        UpArrow = 38,
        RightArrow = 39,
        DownArrow = 40,
        A = 65,
        D = 68,
        S = 83,
        W = 87,
        Equals = 187,
        Minus = 189,
        LeftBracket = 219,
        RightBracket = 221,
    }

    public enum ModifierKeys
    {
        None = 0,
    }

    public class KeyboardEventArgs : EventArgs
    {
        public KeyboardEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public class MouseButtonEventArgs : EventArgs
    {
    }
}
