using System;
using System.Threading;
using System.Windows.Forms;
using FenleLin.Controls;

public sealed partial class SettingsForm2 : Form
{
	/// <summary>
	/// Static log hub for the settings form. Messages are raised as typed StatusMessage values and
	/// delivered to every registered handler on the thread that owns OwnerForm.
	/// </summary>
	public static class EcuLog
	{
		/// <summary>
		/// When set and called from another thread, messages are marshalled to this form's thread.
		/// While it is null, handlers run on the caller's thread.
		/// </summary>
		public static Form OwnerForm;

		private static CommandCallback messageHandler;

		private static MessageType currentType = MessageType.Debug;

		/// <summary>
		/// Adds an event that handles message outputs.
		/// </summary>
		public static void AddMessageHandler(CommandCallback handler)
		{
			// Lock-free add. A new combined delegate is built and swapped in only if no other
			// thread changed the field meanwhile; on a lost race the loop retries with the newer
			// value.
			CommandCallback current = messageHandler;
			CommandCallback previous;
			do
			{
				previous = current;
				CommandCallback combined = (CommandCallback)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref messageHandler, combined, previous);
			}
			while (current != previous);
		}

		/// <summary>
		/// Removes an event that handles message outputs.
		/// </summary>
		public static void RemoveMessageHandler(CommandCallback handler)
		{
			// Lock-free remove, mirroring AddMessageHandler. Removing a handler that is not
			// registered leaves the list unchanged, and removing the last one leaves the field
			// null.
			CommandCallback current = messageHandler;
			CommandCallback previous;
			do
			{
				previous = current;
				CommandCallback remaining = (CommandCallback)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange(ref messageHandler, remaining, previous);
			}
			while (current != previous);
		}

		public static void Publish(StatusMessage message)
		{
			Dispatch(message);
		}

		/// <summary>
		/// Outputs an Error Message
		/// </summary>
		/// <param name="message">The message to be output</param>
		public static void LogError(string message)
		{
			Publish(new StatusMessage(message, MessageType.Error));
		}

		/// <summary>
		/// Outputs a Warning Message.
		/// </summary>
		/// <param name="message">The message to be output</param>
		public static void LogWarning(string message)
		{
			Publish(new StatusMessage(message, MessageType.Warning));
		}

		/// <summary>
		/// Outputs an Information Message
		/// </summary>
		/// <param name="message">The message to be output</param>
		public static void LogInformation(string message)
		{
			Publish(new StatusMessage(message, MessageType.Information));
		}

		/// <summary>
		/// Outputs a Success Message
		/// </summary>
		/// <param name="message">The message to be output</param>
		public static void LogSuccess(string message)
		{
			Publish(new StatusMessage(message, MessageType.Success));
		}

		/// <summary>
		/// Outputs a debug message.
		/// </summary>
		/// <param name="message">The message to be output</param>
		public static void LogDebug(string message)
		{
			Publish(new StatusMessage(message, MessageType.Debug));
		}

		/// <summary>
		/// Outputs an MTune error
		/// </summary>
		/// <param name="message">The message to be output</param>
		public static void LogMTuneError(string message)
		{
			Publish(new StatusMessage(message, MessageType.MTuneError));
		}

		/// <summary>
		/// Maps a control character code to a message type. Codes 0 and 7 to 10 fall to the default
		/// and log as Debug, the same as code 1.
		/// </summary>
		private static MessageType ToMessageType(int number)
		{
			switch (number)
			{
				default:
					return MessageType.Debug;
				case 1:
					return MessageType.Debug;
				case 2:
					return MessageType.ScriptError;
				case 3:
					return MessageType.Script1;
				case 4:
					return MessageType.Script2;
				case 5:
					return MessageType.Script3;
				case 6:
					return MessageType.Script4;
			}
		}

		/// <summary>
		/// Splits a stream into runs of text. Any character at or below newline switches the type
		/// used for the following text, so the type persists until the next control character, even
		/// across calls, because it is kept in a static field.
		/// </summary>
		public static void LogMultiline(string message)
		{
			int i = 0;
			while (i < message.Length)
			{
				char control = message[i];
				// Control characters are consumed and never printed. A newline also lands here, so
				// it both ends a run and resets the type to Debug.
				if (control <= '\n')
				{
					currentType = ToMessageType(control);
					i++;
					continue;
				}
				int textStart = i;
				// A run stops at the next control character, so each published message carries
				// exactly one type.
				while (i < message.Length && message[i] > '\n')
				{
					i++;
				}
				string text = message.Substring(textStart, i - textStart);
				text = text.Replace(StringLookup.GetString(-766035397), StringLookup.GetString(-766035404)).Replace(StringLookup.GetString(-766035404), StringLookup.GetString(-766035397));
				// The run can no longer hold a newline, so this trim mainly strips a trailing
				// carriage return.
				text = text.TrimEnd('\r', '\n');
				// Runs that are empty after trimming, such as two control characters in a row,
				// produce no message.
				if (!string.IsNullOrEmpty(text))
				{
					Publish(new StatusMessage(text, currentType));
				}
			}
		}

		private static void Dispatch(StatusMessage message)
		{
			// BeginInvoke queues the call and returns at once, so a log call from a worker thread
			// never waits for the UI thread. The re-entered Dispatch then runs on the owner thread
			// with InvokeRequired false.
			if (OwnerForm != null && OwnerForm.InvokeRequired)
			{
				OwnerForm.BeginInvoke(new CommandCallback(Dispatch), new object[1] { message });
				return;
			}
			// The field is read once here, so a handler removed concurrently may still receive
			// this one message.
			messageHandler?.Invoke(message);
		}
	}
}
