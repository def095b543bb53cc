// Stands in for the ScintillaNET 5 library (the Scintilla code editor control for Windows Forms):
// the enums, event arguments and style/margin/marker/indicator/line collections the script editor
// calls. Values are stored; nothing special is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ScintillaNET
{
    public enum Technology { Default = 0, DirectWrite = 1, DirectWriteRetain = 2, DirectWriteDC = 3 }

    public enum WrapMode { None = 0, Word = 1, Char = 2, Whitespace = 3 }

    public enum WhitespaceMode { Invisible = 0, VisibleAlways = 1, VisibleAfterIndent = 2, VisibleOnlyIndent = 3 }

    public enum EdgeMode { None = 0, Line = 1, Background = 2, MultiLine = 3 }

    public enum Layer { Base = 0, UnderText = 1, OverText = 2 }

    public enum Eol { CrLf = 0, Cr = 1, Lf = 2 }

    public enum Order { Presorted = 0, PerformSort = 1, Custom = 2 }

    public enum BorderStyle { None = 0, FixedSingle = 1, Fixed3D = 2 }

    public enum MarginType { Symbol = 0, Number = 1, BackColor = 2, ForeColor = 3, Text = 4, RightText = 5, Color = 6 }

    public enum MarkerSymbol { Circle = 0, RoundRect = 1, Arrow = 2, SmallRect = 3, ShortArrow = 4, Empty = 5, Bookmark = 31 }

    public enum IndicatorStyle { Plain = 0, Squiggle = 1, TT = 2, Diagonal = 3, Strike = 4, Hidden = 5, Box = 6, RoundBox = 7 }

    /// <summary>One text style: font and colours, indexed by style number.</summary>
    public sealed class Style
    {
        public const int Default = 32;
        public const int LineNumber = 33;
        public const int BraceLight = 34;
        public const int BraceBad = 35;

        /// <summary>Style numbers of the C/C++ lexer.</summary>
        public static class Cpp
        {
            public const int Default = 0;
            public const int Comment = 1;
            public const int CommentLine = 2;
            public const int CommentDoc = 3;
            public const int Number = 4;
            public const int Word = 5;
            public const int String = 6;
            public const int Character = 7;
            public const int Uuid = 8;
            public const int Preprocessor = 9;
            public const int Operator = 10;
            public const int Identifier = 11;
            public const int StringEol = 12;
            public const int Verbatim = 13;
            public const int Regex = 14;
            public const int CommentLineDoc = 15;
            public const int Word2 = 16;
        }

        internal Style() { }
        public string Font { get; set; }
        public int Size { get; set; }
        /// <summary>
        /// Fractional sizes are rounded to whole points here, while ScintillaNET keeps the
        /// fraction.
        /// </summary>
        public float SizeF { get => Size; set => Size = (int)Math.Round(value); }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
    }

    public sealed class Margin
    {
        public MarginType Type { get; set; }
        public int Width { get; set; }
        public Color BackColor { get; set; }
        public bool Sensitive { get; set; }
        public uint Mask { get; set; }
    }

    public sealed class Marker
    {
        public MarkerSymbol Symbol { get; set; }
        private Color foreColor;
        private Color backColor;
        public void SetForeColor(Color color) { foreColor = color; }
        public void SetBackColor(Color color) { backColor = color; }
    }

    public sealed class Indicator
    {
        public IndicatorStyle Style { get; set; }
        public Color ForeColor { get; set; }
        public bool Under { get; set; }
    }

    /// <summary>Fixed-size indexed collection that creates its items on first use.</summary>
    public sealed class ItemCollection<T>
    {
        private readonly Dictionary<int, T> items = new Dictionary<int, T>();
        private readonly Func<int, T> create;

        internal ItemCollection(Func<int, T> create) { this.create = create; }

        public T this[int index]
        {
            get
            {
                if (!items.TryGetValue(index, out T item))
                {
                    item = create(index);
                    items[index] = item;
                }
                return item;
            }
        }
    }

    /// <summary>One line of the document; Text and Length include the line end.</summary>
    public sealed class Line
    {
        private readonly Scintilla owner;

        internal Line(Scintilla owner, int index)
        {
            this.owner = owner;
            Index = index;
        }

        private int Index { get; }

        public int Position => owner.LineStart(Index);

        public int Length => owner.LineLength(Index);

        public string Text => owner.GetTextRange(Position, Length);

        public int MarkerAdd(int marker)
        {
            owner.LineMarkers(Index, true).Add(marker);
            // This returns the marker number, whereas ScintillaNET returns a handle to the added
            // marker.
            return marker;
        }

        public void MarkerDelete(int marker)
        {
            HashSet<int> markers = owner.LineMarkers(Index, false);
            if (markers == null) return;
            if (marker < 0) markers.Clear(); else markers.Remove(marker);
        }
    }

    public sealed class LineCollection
    {
        private readonly Scintilla owner;

        internal LineCollection(Scintilla owner) { this.owner = owner; }

        public int Count => owner.LineCount;

        public Line this[int index] => new Line(owner, index);
    }

    public sealed class CharAddedEventArgs : EventArgs
    {
        public CharAddedEventArgs(int ch) { Char = ch; }
        public int Char { get; }
    }

    public sealed class UpdateUIEventArgs : EventArgs
    {
        public UpdateUIEventArgs(int change) { Change = change; }
        public int Change { get; }
    }

    public sealed class DwellEventArgs : EventArgs
    {
        public DwellEventArgs(int position, int x, int y)
        {
            Position = position;
            X = x;
            Y = y;
        }
        public int Position { get; }
        public int X { get; }
        public int Y { get; }
    }

    /// <summary>Raised before text goes in; a handler may change the text to insert.</summary>
    public sealed class InsertCheckEventArgs : EventArgs
    {
        public InsertCheckEventArgs(int position, string text)
        {
            Position = position;
            Text = text;
        }
        public int Position { get; }
        public string Text { get; set; }
    }

    public sealed class AutoCSelectionEventArgs : EventArgs
    {
        public AutoCSelectionEventArgs(string text, int position)
        {
            Text = text;
            Position = position;
        }
        public string Text { get; }
        public int Position { get; }
    }
}
