/*
 * An exception that carries two integer codes alongside its message, fixed at construction and
 * exposed as public fields.
 */
using System;

internal sealed class ErrorCodeException : Exception
{
    public int PrimaryCode;
    public int SecondaryCode;

    public ErrorCodeException(string message, int primaryCode, int secondaryCode)
        : base(message)
    {
        this.PrimaryCode = primaryCode;
        this.SecondaryCode = secondaryCode;
    }
}
