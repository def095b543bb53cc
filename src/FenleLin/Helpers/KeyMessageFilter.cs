/*
 * Records whether each key is down or up by watching WM_KEYDOWN and WM_KEYUP in the application's
 * message loop, storing the state in a static table that IsKeyPressed reads. The table only
 * changes while an instance is registered as a message filter.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FenleLin.Helpers
{
    public class KeyMessageFilter : IMessageFilter
    {
        private const Int32 WM_KEYDOWN = 0x0100;
        private const Int32 WM_KEYUP = 0x0101;

        private static Dictionary<Keys, bool> m_keyTable = new Dictionary<Keys, bool>();

        /// <summary>
        /// Reflects only the most recent key message. Pressing A, then B, then releasing A reports
        /// false while B is still held.
        /// </summary>
        private static bool m_keyPressed = false;

        public static Dictionary<Keys, bool> KeyTable { get { return m_keyTable; } set { m_keyTable = value; } }

        public static bool IsKeyPressed()
        {
            return m_keyPressed;
        }

        public static bool IsKeyPressed(Keys k)
        {
            bool v;

            // See if there is a key press recorded
            if (KeyTable.TryGetValue(k, out v))
            {
                return v;
            }

            // Key press not found (never pressed)
            return false;
        }

        /// <summary>
        /// This looks at every single message!  Be careful!
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN)
            {
                // WParam holds the virtual key code. Ctrl on its own arrives as Keys.ControlKey,
                // the value HelpHandler queries.
                KeyTable[(Keys)(int)m.WParam] = true;
                KeyMessageFilter.m_keyPressed = true;
            }
            if (m.Msg == WM_KEYUP)
            {
                KeyTable[(Keys)(int)m.WParam] = false;
                KeyMessageFilter.m_keyPressed = false;
            }

            // Returning false lets every message continue to its normal handler.
            return false;
        }
    }
}
