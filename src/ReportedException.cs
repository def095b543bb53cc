/*
 * Exception type whose constructor prints the given message to the console.
 */
using System;

internal sealed class ReportedException : Exception
{
    public ReportedException(string message)
    {
        Console.WriteLine(message);
    }
}
