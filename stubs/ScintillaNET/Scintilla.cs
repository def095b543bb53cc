// Stands in for ScintillaNET.Scintilla (ScintillaNET 5, the Scintilla code editor control): a
// multi-line TextBox that really holds and edits the text, with the Scintilla calls the script
// editor makes (positions, lines, words, braces, insert/delete, auto-completion list, call tips,
// dwell, insert check). Styles, keywords, markers and indicators are stored; nothing special is
// drawn. Positions are character offsets.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class Scintilla : TextBox
    {
        public const int InvalidPosition = -1;

        private readonly string[] keywordSets = new string[9];
        /// <summary>
        /// Markers and indicator ranges stay at the line numbers and character positions they were
        /// set at. Edits to the text do not move them here, unlike Scintilla, which shifts both
        /// along with the text.
        /// </summary>
        private readonly Dictionary<int, HashSet<int>> lineMarkers = new Dictionary<int, HashSet<int>>();
        private readonly Dictionary<int, List<KeyValuePair<int, int>>> indicatorRanges = new Dictionary<int, List<KeyValuePair<int, int>>>();
        private readonly Dictionary<int, Bitmap> images = new Dictionary<int, Bitmap>();
        private readonly ListBox autoCList;
        private readonly ToolTip callTip;
        private bool caretAtSelectionStart;
        private int autoCStart = InvalidPosition;
        private bool dwelling;
        private bool autoCActive;
        private int[] braceHighlightPositions;
        private int braceBadPosition;
        private string callTipText;
        private Color callTipForeHlt;

        public Scintilla()
        {
            Multiline = true;
            AcceptsReturn = true;
            AcceptsTab = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Styles = new ItemCollection<Style>(index => new Style());
            Margins = new ItemCollection<Margin>(index => new Margin());
            Markers = new ItemCollection<Marker>(index => new Marker());
            Indicators = new ItemCollection<Indicator>(index => new Indicator());
            Lines = new LineCollection(this);
            TabWidth = 8;
            UseTabs = true;
            AutoCSeparator = ' ';
            AutoCMaxHeight = 5;
            // MouseDwellTime is only stored. DwellStart follows the Windows mouse-hover delay
            // instead, whereas in Scintilla this value sets the dwell delay, and this default
            // keeps dwell from ever starting.
            MouseDwellTime = 10000000;
            braceHighlightPositions = new[] { InvalidPosition, InvalidPosition };
            braceBadPosition = InvalidPosition;

            autoCList = new ListBox { Visible = false, IntegralHeight = true, TabStop = false };
            autoCList.DoubleClick += (sender, args) => AutoCComplete();
            Controls.Add(autoCList);
            callTip = new ToolTip();
        }

        public event EventHandler<CharAddedEventArgs> CharAdded;
        public event EventHandler<UpdateUIEventArgs> UpdateUI;
        public event EventHandler<DwellEventArgs> DwellStart;
        public event EventHandler<DwellEventArgs> DwellEnd;
        public event EventHandler<InsertCheckEventArgs> InsertCheck;
        public event EventHandler<AutoCSelectionEventArgs> AutoCCompleted;

        public ItemCollection<Style> Styles { get; }
        public ItemCollection<Margin> Margins { get; }
        public ItemCollection<Marker> Markers { get; }
        public ItemCollection<Indicator> Indicators { get; }
        public new LineCollection Lines { get; }

        public Technology Technology { get; set; }
        public bool BufferedDraw { get; set; }
        public int TabWidth { get; set; }
        public bool UseTabs { get; set; }
        public int IndentWidth { get; set; }
        public WhitespaceMode ViewWhitespace { get; set; }
        public EdgeMode EdgeMode { get; set; }
        public string LexerName { get; set; }
        public Color SelectionBackColor { get; set; }
        public Color CaretForeColor { get; set; }
        public Color CaretLineBackColor { get; set; }
        public Layer CaretLineLayer { get; set; }
        public Eol EolMode { get; set; }
        public new BorderStyle BorderStyle
        {
            get => base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyle.None : base.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle ? BorderStyle.FixedSingle : BorderStyle.Fixed3D;
            set => base.BorderStyle = value == BorderStyle.None ? System.Windows.Forms.BorderStyle.None : value == BorderStyle.FixedSingle ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.Fixed3D;
        }

        public WrapMode WrapMode
        {
            get => WordWrap ? WrapMode.Word : WrapMode.None;
            // Char and Whitespace wrapping both become TextBox word wrap here.
            set => WordWrap = value != WrapMode.None;
        }

        public int MouseDwellTime { get; set; }
        public int IndicatorCurrent { get; set; }

        public char AutoCSeparator { get; set; }
        public bool AutoCIgnoreCase { get; set; }
        public bool AutoCAutoHide { get; set; }
        public bool AutoCDropRestOfWord { get; set; }
        public bool AutoCCancelAtStart { get; set; }
        public int AutoCMaxHeight { get; set; }
        public int AutoCMaxWidth { get; set; }
        public Order AutoCOrder { get; set; }
        public bool AutoCActive => autoCActive;

        public bool CallTipActive { get; private set; }

        // ---- Text and positions ----

        public int CurrentPosition => caretAtSelectionStart ? SelectionStart : SelectionStart + SelectionLength;

        public int SelectionEnd => SelectionStart + SelectionLength;

        public int CurrentLine => LineFromPosition(CurrentPosition);

        internal int LineCount
        {
            get
            {
                string text = Text;
                int count = 1;
                // Only '\n' ends a line here. Scintilla also takes a lone '\r' as a line end.
                foreach (char c in text) if (c == '\n') count++;
                return count;
            }
        }

        internal int LineStart(int line)
        {
            string text = Text;
            if (line <= 0) return 0;
            int seen = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n' && ++seen == line) return i + 1;
            }
            return text.Length;
        }

        internal int LineLength(int line)
        {
            string text = Text;
            int start = LineStart(line);
            int end = text.IndexOf('\n', start);
            return (end < 0 ? text.Length : end + 1) - start;
        }

        internal HashSet<int> LineMarkers(int line, bool create)
        {
            if (!lineMarkers.TryGetValue(line, out HashSet<int> markers) && create)
            {
                markers = new HashSet<int>();
                lineMarkers[line] = markers;
            }
            return markers;
        }

        public int LineFromPosition(int position)
        {
            string text = Text;
            int end = Math.Min(Math.Max(position, 0), text.Length);
            int line = 0;
            for (int i = 0; i < end; i++) if (text[i] == '\n') line++;
            return line;
        }

        public int GetColumn(int position)
        {
            string text = Text;
            int end = Math.Min(Math.Max(position, 0), text.Length);
            int column = 0;
            for (int i = LineStart(LineFromPosition(end)); i < end; i++)
            {
                if (text[i] == '\t' && TabWidth > 0) column = (column / TabWidth + 1) * TabWidth;
                else if (text[i] != '\r') column++;
            }
            return column;
        }

        public char GetCharAt(int position)
        {
            string text = Text;
            return position >= 0 && position < text.Length ? text[position] : '\0';
        }

        public string GetTextRange(int position, int length)
        {
            string text = Text;
            int start = Math.Min(Math.Max(position, 0), text.Length);
            int count = Math.Min(Math.Max(length, 0), text.Length - start);
            return text.Substring(start, count);
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private static int CharClass(char c)
        {
            return IsWordChar(c) ? 2 : char.IsWhiteSpace(c) ? 0 : 1;
        }

        /// <summary>Start of the word around the position: word characters only, or any run of one character class.</summary>
        public int WordStartPosition(int position, bool onlyWordCharacters)
        {
            string text = Text;
            int pos = Math.Min(Math.Max(position, 0), text.Length);
            if (pos == 0) return 0;
            int kind = CharClass(text[pos - 1]);
            if (onlyWordCharacters && kind != 2) return pos;
            while (pos > 0 && CharClass(text[pos - 1]) == kind) pos--;
            return pos;
        }

        public int WordEndPosition(int position, bool onlyWordCharacters)
        {
            string text = Text;
            int pos = Math.Min(Math.Max(position, 0), text.Length);
            if (pos >= text.Length) return text.Length;
            int kind = CharClass(text[pos]);
            if (onlyWordCharacters && kind != 2) return pos;
            while (pos < text.Length && CharClass(text[pos]) == kind) pos++;
            return pos;
        }

        public void GotoPosition(int position)
        {
            int pos = Math.Min(Math.Max(position, 0), TextLength);
            caretAtSelectionStart = false;
            Select(pos, 0);
            ScrollToCaret();
        }

        public void SetSelection(int caret, int anchor)
        {
            int start = Math.Min(caret, anchor);
            int end = Math.Max(caret, anchor);
            start = Math.Min(Math.Max(start, 0), TextLength);
            end = Math.Min(Math.Max(end, 0), TextLength);
            Select(start, end - start);
            caretAtSelectionStart = caret < anchor;
        }

        /// <summary>Inserts text at a position (raising InsertCheck first); the caret moves along only when it lies after it.</summary>
        public void InsertText(int position, string text)
        {
            int pos = position < 0 ? CurrentPosition : Math.Min(position, TextLength);
            var check = new InsertCheckEventArgs(pos, text ?? string.Empty);
            InsertCheck?.Invoke(this, check);
            int caret = CurrentPosition;
            int anchor = caretAtSelectionStart ? SelectionEnd : SelectionStart;
            ReplaceRange(pos, 0, check.Text);
            if (caret >= pos) caret += check.Text.Length;
            if (anchor >= pos) anchor += check.Text.Length;
            SetSelection(caret, anchor);
        }

        public void DeleteRange(int position, int length)
        {
            int pos = Math.Min(Math.Max(position, 0), TextLength);
            int count = Math.Min(Math.Max(length, 0), TextLength - pos);
            int caret = CurrentPosition;
            ReplaceRange(pos, count, string.Empty);
            if (caret > pos + count) caret -= count;
            else if (caret > pos) caret = pos;
            // The selection collapses to a caret here, whereas Scintilla keeps it, shifted by the
            // deletion.
            GotoPosition(caret);
        }

        private void ReplaceRange(int position, int length, string text)
        {
            Select(position, length);
            SelectedText = text;
        }

        public void EmptyUndoBuffer()
        {
            ClearUndo();
        }

        public void SetKeywords(int set, string keywords)
        {
            keywordSets[set] = keywords;
        }

        public void RegisterRgbaImage(int type, Bitmap image)
        {
            images[type] = image;
        }

        // ---- Indicators ----

        public void IndicatorFillRange(int position, int length)
        {
            if (length <= 0) return;
            IndicatorClearRange(position, length);
            if (!indicatorRanges.TryGetValue(IndicatorCurrent, out var ranges))
            {
                ranges = new List<KeyValuePair<int, int>>();
                indicatorRanges[IndicatorCurrent] = ranges;
            }
            ranges.Add(new KeyValuePair<int, int>(position, length));
        }

        public void IndicatorClearRange(int position, int length)
        {
            if (!indicatorRanges.TryGetValue(IndicatorCurrent, out var ranges)) return;
            int end = position + length;
            var kept = new List<KeyValuePair<int, int>>();
            foreach (var range in ranges)
            {
                int rangeEnd = range.Key + range.Value;
                if (rangeEnd <= position || range.Key >= end) { kept.Add(range); continue; }
                if (range.Key < position) kept.Add(new KeyValuePair<int, int>(range.Key, position - range.Key));
                if (rangeEnd > end) kept.Add(new KeyValuePair<int, int>(end, rangeEnd - end));
            }
            indicatorRanges[IndicatorCurrent] = kept;
        }

        // ---- Braces ----

        public int BraceMatch(int position)
        {
            char c = GetCharAt(position);
            // Only ()[]{} are matched here, whatever their style. Scintilla also matches <> and
            // skips braces styled differently from the one at the position, such as those inside
            // comments.
            const string open = "([{";
            const string close = ")]}";
            int kind = open.IndexOf(c);
            int step = 1;
            if (kind < 0)
            {
                kind = close.IndexOf(c);
                step = -1;
            }
            if (kind < 0 || c == '\0') return InvalidPosition;
            string text = Text;
            int depth = 0;
            for (int i = position; i >= 0 && i < text.Length; i += step)
            {
                if (text[i] == open[kind]) depth += step;
                else if (text[i] == close[kind]) depth -= step;
                if (depth == 0) return i;
            }
            return InvalidPosition;
        }

        public void BraceHighlight(int position1, int position2)
        {
            braceHighlightPositions = new[] { position1, position2 };
            braceBadPosition = InvalidPosition;
        }

        public void BraceBadLight(int position)
        {
            braceBadPosition = position;
            braceHighlightPositions = new[] { InvalidPosition, InvalidPosition };
        }

        // ---- Call tips ----

        public void CallTipShow(int position, string definition)
        {
            callTipText = definition;
            CallTipActive = true;
            if (IsHandleCreated)
            {
                Point at = GetPositionFromCharIndex(Math.Min(Math.Max(position, 0), Math.Max(TextLength - 1, 0)));
                callTip.Show(definition, this, at.X, at.Y + Font.Height);
            }
        }

        public void CallTipCancel()
        {
            CallTipActive = false;
            callTipText = null;
            if (IsHandleCreated) callTip.Hide(this);
        }

        public void CallTipSetForeHlt(Color color)
        {
            callTipForeHlt = color;
        }

        // ---- Auto-completion list ----

        /// <summary>Shows the list; lengthEntered characters before the caret are replaced by the chosen item.</summary>
        public void AutoCShow(int lengthEntered, string list)
        {
            autoCList.Items.Clear();
            foreach (string item in (list ?? string.Empty).Split(AutoCSeparator))
            {
                if (item.Length == 0) continue;
                int mark = item.IndexOf('?');
                autoCList.Items.Add(mark < 0 ? item : item.Substring(0, mark));
            }
            if (autoCList.Items.Count == 0)
            {
                AutoCCancel();
                return;
            }
            // With lengthEntered 0 the word before the caret is still replaced here. Scintilla
            // then replaces nothing before the caret.
            autoCStart = lengthEntered > 0 ? CurrentPosition - lengthEntered : WordStartPosition(CurrentPosition, true);
            autoCList.SelectedIndex = 0;
            autoCList.Height = Math.Max(1, Math.Min(AutoCMaxHeight, autoCList.Items.Count)) * Math.Max(autoCList.ItemHeight, 1) + 4;
            // The width is fixed, and AutoCMaxWidth, AutoCIgnoreCase, AutoCOrder and
            // AutoCCancelAtStart are only stored. Unlike Scintilla's list, the selection does not
            // follow what is typed.
            autoCList.Width = 200;
            if (IsHandleCreated)
            {
                Point at = GetPositionFromCharIndex(Math.Min(CurrentPosition, Math.Max(TextLength - 1, 0)));
                autoCList.Location = new Point(at.X, at.Y + Font.Height);
            }
            autoCList.Visible = true;
            autoCActive = true;
        }

        public void AutoCCancel()
        {
            autoCList.Visible = false;
            autoCActive = false;
            autoCStart = InvalidPosition;
        }

        /// <summary>Inserts the selected item over the typed word and raises AutoCCompleted.</summary>
        private void AutoCComplete()
        {
            if (!autoCActive || autoCList.SelectedItem == null) return;
            string chosen = (string)autoCList.SelectedItem;
            int start = autoCStart < 0 ? CurrentPosition : Math.Min(autoCStart, CurrentPosition);
            int end = CurrentPosition;
            if (AutoCDropRestOfWord)
            {
                while (end < TextLength && IsWordChar(GetCharAt(end))) end++;
            }
            AutoCCancel();
            ReplaceRange(start, end - start, chosen);
            GotoPosition(start + chosen.Length);
            AutoCCompleted?.Invoke(this, new AutoCSelectionEventArgs(chosen, start));
        }

        // ---- Typing ----

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (autoCActive)
            {
                switch (e.KeyCode)
                {
                    case Keys.Up:
                        if (autoCList.SelectedIndex > 0) autoCList.SelectedIndex--;
                        e.Handled = true;
                        return;
                    case Keys.Down:
                        if (autoCList.SelectedIndex < autoCList.Items.Count - 1) autoCList.SelectedIndex++;
                        e.Handled = true;
                        return;
                    case Keys.Escape:
                        AutoCCancel();
                        e.Handled = true;
                        return;
                }
            }
            caretAtSelectionStart = false;
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled) return;
            char ch = e.KeyChar;
            if (autoCActive && (ch == '\r' || ch == '\t'))
            {
                AutoCComplete();
                e.Handled = true;
                return;
            }
            string text;
            if (ch == '\r' || ch == '\n') text = EolMode == Eol.Cr ? "\r" : EolMode == Eol.Lf ? "\n" : "\r\n";
            else if (ch == '\t') text = UseTabs ? "\t" : new string(' ', Math.Max(IndentWidth > 0 ? IndentWidth : TabWidth, 1));
            else if (ch >= ' ') text = ch.ToString();
            else return;

            e.Handled = true;
            int pos = SelectionStart;
            var check = new InsertCheckEventArgs(pos, text);
            InsertCheck?.Invoke(this, check);
            ReplaceRange(pos, SelectionLength, check.Text);
            GotoPosition(pos + check.Text.Length);
            if (autoCActive && AutoCAutoHide && !IsWordChar(ch)) AutoCCancel();
            CharAdded?.Invoke(this, new CharAddedEventArgs(ch == '\r' ? '\n' : ch));
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateUI?.Invoke(this, new UpdateUIEventArgs(1));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            UpdateUI?.Invoke(this, new UpdateUIEventArgs(2));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            caretAtSelectionStart = false;
            base.OnMouseUp(e);
            UpdateUI?.Invoke(this, new UpdateUIEventArgs(2));
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            Point at = PointToClient(Cursor.Position);
            dwelling = true;
            DwellStart?.Invoke(this, new DwellEventArgs(TextLength == 0 ? InvalidPosition : GetCharIndexFromPosition(at), at.X, at.Y));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!dwelling) return;
            dwelling = false;
            DwellEnd?.Invoke(this, new DwellEventArgs(TextLength == 0 ? InvalidPosition : GetCharIndexFromPosition(e.Location), e.X, e.Y));
            ResetMouseEventArgs();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                callTip.Dispose();
                foreach (Bitmap image in images.Values) image.Dispose();
                images.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
