using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calvato.Collections;

namespace FenleLin.Controls
{
    /// <summary>Type of a status message; the message log shows only the types it has enabled.</summary>
    public enum MessageType
    {
        Debug,
        Information,
        Success,
        Warning,
        Error,
        MTuneError,
        ScriptError,
        Script1,
        Script2,
        Script3,
        Script4,
    }

    /// <summary>
    /// Lists the status messages of a source list, one line each with its time, keeping only the
    /// enabled message types. SyncFromSource re-reads the source; call it on the UI thread.
    /// </summary>
    public sealed class MessageLogControl : ListBox
    {
        private readonly HashSet<MessageType> enabledTypes = new HashSet<MessageType>((MessageType[])Enum.GetValues(typeof(MessageType)));
        private ListWithEvents<StatusMessage> source;

        public MessageLogControl()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            IntegralHeight = false;
            HorizontalScrollbar = true;
            BorderStyle = BorderStyle.None;
            BackgroundColor = SystemColors.Window;
            SelectionColor = SystemColors.Highlight;
        }

        /// <summary>Colour behind the message lines.</summary>
        public Color BackgroundColor { get; set; }

        /// <summary>Colour behind the selected line.</summary>
        public Color SelectionColor { get; set; }

        public void SetSource(ListWithEvents<StatusMessage> messages)
        {
            source = messages;
            SyncFromSource();
        }

        public void EnableType(MessageType type)
        {
            if (enabledTypes.Add(type)) SyncFromSource();
        }

        public void DisableType(MessageType type)
        {
            if (enabledTypes.Remove(type)) SyncFromSource();
        }

        public void DisableAllTypes()
        {
            enabledTypes.Clear();
            SyncFromSource();
        }

        public bool IsTypeEnabled(MessageType type)
        {
            return enabledTypes.Contains(type);
        }

        /// <summary>Rebuilds the lines from the source list and scrolls to the newest one.</summary>
        public void SyncFromSource()
        {
            List<StatusMessage> messages = new List<StatusMessage>();
            if (source != null)
            {
                lock (source.SyncRoot)
                {
                    foreach (StatusMessage message in source)
                    {
                        if (message != null && enabledTypes.Contains(message.GetMessageType())) messages.Add(message);
                    }
                }
            }

            BeginUpdate();
            try
            {
                Items.Clear();
                foreach (StatusMessage message in messages) Items.Add(FormatMessage(message));
            }
            finally
            {
                EndUpdate();
            }
            if (Items.Count > 0) TopIndex = Items.Count - 1;
        }

        private static string FormatMessage(StatusMessage message)
        {
            return message.GetTimestamp().ToString("HH:mm:ss") + "  " + message.GetText();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            bool selected = (e.State & DrawItemState.Selected) != 0;
            using (SolidBrush back = new SolidBrush(selected ? SelectionColor : BackgroundColor))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, (string)Items[e.Index], Font, e.Bounds, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }
    }
}
