/*
 * A list box that double-buffers its painting, skips background erasing, scrolls a fixed number of
 * rows per wheel notch by moving the top visible row directly, and calls registered focus-lost
 * handlers when the window loses focus. Handlers are added and removed with compare-and-swap loops
 * on one delegate field, which WndProc reads when the focus-loss message arrives.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

public sealed class FlickerFreeListBox : ListBox
{
    private EventHandler FocusLostEvent;
    /// <summary>
    /// Win32 list box and window message codes used by SendMessage and WndProc below.
    /// </summary>
    private const int LB_GETTOPINDEX = 0x018E;
    private const int LB_SETTOPINDEX = 0x0197;
    private const int WM_ERASEBKGND = 0x0014;
    private const int WM_MEASUREITEM = 0x002C;
    private const int WM_KILLFOCUS = 0x0008;

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public FlickerFreeListBox()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        UpdateStyles();
        // Keeps the control at its set height instead of snapping to whole rows.
        IntegralHeight = false;
    }

    /// <summary>
    ///     Adds a handler that is called when the list box loses focus
    /// </summary>
    public void AddFocusLostHandler(EventHandler e)
    {
        EventHandler oldHandler;
        EventHandler newHandler;
        do
        {
            oldHandler = FocusLostEvent;
            newHandler = (EventHandler)Delegate.Combine(oldHandler, e);
        } while (Interlocked.CompareExchange(ref FocusLostEvent, newHandler, oldHandler) != oldHandler);
    }

    /// <summary>
    ///     Removes a handler that is called when the list box loses focus
    /// </summary>
    public void RemoveFocusLostHandler(EventHandler e)
    {
        {
            EventHandler oldHandler;
            EventHandler newHandler;
            do
            {
                oldHandler = FocusLostEvent;
                newHandler = (EventHandler)Delegate.Remove(oldHandler, e);
            } while (Interlocked.CompareExchange(ref FocusLostEvent, newHandler, oldHandler) != oldHandler);
        }
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        // Example: three lines per notch, wheel up (Delta > 0), top row 10 gives a new top of 7.
        // The result is clamped to 0..Count-1, and an empty list ends at 0.
        var lines = SystemInformation.MouseWheelScrollLines;
        if (lines <= 0)
        {
            lines = 3;
        }
        var scroll = Math.Max(1, lines);
        var direction = e.Delta > 0 ? -1 : 1;
        var top = (int)SendMessage(Handle, LB_GETTOPINDEX, IntPtr.Zero, IntPtr.Zero);
        var next = Math.Max(0, Math.Min(Items.Count - 1, top + (direction * scroll)));
        SendMessage(Handle, LB_SETTOPINDEX, (IntPtr)next, IntPtr.Zero);
        // Mark the wheel event as handled
        var handled = e as HandledMouseEventArgs;
        // Marking the event handled keeps the default wheel scrolling from being applied on top of
        // the manual one.
        if (handled != null)
        {
            handled.Handled = true;
        }
    }

    protected override void WndProc(ref Message e)
    {
        switch (e.Msg)
        {
            // ignore item measuring
            case WM_MEASUREITEM:
                break;
            // skip erasing the background to avoid flicker
            case WM_ERASEBKGND:
                // A nonzero result tells Windows the background was erased, so it is never cleared
                // before painting.
                e.Result = (IntPtr)1;
                break;
            default:
                if (e.Msg == WM_KILLFOCUS)
                {
                    // Handlers run before base processing of the focus loss.
                    if (FocusLostEvent != null)
                        FocusLostEvent(this, EventArgs.Empty);
                }
                base.WndProc(ref e);
                break;
        }
    }
}
