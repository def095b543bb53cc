/*
 * Tracks which cells of the ECU's dynamic memory area are taken and places dynamic tables, user
 * scripts and mini scripts inside it. One bool array serves as a scratch map: BuildMemoryMap or
 * CheckAndCorrectMemPlacment clears it and marks occupied areas, TryFindFreeSpot finds a first-fit
 * gap, and MarkMemoryAsUsedInTempBuffer reserves that gap so the next search skips it. Area size
 * depends on SettingsHandler.isGEN2, user scripts only count on GEN2, and the map builders skip
 * settings of Generation 2 or more on older hardware. The map has to be built before
 * TryFindFreeSpot or CheckIfMemAreaIsFree runs, since both read the array directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleLin.ECUCom;

public class DynamicECUMemoryHandler
{
	public ECUSettingsHandler SettingsHandler;

	/// <summary>
	/// One flag per cell, with addresses used directly as indexes from 0; true means some setting
	/// occupies the cell. Null until CreateEmptyMemoryArea runs.
	/// </summary>
	private bool[] dynamicMemoryMap;

	public int TotalDynamicMemorySize => GetTotalDynamicMemorySize(SettingsHandler.isGEN2);

	public int DynamicMemoryStartAddr => GetDynamicMemoryStartAddr(SettingsHandler.isGEN2);

	public DynamicECUMemoryHandler(ECUSettingsHandler settingsHandler)
	{
		SettingsHandler = settingsHandler;
	}

	public static int GetTotalDynamicMemorySize(bool isGEN2)
	{
		if (isGEN2)
		{
			return 250000;
		}

		return 30000;
	}

	public static int GetDynamicMemoryStartAddr(bool isGEN2)
	{
		if (isGEN2)
		{
			return 65536;
		}

		return 17373;
	}

	/// <summary>
	/// Two units per X, Y and Z cell, plus a per-Z-cell term of four on GEN2 and two otherwise,
	/// plus 5. For example, x=10, y=8, z=2 gives 20+16+4+8+5 = 53 on GEN2 and 49 otherwise.
	/// </summary>
	public int GetAxisDefMemSize(int xSize, int ySize, int zSize)
	{
		if (SettingsHandler.isGEN2)
		{
			return xSize * 2 + ySize * 2 + zSize * 2 + zSize * 4 + 5;
		}

		return xSize * 2 + ySize * 2 + zSize * 2 + zSize * 2 + 5;
	}

	/// <summary>
	/// Lists occupied areas with labels for display, using the same selection rules as
	/// BuildMemoryMap but leaving dynamicMemoryMap untouched; script blocks of length 0 get no
	/// entry.
	/// </summary>
	public List<MemoryMapEntry> GetMemoryMapForDisplay()
	{
		HighResTimer timer = new HighResTimer();
		timer.Start();
		List<MemoryMapEntry> result = new List<MemoryMapEntry>();
		foreach (ECUSetting setting in SettingsHandler.SettingsList)
		{
			if (setting.Generation >= 2 && !SettingsHandler.isGEN2)
			{
				continue;
			}
			if (setting.VariableType == ECUSetting.SettingType.DynamicTable)
			{
				if (!setting.DynamicTable.IsNotLoaded())
				{
					MemoryMapEntry item = new MemoryMapEntry();
					// One entry for the axis definition block, then one per table page, each named
					// with its page index appended.
					item.Start = setting.DynamicTable.AxisPageMemAddr;
					item.Size = setting.DynamicTable.AxisDefSizeInECUMemory;
					item.Name = setting.Name + StringLookup.GetString(-766085823);
					result.Add(item);
					for (int i = 0; i < setting.DynamicTable.TablePages.Count; i++)
					{
						MemoryMapEntry axisItem = new MemoryMapEntry();
						axisItem.Start = setting.DynamicTable.TablePages[i].DynamicMemoryAddress;
						axisItem.Size = setting.DynamicTable.TablePages[i].SizeInECUMemory;
						axisItem.Name = setting.Name + StringLookup.GetString(-766085795) + i;
						result.Add(axisItem);
					}
				}
			}
			else if (setting.VariableType == ECUSetting.SettingType.UserScript)
			{
				if (!SettingsHandler.isGEN2)
				{
					continue;
				}
				if (setting.UserScript.DataLength() != 0)
				{
					MemoryMapEntry dataEntry = new MemoryMapEntry();
					dataEntry.Start = setting.UserScript.DataAddress();
					dataEntry.Size = setting.UserScript.DataLength();
					dataEntry.Name = setting.Name + StringLookup.GetString(-766085782);
					result.Add(dataEntry);
				}
				if (setting.UserScript.ScriptLength() != 0)
				{
					MemoryMapEntry scriptEntry = new MemoryMapEntry();
					scriptEntry.Start = setting.UserScript.ScriptAddress();
					scriptEntry.Size = setting.UserScript.ScriptLength();
					scriptEntry.Name = setting.Name + StringLookup.GetString(-766085775);
					result.Add(scriptEntry);
				}
			}
			else if (setting.VariableType == ECUSetting.SettingType.MiniScript)
			{
				if (setting.MiniScript.GetPrimaryLength() != 0)
				{
					MemoryMapEntry primaryEntry = new MemoryMapEntry();
					primaryEntry.Start = setting.MiniScript.GetPrimaryOffset();
					primaryEntry.Size = setting.MiniScript.GetPrimaryLength();
					primaryEntry.Name = setting.Name + StringLookup.GetString(-766085782);
					result.Add(primaryEntry);
				}
				if (setting.MiniScript.GetSecondaryLength() != 0)
				{
					MemoryMapEntry secondaryEntry = new MemoryMapEntry();
					secondaryEntry.Start = setting.MiniScript.GetSecondaryOffset();
					secondaryEntry.Size = setting.MiniScript.GetSecondaryLength();
					secondaryEntry.Name = setting.Name + StringLookup.GetString(-766085775);
					result.Add(secondaryEntry);
				}
			}
		}
		timer.Sample();
		return result;
	}

	/// <summary>
	/// Returns the used fraction of the area, e.g. 7500 marked cells of 30000 gives 0.25; the map
	/// is rebuilt as a side effect.
	/// </summary>
	public double GetMemoryUsage()
	{
		return BuildMemoryMap(null);
	}

	public void CreateEmptyMemoryArea()
	{
		// Reallocates only when the size differs, which follows a change of isGEN2; otherwise the
		// existing array is cleared in place.
		if (dynamicMemoryMap == null || dynamicMemoryMap.Length != TotalDynamicMemorySize)
		{
			dynamicMemoryMap = new bool[TotalDynamicMemorySize];
		}
		else
		{
			System.Array.Clear(dynamicMemoryMap, 0, dynamicMemoryMap.Length);
		}
	}

	/// <summary>
	/// Marks the part of [addr, addr+length) that lies inside the area and returns how many cells
	/// that was. For example, addr 249990 and length 20 on GEN2 give end 250000 and return 10; an
	/// area wholly outside, or a length of 0 or less, returns 0.
	/// </summary>
	private int FillMemArea(int addr, int length)
	{
		int end = System.Math.Min(addr + length, TotalDynamicMemorySize);
		int start = System.Math.Max(addr, 0);
		if (start >= end)
		{
			return 0;
		}

		for (int i = start; i < end; i++) dynamicMemoryMap[i] = true;
		return end - start;
	}

	/// <summary>
	/// Clears and refills the map from all settings, skipping those named settingToReplace so their
	/// cells count as free for re-placement. The sum adds each area's clipped length, so a cell
	/// shared by two areas counts once per area.
	/// </summary>
	public double BuildMemoryMap(string settingToReplace = null)
	{
		CreateEmptyMemoryArea();
		double usedBytes = 0.0;
		foreach (ECUSetting setting in SettingsHandler.SettingsList)
		{
			if (settingToReplace != null && setting.Name.Equals(settingToReplace))
			{
				continue;
			}

			if (setting.Generation < 2 || SettingsHandler.isGEN2)
			{
				if (setting.VariableType == ECUSetting.SettingType.DynamicTable)
				{
					if (!setting.DynamicTable.IsNotLoaded())
					{
						usedBytes += FillMemArea(setting.DynamicTable.AxisPageMemAddr, setting.DynamicTable.AxisDefSizeInECUMemory);
						for (int i = 0; i < setting.DynamicTable.TablePages.Count; i++)
						{
							usedBytes += FillMemArea(setting.DynamicTable.TablePages[i].DynamicMemoryAddress, setting.DynamicTable.TablePages[i].SizeInECUMemory);
						}
					}
				}
				else if (setting.VariableType == ECUSetting.SettingType.UserScript)
				{
					if (SettingsHandler.isGEN2)
					{
						usedBytes += FillMemArea(setting.UserScript.DataAddress(), setting.UserScript.DataLength());
						usedBytes += FillMemArea(setting.UserScript.ScriptAddress(), setting.UserScript.ScriptLength());
					}
				}
				else if (setting.VariableType == ECUSetting.SettingType.MiniScript)
				{
					usedBytes += FillMemArea(setting.MiniScript.GetPrimaryOffset(), setting.MiniScript.GetPrimaryLength());
					usedBytes += FillMemArea(setting.MiniScript.GetSecondaryOffset(), setting.MiniScript.GetSecondaryLength());
				}
			}
		}

		return usedBytes / (double)TotalDynamicMemorySize;
	}

	/// <summary>
	/// First-fit scan: result holds where the current run of free cells began and is returned once
	/// the run reaches the needed length. For example, with cells 0-2 free, 3 used and 4 onward
	/// free, a request for 5 returns 4. The value -1 means no gap is long enough.
	/// </summary>
	public int TryFindFreeSpot(int lenghtNeeded)
	{
		int runLength = 0;
		int result = 0;
		for (int i = 0; i < TotalDynamicMemorySize; i++)
		{
			if (!dynamicMemoryMap[i])
			{
				if (runLength == 0)
				{
					result = i;
				}

				runLength++;
				if (runLength >= lenghtNeeded)
				{
					return result;
				}
			}
			else
			{
				runLength = 0;
			}
		}

		return -1;
	}

	public void MarkMemoryAsUsedInTempBuffer(int startAddr, int lenght)
	{
		FillMemArea(startAddr, lenght);
	}

	/// <summary>
	/// Dry-runs placing a table resized to newX by newY with newZ pages on a map that leaves out
	/// the current setting, marking each found spot so the next page cannot reuse it. No setting is
	/// changed, but the map keeps the trial placement.
	/// </summary>
	public bool CheckIfNewSizeFits(int newX, int newY, int newZ, string nameOfSettingToReplace)
	{
		BuildMemoryMap(nameOfSettingToReplace);
		int lenght = ECUSettingDynamicTable_TableData.GetSizeInECUMemoryForTableSize(newX, newY);
		int axisDefMemSize = GetAxisDefMemSize(newX, newY, newZ);
		int axisAddress = TryFindFreeSpot(axisDefMemSize);
		if (axisAddress == -1)
		{
			return false;
		}

		MarkMemoryAsUsedInTempBuffer(axisAddress, axisDefMemSize);
		for (int i = 0; i < newZ; i++)
		{
			int pageAddress = TryFindFreeSpot(lenght);
			if (pageAddress == -1)
			{
				return false;
			}

			MarkMemoryAsUsedInTempBuffer(pageAddress, lenght);
		}

		return true;
	}

	/// <summary>
	/// Rejects areas that run past the end, then checks each cell; a length of 0 or less counts as
	/// free.
	/// </summary>
	public bool CheckIfMemAreaIsFree(int addr, int length)
	{
		if (addr + length > TotalDynamicMemorySize)
		{
			return false;
		}

		for (int i = addr; i < addr + length; i++)
		{
			if (dynamicMemoryMap[i])
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Walks settings in list order and keeps each area in place when it does not clash with areas
	/// already marked; otherwise it moves the area to the first free gap. With
	/// forceCompleteOrganisation every area is re-placed first-fit, packing them in list order.
	/// Returns false at the first area that cannot be placed, and settings handled before it stay
	/// moved.
	/// </summary>
	public bool CheckAndCorrectMemPlacment(bool forceCompleteOrganisation)
	{
		CreateEmptyMemoryArea();
		foreach (ECUSetting eCUSetting in SettingsHandler.SettingsList)
		{
			if (eCUSetting.VariableType == ECUSetting.SettingType.DynamicTable)
			{
				if (eCUSetting.DynamicTable.IsNotLoaded() || (eCUSetting.Generation >= 2 && !SettingsHandler.isGEN2))
				{
					continue;
				}

				int defMemSize = eCUSetting.DynamicTable.AxisDefSizeInECUMemory;
				int axisAddress = eCUSetting.DynamicTable.AxisPageMemAddr;
				if (!CheckIfMemAreaIsFree(axisAddress, defMemSize) || forceCompleteOrganisation)
				{
					axisAddress = TryFindFreeSpot(defMemSize);
					if (axisAddress == -1)
					{
						return false;
					}

					eCUSetting.DynamicTable.AxisPageMemAddr = axisAddress;
				}

				// Marked whether the address was kept or moved, so later settings see this block
				// as taken.
				MarkMemoryAsUsedInTempBuffer(axisAddress, defMemSize);
				for (int pos = 0; pos < eCUSetting.DynamicTable.TablePages.Count; pos++)
				{
					int pageAddress = eCUSetting.DynamicTable.TablePages[pos].DynamicMemoryAddress;
					int size = eCUSetting.DynamicTable.TablePages[pos].SizeInECUMemory;
					if (!CheckIfMemAreaIsFree(pageAddress, size) || forceCompleteOrganisation)
					{
						pageAddress = TryFindFreeSpot(size);
						if (pageAddress == -1)
						{
							return false;
						}

						eCUSetting.DynamicTable.TablePages[pos].DynamicMemoryAddress = pageAddress;
					}

					MarkMemoryAsUsedInTempBuffer(pageAddress, size);
				}
			}
			else if (eCUSetting.VariableType == ECUSetting.SettingType.UserScript)
			{
				if (SettingsHandler.isGEN2)
				{
					if (!CheckIfMemAreaIsFree(eCUSetting.UserScript.DataAddress(), eCUSetting.UserScript.DataLength()) || forceCompleteOrganisation)
					{
						int dataAddress = TryFindFreeSpot(eCUSetting.UserScript.DataLength());
						if (dataAddress == -1)
						{
							return false;
						}

						eCUSetting.UserScript.SetDataAddress(dataAddress);
					}

					MarkMemoryAsUsedInTempBuffer(eCUSetting.UserScript.DataAddress(), eCUSetting.UserScript.DataLength());
					if (!CheckIfMemAreaIsFree(eCUSetting.UserScript.ScriptAddress(), eCUSetting.UserScript.ScriptLength()) || forceCompleteOrganisation)
					{
						int scriptAddress = TryFindFreeSpot(eCUSetting.UserScript.ScriptLength());
						if (scriptAddress == -1)
						{
							return false;
						}

						eCUSetting.UserScript.SetScriptAddress(scriptAddress);
					}

					MarkMemoryAsUsedInTempBuffer(eCUSetting.UserScript.ScriptAddress(), eCUSetting.UserScript.ScriptLength());
				}
			}
			else if (eCUSetting.VariableType == ECUSetting.SettingType.MiniScript)
			{
				if (!CheckIfMemAreaIsFree(eCUSetting.MiniScript.GetPrimaryOffset(), eCUSetting.MiniScript.GetPrimaryLength()) || forceCompleteOrganisation)
				{
					int primaryOffset = TryFindFreeSpot(eCUSetting.MiniScript.GetPrimaryLength());
					if (primaryOffset == -1)
					{
						return false;
					}

					eCUSetting.MiniScript.SetPrimaryOffset(primaryOffset);
				}

				MarkMemoryAsUsedInTempBuffer(eCUSetting.MiniScript.GetPrimaryOffset(), eCUSetting.MiniScript.GetPrimaryLength());
				if (!CheckIfMemAreaIsFree(eCUSetting.MiniScript.GetSecondaryOffset(), eCUSetting.MiniScript.GetSecondaryLength()) || forceCompleteOrganisation)
				{
					int secondaryOffset = TryFindFreeSpot(eCUSetting.MiniScript.GetSecondaryLength());
					if (secondaryOffset == -1)
					{
						return false;
					}

					eCUSetting.MiniScript.SetSecondaryOffset(secondaryOffset);
				}

				MarkMemoryAsUsedInTempBuffer(eCUSetting.MiniScript.GetSecondaryOffset(), eCUSetting.MiniScript.GetSecondaryLength());
			}
		}

		return true;
	}

	/// <summary>
	/// Re-places a resized table from scratch: its own setting is left out of the map, then the
	/// axis block and one page per Z cell go into first-fit gaps, each page sized like page 0. On
	/// false, addresses assigned up to that point stay set.
	/// </summary>
	public bool RefitTableAfterResize(TableSetting table)
	{
		BuildMemoryMap(table.ParentSetting.Name);
		int i;
		int pos;
		int pos2;
		int defMemSize = table.AxisDefSizeInECUMemory;
		pos2 = TryFindFreeSpot(defMemSize);
		if (pos2 == -1)
		{
			return false;
		}

		MarkMemoryAsUsedInTempBuffer(pos2, defMemSize);
		table.AxisPageMemAddr = pos2;
		int fullMemSize = table.TablePages[0].SizeInECUMemory;
		for (i = 0; i < table.ZAxis.AxisCellCount; i++)
		{
			pos = TryFindFreeSpot(fullMemSize);
			if (pos == -1)
			{
				return false;
			}

			MarkMemoryAsUsedInTempBuffer(pos, fullMemSize);
			table.TablePages[i].DynamicMemoryAddress = pos;
		}

		return true;
	}

	/// <summary>
	/// Moves the data block and then the script block into first-fit gaps; a length of 0 leaves
	/// that address unchanged.
	/// </summary>
	public bool RefitUserScript(ScriptMemory script)
	{
		BuildMemoryMap(script.Settings().Name);
		int txtSize = script.DataLength();
		if (txtSize > 0)
		{
			int pos = TryFindFreeSpot(txtSize);
			if (pos == -1)
			{
				return false;
			}

			MarkMemoryAsUsedInTempBuffer(pos, txtSize);
			script.SetDataAddress(pos);
		}

		txtSize = script.ScriptLength();
		if (txtSize > 0)
		{
			int pos2 = TryFindFreeSpot(txtSize);
			if (pos2 == -1)
			{
				return false;
			}

			MarkMemoryAsUsedInTempBuffer(pos2, txtSize);
			script.SetScriptAddress(pos2);
		}

		return true;
	}

	/// <summary>
	/// Same pattern as RefitUserScript, applied to a mini script's primary and secondary blocks.
	/// </summary>
	public bool RefitMiniScript(DynamicMemoryBlock script)
	{
		BuildMemoryMap(script.GetEcuSetting().Name);
		int txtSize = script.GetPrimaryLength();
		if (txtSize > 0)
		{
			int pos = TryFindFreeSpot(txtSize);
			if (pos == -1)
			{
				return false;
			}

			MarkMemoryAsUsedInTempBuffer(pos, txtSize);
			script.SetPrimaryOffset(pos);
		}

		txtSize = script.GetSecondaryLength();
		if (txtSize > 0)
		{
			int pos2 = TryFindFreeSpot(txtSize);
			if (pos2 == -1)
			{
				return false;
			}

			MarkMemoryAsUsedInTempBuffer(pos2, txtSize);
			script.SetSecondaryOffset(pos2);
		}

		return true;
	}
}
