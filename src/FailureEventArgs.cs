/*
 * Carries a failed document's source and the exception that caused it to event handlers, with an
 * optional status message that GetMessage prefers over the exception's own text.
 */
using System;

public sealed class FailureEventArgs : EventArgs
{
    private readonly EditorDocument _source;

    private readonly Exception _error;

    private readonly string _statusMessage = string.Empty;

    /// <summary>
    /// Leaves the status message at its empty default, so GetMessage falls back to the exception.
    /// </summary>
    public FailureEventArgs(EditorDocument source, Exception error)
    {
        _source = source;
        _error = error;
    }

    public FailureEventArgs(EditorDocument source, Exception error, string statusMessage)
    {
        _source = source;
        _statusMessage = statusMessage;
        _error = error;
    }

    public EditorDocument GetSource()
    {
        return _source;
    }

    public Exception GetError()
    {
        return _error;
    }

    private string StatusMessage()
    {
        return _statusMessage;
    }

    /// <summary>
    /// Falls back in order: status message, exception message, then fixed text when both are
    /// absent.
    /// </summary>
    public string GetMessage()
    {
        if (string.IsNullOrEmpty(StatusMessage()))
        {
            if (GetError() != null)
            {
                return GetError().Message;
            }
            return "Unknown error";
        }
        return StatusMessage();
    }
}
