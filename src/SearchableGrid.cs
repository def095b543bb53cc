/*
 * A list grid that pulls rows from a supplied function, narrows them by a debounced search box and
 * an optional toggle filter, and sorts them by clicking column headers. Callers first add columns
 * and options through the chained setters, then call AttachLayout, which builds the search bar and
 * the grid from those settings; options changed after that are not reflected in the built
 * controls. Reload fetches the data and sizes the columns, and ApplyFilter rebuilds every data row
 * from the cached items. The grid row numbers are mapped back to items through rowItems, which
 * both cell edits and double-clicks rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SourceGrid;

/// <summary>
/// 検索欄による絞り込みと、列見出しのクリックによるソートに対応した一覧グリッド。
/// </summary>
public sealed class SearchableGrid<T>
{
    /// <summary>
    /// Column order here is the grid's column order; indices into this list are used directly as
    /// grid column indices.
    /// </summary>
    private readonly List<ColumnDefinition> columns = new List<ColumnDefinition>();
    private readonly Func<IEnumerable<T>> source;
    /// <summary>名前の絞り込みと組み合わせる追加の条件。null は無効。</summary>
    private Func<T, bool> extraFilter;
    /// <summary>追加条件のチェックに付けるラベル。</summary>
    private string extraFilterLabel = StringLookup.GetString(-765998890);
    private int gridWidth = 750;
    private int gridHeight = 300;
    /// <summary>
    /// Full unfiltered result of the last fetch; filtering and sorting always start again from this
    /// list, so clearing the search restores every row without refetching.
    /// </summary>
    private List<T> items = new List<T>();
    /// <summary>
    /// Maps a grid row index to its item for the rows currently shown. Data rows start at 1 because
    /// row 0 is the header, so lookups for the header row find nothing.
    /// </summary>
    private readonly Dictionary<int, T> rowItems = new Dictionary<int, T>();
    /// <summary>
    /// Index into columns; it must be valid by the time ApplyFilter runs, which reads
    /// columns[sortColumn].
    /// </summary>
    private int sortColumn;
    private bool sortDescending;
    private bool extraFilterEnabled;
    /// <summary>
    /// Starts at -1 so that the first resize is never skipped as unchanged.
    /// </summary>
    private int lastWidth = -1;
    /// <summary>
    /// Fixed height for rows whose text fits on one line, set in CreateGrid.
    /// </summary>
    private int rowHeight;

    private Grid grid;
    private System.Windows.Forms.TextBox searchBox;
    private System.Windows.Forms.CheckBox extraFilterCheck;
    private System.Windows.Forms.Label countLabel;
    private System.Windows.Forms.Timer searchTimer;
    private SourceGrid.Cells.Views.ColumnHeader headerView;
    private SourceGrid.Cells.Views.Cell cellView, mutedCellView;
    private SourceGrid.Cells.Editors.TextBox textEditor;
    private SourceGrid.Cells.Controllers.CustomEvents valueChangedEvents, headerClickEvents;
    private Action<T> rowActivated;

    /// <summary>
    /// <paramref name="source"/> は表示するデータを取得する関数。
    /// </summary>
    internal SearchableGrid(Func<IEnumerable<T>> source)
    {
        this.source = source;
    }

    /// <summary>
    /// 行をダブルクリックした時に呼び出すハンドラを登録します。
    /// </summary>
    public void AddRowActivated(Action<T> handler)
    {
        // Lock-free add: read the delegate, combine, and swap it in only if no other thread
        // replaced it meanwhile; otherwise retry with the newer value.
        Action<T> current = rowActivated, previous;
        do
        {
            previous = current;
            Action<T> combined = (Action<T>)Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref rowActivated, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// ハンドラを解除します。
    /// </summary>
    public void RemoveRowActivated(Action<T> handler)
    {
        // Same compare-and-swap retry as AddRowActivated, but removing the handler from the
        // current invocation list.
        Action<T> current = rowActivated, previous;
        do
        {
            previous = current;
            Action<T> removed = (Action<T>)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref rowActivated, removed, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// 列を追加します。<paramref name="sortKey"/> を指定すると、ソート時にはセル値の代わりにその値を使います。
    /// </summary>
    public SearchableGrid<T> AddColumn(string header, Func<T, object> getter, bool muted, Func<T, object> sortKey)
    {
        // A null sortKey makes ApplyFilter sort by the getter's value instead.
        columns.Add(new ColumnDefinition { Header = header, Getter = getter, SortKey = sortKey, Muted = muted });
        return this;
    }

    /// <summary>
    /// 値を編集可能にする列を追加する。編集後の値は <paramref name="setter"/> に渡される。
    /// </summary>
    public SearchableGrid<T> AddEditableColumn(string header, Func<T, object> getter, Action<T, string> setter)
    {
        // Editable columns are always auto-size, so they stretch to fill width, are left out of
        // width measuring, and never act as secondary sort keys.
        columns.Add(new ColumnDefinition { Header = header, Getter = getter, Setter = setter, AutoSize = true });
        return this;
    }

    /// <summary>
    /// 名前の部分一致絞り込みと組み合わせる条件を設定し、そのチェック欄のラベルを上書きする。
    /// </summary>
    public SearchableGrid<T> WithExtraFilter(Func<T, bool> filter, string toggleLabel)
    {
        // Must be set before AttachLayout, because CreateSearchBar only adds the toggle check box
        // when a filter exists at that point.
        extraFilter = filter;
        // A null label keeps the default label.
        if (toggleLabel != null)
        {
            extraFilterLabel = toggleLabel;
        }

        return this;
    }

    /// <summary>
    /// 初期ソート列と方向を設定する。
    /// </summary>
    public SearchableGrid<T> SetSortColumn(int colIndex, bool desc)
    {
        // Ascending is false; the header click later toggles this.
        sortColumn = colIndex;
        sortDescending = desc;
        return this;
    }

    /// <summary>
    /// グリッドの大きさを設定します。
    /// </summary>
    public SearchableGrid<T> SetGridSize(int width, int height)
    {
        // Values are unscaled; CreateGrid scales them with ScaleManager.
        gridWidth = width;
        gridHeight = height;
        return this;
    }

    /// <summary>
    /// 検索バーとグリッドを生成してレイアウトに追加し、データ変更時に再読み込みするよう登録する。
    /// </summary>
    public SearchableGrid<T> AttachLayout(CaltaVex.AutoFormGenerator layout, CaltaVex.SettingsPanelPage dataPanel)
    {
        // At least one column must stretch to fill the grid width; if none was marked, the last
        // column is. This needs at least one column, since an empty list gives index -1.
        if (!columns.Any((ColumnDefinition column) => column.AutoSize))
        {
            columns[columns.Count - 1].AutoSize = true;
        }

        layout.AddOneLineItem(CreateSearchBar(), string.Empty, string.Empty);
        layout.AddOneLineItem(CreateGrid(), string.Empty, string.Empty);
        // Each data-changed notification triggers a full Reload; nothing reloads the grid until
        // then or until Reload is called.
        dataPanel.AddDataChanged(new EventHandler(OnDataChanged));

        return this;
    }

    private Control CreateSearchBar()
    {
        FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, BackColor = System.Drawing.Color.Transparent };
        panel.Controls.Add(new System.Windows.Forms.Label { Text = StringLookup.GetString(-765998858), AutoSize = true, ForeColor = System.Drawing.Color.White, Margin = new System.Windows.Forms.Padding(0, ScaleManager.ScaleInt(6), ScaleManager.ScaleInt(4), 0) });
        searchBox = new System.Windows.Forms.TextBox { Width = ScaleManager.ScaleInt(250), BackColor = System.Drawing.Color.FromArgb(45, 45, 45), ForeColor = System.Drawing.Color.White, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle, Margin = new System.Windows.Forms.Padding(0, ScaleManager.ScaleInt(3), 0, 0) };
        panel.Controls.Add(searchBox);

        if (extraFilter != null)
        {
            extraFilterCheck = new System.Windows.Forms.CheckBox { Text = extraFilterLabel, AutoSize = true, ForeColor = System.Drawing.Color.White, Margin = new System.Windows.Forms.Padding(ScaleManager.ScaleInt(12), ScaleManager.ScaleInt(5), 0, 0) };
            extraFilterCheck.CheckedChanged += new EventHandler(OnExtraFilterChanged);
            panel.Controls.Add(extraFilterCheck);
        }

        countLabel = new System.Windows.Forms.Label { AutoSize = true, ForeColor = System.Drawing.Color.Gray, Margin = new System.Windows.Forms.Padding(ScaleManager.ScaleInt(12), ScaleManager.ScaleInt(6), 0, 0) };
        panel.Controls.Add(countLabel);

        // Debounce: the filter runs 200 ms after the last keystroke instead of on every character.
        searchTimer = new System.Windows.Forms.Timer { Interval = 200 };
        searchTimer.Tick += new EventHandler(OnSearchTimerTick);
        // 入力のたびにタイマーをリセットしてから適用（=「最後の入力から 200ms 後」に実行）
        searchBox.TextChanged += new EventHandler((object sender, EventArgs args) => { searchTimer.Stop(); searchTimer.Start(); });
        // Escape clears the text, which raises TextChanged, so the timer restarts and the cleared
        // search is applied 200 ms later.
        searchBox.KeyDown += new System.Windows.Forms.KeyEventHandler((object sender, System.Windows.Forms.KeyEventArgs args) => { if (args.KeyCode == System.Windows.Forms.Keys.Escape) { searchBox.Clear(); args.Handled = true; args.SuppressKeyPress = true; } });

        return panel;
    }

    private Control CreateGrid()
    {
        int colCount = columns.Count;
        // The grid width and height are scaled from gridWidth and gridHeight.
        Grid newGrid = new Grid { SelectionMode = GridSelectionMode.Row, ClipboardMode = ClipboardMode.Copy, BorderStyle = System.Windows.Forms.BorderStyle.None, AutoStretchColumnsToFitWidth = true, AutoStretchRowsToFitHeight = false, BackColor = System.Drawing.Color.FromArgb(28, 28, 28), Width = ScaleManager.ScaleInt(gridWidth), Height = ScaleManager.ScaleInt(gridHeight) };
        SetGrid(newGrid);
        // Only the header row exists here; data rows are created by ApplyFilter.
        GetGrid().Redim(1, colCount);
        GetGrid().FixedRows = 1;
        SourceGrid.Selection.SelectionBase selection = (SourceGrid.Selection.SelectionBase)(object)GetGrid().Selection;
        selection.BackColor = System.Drawing.Color.FromArgb(80, 0, 120, 215);
        selection.FocusBackColor = System.Drawing.Color.FromArgb(120, 0, 120, 215);
        selection.Border = new DevAge.Drawing.RectangleBorder(new DevAge.Drawing.BorderLine(System.Drawing.Color.FromArgb(0, 150, 255), 1f));

        headerView = new SourceGrid.Cells.Views.ColumnHeader { Background = new DevAge.Drawing.VisualElements.ColumnHeader { BackColor = System.Drawing.Color.FromArgb(70, 70, 70), Border = DevAge.Drawing.RectangleBorder.NoBorder } };
        headerView.ForeColor = System.Drawing.Color.White;
        headerView.Font = new System.Drawing.Font(GetGrid().Font, System.Drawing.FontStyle.Bold);
        cellView = new SourceGrid.Cells.Views.Cell { BackColor = System.Drawing.Color.FromArgb(28, 28, 28), ForeColor = System.Drawing.Color.Gainsboro, Padding = new DevAge.Drawing.Padding(4f, 2f, 4f, 2f), WordWrap = true, TextAlignment = DevAge.Drawing.ContentAlignment.TopLeft };
        mutedCellView = new SourceGrid.Cells.Views.Cell { BackColor = System.Drawing.Color.FromArgb(28, 28, 28), ForeColor = System.Drawing.Color.Gray, Padding = new DevAge.Drawing.Padding(4f, 2f, 4f, 2f), TextAlignment = DevAge.Drawing.ContentAlignment.TopLeft };

        // One line of text in the grid font sets the baseline row height; 6 pixels of padding are
        // added.
        System.Drawing.Size lineSize = System.Windows.Forms.TextRenderer.MeasureText(StringLookup.GetString(-765998972), GetGrid().Font);
        rowHeight = lineSize.Height + 6;

        textEditor = new SourceGrid.Cells.Editors.TextBox(typeof(string));
        textEditor.Control.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
        textEditor.Control.ForeColor = System.Drawing.Color.White;
        // Multiline with AcceptsReturn makes plain Enter insert a newline, so Ctrl+Enter below is
        // the key that finishes editing.
        textEditor.Control.Multiline = true;
        textEditor.Control.AcceptsReturn = true;
        textEditor.Control.WordWrap = true;
        textEditor.Control.KeyDown += new System.Windows.Forms.KeyEventHandler((object sender, System.Windows.Forms.KeyEventArgs args) =>
        {
            if (args.KeyCode == System.Windows.Forms.Keys.Return && args.Control)
            {
                args.Handled = true;
                args.SuppressKeyPress = true;
                // The argument is the cancel flag, so false keeps the typed value and raises the
                // value-changed handler.
                textEditor.EditCellContext.EndEdit(false);
            }
        });

        valueChangedEvents = new SourceGrid.Cells.Controllers.CustomEvents();
        valueChangedEvents.ValueChanged += new EventHandler((object sender, EventArgs args) =>
        {
            // Uses the edited cell's row to find its item; a row not in rowItems, such as the
            // header, is ignored.
            CellContext ctx = (CellContext)sender;
            int pos = ctx.Position.Row;
            if (!rowItems.TryGetValue(pos, out T row))
            {
                return;
            }

            Action<T, string> setter = columns[ctx.Position.Column].Setter;
            if (setter == null)
            {
                return;
            }

            // The setter always gets a string, with a null value turned into an empty one; the row
            // is then resized because multiline text may change its height.
            setter(row, ctx.Value?.ToString() ?? string.Empty);
            GetGrid().Rows.AutoSizeRow(pos);
        });
        headerClickEvents = new SourceGrid.Cells.Controllers.CustomEvents();
        headerClickEvents.Click += new EventHandler(OnHeaderClick);
        for (int i = 0; i < colCount; i++)
        {
            // The library's built-in sorting is disabled so that clicks go only to OnHeaderClick,
            // which sorts the item list itself.
            SourceGrid.Cells.ColumnHeader header = new SourceGrid.Cells.ColumnHeader(columns[i].Header) { View = headerView, AutomaticSortEnabled = false };
            header.AddController(headerClickEvents);
            GetGrid()[0, i] = header;
            GetGrid().Columns[i].AutoSizeMode = columns[i].AutoSize ? SourceGrid.AutoSizeMode.EnableStretch : SourceGrid.AutoSizeMode.None;
        }

        GetGrid().Resize += new EventHandler(OnGridResize);
        // Double-click acts on the selection's active row; a header row or no selection finds no
        // item and nothing is invoked.
        GetGrid().DoubleClick += new EventHandler((object sender, EventArgs args) => { int row = GetGrid().Selection.ActivePosition.Row; if (rowItems.TryGetValue(row, out T item)) { rowActivated?.Invoke(item); } });

        return GetGrid();
    }

    /// <summary>
    /// データ取得関数から再取得し、絞り込みとソートを適用して再構築する。
    /// </summary>
    public void Reload()
    {
        // A null result from the source is treated as an empty list.
        items = (source() ?? Enumerable.Empty<T>()).ToList();
        UpdateColumnWidths();
        GetGrid().Rows.AutoSizeRow(0);
        ApplyFilter();
    }

    private string GetCellText(ColumnDefinition column, T row)
    {
        return column.Getter(row)?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// For each fixed-width column, width = max(header width + sort-mark width, widest cell text) +
    /// scaled 16. For example, a 60 px header, a 10 px mark and a 120 px longest cell give 120 + 16
    /// = 136 at 100% scale. Auto-size columns are skipped because StretchToFit sizes them.
    /// </summary>
    private void UpdateColumnWidths()
    {
        int overhead = ScaleManager.ScaleInt(16);
        // Measures the same text UpdateHeaders appends for descending order, so a header keeps
        // room for its sort mark.
        System.Drawing.Size headerSize = System.Windows.Forms.TextRenderer.MeasureText(StringLookup.GetString(-765998947), headerView.Font);
        int sortCharWidth = headerSize.Width;
        for (int i = 0; i < columns.Count; i++)
        {
            if (columns[i].AutoSize)
            {
                continue;
            }

            headerSize = System.Windows.Forms.TextRenderer.MeasureText(columns[i].Header, headerView.Font);
            int w = headerSize.Width + sortCharWidth;
            foreach (T row in items)
            {
                int cur = w;
                headerSize = System.Windows.Forms.TextRenderer.MeasureText(GetCellText(columns[i], row), GetGrid().Font);
                w = Math.Max(cur, headerSize.Width);
            }

            GetGrid().Columns[i].Width = w + overhead;
        }
    }

    /// <summary>
    /// Every space-separated token must appear, ignoring case, somewhere in the row's cell texts
    /// joined together. "ab cd" matches a row containing both "ab" and "cd" in any columns; with no
    /// tokens every row matches.
    /// </summary>
    private bool MatchesSearch(T row, string[] tokens)
    {
        if (tokens.Length == 0)
        {
            return true;
        }

        string joined = string.Join(StringLookup.GetString(-766034436), columns.Select((ColumnDefinition column) => GetCellText(column, row)));
        foreach (string t in tokens)
        {
            if (joined.IndexOf(t, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }
        }

        return true;
    }

    private void ApplyFilter()
    {
        // The grid exists only after AttachLayout; before that this call does nothing.
        if (GetGrid() == null)
        {
            return;
        }

        string[] tokens = searchBox.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Keeps an item only when the toggle is off, there is no extra filter, or the extra filter
        // accepts it, and it also matches the search tokens.
        IEnumerable<T> list = items.Where((T item) => (!extraFilterEnabled || extraFilter == null || extraFilter(item)) ? MatchesSearch(item, tokens) : false);
        ColumnDefinition sortDefinition = columns[sortColumn];
        Func<T, object> sortKey = sortDefinition.SortKey ?? sortDefinition.Getter;
        // The shared MixedValueComparer lets columns with mixed or null values sort without
        // throwing.
        IOrderedEnumerable<T> ordered = (sortDescending ? list.OrderByDescending(sortKey, (IComparer<object>)Comparer) : list.OrderBy(sortKey, (IComparer<object>)Comparer));
        // Ties are broken by the other fixed-width columns in column order. With A, B and a
        // stretching C, sorting on B orders by B, then A.
        for (int i = 0; i < columns.Count; i++)
        {
            if (i == sortColumn)
            {
                continue;
            }

            ColumnDefinition secondary = columns[i];
            if (secondary.AutoSize)
            {
                continue;
            }

            ordered = ordered.ThenBy(secondary.SortKey ?? secondary.Getter, (IComparer<object>)Comparer);
        }

        List<T> rows = ordered.ToList();
        int colCount = columns.Count;
        GetGrid().SuspendLayout();
        // Shrinking to just the header row before growing discards the old data cells, so every
        // row below is rebuilt from fresh cells.
        GetGrid().Redim(1, colCount);
        GetGrid().Redim(rows.Count + 1, colCount);
        rowItems.Clear();
        for (int i = 0; i < rows.Count; i++)
        {
            T item = rows[i];
            int r = i + 1;
            for (int j = 0; j < colCount; j++)
            {
                ColumnDefinition column = columns[j];
                SourceGrid.Cells.Cell cell = new SourceGrid.Cells.Cell(column.Getter(item));
                cell.View = (column.Muted ? mutedCellView : cellView);
                if (column.Setter != null)
                {
                    // Only columns with a setter get the editor and the value-changed controller;
                    // the others stay read-only.
                    cell.Editor = textEditor;
                    cell.AddController(valueChangedEvents);
                }

                GetGrid()[r, j] = cell;
            }

            rowItems[r] = item;
        }

        UpdateHeaders();
        // Columns are stretched before row heights are measured, because UpdateRowHeights compares
        // text against the final column widths.
        GetGrid().Columns.StretchToFit();
        UpdateRowHeights();
        GetGrid().ResumeLayout();
        GetGrid().Invalidate();
        // Shows the number of rows displayed and the total number fetched.
        countLabel.Text = string.Format(StringLookup.GetString(-765998934), rows.Count, items.Count);
    }

    private void UpdateHeaders()
    {
        for (int i = 0; i < columns.Count; i++)
        {
            // Only the sorted column gets a mark, which differs for descending and ascending
            // order; other headers show their plain text.
            string mark = ((i != sortColumn) ? string.Empty : (sortDescending ? StringLookup.GetString(-765998947) : StringLookup.GetString(-765998918)));
            GetGrid()[0, i].Value = columns[i].Header + mark;
        }
    }

    private void UpdateRowHeights()
    {
        // Collects the indices of auto-size columns; only their cells are checked for text that
        // needs more than one line.
        List<int> nonStretch = Enumerable.Range(0, columns.Count).Where(IsAutoSizeColumn).ToList();
        for (int r = 1; r < GetGrid().RowsCount; r++)
        {
            bool overflow = false;
            foreach (int col in nonStretch)
            {
                string val = GetGrid()[r, col]?.Value?.ToString() ?? string.Empty;
                // 列幅からセルパディング分を引いた幅に収まれば改行の必要はない
                int maxWidth = GetGrid().Columns[col].Width - ScaleManager.ScaleInt(12);
                // Text with a newline always counts as overflowing; single-line text overflows
                // only when it is wider than the column minus scaled 12 pixels of padding.
                if (val.IndexOf('\n') < 0)
                {
                    System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(val, GetGrid().Font);
                    if (size.Width <= maxWidth)
                    {
                        continue;
                    }
                }

                overflow = true;
                break;
            }

            if (overflow)
            {
                // Rows with overflowing text are fitted to their content, and every other row gets
                // the fixed rowHeight, so single-line rows stay uniform.
                GetGrid().Rows.AutoSizeRow(r);
            }
            else
            {
                GetGrid().Rows[r].Height = rowHeight;
            }
        }
    }

    private void OnDataChanged(object sender, EventArgs args)
    {
        Reload();
    }

    private void OnExtraFilterChanged(object sender, EventArgs args)
    {
        extraFilterEnabled = extraFilterCheck.Checked;
        ApplyFilter();
    }

    private void OnSearchTimerTick(object sender, EventArgs args)
    {
        searchTimer.Stop();
        ApplyFilter();
    }

    private void OnHeaderClick(object sender, EventArgs args)
    {
        int colIdx = ((CellContext)sender).Position.Column;
        // Clicking the current sort column reverses the direction; clicking another column sorts
        // by it ascending.
        if (colIdx == sortColumn) { sortDescending = !sortDescending; } else { sortColumn = colIdx; sortDescending = false; }
        ApplyFilter();
    }

    private void OnGridResize(object sender, EventArgs args)
    {
        // Height-only resizes are ignored, because column stretching and row wrapping depend on
        // width alone.
        if (GetGrid().Width == lastWidth) { return; }
        lastWidth = GetGrid().Width;
        GetGrid().SuspendLayout();
        GetGrid().Columns.StretchToFit();
        UpdateRowHeights();
        GetGrid().ResumeLayout();
    }

    private bool IsAutoSizeColumn(int c) => columns[c].AutoSize;

    private static readonly MixedValueComparer Comparer = new MixedValueComparer();
    public Grid GetGrid() => grid;
    private void SetGrid(Grid value) => grid = value;

    private sealed class MixedValueComparer : IComparer<object>
    {
        /// <summary>
        /// Nulls come before any value, and two strings compare by culture, ignoring case. Values
        /// of one type use IComparable, so the ints 9 and 10 order numerically. Anything else falls
        /// back to comparing ToString text, where 10 comes before 9.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x == null && y == null) { return 0; }
            if (x == null) { return -1; }
            if (y == null) { return 1; }
            string left = x as string;
            string right = y as string;
            if (left != null && right != null)
            {
                return string.Compare(left, right, StringComparison.CurrentCultureIgnoreCase);
            }

            if (x.GetType() == y.GetType())
            {
                IComparable comparable = x as IComparable;
                if (comparable != null)
                {
                    return comparable.CompareTo(y);
                }
            }

            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// One column's settings. AutoSize columns stretch, skip width measuring and secondary sorting,
    /// and are checked for wrapping; Muted selects the grey cell view.
    /// </summary>
    private sealed class ColumnDefinition
    {
        public string Header;
        public Func<T, object> Getter;
        public Func<T, object> SortKey;
        public Action<T, string> Setter;
        public bool AutoSize;
        public bool Muted;
    }
}
