/*
 * Shows delayed hover tooltips for WinForms controls in a layered popup window that fades in and
 * can carry one clickable action link. Callers pass a control, an anchor in its client coordinates
 * and a MenuEntry. Show hooks the control's events and arms the show timer; when it fires, the
 * pointer is rechecked and the nested LayeredTooltipWindow renders and places a shadowed bitmap. A
 * tracking timer then polls the pointer every 100 ms to keep, delay or drop the tooltip. A pending
 * timer defers switching away from a tooltip whose action link is visible, so the pointer can
 * reach the link; Show ignores calls that would need Invoke, and WinForms timers tick on the
 * message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static class HoverTooltip
{
    /// <summary>
    /// Milliseconds between a Show request and drawing the tooltip; values below 1 are raised to 1
    /// when the timer is armed.
    /// </summary>
    private static int showDelayMs = 250;
    /// <summary>
    /// Lifetime used when the content's GetValue yields null; ShowSurface starts no lifetime timer
    /// for zero or less, so such a tooltip stays until something hides it.
    /// </summary>
    private static int defaultDurationMs = 10000;
    /// <summary>
    /// Grace period before a queued switch or delayed hide runs while an action link is visible;
    /// also clamped to at least 1 ms when used.
    /// </summary>
    private static int hideDelayMs = 400;
    private static Color defaultColor = Color.DarkGray;
    /// <summary>
    /// Read only by ShowIfEnabled; Show itself does not consult it.
    /// </summary>
    private static bool contentEnabled = false;
    /// <summary>
    /// One native window reused for every tooltip; its handle is created on first show and
    /// afterwards only hidden, never destroyed here.
    /// </summary>
    private static readonly LayeredTooltipWindow tooltipWindow = new LayeredTooltipWindow();
    private static readonly Timer showTimer = new Timer();
    private static readonly Timer trackTimer = new Timer { Interval = 100 };
    private static readonly Timer pendingTimer = new Timer();
    /// <summary>
    /// Guards against attaching the same handlers twice; a control leaves the set when it is
    /// disposed.
    /// </summary>
    private static readonly HashSet<Control> hookedControls = new HashSet<Control>();
    /// <summary>
    /// Target, content and anchor of the tooltip that is scheduled or showing; Hide clears target
    /// and content but leaves the last anchor.
    /// </summary>
    private static Control currentTarget;
    private static MenuEntry currentContent;
    private static Point currentAnchor;
    private static Color currentTint;
    /// <summary>
    /// Show arguments held back while the current tooltip's action link stays reachable; run or
    /// dropped by OnPendingTimerTick.
    /// </summary>
    private static PendingShow pendingShow;

    static HoverTooltip()
    {
        // Wired once for the lifetime of the type; nothing unsubscribes these handlers.
        showTimer.Tick += OnShowTimerTick;
        trackTimer.Tick += OnTrackTimerTick;
        pendingTimer.Tick += OnPendingTimerTick;
        // The popup raises this only for a left-button release over the action area.
        tooltipWindow.AddClicked(OnTooltipClicked);
    }

    public static int GetShowDelayMs()
        { return showDelayMs; }

    /// <summary>
    /// No range checks here; the show and hide delays are clamped where the timers use them.
    /// </summary>
    public static void SetShowDelayMs(
        int value)
    {
        showDelayMs = value;
    }

    public static int GetDefaultDurationMs()
        { return defaultDurationMs; }

    public static void SetDefaultDurationMs(
        int value)
    {
        defaultDurationMs = value;
    }

    public static int GetHideDelayMs()
        { return hideDelayMs; }

    public static void SetHideDelayMs(
        int value)
    {
        hideDelayMs = value;
    }

    public static Color GetDefaultColor()
        { return defaultColor; }

    public static void SetDefaultColor(
        Color value)
    {
        defaultColor = value;
    }

    public static bool IsContentEnabled()
        { return contentEnabled; }

    public static void SetContentEnabled(
        bool value)
    {
        contentEnabled = value;
    }

    /// <summary>
    /// Wraps plain strings in a fresh MenuEntry, so repeated calls with equal text are compared
    /// through MenuEntry.AreSame like any other content.
    /// </summary>
    public static void ShowText(
        Control target,
        Point anchor,
        string primaryText,
        string secondaryText,
        Color? tint)
    {
        Control control = target;
        Point location = anchor;
        var entry = new MenuEntry();
        entry.SetPrimaryText(primaryText);
        entry.SetSecondaryText(secondaryText);
        Show(control, location, entry, tint);
    }

    public static void Show(
        Control target,
        Point anchor,
        MenuEntry content,
        Color? tint)
    {
        // Null or disposed targets and calls from a thread other than the control's are dropped
        // rather than marshalled.
        if (target == null || target.IsDisposed || target.InvokeRequired)
            return;

        // Hooked before any early return, so leave, click, wheel, scroll, visibility and handle
        // loss already affect a tooltip that is only scheduled.
        HookControl(target);

        // Blank content counts as none, so it clears the current tooltip instead of drawing an
        // empty box.
        if (content != null && content.IsBlank())
            content = null;

        // Repeated calls while the pointer moves over the same item only refresh the anchor; the
        // show timer is not restarted, so the delay is not pushed back by each mouse move, and a
        // deferred switch is cancelled because the pointer is back on the shown item.
        if (target == currentTarget && MenuEntry.AreSame(content, currentContent))
        {
            currentAnchor = anchor;
            CancelPendingShow();
            return;
        }

        // With an action link visible, a request for another item is queued for hideDelayMs
        // instead of closing the tooltip, so the pointer can travel onto the link; a later request
        // replaces the queued one without restarting that timer.
        if (tooltipWindow.HasSurface() && tooltipWindow.IsActionVisible())
        {
            var pending = new PendingShow();
            pending.Target = target;
            pending.Anchor = anchor;
            pending.Content = content;
            pending.Tint = tint;
            QueuePendingShow(pending);
            return;
        }

        // Everything is stopped and cleared before the new target is recorded, so a stale tick
        // cannot draw the previous content.
        Hide();

        currentTarget = target;
        currentContent = content;
        currentAnchor = anchor;

        // With null content only the target is recorded and no timer starts, so nothing appears
        // until a later call brings content.
        if (content != null)
        {
            Color? color = tint;
            // A null tint falls back to the default color, which becomes the primary text's color.
            currentTint = color.HasValue
                ? color.GetValueOrDefault()
                : GetDefaultColor();
            // WinForms timers reject intervals below 1, so a delay of zero or less becomes 1 ms;
            // SetShowDelayMs(0) still defers drawing to the next tick.
            showTimer.Interval =
                Math.Max(
                    1,
                    GetShowDelayMs());
            showTimer.Start();
        }
    }

    /// <summary>
    /// When content is switched off, null is passed on, which records the target but never starts
    /// the show timer.
    /// </summary>
    public static void ShowIfEnabled(
        Control target,
        Point anchor,
        MenuEntry content,
        Color? tint)
        { Show(target, anchor, IsContentEnabled() ? content : null, tint); }

    /// <summary>
    /// Timers stop first so no pending tick can bring the tooltip back after the window is cleared.
    /// </summary>
    public static void Hide()
    {
        showTimer.Stop();
        trackTimer.Stop();
        CancelPendingShow();
        currentContent = null;
        currentTarget = null;
        tooltipWindow.Clear();
    }

    /// <summary>
    /// Lets control events close only the tooltip they own; events from other hooked controls leave
    /// it alone.
    /// </summary>
    public static void HideFor(Control control)
    {
        if (control != null && control == currentTarget)
            Hide();
    }

    /// <summary>
    /// Null keeps any queued request and only ensures the timer runs, turning its tick into a plain
    /// delayed hide. The interval is set only while the timer is idle, so repeated calls never push
    /// the deadline back.
    /// </summary>
    private static void QueuePendingShow(PendingShow pending)
    {
        if (pending != null)
            pendingShow = pending;
        if (!pendingTimer.Enabled)
        {
            pendingTimer.Interval = Math.Max(1, GetHideDelayMs());
            pendingTimer.Start();
        }
    }

    private static void CancelPendingShow()
    {
        pendingTimer.Stop();
        pendingShow = null;
    }

    /// <summary>
    /// If the pointer reached the tooltip by the deadline, the tooltip stays and the queued request
    /// is dropped. Otherwise it is hidden and the queued request, when present and its control not
    /// disposed, goes through Show again, including its show delay.
    /// </summary>
    private static void OnPendingTimerTick(object sender, EventArgs e)
    {
        pendingTimer.Stop();
        if (tooltipWindow.IsPointInside(System.Windows.Forms.Cursor.Position))
        {
            pendingShow = null;
            return;
        }

        // Read before Hide, because Hide cancels and nulls pendingShow.
        PendingShow pending = pendingShow;
        Hide();
        if (pending != null && !pending.Target.IsDisposed)
        {
            Show(
                pending.Target,
                pending.Anchor,
                pending.Content,
                pending.Tint);
        }
    }

    private static void OnTooltipClicked(object sender, EventArgs e)
    {
        // Action and target are captured first, since Hide nulls both fields.
        var action = currentContent?.GetAction();
        var target = currentTarget;
        Hide();
        if (action == null)
            return;
        if (
            target !=
                null
            && !target.IsDisposed
            && target.IsHandleCreated)
        {
            // Posting through the control's message queue lets the popup finish handling the
            // mouse-up before the action runs; without a usable handle the action runs inline.
            target.BeginInvoke(action);
            return;
        }
        action();
    }

    private static void HookControl(Control control)
    {
        // HashSet.Add returns false for an already hooked control, so each handler is attached
        // once per control.
        if (!hookedControls.Add(control))
            return;
        control.MouseLeave += OnControlMouseLeave;
        control.MouseDown += OnControlInteraction;
        control.MouseWheel += OnControlInteraction;
        control.VisibleChanged += OnControlInteraction;
        control.HandleDestroyed += OnControlInteraction;
        // Only scrollable controls expose Scroll; scrolling moves content away from the anchor, so
        // it hides the tooltip like a click or wheel.
        if (
            control as
                    ScrollableControl
                is
                    { }
                scrollable)
            { scrollable.Scroll += OnControlInteraction;
            }
        control.Disposed += OnControlDisposed;
    }

    private static void OnControlInteraction(object sender, EventArgs e)
        { HideFor(sender as Control); }

    /// <summary>
    /// Leaving the owning control while the link is visible starts a delayed hide instead of an
    /// immediate one, since the pointer leaves the control on its way to the link.
    /// </summary>
    private static void OnControlMouseLeave(object sender, EventArgs e)
    {
        if (sender == currentTarget && tooltipWindow.HasSurface() && tooltipWindow.IsActionVisible())
            { QueuePendingShow(null);
                return;
            }
        HideFor(sender as Control);
    }

    /// <summary>
    /// A queued request for this control is dropped as well. The handlers removed here mirror those
    /// added in HookControl and have to stay in step with it.
    /// </summary>
    private static void OnControlDisposed(object sender, EventArgs e)
    {
        var control = (Control)sender;
        HideFor(control);
        if (pendingShow?.Target == control)
            CancelPendingShow();
        control.MouseLeave -= OnControlMouseLeave;
        control.MouseDown -= OnControlInteraction;
        control.MouseWheel -= OnControlInteraction;
        control.VisibleChanged -= OnControlInteraction;
        control.HandleDestroyed -= OnControlInteraction;
        if (
            control as
                    ScrollableControl
                is
                    { }
                scrollable)
            { scrollable.Scroll -= OnControlInteraction; }
        control.Disposed -= OnControlDisposed;
        hookedControls.Remove(control);
    }

    /// <summary>
    /// False whenever no form of this application is active, so switching applications makes
    /// polling hide the tooltip. The cursor is mapped to client coordinates and tested against the
    /// client rectangle only, without regard to windows lying over the control.
    /// </summary>
    private static bool IsCursorOverControl(Control control)
    {
        if (
            control == null
            || control.IsDisposed
            || !control.IsHandleCreated
            || !control.Visible)
        {
            return false;
        }
        if (Form.ActiveForm == null)
            return false;
        return
            control.ClientRectangle
                .Contains(
                    control.PointToClient(
                        System
                            .Windows
                                .Forms
                                    .Cursor
                                        .Position));
    }

    /// <summary>
    /// Fires once per scheduled show; the pointer must still be over the target and the content
    /// non-blank, otherwise the scheduled tooltip is dropped.
    /// </summary>
    private static void OnShowTimerTick(object sender, EventArgs e)
    {
        showTimer.Stop();
        var target = currentTarget;
        if (!IsCursorOverControl(target)
            || currentContent == null || currentContent.IsBlank())
        {
            Hide();
            return;
        }
        // The font, named by StringLookup and sized like the theme's small font, is needed only
        // while ShowSurface renders the bitmap, so it is disposed right after. Any failure here
        // hides the tooltip.
        try
        {
            using
                (
                    var font =
                        new Font(
                            StringLookup.GetString(
                                    -766021353),
                            ThemeApplier.Fonts.SmallFont.Size)
                )
            {
                // The anchor becomes a screen point, placement is limited to the owning form's
                // client area, and a null GetValue falls back to the default lifetime.
                tooltipWindow.ShowSurface(currentContent, font, currentTint,
                    target.PointToScreen(currentAnchor),
                    GetScreenBounds(target),
                    currentContent.GetValue() ??
                    GetDefaultDurationMs());
            }
            trackTimer.Start();
        }
        catch (Exception)
            { Hide(); }
    }

    /// <summary>
    /// While the pointer is over the tooltip, each tick restarts its lifetime so a hovered tooltip
    /// does not expire, unless the application lost activation, which hides it.
    /// </summary>
    private static void OnTrackTimerTick(object sender, EventArgs e)
    {
        if (tooltipWindow.HasSurface() && tooltipWindow.IsPointInside(
            System
                .Windows
                    .Forms
                        .Cursor
                            .Position))
        {
            if (Form.ActiveForm == null)
            {
                Hide();
                return;
            }
            tooltipWindow.RestartLifetime();
            return;
        }
        // Pointer off both tooltip and target: with a visible link and an active form the hide is
        // delayed through the pending timer, and since a running timer is not re-armed, repeated
        // ticks keep the first deadline.
        if (!IsCursorOverControl(currentTarget))
        {
            if (tooltipWindow.HasSurface()
                && tooltipWindow.IsActionVisible()
                && Form.ActiveForm != null)
            { QueuePendingShow(null);
                return;
            }
            Hide();
            return;
        }
        // Once the lifetime timer has cleared the surface there is nothing left to track, so
        // polling stops until the next show.
        if (!tooltipWindow.HasSurface())
            trackTimer.Stop();
    }

    /// <summary>
    /// Returns the client area of the control's form in screen coordinates, or the control's own
    /// when it has no form; PlaceNear further intersects this with the screen's working area.
    /// </summary>
    private static Rectangle GetScreenBounds(
        Control control)
    {
        Control owner =
            control.FindForm()
            ?? control;
        return
            owner
                .RectangleToScreen(
                    owner.ClientRectangle);
    }

    /// <summary>
    /// Owns the popup handle, the rendered bitmap and the fade and lifetime timers. The bitmap
    /// exceeds the visible box by ShadowMargin on every side: surfaceBounds marks the box inside
    /// it, windowLocation is the bitmap's top-left on screen, and actionBounds is bitmap-relative,
    /// so screen points are compared after offsetting by windowLocation.
    /// </summary>
    private sealed class LayeredTooltipWindow : NativeWindow
    {
        private Bitmap surface;
        private Point windowLocation;
        private Rectangle surfaceBounds;
        private Rectangle actionBounds;
        private int currentAlpha;
        private EventHandler clicked;
        private readonly
            Timer fadeTimer =
                new Timer {
                    Interval = 15 };
        private readonly
            Timer lifetimeTimer =
                new Timer();
        public LayeredTooltipWindow()
        {
            fadeTimer.Tick += OnFadeTick;
            // Expiry only clears the window; HoverTooltip notices through HasSurface on its next
            // tracking tick.
            lifetimeTimer.Tick +=
                (sender, e) =>
                    Clear();
        }
        /// <summary>
        /// The colors carry alpha because the bitmap is blended per pixel; the body background is
        /// slightly translucent.
        /// </summary>
        private static readonly
            Color BackgroundColor =
                Color
                    .FromArgb(240, 20,
                        22, 26);
        private static readonly
            Color BorderColor =
                Color
                    .FromArgb(200,
                        255, 0,
                        0);
        private static readonly
            Color TextColor =
                Color
                    .FromArgb(235,
                        235, 235);
        private static readonly
            Color ActionColor =
                Color
                    .FromArgb(100,
                        170, 255);
        /// <summary>
        /// Pushes a whole ARGB bitmap and its position to the layered window in one call, so the
        /// window does no painting of its own.
        /// </summary>
        [DllImport(
            "user32.dll",
            SetLastError = true)]
        private static extern
            bool
                UpdateLayeredWindow(
                    nint hwnd,
                    nint screenDc,
                    ref Point location,
                    ref Size size,
                    nint sourceDc,
                    ref Point sourceLocation,
                    int colorKey,
                    ref BlendFunction blend,
                    int flags);

        [DllImport(
            "user32.dll")]
        private static extern
            bool
                SetWindowPos(
                    nint hwnd,
                    nint insertAfter,
                    int x,
                    int y,
                    int width,
                    int height,
                    uint flags);

        [DllImport(
            "user32.dll")]
        private static extern
            bool
                ShowWindow(
                    nint hwnd,
                    int command);

        [DllImport(
            "user32.dll")]
        private static extern
            int
                GetWindowLong(
                    nint hwnd,
                    int index);

        [DllImport(
            "user32.dll")]
        private static extern
            int
                SetWindowLong(
                    nint hwnd,
                    int index,
                    int value);

        [DllImport(
            "user32.dll")]
        private static extern
            nint
                GetDC(
                    nint hwnd);

        [DllImport(
            "user32.dll")]
        private static extern
            int
                ReleaseDC(
                    nint hwnd,
                    nint dc);

        [DllImport(
            "gdi32.dll")]
        private static extern
            nint
                CreateCompatibleDC(
                    nint dc);

        [DllImport(
            "gdi32.dll")]
        private static extern
            bool
                DeleteDC(
                    nint dc);

        /// <summary>
        /// HWND_TOPMOST, keeping the popup above non-topmost windows.
        /// </summary>
        private static readonly
            nint
                HwndTopmost =
                    new IntPtr(-1);

        /// <summary>
        /// Sizes are unscaled pixels passed through ScaleManager; worked numbers in this class
        /// assume a scale that leaves them unchanged.
        /// </summary>
        private static
            int
                CornerRadius()
                { return
                    ScaleManager.ScaleInt(8); }
        private static
            int
                MaxTextWidth()
                { return
                    ScaleManager.ScaleInt(500); }
        private static
            int
                MinPrimaryWidth()
                { return
                    ScaleManager.ScaleInt(60); }
        private static
            int
                SectionSpacing()
                { return
                    ScaleManager.ScaleInt(7); }
        private static
            int
                ActionGap()
                { return
                    ScaleManager.ScaleInt(16); }
        /// <summary>
        /// The box is placed this far right of and below the anchor, or CursorOffsetAbove above it
        /// when it has to flip.
        /// </summary>
        private static
            int
                CursorOffsetX()
                { return
                    ScaleManager.ScaleInt(12); }
        private static
            int
                CursorOffsetY()
                { return
                    ScaleManager.ScaleInt(18); }
        private static
            int
                CursorOffsetAbove()
                { return
                    ScaleManager.ScaleInt(4); }
        private static
            Padding
                ContentPadding()
                { return
                    new
                        Padding(
                            ScaleManager.ScaleInt(10),
                            ScaleManager.ScaleInt(7),
                            ScaleManager.ScaleInt(10),
                            ScaleManager.ScaleInt(8)); }
        /// <summary>
        /// At least one pixel at any scale.
        /// </summary>
        private static
            float
                BorderWidth()
                { return
                    Math.Max(
                        1.0f,
                        ScaleManager.ScaleFloat(1.5f)); }
        private static
            int
                ShadowSize()
                { return
                    ScaleManager.ScaleInt(36); }
        private static
            int
                ShadowOffsetY()
                { return
                    ScaleManager.ScaleInt(4); }
        /// <summary>
        /// Room the bitmap needs on each side for the shadow: 36 + 4 = 40 pixels at unchanged
        /// scale.
        /// </summary>
        private static
            int
                ShadowMargin()
                { return
                    ShadowSize()
                    + ShadowOffsetY(); }
        /// <summary>
        /// Chooses a per-layer alpha so all layers stacked let through about 65% of the background.
        /// For 36 layers: 0.65^(1/36) ≈ 0.9881, 1 − 0.9881 = 0.0119, × 255 ≈ 3.03, rounded to 3; (1
        /// − 3/255)^36 ≈ 0.65, a shadow about 35% dark where every layer overlaps. Both Max calls
        /// keep divisor and result at least 1.
        /// </summary>
        private static
            int
                ShadowLayerAlpha(
                    int layers)
        {
            return
                Math.Max(
                    1,
                    (int)Math.Round(
                        255.0
                        * (1
                            - Math.Pow(
                                0.65,
                                1.0
                                / Math.Max(
                                    1,
                                    layers)))));
        }

        /// <summary>
        /// Combines the handler with the current list and retries when another caller swapped the
        /// field in between, so concurrent additions are not lost.
        /// </summary>
        public void AddClicked(
            EventHandler handler)
        {
            var current = clicked;
            EventHandler expected;
            do
            {
                expected = current;
                var combined =
                    (EventHandler)
                    Delegate.Combine(
                        expected,
                        handler);
                current =
                    System.Threading.Interlocked
                        .CompareExchange(
                            ref clicked,
                            combined,
                            expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// Same compare-and-swap loop with Delegate.Remove; removing a handler that is absent
        /// leaves the list unchanged.
        /// </summary>
        public void RemoveClicked(
            EventHandler handler)
        {
            var current = clicked;
            EventHandler expected;
            do
            {
                expected = current;
                var remaining =
                    (EventHandler)
                    Delegate.Remove(
                        expected,
                        handler);
                current =
                    System.Threading.Interlocked
                        .CompareExchange(
                            ref clicked,
                            remaining,
                            expected);
            }
            while (current != expected);
        }

        public bool HasSurface()
        {
            return
                surface != null;
        }

        /// <summary>
        /// Clear empties actionBounds and RenderSurface fills it, so this reports whether the
        /// current bitmap drew a link.
        /// </summary>
        public bool IsActionVisible()
        {
            if (!HasSurface())
                return false;
            return
                !actionBounds.IsEmpty;
        }

        /// <summary>
        /// Offsetting the bitmap-relative box by windowLocation gives the visible box on screen,
        /// excluding the shadow. With windowLocation (72, 878) and a 40-pixel margin, the box
        /// starts at screen (112, 918).
        /// </summary>
        public bool IsPointInside(
            Point point)
        {
            if (!HasSurface())
                return false;
            var area = surfaceBounds;
            area.Offset(windowLocation);
            return area.Contains(point);
        }

        /// <summary>
        /// Does nothing when no lifetime is running, so a tooltip shown without a duration stays
        /// without one; otherwise the full duration starts again.
        /// </summary>
        public void RestartLifetime()
        {
            if (!HasSurface() || !lifetimeTimer.Enabled)
                return;
            lifetimeTimer.Stop();
            lifetimeTimer.Start();
        }

        /// <summary>
        /// Re-renders from scratch each time; Clear first stops the old timers and frees the
        /// previous bitmap.
        /// </summary>
        public void ShowSurface(
            MenuEntry content,
            Font font,
            Color tint,
            Point anchor,
            Rectangle bounds,
            int durationMs)
        {
            Clear();
            surface = RenderSurface(content, font, tint, out actionBounds);
            // Visible box size: the bitmap size minus the shadow margin on both sides.
            var size =
                new
                    Size(
                        surface.Width
                        - (2 * ShadowMargin()),
                        surface.Height
                        - (2 * ShadowMargin()));
            surfaceBounds =
                new
                    Rectangle(
                        new
                            Point(
                                ShadowMargin(),
                                ShadowMargin()),
                        size);
            // PlaceNear positions the box, then the location moves up and left by the margin so
            // the box, not the shadow, lands on the chosen point.
            windowLocation =
                PlaceNear(anchor, size, bounds);
            windowLocation.Offset(
                -ShadowMargin(), -ShadowMargin());
            // Created on first use with WS_POPUP and the extended styles no-activate, layered,
            // tool window, transparent and topmost, so the popup stays off the taskbar and does
            // not take focus.
            if (Handle ==
                IntPtr.Zero)
            {
                CreateHandle(
                    new CreateParams {
                        Style = unchecked(
                            (int)
                            0x80000000),
                        ExStyle =
                            0x08000000
                            | 0x00080000
                            | 0x00000080
                            | 0x00000020
                            | 0x00000008 });
            }
            // WS_EX_TRANSPARENT is set when there is no link, making the whole window
            // click-through, and cleared when there is one so the link receives mouse input; -0x14
            // is GWL_EXSTYLE.
            var exStyle =
                GetWindowLong(
                    Handle, -0x00000014);
            exStyle =
                actionBounds.IsEmpty
                    ? (
                        exStyle
                        | 0x00000020)
                    : (
                        exStyle
                        & ~0x00000020);
            SetWindowLong(
                Handle,
                -0x00000014,
                exStyle);
            // The first update shows the bitmap at zero opacity; the fade timer raises it from
            // there.
            currentAlpha = 0;
            UpdateSurface();
            // Shows the window topmost without moving, resizing or activating it;
            // UpdateLayeredWindow already set position and size.
            SetWindowPos(
                Handle,
                HwndTopmost,
                0, 0, 0, 0,
                0x0010u
                    | 0x0040u
                    | 0x0002u
                    | 0x0001u);
            fadeTimer.Start();
            if (durationMs > 0)
            {
                lifetimeTimer.Interval =
                    durationMs;
                lifetimeTimer.Start();
            }
        }

        /// <summary>
        /// Hides with SW_HIDE but keeps the handle for reuse; disposing the bitmap and emptying the
        /// action area turns HasSurface and IsActionVisible false.
        /// </summary>
        public void Clear()
        {
            fadeTimer.Stop();
            lifetimeTimer.Stop();
            if (Handle !=
                IntPtr.Zero)
                { ShowWindow(Handle, 0); }
            surface?.Dispose();
            surface = null;
            actionBounds = Rectangle.Empty;
        }

        /// <summary>
        /// Subtracting windowLocation makes the screen cursor position bitmap-relative, matching
        /// actionBounds.
        /// </summary>
        private bool IsCursorOverAction()
        {
            if (!IsActionVisible())
                return false;
            var point =
                Cursor.Position;
            point.Offset(
                -windowLocation.X,
                -windowLocation.Y);
            return actionBounds.Contains(point);
        }

        protected override void
            WndProc(
                ref Message m)
        {
            switch (m.Msg)
            {
                // WM_NCHITTEST: outside the visible box, over the shadow, HTTRANSPARENT passes the
                // mouse to the window beneath. The screen point arrives as signed 16-bit x in the
                // low word and y in the high word; the short casts keep negative coordinates on
                // monitors left of or above the primary one.
                case
                    0x00000084:
                {
                    var lParam = (int)(nint)
                            m.LParam;
                    Point point =
                        new(
                            (short)lParam,
                            (short)(lParam >> 16));
                    if (!IsPointInside(point))
                    {
                        m.Result =
                            (nint)(-0x00000001);
                        return;
                    }
                    break;
                }
                // WM_LBUTTONUP over the link raises clicked and is consumed; elsewhere it falls
                // through to default handling.
                case
                    0x00000202:
                    if (!IsCursorOverAction())
                        break;
                    clicked?.Invoke(this,
                        EventArgs.Empty);
                    return;
                // WM_MOUSEACTIVATE answers MA_NOACTIVATE so clicking the link does not pull focus
                // from the application's form.
                case
                    0x00000021:
                    m.Result =
                        (nint)
                        0x00000003;
                    return;
                // WM_SETCURSOR shows a hand over the link and the arrow elsewhere; returning 1
                // stops default processing from resetting it.
                case
                    0x00000020:
                    Cursor.Current =
                        IsCursorOverAction()
                            ? Cursors.Hand
                            : Cursors
                                .Default;
                    m.Result =
                        (nint)
                        0x00000001;
                    return;
            }
            base.WndProc(
                ref m);
        }

        /// <summary>
        /// Each 15 ms tick adds 51: 0, 51, 102, 153, 204, 255, so the fade takes five ticks, about
        /// 75 ms. A failure to push the bitmap clears the window.
        /// </summary>
        private void
            OnFadeTick(
                object sender,
                EventArgs e)
        {
            if (surface == null)
            {
                fadeTimer.Stop();
                return;
            }
            currentAlpha =
                Math.Min(
                    255,
                    currentAlpha + 51);
            try
            {
                UpdateSurface();
            }
            catch (Exception)
            {
                Clear();
                return;
            }
            if (currentAlpha == 255)
                fadeTimer.Stop();
        }

        /// <summary>
        /// Places the box within the intersection of the given bounds and the anchor screen's
        /// working area, or the whole working area when they do not overlap. With area right 1920,
        /// bottom 1040 and size 200 × 80, anchor (1800, 1000) gives x 1812, y 1018; 2012 &gt; 1920
        /// moves x to 1720, and 1098 &gt; 1040 flips y above to 1000 − 80 − 4 = 916.
        /// </summary>
        private static
            Point
                PlaceNear(
                    Point anchor,
                    Size size,
                    Rectangle bounds)
        {
            var area =
                Rectangle.Intersect(
                    bounds,
                    Screen
                        .FromPoint(anchor)
                            .WorkingArea);
            if (area.IsEmpty)
            {
                area =
                    Screen
                        .FromPoint(anchor)
                            .WorkingArea;
            }
            var x =
                anchor.X
                + CursorOffsetX();
            var y =
                anchor.Y
                + CursorOffsetY();
            if (x + size.Width >
                                area.Right)
            {
                x =
                    Math.Max(
                        area.Left,
                        area.Right
                        - size.Width);
            }
            if (y + size.Height
                >
                area.Bottom)
            {
                y =
                    Math.Max(
                        area.Top,
                        anchor.Y
                        - size.Height
                        - CursorOffsetAbove());
            }
            return
                new(x, y);
        }

        /// <summary>
        /// Measures and draws the header, bold primary text with the underlined link right-aligned
        /// beside it, and the regular-font secondary text below, then composes border and shadow
        /// into a bitmap padded by ShadowMargin. actionArea returns the link rectangle in bitmap
        /// coordinates, or empty without a link.
        /// </summary>
        private static
            Bitmap
                RenderSurface(
                    MenuEntry content,
                    Font font,
                    Color tint,
                    out Rectangle actionArea)
        {
            string primary = content.GetPrimaryText(),
                   secondary = content.GetSecondaryText();
            // Link text is the tertiary text, used only when HasVisibleAction is true.
            var action =
                content.HasVisibleAction()
                    ? content.GetTertiaryText()
                    : null;
            using var boldFont =
                new
                    Font(
                        font,
                        FontStyle.Bold);
            using var underlineFont =
                new
                    Font(
                        font,
                        FontStyle
                            .Underline);
            using var wrapFormat =
                new
                    StringFormat(
                        StringFormat
                            .GenericDefault);
            using var noWrapFormat =
                new
                    StringFormat(
                        StringFormat
                            .GenericDefault)
                {
                    FormatFlags =
                        StringFormatFlags
                            .NoWrap
                };
            // A 1 × 1 bitmap provides a Graphics for measuring with the same rendering hint used
            // for drawing, so measured and drawn sizes agree.
            using var measureBitmap =
                new Bitmap(1, 1);
            using var measure =
                Graphics
                    .FromImage(measureBitmap);
            measure
                    .TextRenderingHint =
                        System
                            .Drawing
                                .Text
                                    .TextRenderingHint
                                        .ClearTypeGridFit;
            bool
                hasPrimary =
                    !string
                        .IsNullOrEmpty(primary);
            bool
                hasAction =
                    !string
                        .IsNullOrEmpty(
                            action);
            // Primary text and link share MaxTextWidth minus a gap that exists only when both are
            // present: 500 − 16 = 484.
            int
                gap =
                    hasAction && hasPrimary
                        ? ActionGap()
                        : 0;
            var available =
                MaxTextWidth() -
                gap;
            var actionMaxWidth =
                available;
            // The link gets whatever width the unwrapped primary leaves, but never less than half:
            // a 300-wide primary leaves 184, so the link may use 242; a 150-wide one leaves 334.
            if (hasAction && hasPrimary)
            {
                var primaryLineWidth =
                    (int)Math
                        .Ceiling(
                            (double)
                            measure.MeasureString(
                                primary,
                                boldFont,
                                PointF
                                    .Empty,
                                noWrapFormat)
                                .Width);
                actionMaxWidth =
                    Math.Max(
                        available / 2,
                        available
                        - primaryLineWidth);
            }
            var actionSize =
                hasAction
                    ? measure.MeasureString(
                        action,
                        underlineFont,
                        Math.Max(
                            1,
                            actionMaxWidth),
                        wrapFormat)
                    : SizeF.Empty;
            var actionWidth =
                (int)Math.Ceiling(
                    (double)
                    actionSize.Width);
            var actionHeight =
                (int)Math.Ceiling(
                    (double)
                    actionSize.Height);
            // The primary then wraps within what the measured link leaves, never below
            // MinPrimaryWidth; a 90-wide link leaves 394, so a 300-wide primary stays on one line.
            var primaryMaxWidth =
                Math.Max(
                    MinPrimaryWidth(),
                    available
                    - actionWidth);
            var primarySize =
                hasPrimary
                    ? measure.MeasureString(
                        primary,
                        boldFont,
                        primaryMaxWidth,
                        wrapFormat)
                    : SizeF.Empty;
            // Secondary text wraps at the full MaxTextWidth, independent of the header.
            var secondarySize =
                string.IsNullOrEmpty(
                        secondary)
                    ? SizeF.Empty
                    : measure.MeasureString(
                        secondary,
                        font,
                        MaxTextWidth(),
                        wrapFormat);
            // Continuing the example, headerWidth is 300 + 16 + 90 = 406; headerHeight is the
            // taller of primary and link.
            int
                primaryWidth =
                    (int)
                    Math.Ceiling(
                        (double)primarySize
                            .Width),
                primaryHeight =
                    (int)
                    Math.Ceiling(
                        (double)primarySize
                            .Height),
                headerWidth =
                    primaryWidth
                    + gap
                    + actionWidth,
                headerHeight =
                    Math.Max(
                        primaryHeight,
                        actionHeight);
            var contentWidth =
                Math.Max(
                    headerWidth,
                    (int)Math
                        .Ceiling(
                            (double)secondarySize
                                .Width))
                + 1;
            var secondaryHeight =
                (int)Math.Ceiling(
                    (double)secondarySize
                        .Height);
            // Spacing appears only when both header and secondary text are present.
            var spacing =
                headerHeight
                        > 0
                        &&
                        secondaryHeight
                        > 0
                    ? SectionSpacing()
                    : 0;
            var width =
                contentWidth
                + ContentPadding()
                    .Horizontal;
            var height =
                headerHeight
                + spacing
                + secondaryHeight
                + ContentPadding()
                    .Vertical;
            Rectangle
                actionRect;
            if (actionWidth <= 0)
                actionRect = Rectangle
                    .Empty;
            else
            {
                // The link is right-aligned to the content edge and top-aligned with the primary:
                // x = padding left + contentWidth − actionWidth.
                actionRect =
                    new(
                        ContentPadding()
                            .Left
                        + contentWidth
                        - actionWidth,
                        ContentPadding()
                            .Top,
                        actionWidth,
                        actionHeight);
            }
            actionArea = actionRect;
            // Shifted into padded-bitmap coordinates, the space IsCursorOverAction tests in.
            if (!actionArea.IsEmpty)
            {
                actionArea.Offset(ShadowMargin(),
                    ShadowMargin());
            }
            var result =
                new Bitmap(
                    width
                    + (2 * ShadowMargin()),
                    height
                    + (2 * ShadowMargin()),
                    System
                        .Drawing
                            .Imaging
                                .PixelFormat
                                    .Format32bppArgb);
            // The body gets its own bitmap so Compose can clip it to rounded corners.
            using var body =
                new Bitmap(
                    width,
                    height,
                    System
                        .Drawing
                            .Imaging
                                .PixelFormat
                                    .Format32bppArgb);
            using (var g =
                Graphics
                    .FromImage(body))
            using (var primaryBrush =
                new
                    SolidBrush(
                        tint))
            using (var secondaryBrush =
                new
                    SolidBrush(
                        TextColor))
            using (var actionBrush =
                new
                    SolidBrush(
                        ActionColor))
            {
                g.Clear(BackgroundColor);
                g.TextRenderingHint =
                    System
                        .Drawing
                            .Text
                                .TextRenderingHint
                                    .ClearTypeGridFit;
                var
                    top =
                        (float)
                        ContentPadding()
                            .Top;
                if (primaryHeight > 0)
                {
                    g.DrawString(
                        primary,
                        boldFont,
                        primaryBrush,
                        new RectangleF(
                            (float)
                            ContentPadding()
                                .Left,
                            top,
                            primaryWidth
                            + 1,
                            primaryHeight),
                        wrapFormat);
                }
                if (!actionRect.IsEmpty)
                {
                    g.DrawString(
                        action,
                        underlineFont,
                        actionBrush,
                        new RectangleF(
                            actionRect.X,
                            actionRect.Y,
                            actionRect.Width
                            + 1,
                            actionRect.Height),
                        wrapFormat);
                }
                // Secondary text starts below header and spacing, or at the top padding when there
                // is no header.
                if (headerHeight > 0)
                {
                    top +=
                        headerHeight
                        + spacing;
                }
                if (secondaryHeight > 0)
                {
                    g.DrawString(
                        secondary,
                        font,
                        secondaryBrush,
                        new RectangleF(
                            (float)
                            ContentPadding()
                                .Left,
                            top,
                            contentWidth,
                            secondaryHeight),
                        wrapFormat);
                }
            }
            Compose(result, body,
                width,
                height);
            return result;
        }

        /// <summary>
        /// Paints the shadow around the box, then the body clipped to a rounded outline, then the
        /// border along that same outline.
        /// </summary>
        private static void Compose(
            Bitmap target,
            Bitmap body,
            int width,
            int height)
        {
            using var g =
                Graphics
                    .FromImage(target);
            // Inset by half the pen width so the border stroke stays within the body's width and
            // height.
            using var outline =
                RoundedRectangle(
                    new(
                        BorderWidth() / 2.0f,
                        BorderWidth() / 2.0f,
                        width - BorderWidth(),
                        height - BorderWidth()),
                    CornerRadius());
            using var shadowBrush =
                new
                    SolidBrush(
                        Color
                            .FromArgb(
                                ShadowLayerAlpha(
                                    ShadowSize()),
                                0, 0, 0));
            using var bodyBrush =
                new
                    TextureBrush(
                        body,
                        System
                            .Drawing
                                .Drawing2D
                                    .WrapMode
                                        .Clamp);
            using var borderPen =
                new
                    Pen(
                        BorderColor,
                        BorderWidth());
            g.SmoothingMode =
                System
                    .Drawing
                        .Drawing2D
                            .SmoothingMode
                                .AntiAlias;
            // Shifting the origin by the margin lets shadow layers use negative coordinates while
            // still landing inside the padded bitmap.
            g.TranslateTransform(
                ShadowMargin(), ShadowMargin());
            // Excluding the outline keeps the shadow from darkening the translucent body.
            g.SetClip(
                outline,
                System
                    .Drawing
                        .Drawing2D
                            .CombineMode
                                .Exclude);
            // Layers from spread 36 down to 1 are each shifted down by ShadowOffsetY; pixels near
            // the box lie inside more layers, so the shadow is darkest there. The largest layer
            // reaches 36 + 4 = 40 below the box, which is why ShadowMargin is that sum.
            for (
                var
                    spread =
                        ShadowSize();
                spread >= 1;
                spread--)
            {
                using var
                    layer =
                        RoundedRectangle(
                            new(
                                (float)(-spread),
                                ShadowOffsetY()
                                - spread,
                                width
                                + (2 * spread),
                                height
                                + (2 * spread)),
                            CornerRadius()
                            + spread);
                g.FillPath(
                    shadowBrush,
                    layer);
            }
            g.ResetClip();
            // The texture brush maps the body bitmap one-to-one under the translated origin; Clamp
            // stops it tiling at the edges.
            g.FillPath(
                bodyBrush, outline);
            g.DrawPath(
                borderPen, outline);
        }

        /// <summary>
        /// Builds a closed path from four quarter arcs, clockwise from the top-left corner; the
        /// straight edges are the joins between arcs. Diameters larger than the rectangle's sides
        /// make the arcs overlap.
        /// </summary>
        private static
            System.Drawing.Drawing2D.GraphicsPath
                RoundedRectangle(
                    RectangleF rect,
                    float radius)
        {
            var diameter = radius * 2.0f;
            var path =
                new
                    System
                        .Drawing
                            .Drawing2D
                                .GraphicsPath();
            path.AddArc(rect.X, rect.Y, diameter,
                diameter,
                180f, 90f);
            path.AddArc(
                rect.Right - diameter, rect.Y,
                diameter, diameter,
                270f, 90f);
            path.AddArc(rect.Right - diameter,
                rect.Bottom - diameter,
                diameter, diameter, 0f,
                90f);
            path.AddArc(rect.X,
                rect.Bottom - diameter,
                diameter, diameter, 90f,
                90f);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Converts the bitmap to a GDI bitmap, selects it into a memory DC and passes it with
        /// ULW_ALPHA, per-pixel alpha and the fade opacity as constant alpha. Each call allocates
        /// and frees a GDI bitmap, once per fade step.
        /// </summary>
        private void UpdateSurface()
        {
            var screenDc =
                GetDC(IntPtr.Zero);
            var memoryDc = CreateCompatibleDC(screenDc);
            var bitmap =
                surface.GetHbitmap(
                    Color.FromArgb(0));
            var previous =
                SelectObject(memoryDc, bitmap);
            try
            {
                Size size =
                    surface.Size;
                var source =
                    Point.Empty;
                var location =
                    windowLocation;
                BlendFunction blend = new() {
                    BlendOp = 0x00,
                    SourceConstantAlpha =
                        (byte)currentAlpha,
                    AlphaFormat = 0x01 };
                UpdateLayeredWindow(
                    Handle, screenDc, ref location,
                    ref size, memoryDc, ref source,
                    0,
                    ref blend,
                    0x00000002);
            }
            finally
            {
                // The previous object is selected back before deleting the bitmap, since GDI does
                // not delete a bitmap still selected into a DC.
                SelectObject(memoryDc, previous);
                DeleteObject(bitmap);
                DeleteDC(memoryDc);
                ReleaseDC(
                    IntPtr.Zero, screenDc);
            }
        }

        /// <summary>
        /// Pack = 1 matches the four consecutive bytes of the Win32 BLENDFUNCTION; BlendFlags must
        /// stay zero.
        /// </summary>
        [StructLayout(
            LayoutKind.Sequential,
            Pack = 1)]
        internal struct BlendFunction
        {
            public byte BlendOp;
            public byte BlendFlags;
            public
                byte
                    SourceConstantAlpha;
            public
                byte
                    AlphaFormat;
        }
        [DllImport("gdi32.dll")]
        private static extern
            bool
                DeleteObject(
                    nint handle);

        [DllImport("gdi32.dll")]
        private static extern
            nint
                SelectObject(
                    nint dc,
                    nint handle);
    }

    /// <summary>
    /// Snapshot of one Show call's arguments, replayed by OnPendingTimerTick.
    /// </summary>
    private sealed class PendingShow
    {
        public
            Control
                Target;
        public
            Point
                Anchor;
        public
            MenuEntry
                Content;
        public
            Color?
                Tint;
    }
}
