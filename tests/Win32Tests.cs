using System;
using System.Threading;
using CaltaVex;
using Xunit;

// The program's own timer over kernel32's performance counter, which stubs/Win32 stands in for under Mono.
public class Win32Tests
{
    // As main.Main times its realtime frames (rtDataTimer).
    [Fact]
    public void HighResTimerMeasuresASleep()
    {
        object timer = Activator.CreateInstance(typeof(AutoFormGenerator).Assembly.GetType("HighResTimer"), true);
        timer.GetType().GetMethod("Start").Invoke(timer, null);
        Thread.Sleep(50);
        timer.GetType().GetMethod("Sample").Invoke(timer, null);
        TimeSpan elapsed = (TimeSpan)timer.GetType().GetMethod("ElapsedTime").Invoke(timer, null);
        Assert.InRange(elapsed.TotalMilliseconds, 45, 2000);
    }
}
