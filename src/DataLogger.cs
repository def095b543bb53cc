/*
 * Keeps a growing list of snapshots of realtime ECU values and tells listeners when it changes.
 * AddSnapshot copies each item's display value into a new array and raises DataChanged, while
 * Reset empties the list and then raises Cleared and DataChanged. Both handler lists are updated
 * with lock-free compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FenleLin.ECUCom;

public sealed class DataLogger
{
	private EventHandler dataChanged;

	public double LatestValue;

	private EventHandler cleared;

	/// <summary>
	/// One array per snapshot, indexed by item index.
	/// </summary>
	private List<double[]> samples = new List<double[]>();

	public void AddDataChanged(EventHandler handler)
	{
		EventHandler current = dataChanged;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			// Stores the new delegate only if no other thread changed the field since it was read;
			// otherwise it retries with the newer value.
			current = Interlocked.CompareExchange(ref dataChanged, updated, expected);
		}
		while (current != expected);
	}

	public void RemoveDataChanged(EventHandler handler)
	{
		EventHandler current = dataChanged;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref dataChanged, updated, expected);
		}
		while (current != expected);
	}

	public void RaiseDataChanged()
	{
		// Reading into a local first keeps a concurrent removal from nulling the field between the
		// check and the call.
		EventHandler eventHandler = dataChanged;
		if (eventHandler != null)
		{
			eventHandler.Invoke(this, EventArgs.Empty);
		}
	}

	public void AddCleared(EventHandler handler)
	{
		EventHandler current = cleared;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref cleared, updated, expected);
		}
		while (current != expected);
	}

	public void RemoveCleared(EventHandler handler)
	{
		EventHandler current = cleared;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref cleared, updated, expected);
		}
		while (current != expected);
	}

	public void RaiseCleared()
	{
		EventHandler eventHandler = cleared;
		if (eventHandler != null)
		{
			eventHandler.Invoke(this, EventArgs.Empty);
		}
	}

	public double GetSample(int sampleIndex, int itemIndex)
	{
		// Indices past the end yield 0.0 rather than throwing, e.g. asking for sample 5 when three
		// are stored.
		if (samples.Count <= sampleIndex)
		{
			return 0.0;
		}
		if (samples[sampleIndex].Length <= itemIndex)
		{
			return 0.0;
		}
		return samples[sampleIndex][itemIndex];
	}

	/// <summary>
	/// Raises Cleared, then DataChanged, after emptying the list.
	/// </summary>
	public void Reset()
	{
		samples.Clear();
		RaiseCleared();
		RaiseDataChanged();
	}

	public int GetSampleCount()
	{
		return samples.Count;
	}

	internal void AddSnapshot(ECURealtimeDataHandler handler)
	{
		List<int> allItemsIndexList = handler.GetAllItemsIndexList();
		// Sized to highestIndex + 1 so every item index fits; slots for unlisted indices stay 0.0.
		double[] snapshot = new double[handler.highestIndex + 1];
		foreach (int index in allItemsIndexList)
		{
			snapshot[index] = handler[index].GetDisplayValue();
		}
		samples.Add(snapshot);
		RaiseDataChanged();
	}
}
