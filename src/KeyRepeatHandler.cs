/*
 * Turns a held key into repeated callbacks. The first KeyDown for a key starts a thread-pool timer
 * that raises the registered handlers with that press's event args. KeyUp or loss of focus
 * disposes the timer. Because the ticks come from timer threads, handlers run off the UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Threading.Timer;

public sealed class KeyRepeatHandler
{
    private EventHandler<KeyEventArgs> KeyHandler;

    // Used to check which keys are currently pressed, and keep auto repeat capability
    private readonly ConcurrentDictionary<Keys, Timer> _pressed = new ConcurrentDictionary<Keys, Timer>();

    public KeyRepeatHandler(Control control)
    {
        control.KeyDown += (s, e) =>
        {
            if (IsActionKey(e.KeyCode))
            {
                e.Handled = true;
                return;
            }

            // First press will add the timer, after that the timer will handle pressing the keys
            if (!_pressed.ContainsKey(e.KeyCode))
            {
                _pressed.TryAdd(e.KeyCode, CreateTimer(e));
            }

            e.Handled = true;
        };

        control.KeyUp += (s, e) =>
        {
            ClearTimer(e.KeyCode);
            e.Handled = true;
        };

        control.LostFocus += (s, e) =>
        {
            // Enumerating a ConcurrentDictionary while removing from it is permitted.
            foreach (var key in _pressed.Keys)
            {
                ClearTimer(key);
            }
        };
        control.PreviewKeyDown += (s, e) =>
        {
            var key = e.KeyCode;
            if (key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || key == Keys.Q ||
                key == Keys.W)
            {
                // Arrow keys, Q and W are marked as input keys so they reach KeyDown instead of
                // being used for dialog navigation.
                e.IsInputKey = true;
            }
        };
    }

    #region public methods

    public void AddKeyHeldHandler(EventHandler<KeyEventArgs> @event)
    {
        EventHandler<KeyEventArgs> oldHandler;
        EventHandler<KeyEventArgs> newHandler;
        do
        {
            oldHandler = KeyHandler;
            newHandler = (EventHandler<KeyEventArgs>)Delegate.Combine(oldHandler, @event);
        } while (Interlocked.CompareExchange(ref KeyHandler, newHandler, oldHandler) != oldHandler);
    }

    public void RemoveKeyHeldHandler(EventHandler<KeyEventArgs> @event)
    {
        EventHandler<KeyEventArgs> oldHandler;
        EventHandler<KeyEventArgs> newHandler;
        do
        {
            oldHandler = KeyHandler;
            newHandler = (EventHandler<KeyEventArgs>)Delegate.Remove(oldHandler, @event);
        } while (Interlocked.CompareExchange(ref KeyHandler, newHandler, oldHandler) != oldHandler);
    }

    #endregion

    #region private methods

    private void ClearTimer(Keys key)
    {
        // TryRemove fails when no timer exists for the key, for example when KeyUp arrives for a
        // key pressed before the control had focus.
        if (!_pressed.TryRemove(key, out var timer))
        {
            return;
        }

        timer.Dispose();
    }

    private void RaiseKeyHandler(KeyEventArgs e)
    {
        KeyHandler?.Invoke(this, e);
    }

    private Timer CreateTimer(KeyEventArgs e)
    {
        // A key held for 500 ms ticks at 40, 190, 340 and 490 ms, so handlers run four times.
        return new Timer(Callback, e, 40, 150); // Initial delay = 40ms, repeat delay = 150ms
    }

    private bool IsActionKey(Keys key)
    {
        return false;
    }

    private void Callback(object state)
    {
        // Each tick passes the same KeyEventArgs instance that was captured on the first press.
        RaiseKeyHandler((KeyEventArgs)state);
    }

    #endregion
}
