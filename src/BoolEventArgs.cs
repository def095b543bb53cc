/*
 * Event data that holds one boolean, set at construction and read through GetFlag.
 */
using System;

public sealed class BoolEventArgs : EventArgs
{
	private readonly bool DeviceConnected;

	public BoolEventArgs(bool state)
	{
		DeviceConnected = state;
	}

	public bool GetFlag()
	{
		return DeviceConnected;
	}
}
