/*
 * Checks each mouse-button press and release message passed to PreFilterMessage and, while a
 * target control is visible, reports clicks that land outside that control's client area to a
 * callback. The callback gets the current time and whether the click also fell inside a linked
 * combo box. The filter returns false for every message, so it never consumes one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class OutsideClickFilter : IMessageFilter
{
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_LBUTTONUP   = 0x0202;
    private const int WM_RBUTTONDOWN = 0x0204;
    private const int WM_RBUTTONUP   = 0x0205;
    private const int WM_MBUTTONDOWN = 0x0207;
    private const int WM_MBUTTONUP   = 0x0208;

    /// <summary>
    /// Its screen-space client rectangle defines "inside"; while it is hidden, no callback fires.
    /// </summary>
    private readonly Control invalidationTargetControl;
    /// <summary>
    /// Its bounds only set the callback's bool flag; a click inside it still triggers the callback
    /// when it is outside the target control.
    /// </summary>
    private readonly FenleLin.ECUGuiCtrl.LinkedComboBox checkAgainstChild;
    private readonly Action<DateTime, bool> reactionDelegate;

    public OutsideClickFilter(Control control, FenleLin.ECUGuiCtrl.LinkedComboBox child, Action<DateTime, bool> action)
    {
        invalidationTargetControl = control;
        checkAgainstChild         = child;
        reactionDelegate          = action;
    }

    public bool PreFilterMessage(ref Message m)
    {
        // Handle mouse button press messages
        if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_MBUTTONDOWN)
        {
            if (!invalidationTargetControl.Visible) { return false; }

            // Get current mouse position in screen coordinates
            Point mousePos = Cursor.Position;
            // Both rectangles are converted to screen coordinates so they can be compared with
            // Cursor.Position, which is also in screen coordinates; the message's own coordinates
            // would be relative to whichever window received it.
            Rectangle invalidationControlBounds = invalidationTargetControl.RectangleToScreen(invalidationTargetControl.ClientRectangle);
            Rectangle checkAgainstControlBounds = checkAgainstChild            .RectangleToScreen(checkAgainstChild            .ClientRectangle);
            if (!invalidationControlBounds.Contains(mousePos))
            {
                reactionDelegate?.Invoke(DateTime.Now, checkAgainstControlBounds.Contains(mousePos));
            }
        }

        // Handle mouse button release messages
        if ((m.Msg == WM_MBUTTONUP) || (m.Msg == WM_RBUTTONUP) || (m.Msg == WM_LBUTTONUP))
        {
            if (!invalidationTargetControl.Visible) { return false; }

            // Get current mouse position in screen coordinates
            Point mousePos = Cursor.Position;
            Rectangle invalidationControlBounds = invalidationTargetControl.RectangleToScreen(invalidationTargetControl.ClientRectangle);
            Rectangle checkAgainstControlBounds = checkAgainstChild            .RectangleToScreen(checkAgainstChild            .ClientRectangle);
            if (!invalidationControlBounds.Contains(mousePos))
            {
                reactionDelegate?.Invoke(DateTime.Now, checkAgainstControlBounds.Contains(mousePos));
            }
        }

        return false; // allow the message to be processed normally
    }


} // End of class OutsideClickFilter
