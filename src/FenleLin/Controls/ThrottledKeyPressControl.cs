/*
 * Turns a held key on a WinForms control into a repeating KeyHold event. KeyDown starts one
 * System.Threading.Timer per key code, which first fires after 40 ms and then every 150 ms. KeyUp
 * for that key, or the control losing focus, removes and disposes the timer. Modifier keys are
 * marked handled but never get a timer. KeyHold is raised from the timer's thread-pool thread, so
 * handlers that touch the UI must marshal back to it.
 */
using System.Collections.Concurrent;
using System.Windows.Forms;

namespace FenleLin.Controls
{
    public class ThrottledKeyPressControl
    {
        private const int KEYDOWN_INTERVAL_MS = 150;
        private readonly ConcurrentDictionary<Keys, System.Threading.Timer> _keyTimers = new ConcurrentDictionary<Keys, System.Threading.Timer>();

        public ThrottledKeyPressControl(Control control)
        {
            control.KeyDown += ControlOnKeyDown;
            control.KeyUp += ControlOnKeyUp;
            control.LostFocus += ControlOnLostFocus;
            control.PreviewKeyDown += ControlOnPreviewKeyDown;
        }

        private void ControlOnPreviewKeyDown(object sender, PreviewKeyDownEventArgs previewKeyDownEventArgs)
        {
            switch (previewKeyDownEventArgs.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Q:
                case Keys.W:
                    {
                        // Without this, the arrow keys are taken for focus navigation and never
                        // reach KeyDown, so they could not repeat.
                        previewKeyDownEventArgs.IsInputKey = true;
                        break;
                    }
            }
        }

        private void ControlOnLostFocus(object sender, System.EventArgs eventArgs)
        {
            // A ConcurrentDictionary can be enumerated while DisposeTimer removes entries from it.
            foreach (var key in _keyTimers.Keys)
            {
                DisposeTimer(key);
            }
        }

        private void DisposeTimer(Keys key)
        {
            System.Threading.Timer keyTimer;
            if (_keyTimers.TryRemove(key, out keyTimer))
            {
                keyTimer.Dispose();
            }
        }

        public event System.EventHandler<KeyEventArgs> KeyHold;

        private void OnKeyHold(KeyEventArgs e)
        {
            // Copying the delegate first keeps a handler that unsubscribes between the null check
            // and the call from causing a null call.
            System.EventHandler<KeyEventArgs> handler = KeyHold;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ControlOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            DisposeTimer(keyEventArgs.KeyCode);
            keyEventArgs.Handled = true;
        }

        private System.Threading.Timer TimerFactory(KeyEventArgs keyEventArgs)
        {
            // Every tick passes the same KeyEventArgs from the first KeyDown.
            return new System.Threading.Timer(x =>
            {
                OnKeyHold((KeyEventArgs)x);
            },
                keyEventArgs,
                40,
                KEYDOWN_INTERVAL_MS);
        }

        private void ControlOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (IsModifierKey(keyEventArgs.KeyCode))
            {
                keyEventArgs.Handled = true;
            }
            else
            {
                // The OS keeps sending KeyDown while a key is held, and this check leaves the
                // running timer in place instead of starting another.
                if (!_keyTimers.ContainsKey(keyEventArgs.KeyCode))
                {
                    _keyTimers.TryAdd(keyEventArgs.KeyCode, TimerFactory(keyEventArgs));
                }

                keyEventArgs.Handled = true;
            }
        }

        private bool IsModifierKey(Keys key)
        {
            switch (key)
            {
                case Keys.Shift:
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.Control:
                case Keys.ControlKey:
                case Keys.LControlKey:
                case Keys.RControlKey:
                    return true;
            }

            return false;
        }
    }
}
