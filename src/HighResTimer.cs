using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class HighResTimer
{
	protected ulong StartTicks;

	protected ulong StopTicks;

	protected ulong Frequency;

	public HighResTimer()
	{
		StopTicks = 0uL;
		StartTicks = 0uL;
		// A zero return means no performance counter; Frequency then must not be used as a
		// divisor.
		if (QueryPerformanceFrequency(out Frequency) == 0)
		{
			throw new Win32Exception();
		}
	}

	public ulong GetElapsedTicks()
	{
		return StopTicks - StartTicks;
	}

	public ulong ElapsedMicroseconds()
	{
		ulong num = StopTicks - StartTicks;
		// Below this bound (about 2^64 / 10^6) multiplying first cannot overflow and keeps
		// sub-tick precision; larger counts divide first, losing the remainder, to stay in range.
		if (num < 18446744073709uL)
		{
			return num * 1000000uL / Frequency;
		}
		return num / Frequency * 1000000uL;
	}

	public TimeSpan ElapsedTime()
	{
		var num = 10uL * ElapsedMicroseconds();
		// A set top bit would turn negative as a long, so such spans saturate to TimeSpan.MaxValue
		// instead.
		if ((num & 0x8000000000000000uL) == 0)
		{
			return new TimeSpan(unchecked((long)num));
		}
		return TimeSpan.MaxValue;
	}

	public ulong GetFrequency()
	{
		return Frequency;
	}

	public override string ToString()
	{
		// Takes a new stop sample, so each call reports time up to now, rounded to 0.1 ms.
		Sample();
		return Math.Round(ElapsedMicroseconds() / 1000.0, 1).ToString() + StringLookup.GetString(-766295448);
	}

	public void Start()
	{
		// Yields the rest of the time slice before reading the counter, so the start sample is
		// less likely to be cut off by a thread switch.
		Thread.Sleep(0);
		QueryPerformanceCounter(out StartTicks);
	}

	public ulong Sample()
	{
		QueryPerformanceCounter(out StopTicks);
		return GetElapsedTicks();
	}

	[DllImport("kernel32.dll", EntryPoint = "QueryPerformanceFrequency", SetLastError = true)]
	protected static extern int QueryPerformanceFrequency(out ulong value);

	[DllImport("kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
	protected static extern int QueryPerformanceCounter(out ulong value);
}
