/*
 * Shows a dark-styled context menu of log entries from an EcuLogDownloader and keeps it in step
 * with the downloader while the menu is open. ShowAt cancels any earlier load, rebuilds the items
 * from the downloader's primary and secondary lists, subscribes to its change events, shows the
 * menu and awaits a refresh. The event handlers move onto the UI thread and ignore events while
 * the menu is hidden. They add, remove or retag items through a key-to-item dictionary that
 * mirrors the entry items in Items. A timer-driven status row shows a spinner or a warning icon
 * while secondary data is loading, and clicks on entry items are raised through itemClicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FenleLin.Main.Communication.Utils;

public sealed class SpinnerContextMenu : ContextMenuStrip
{
	/// <summary>
	/// Source of entries, busy and fresh state, and change events; set once in the constructor and
	/// never null.
	/// </summary>
	private readonly EcuLogDownloader downloader;

	/// <summary>
	/// Replaced on each ShowAt; cancelling it stops the refresh that the previous show started.
	/// </summary>
	private CancellationTokenSource loadCancellation;

	/// <summary>
	/// Non-null only while the status row is shown; AddEntryItem inserts detailed entries just
	/// above it.
	/// </summary>
	private ToolStripMenuItem statusItem;

	/// <summary>
	/// Splits the primary group from what follows it; null when that split is not needed.
	/// </summary>
	private ToolStripSeparator separator;

	/// <summary>
	/// Maps GetKey of each shown entry to its item, so duplicates are skipped and items can be
	/// found later to remove or retag.
	/// </summary>
	private readonly Dictionary<string, ToolStripMenuItem> itemsByKey = new Dictionary<string, ToolStripMenuItem>();

	private System.Windows.Forms.Timer spinnerTimer;

	/// <summary>
	/// Runs from 0 to 7 and picks both the spinner rotation and, modulo 4, the number of trailing
	/// dots.
	/// </summary>
	private int spinnerFrame;

	/// <summary>
	/// Stops a second ShowAt from subscribing to the downloader twice.
	/// </summary>
	private bool handlersAttached;

	private EventHandler<SourceEventArgs> itemClicked;

	private static readonly Color BackgroundColor = Color.FromArgb(45, 45, 48);

	private static readonly Color TextColor = Color.FromArgb(241, 241, 241);

	private static readonly Color SpinnerColor = Color.FromArgb(120, 255, 180);

	private static readonly Color DimTextColor = Color.FromArgb(140, 140, 140);

	public void AddItemClicked(EventHandler<SourceEventArgs> handler)
	{
		// Lock-free add: combine onto a snapshot and publish it only if the field still holds that
		// snapshot, retrying with the newer value otherwise.
		EventHandler<SourceEventArgs> current = itemClicked;
		EventHandler<SourceEventArgs> expected;
		do
		{
			expected = current;
			EventHandler<SourceEventArgs> combined = (EventHandler<SourceEventArgs>)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref itemClicked, combined, expected);
		}
		while (current != expected);
	}

	public void RemoveItemClicked(EventHandler<SourceEventArgs> handler)
	{
		// Same compare-and-swap loop as AddItemClicked; removing a handler that is not in the list
		// leaves it unchanged.
		EventHandler<SourceEventArgs> current = itemClicked;
		EventHandler<SourceEventArgs> expected;
		do
		{
			expected = current;
			EventHandler<SourceEventArgs> remaining = (EventHandler<SourceEventArgs>)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref itemClicked, remaining, expected);
		}
		while (current != expected);
	}

	public SpinnerContextMenu(EcuLogDownloader controller)
	{
		// A null controller throws here, so later code uses downloader without a check.
		downloader = controller ?? throw new ArgumentNullException(StringLookup.GetString(-766021348));
		ApplyStyle();
		InitializeTimer();
	}

	private void ApplyStyle()
	{
		base.Renderer = new DarkToolStripRenderer();
		base.BackColor = BackgroundColor;
		base.ForeColor = TextColor;
		base.Font = new Font(StringLookup.GetString(-766021353), 13f, FontStyle.Regular, GraphicsUnit.Pixel);
		base.ShowImageMargin = true;
		base.ShowCheckMargin = false;
		base.AutoSize = true;
		// AutoSize grows the menu for longer labels but never below 280 pixels wide.
		base.MinimumSize = new Size(280, 0);
		base.Padding = new Padding(0, 2, 0, 2);
	}

	private void InitializeTimer()
	{
		spinnerTimer = new System.Windows.Forms.Timer();
		// 8 frames at 120 ms make one spinner turn about every 960 ms.
		spinnerTimer.Interval = 120;
		spinnerTimer.Tick += OnSpinnerTick;
	}

	public async void ShowAt(Control control, Point location)
	{
		loadCancellation?.Cancel();
		loadCancellation = new CancellationTokenSource();
		// Items are built and handlers attached before Show and before the refresh starts, so no
		// change raised by RefreshAsync is missed.
		BuildItems();
		AttachHandlers();
		Show(control, location);
		try
		{
			// Cancellation from a later ShowAt, from CancelLoad or from Dispose ends the await
			// quietly; other exceptions are not caught here.
			await downloader.RefreshAsync(loadCancellation.Token);
		}
		catch (OperationCanceledException)
		{
		}
	}

	/// <summary>
	/// Items already in the menu stay as they are; only loading, animation and subscriptions stop.
	/// </summary>
	public void CancelLoad()
	{
		loadCancellation?.Cancel();
		spinnerTimer?.Stop();
		DetachHandlers();
	}

	private void BuildItems()
	{
		// The collections are cleared together and the anchors are reset, so no insert is placed
		// relative to an item from an earlier show.
		base.Items.Clear();
		itemsByKey.Clear();
		statusItem = null;
		separator = null;
		IReadOnlyList<ItemDescriptor> primaryEntries = downloader.GetPrimaryEntries();
		IReadOnlyList<ItemDescriptor> secondaryEntries = downloader.GetSecondaryEntries();
		foreach (ItemDescriptor primaryEntry in primaryEntries)
		{
			AddEntryItem(primaryEntry);
		}
		// Example: 2 primary entries, no secondary entries, not downloading and secondary fresh
		// gives no separator, because nothing follows the primary group.
		if (primaryEntries.Count > 0 && (secondaryEntries.Count > 0 || downloader.IsDownloading() || !downloader.IsSecondaryFresh()))
		{
			separator = new ToolStripSeparator();
			base.Items.Add(separator);
		}
		foreach (ItemDescriptor secondaryEntry in secondaryEntries)
		{
			AddEntryItem(secondaryEntry);
		}
		if (downloader.IsDownloading() || !downloader.IsSecondaryFresh())
		{
			ShowStatusItem();
		}
		// Placeholder for an idle downloader with no entries; it is not in itemsByKey, so only the
		// next BuildItems removes it.
		if (!downloader.IsBusy() && downloader.GetEntryCount() == 0)
		{
			ToolStripMenuItem emptyItem = new ToolStripMenuItem(StringLookup.GetString(-766021326))
			{
				Enabled = false,
				ForeColor = DimTextColor,
				Font = new Font(StringLookup.GetString(-766021353), 13f, FontStyle.Regular, GraphicsUnit.Pixel)
			};
			base.Items.Insert(0, emptyItem);
		}
	}

	private void AddEntryItem(ItemDescriptor entry)
	{
		string key = GetKey(entry);
		// A key already present is skipped, so repeated titles or ids give a single item.
		if (!itemsByKey.ContainsKey(key))
		{
			ToolStripMenuItem item = CreateItem(entry);
			itemsByKey[key] = item;
			// Detailed entries go just above the status item so it stays last. Other entries go
			// just above the separator so they stay in the top group; with no separator they go
			// just below the primary entries already shown. With no status anchor, or an anchor
			// no longer in Items (IndexOf returns -1), the item is appended.
			if (entry is DetailedLogEntry)
			{
				int statusIndex = ((statusItem != null) ? base.Items.IndexOf(statusItem) : base.Items.Count);
				if (statusIndex < 0)
				{
					statusIndex = base.Items.Count;
				}
				base.Items.Insert(statusIndex, item);
			}
			else
			{
				// Example with no separator: 3 non-detailed keys (this one counted, as it was just
				// added) and 5 items give index min(2, 5) = 2.
				int separatorIndex = ((separator != null) ? base.Items.IndexOf(separator) : Math.Min(itemsByKey.Keys.Count((string k) => k.StartsWith(StringLookup.GetString(-766021259))) - 1, base.Items.Count));
				if (separatorIndex < 0)
				{
					separatorIndex = base.Items.Count;
				}
				base.Items.Insert(separatorIndex, item);
			}
		}
	}

	private void RemoveEntryItem(string key)
	{
		if (itemsByKey.TryGetValue(key, out var value))
		{
			base.Items.Remove(value);
			itemsByKey.Remove(key);
		}
	}

	private void ShowStatusItem()
	{
		// A second call while the row exists adds no second row.
		if (statusItem == null)
		{
			statusItem = new ToolStripMenuItem(GetStatusText())
			{
				Enabled = false,
				Image = GetStatusImage(0),
				ForeColor = TextColor,
				Font = new Font(StringLookup.GetString(-766021353), 13f, FontStyle.Regular, GraphicsUnit.Pixel)
			};
			base.Items.Add(statusItem);
			// The timer runs only while a status row exists; HideStatusItem stops it.
			spinnerTimer.Start();
		}
	}

	protected override void OnMouseClick(MouseEventArgs e)
	{
		base.OnMouseClick(e);
		// A click on the status row while the downloader is disabled, its warning state, clears
		// the SettingsForm2 global flag and then enables the downloader unless that flag still
		// reads as set.
		if (statusItem != null && statusItem.Bounds.Contains(e.Location) && !downloader.IsEnabled())
		{
			SettingsForm2.SetGlobalFlag(false);
			downloader.SetEnabled(!SettingsForm2.IsGlobalFlagSet());
		}
	}

	private void HideStatusItem()
	{
		// The timer stops even if no row is shown; statusItem is cleared only when the row was
		// still in Items.
		spinnerTimer.Stop();
		if (statusItem != null && base.Items.Contains(statusItem))
		{
			base.Items.Remove(statusItem);
			statusItem = null;
		}
	}

	private void UpdateSeparator()
	{
		// Group membership is read from key prefixes, so it tracks GetKey rather than the item
		// types.
		bool hasPrimary = itemsByKey.Keys.Any((string key) => key.StartsWith(StringLookup.GetString(-766021259)));
		bool hasSecondaryOrStatus = itemsByKey.Keys.Any((string key) => key.StartsWith(StringLookup.GetString(-766021376))) || statusItem != null;
		if (hasPrimary && hasSecondaryOrStatus)
		{
			if (separator == null)
			{
				separator = new ToolStripSeparator();
				// Inserted at the count of non-detailed keys, directly after those items when they
				// fill the top of Items.
				int index = itemsByKey.Count((KeyValuePair<string, ToolStripMenuItem> pair) => pair.Key.StartsWith(StringLookup.GetString(-766021259)));
				base.Items.Insert(index, separator);
			}
		}
		else if (separator != null)
		{
			base.Items.Remove(separator);
			separator = null;
		}
	}

	private void AttachHandlers()
	{
		if (!handlersAttached)
		{
			downloader.AddLogChanged(OnLogChanged);
			downloader.AddEntryAdded(OnEntryAdded);
			downloader.AddStatusChanged(OnStatusChanged);
			downloader.AddFaulted(OnFaulted);
			handlersAttached = true;
		}
	}

	private void DetachHandlers()
	{
		if (handlersAttached)
		{
			downloader.RemoveLogChanged(OnLogChanged);
			downloader.RemoveEntryAdded(OnEntryAdded);
			downloader.RemoveStatusChanged(OnStatusChanged);
			downloader.RemoveFaulted(OnFaulted);
			handlersAttached = false;
		}
	}

	private void OnLogChanged(object sender, ResultEventArgs args)
	{
		// Events may arrive on other threads; BeginInvoke reruns the handler on the UI thread
		// without blocking the raiser.
		if (base.InvokeRequired)
		{
			BeginInvoke((Action)delegate
			{
				OnLogChanged(sender, args);
			});
		}
		else
		{
			// Updates while the menu is hidden are dropped; the next ShowAt rebuilds from the
			// downloader.
			if (!base.Visible)
			{
				return;
			}
			// Both syncs both groups; the separator is checked again afterwards because a group
			// may now be empty or newly filled.
			if (args.Result() == EditorDocument.Primary || args.Result() == EditorDocument.Both)
			{
				SyncItems(StringLookup.GetString(-766021259), args.PrimaryItems());
			}
			if (args.Result() == EditorDocument.Secondary || args.Result() == EditorDocument.Both)
			{
				SyncItems(StringLookup.GetString(-766021376), args.SecondaryItems());
			}
			UpdateSeparator();
		}
	}

	private void OnEntryAdded(object sender, ValueEventArgs args)
	{
		if (base.InvokeRequired)
		{
			BeginInvoke((Action)delegate
			{
				OnEntryAdded(sender, args);
			});
		}
		else
		{
			if (!base.Visible)
			{
				return;
			}
			AddEntryItem(args.GetSetting());
			UpdateSeparator();
		}
	}

	private void OnStatusChanged(object sender, ItemChangedEventArgs args)
	{
		if (base.InvokeRequired)
		{
			BeginInvoke((Action)delegate
			{
				OnStatusChanged(sender, args);
			});
		}
		else if (base.Visible && args.GetSource() == EditorDocument.Secondary)
		{
			// Only secondary status changes touch the row: GetIsLocal true shows it and false
			// hides it.
			if (args.GetIsLocal())
			{
				ShowStatusItem();
			}
			else
			{
				HideStatusItem();
			}
		}
	}

	private void OnFaulted(object sender, FailureEventArgs args)
	{
		if (base.InvokeRequired)
		{
			BeginInvoke((Action)delegate
			{
				OnFaulted(sender, args);
			});
		}
		else
		{
			if (!base.Visible)
			{
				return;
			}
			// A secondary failure swaps the status row for a red, disabled message item that is
			// not in itemsByKey, so syncs leave it in place.
			if (args.GetSource() == EditorDocument.Secondary)
			{
				HideStatusItem();
				ToolStripMenuItem errorItem = new ToolStripMenuItem(StringLookup.GetString(-766021158) + args.GetMessage())
				{
					Enabled = false,
					ForeColor = Color.FromArgb(255, 100, 100),
					Font = new Font(StringLookup.GetString(-766021353), 13f, FontStyle.Regular, GraphicsUnit.Pixel)
				};
				base.Items.Add(errorItem);
			}
		}
	}

	private void SyncItems(string prefix, IReadOnlyList<ItemDescriptor> entries)
	{
		// Stale keys are copied with ToList before removal so itemsByKey is not changed while it
		// is being enumerated.
		HashSet<string> knownKeys = new HashSet<string>(entries.Select((ItemDescriptor entry) => GetKey(entry)));
		foreach (string staleKey in itemsByKey.Keys.Where((string key) => key.StartsWith(prefix) && !knownKeys.Contains(key)).ToList())
		{
			RemoveEntryItem(staleKey);
		}
		foreach (ItemDescriptor entry in entries)
		{
			string key = GetKey(entry);
			if (itemsByKey.TryGetValue(key, out var value))
			{
				// Text and image stay as they were; the Click handler still raises the entry
				// captured when the item was created.
				value.Tag = entry;
			}
			else
			{
				AddEntryItem(entry);
			}
		}
	}

	private void OnSpinnerTick(object sender, EventArgs args)
	{
		// Text is rebuilt each tick, so the dot count and the enabled or disabled wording follow
		// the downloader.
		spinnerFrame = (spinnerFrame + 1) % 8;
		if (statusItem != null && !statusItem.IsDisposed)
		{
			statusItem.Image = GetStatusImage(spinnerFrame);
			statusItem.Text = GetStatusText();
		}
	}

	private string GetStatusText()
	{
		string text = string.Empty;
		if (downloader.IsEnabled())
		{
			// Frames 0 and 4 give no dots, frames 3 and 7 give three.
			string dots = new string('.', spinnerFrame % 4);
			text = StringLookup.GetString(-766021144) + dots;
		}
		else
		{
			text = StringLookup.GetString(-766021130);
		}
		// Padding to 25 characters keeps the row width steady as the dots change.
		return text.PadRight(25);
	}

	private Image GetStatusImage(int frame)
	{
		if (downloader.IsEnabled())
		{
			return DrawSpinnerFrame(frame);
		}
		return DrawWarningIcon();
	}

	private Image DrawSpinnerFrame(int frame)
	{
		int size = 24;
		Bitmap bitmap = new Bitmap(size, size);
		using Graphics graphics = Graphics.FromImage(bitmap);
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		graphics.Clear(Color.Transparent);
		// Each frame turns the spinner by 45 degrees, one spoke spacing; frame 2 starts at 90
		// degrees.
		float startAngle = frame * 45;
		int spokes = 8;
		for (int i = 0; i < spokes; i++)
		{
			float radians = (float)((double)(startAngle + (float)i * 360f / (float)spokes) * Math.PI / 180.0);
			using Pen pen = new Pen(Color.FromArgb((int)((float)(i + 1) / (float)spokes * 255f), SpinnerColor), 2.5f);
			pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
			// Each spoke runs from radius 4 to radius 10 around the center at 12,12.
			float innerX = (float)size / 2f + (float)Math.Cos(radians) * 4f;
			float innerY = (float)size / 2f + (float)Math.Sin(radians) * 4f;
			float outerX = (float)size / 2f + (float)Math.Cos(radians) * 10f;
			float outerY = (float)size / 2f + (float)Math.Sin(radians) * 10f;
			graphics.DrawLine(pen, innerX, innerY, outerX, outerY);
		}
		return bitmap;
	}

	private Image DrawWarningIcon()
	{
		int size = 24;
		Bitmap bitmap = new Bitmap(size, size);
		using Graphics graphics = Graphics.FromImage(bitmap);
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		graphics.Clear(Color.Transparent);
		float centerX = (float)size / 2f;
		float baseY = 20f;
		float halfWidth = 10f;
		PointF top = new PointF(centerX, 3f);
		PointF bottomLeft = new PointF(centerX - halfWidth, baseY);
		PointF bottomRight = new PointF(centerX + halfWidth, baseY);
		using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath())
		{
			// Triangle from y 3 to 20 and 20 pixels wide; a round-join stroke under the fill in
			// the same colour rounds its corners.
			graphicsPath.AddPolygon(new PointF[3] { top, bottomLeft, bottomRight });
			using (Pen pen = new Pen(Color.FromArgb(255, 193, 7), 3f))
			{
				pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
				graphics.DrawPath(pen, graphicsPath);
			}
			using Brush brush = new SolidBrush(Color.FromArgb(255, 193, 7));
			graphics.FillPath(brush, graphicsPath);
		}
		using (Pen markPen = new Pen(Color.FromArgb(60, 50, 10), 2.5f))
		{
			markPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			markPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
			// A bar from y 9 to 14.5, and a near-zero line at 17.5 that the round caps draw as a
			// dot.
			graphics.DrawLine(markPen, centerX, 9f, centerX, 14.5f);
			graphics.DrawLine(markPen, centerX, 17.5f, centerX, 17.6f);
		}
		return bitmap;
	}

	private string GetKey(ItemDescriptor entry)
	{
		// Detailed entries are keyed by id and others by title, each with its own prefix, which
		// SyncItems and UpdateSeparator use to tell the groups apart.
		if (entry is DetailedLogEntry detailedEntry)
		{
			return StringLookup.GetString(-766021376) + detailedEntry.GetId();
		}
		return StringLookup.GetString(-766021259) + entry.GetTitle();
	}

	private ToolStripMenuItem CreateItem(ItemDescriptor entry)
	{
		DetailedLogEntry detailedEntry = entry as DetailedLogEntry;
		ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem((detailedEntry != null) ? detailedEntry.GetLabel() : entry.GetTitle())
		{
			Image = entry.GetImage(),
			Tag = entry,
			ForeColor = TextColor,
			Font = new Font(StringLookup.GetString(-766021353), 13f, FontStyle.Bold, GraphicsUnit.Pixel),
			Padding = new Padding(0, 2, 0, 2)
		};
		// Raises itemClicked with the entry captured here; with no subscribers nothing happens.
		toolStripMenuItem.Click += delegate
		{
			this.itemClicked?.Invoke(this, new SourceEventArgs(entry));
		};
		return toolStripMenuItem;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Unsubscribing first keeps downloader events from reaching the disposed menu; then
			// the load source and the timer are released.
			DetachHandlers();
			loadCancellation?.Cancel();
			loadCancellation?.Dispose();
			spinnerTimer?.Stop();
			spinnerTimer?.Dispose();
		}
		base.Dispose(disposing);
	}
}
