/*
 * Flashes a firmware package into the main ECU over USB, then carries the ECU's settings across
 * the version change. XUpload checks that the loaded package is ready and drives
 * DoUploadWithSpecificFW, which may swap in a substitute package for an older ECU build and ask
 * XUpload for a second pass. Each pass connects and reads the current version. It backs up the
 * settings while the app is running, erases the sectors picked by GetSectorsInRange, sends a
 * 12-byte block header and then the image in 512-byte chunks, reconnects to verify the version,
 * and applies version-gated setting migrations before writing them back. Every failure reports an
 * error and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FenleLin.ECUCom;

internal sealed class FirmwareFlasher : FirmwareUploadForm
{
	/// <summary>
	/// Packed to 12 bytes with no padding, so its marshalled bytes can be passed as-is ahead of the
	/// program image; Reserved is always written as zero.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct FlashBlockHeader
	{
		public uint Address;
		public uint Size;
		public uint Reserved;
	}

	public FirmwareFlasher(SettingsForm2 settingsForm, ItemDescriptor itemsHandler)
		: base(settingsForm, itemsHandler, false)
	{
		SetTarget(ECUSetting.ControllerId.MAINECU);
	}

	/// <summary>
	/// Walks a fixed sector map that starts at 134217728: four 16384-byte sectors, one 65536-byte
	/// sector and seven 131072-byte sectors. It returns the index of every sector whose start
	/// address lies within startAddress..endAddress, both ends included. Only the start is tested,
	/// so a sector beginning before startAddress is not listed. Example: 134250496 to 134366880
	/// matches the starts 134250496, 134266880, 134283264 and 134348800, giving indices 2 to 5.
	/// </summary>
	private List<uint> GetSectorsInRange(uint startAddress, uint endAddress)
	{
		List<uint> list = new List<uint>();
		List<uint> list2 = new List<uint>();
		int num = 128 * 1024 * 1024;
		list2.Add(16384u);
		list2.Add(16384u);
		list2.Add(16384u);
		list2.Add(16384u);
		list2.Add(64 * 1024);
		list2.Add(128 * 1024);
		list2.Add(128 * 1024);
		list2.Add(128 * 1024);
		list2.Add(128 * 1024);
		list2.Add(128 * 1024);
		list2.Add(128 * 1024);
		list2.Add(128 * 1024);
		// Running start address of sector i; the map totals 1048576 bytes, so the uint cannot
		// overflow.
		uint num2 = (uint)num;
		for (int i = 0; i < list2.Count; i++)
		{
			if (num2 >= startAddress && num2 <= endAddress)
			{
				list.Add((uint)i);
			}
			num2 += list2[i];
		}
		return list;
	}

	/// <summary>
	/// Runs a flash pass only when the loaded package is ready. If the first pass succeeds after
	/// flashing a substitute package, a second pass flashes the loaded package, because each pass
	/// starts again from EcuConnection.
	/// </summary>
	protected override void XUpload()
	{
		if (!EcuConnection.GetIsLoaded())
		{
			return;
		}
		LogMessage("New specific app version available : " + EcuConnection.GetFormatVersion().ToString() + StringLookup.GetString(-765987981));
		if (DoUploadWithSpecificFW(out var newSCPUupdateFilePath) && newSCPUupdateFilePath)
		{
			LogMessage("Proceeding now with SCPU update..");
			// The second pass's out flag is discarded, so at most two passes run.
			DoUploadWithSpecificFW(out _);
		}
	}

	/// <summary>
	/// Returns true after a complete flash and settings carry-over; sets newSCPUupdateFilePath when
	/// it flashed a substitute package in place of the loaded one.
	/// </summary>
	private bool DoUploadWithSpecificFW(out bool newSCPUupdateFilePath)
	{
		PackageLoader fwUpdateFileContent = EcuConnection;
		newSCPUupdateFilePath = false;
		SetProgressValue(0);
		SetProgressMax(100);
		LogMessage("USB Connecting to ECU ..");
		ECUConnection eCUConnection = new ECUConnection();
		EcuResult eCUConnectionError = eCUConnection.SelectDriver(Config);
		// Proceeds only when driver selection succeeds and the resulting connection is USB.
		if (eCUConnectionError != 0 || eCUConnection.GetConnectionState() != ECUConnection.ConnectionKind.USB)
		{
			ReportError(StringLookup.GetString(-766004333));
			return false;
		}
		LogMessage(StringLookup.GetString(-766004301));
		// With VerboseLog set, command 5100 is written and the flow waits four seconds before
		// querying the version.
		if (VerboseLog)
		{
			LogMessage("Finished sending ECU to Bootloader");
			eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 5100, 0, 0);
			Thread.Sleep(4000);
			LogMessage(StringLookup.GetString(-766004301));
		}
		LogMessage("Reading ECU version..");
		// The query result decides the mode: ERROR_ECULOCK aborts, any other error is treated as
		// the bootloader answering (flag), and success yields the app version without and with its
		// build (version, version2). Both stay 1.0 otherwise.
		EcuResult eCUConnectionError2 = eCUConnection.QueryVersion(ECUConnection.EcuTarget.Ecu, out var oldFWversion, false);
		bool flag = false;
		Version version = new Version(1, 0);
		Version version2 = new Version(1, 0);
		if (eCUConnectionError2 == EcuResult.ERROR_ECULOCK)
		{
			ReportError(StringLookup.GetString(-766004333));
			eCUConnection.Disconnect();
			return false;
		}
		if (eCUConnectionError2 != 0)
		{
			flag = true;
			LogMessage("Bootloader present");
		}
		else
		{
			version = ECUSettingsHandler.MakeVersionFromECUVersionData(oldFWversion.fwVersion);
			version2 = ECUSettingsHandler.MakeVersionFromECUVersionData(oldFWversion.fwVersion, oldFWversion.build);
			LogMessage("ECU app version " + version.ToString() + "..");
		}
		bool flag2 = false;
		// flag2 marks an app at or below 1.159.19694. It changes how the item list is loaded, and
		// it later forces the settings to be rebuilt from the backup file and written back.
		if (!flag && new Version("1.159.19694") >= version)
		{
			flag2 = true;
		}
		// When the package's format build exceeds 20026 and the ECU build is below 16841, a
		// substitute package is loaded and flashed instead, and the caller runs a second pass.
		// Example: package build 20100 with ECU build 16000 takes the substitute. The !flag test
		// keeps oldFWversion from being read after a failed query.
		if (!flag && fwUpdateFileContent.GetFormatVersion().Build > 20026 && 16841 > oldFWversion.build)
		{
			LogMessage(StringLookup.GetString(-766004169));
			PackageLoader packageLoader = new PackageLoader();
			if (!packageLoader.LoadFile(StringLookup.GetString(-766003986)))
			{
				eCUConnection.Disconnect();
				ReportError(StringLookup.GetString(-766004095));
				return false;
			}
			fwUpdateFileContent = packageLoader;
			newSCPUupdateFilePath = true;
		}
		LogMessage(StringLookup.GetString(-766003887) + Path.GetFileName(fwUpdateFileContent.GetFilePath()) + StringLookup.GetString(-766003841));
		// The image must have a first page starting at 134266880, the start of sector 3 in the
		// GetSectorsInRange map; the chunk offsets are measured from that address.
		if (fwUpdateFileContent.GetFirstPage() == null)
		{
			ReportError("Firmware update file is invalid!");
			return false;
		}
		if (134266880 != fwUpdateFileContent.GetFirstPage().GetStartAddress())
		{
			ReportError("Firmware update file is not valid (wrong program code start address)");
			return false;
		}
		LogMessage(StringLookup.GetString(-766004301));
		ECUSettingsHandler mySettings = new ECUSettingsHandler();
		mySettings.RTDataHandler = SettingsRegistry.RealtimeData;
		mySettings.LoadItemsFromXMLFile(flag2);
		string text = string.Empty;
		// Backs up the ECU's current settings, tagged with its version, to
		// SW_<hwSerial>_<version>.bin under the Personal special folder. text keeps the path that
		// SaveSettingsToFile returns, for the reload.
		if (!flag)
		{
			LogMessage("Creating ECU settings file..");
			eCUConnectionError = eCUConnection.ReadSettings(ECUSetting.ControllerId.MAINECU, ref mySettings, false, null);
			if (eCUConnectionError != 0)
			{
				ReportError("Error reading settings");
				eCUConnection.Disconnect();
				return false;
			}
			mySettings.SetEcuVersion(ECUSetting.ControllerId.MAINECU, oldFWversion);
			string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenleLin", "DevSettings");
			// A failure to create the folder is ignored, and the save goes ahead with the same
			// path.
			try
			{
				Directory.CreateDirectory(folderPath);
			}
			catch (Exception)
			{
			}
			text = string.Format(folderPath + "\\SW_{0}_{1}.bin", mySettings.ecuVersion.hwSerial, version.ToString());
			mySettings.saveAsFileSoftwareVersion = version;
			text = mySettings.SaveSettingsToFile(text, false);
			LogMessage(StringLookup.GetString(-766004301));
		}
		// In bootloader mode, or when SendSettingsFlag returns false, a loaded package that is
		// unencrypted or has a format version below 1.163.27009 aborts the update.
		if (flag || !SettingsForm2.SendSettingsFlag(mySettings, false))
		{
			if (fwUpdateFileContent.GetIsLoaded() && (!fwUpdateFileContent.GetIsEncrypted() || Version.Parse("1.163.27009") > fwUpdateFileContent.GetFormatVersion()))
			{
				ReportError("Settings newer then FW.  Update the application software.");
				eCUConnection.Disconnect();
				return false;
			}
		}
		// Variants flagged PRO, V1, RACE or SPORT receive command 5099 and a 200 ms pause before
		// erasing.
		if (!flag && (mySettings.isPRO || mySettings.isV1 || mySettings.isRACE || mySettings.isSPORT))
		{
			LogMessage("Reset up/down pins..");
			eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 5099, 0, 0);
			Thread.Sleep(200);
			LogMessage(StringLookup.GetString(-766004301));
		}
		// flag2 is set only outside bootloader mode, so text holds the backup path here. The
		// handler is rebuilt from that file with table loading and post-load corrections, and the
		// connection caches are cleared.
		if (flag2)
		{
			LogMessage("Loading datafile");
			mySettings = new ECUSettingsHandler();
			mySettings.RTDataHandler = SettingsRegistry.RealtimeData;
			mySettings.LoadItemsFromXMLFile();
			mySettings.LoadSettingsFromFile(text, false, false, false);
			SettingsTableLoader settingsTableLoader = new SettingsTableLoader();
			settingsTableLoader.SetSettingsHandler(mySettings);
			settingsTableLoader.LoadSettingsAndBuildTables(text);
			mySettings.PostLoadSettingsCorrections();
			LogMessage(StringLookup.GetString(-766004301));
			eCUConnection.ClearCaches();
		}
		// maxErase must be nonzero after preparation and zero after the reboot; in bootloader mode
		// preparation is skipped and it starts at zero.
		int maxErase = 0;
		if (!flag)
		{
			LogMessage("Prepare for update..");
			eCUConnectionError = eCUConnection.InvokeExtension(ECUConnection.EcuTarget.Ecu);
			eCUConnectionError = eCUConnection.ReadStatus(ECUConnection.EcuTarget.Ecu, ref maxErase);
			if (eCUConnectionError != 0 || maxErase == 0)
			{
				ReportError("UPDATE prepare failed");
				eCUConnection.Disconnect();
				return false;
			}
			LogMessage(StringLookup.GetString(-766004301));
		}
		// Erases from 134250496, where the header goes, through the end of the image. Progress
		// counts sectors.
		List<uint> list = GetSectorsInRange(134250496u, 134266880u + fwUpdateFileContent.GetFirstPage().GetSize());
		LogMessage("Erasing..");
		SetProgressValue(0);
		SetProgressMax(list.Count);
		for (int i = 0; i < list.Count; i++)
		{
			eCUConnectionError = eCUConnection.SetFlag(ECUConnection.EcuTarget.Ecu, list[i]);
			if (eCUConnectionError != 0)
			{
				ReportError("UPDATE erase failed for block " + list[i]);
				eCUConnection.Disconnect();
				return false;
			}
			int currentProgressValue = GetProgressValue();
			SetProgressValue(currentProgressValue + 1);
		}
		LogMessage(StringLookup.GetString(-766004301));
		LogMessage("Updating firmware id");
		FlashBlockHeader value = default(FlashBlockHeader);
		value.Size = fwUpdateFileContent.GetFirstPage().GetSize();
		value.Address = fwUpdateFileContent.GetFirstPage().GetAddress();
		value.Reserved = 0u;
		// Marshals the packed header into a 12-byte array in native byte order; the unmanaged
		// buffer is freed right after the copy.
		byte[] data = new byte[Marshal.SizeOf(value)];
		IntPtr intPtr = Marshal.AllocHGlobal(data.Length);
		Marshal.StructureToPtr(value, intPtr, true);
		Marshal.Copy(intPtr, data, 0, data.Length);
		Marshal.FreeHGlobal(intPtr);
		// The header is passed to ReadIndexedData at 134250496, the start of sector 2; a nonzero
		// result is reported as a failed write.
		eCUConnectionError = eCUConnection.ReadIndexedData(ECUConnection.EcuTarget.Ecu, 134250496u, (uint)data.Length, ref data);
		if (eCUConnectionError != 0)
		{
			ReportError("UPDATE Info data write failed");
			eCUConnection.Disconnect();
			return false;
		}
		// num counts the bytes left and num2 the target address; progress is counted in bytes.
		uint num = fwUpdateFileContent.GetFirstPage().GetSize();
		uint num2 = fwUpdateFileContent.GetFirstPage().GetStartAddress();
		SetProgressValue(0);
		SetProgressMax((int)fwUpdateFileContent.GetFirstPage().GetSize());
		while (num != 0)
		{
			// Chunks are at most 512 bytes, copied from the page data at offset num2 - 134266880.
			// Example: a 1300-byte image goes out as 512, 512 and 276 bytes at offsets 0, 512 and
			// 1024.
			byte[] array = new byte[((num <= 512) ? num : 512u)];
			Array.Copy(fwUpdateFileContent.GetFirstPage().GetData(), num2 - 134266880, array, 0L, array.Length);
			eCUConnectionError = eCUConnection.ReadIndexedData(ECUConnection.EcuTarget.Ecu, num2, (uint)array.Length, ref array);
			if (eCUConnectionError != 0)
			{
				ReportError("UPDATE data write failed @" + num2);
				eCUConnection.Disconnect();
				return false;
			}
			num -= (uint)array.Length;
			num2 += (uint)array.Length;
			int currentProgressValue2 = GetProgressValue();
			SetProgressValue(currentProgressValue2 + array.Length);
		}
		LogMessage(StringLookup.GetString(-766004301));
		LogMessage("Resetting to boot .. ");
		// After ClearFaults, the link is dropped and reopened with 200 ms pauses. A nonzero
		// maxErase from the fresh status read is reported as a firmware update error, with the
		// text taken from that read's status.
		eCUConnection.ClearFaults(ECUConnection.EcuTarget.Ecu);
		eCUConnection.Disconnect();
		Thread.Sleep(200);
		eCUConnectionError = eCUConnection.SelectDriver(Config);
		if (eCUConnectionError != 0)
		{
			ReportError("Error after update ..");
			eCUConnection.Disconnect();
			return false;
		}
		Thread.Sleep(200);
		EcuResult eCUConnectionError3 = eCUConnection.ReadStatus(ECUConnection.EcuTarget.Ecu, ref maxErase);
		if (maxErase != 0)
		{
			string eCUConnectionErrorText = ECUConnection.GetErrorMessage(eCUConnectionError3);
			ReportError("ERROR UPDATING FIRMWARE: " + eCUConnectionErrorText);
			eCUConnection.Disconnect();
			return false;
		}
		LogMessage(StringLookup.GetString(-766004301));
		LogMessage("Verify New App version..");
		// The version is queried again into oldFWversion. From here, version and version2 describe
		// the old app, and newVersion and newBuildVersion the new one.
		eCUConnectionError = eCUConnection.QueryVersion(ECUConnection.EcuTarget.Ecu, out oldFWversion, false);
		Version newVersion = new Version(1, 0);
		Version newBuildVersion = new Version(1, 0);
		if (eCUConnectionError != 0)
		{
			ReportError("Version read failure");
			eCUConnection.Disconnect();
			return false;
		}
		newVersion = ECUSettingsHandler.MakeVersionFromECUVersionData(oldFWversion.fwVersion);
		newBuildVersion = ECUSettingsHandler.MakeVersionFromECUVersionData(oldFWversion.fwVersion, oldFWversion.build);
		LogMessage("ECU app version " + newVersion.ToString() + "..");
		// flag3 records whether the settings changed and must be written back; the flag2 reload
		// already counts as a change.
		bool flag3 = flag2;
		// Migrations run only when the app was running before the flash. Each fires when the
		// update crosses a release: the old version is at or below one bound and the new one at or
		// above another. Example: old 1.160.21000 with new 1.162.26000 passes the
		// 1.160.21318/1.160.20834 test.
		if (!flag)
		{
			int addedSettingsCount = mySettings.GetAddedSettingsCount(version, ECUSetting.ControllerId.MAINECU);
			// Only when the new app adds settings and the version changed is the defaults file
			// loaded against the old version and the nested fixes applied; flag3 is set on entry,
			// and the log reports the added count.
			if (addedSettingsCount != 0 && version != newVersion)
			{
				LogMessage("Re-program after update..");
				mySettings.LoadSettingsFromFile(ECUSettingsHandler.GetDefaultFilePath(false), version, ECUSetting.ControllerId.MAINECU, true, false, false);
				flag3 = true;
				LogMessage(StringLookup.GetString(-766004301) + addedSettingsCount + " addresses)");
				if (Version.Parse("1.159.19694") >= version && newVersion >= Version.Parse("1.159.19505"))
				{
					LogMessage("Removing wrongly masked cylinder ignition trim");
					mySettings[StringLookup.GetString(-766003030)].ValueIntNoScaleNativeUnit = 91;
					flag3 = true;
					LogMessage(StringLookup.GetString(-766004301));
				}
				if (Version.Parse("1.160.21318") >= version && newVersion >= Version.Parse("1.160.20834"))
				{
					LogMessage("Restoring wrongly masked smooth for on/off acc pump outlet ON values");
					mySettings[StringLookup.GetString(-766002942)].ValueIntNoScaleNativeUnit = mySettings[StringLookup.GetString(-766002912)].ValueIntNoScaleNativeUnit;
					mySettings[StringLookup.GetString(-766002737)].ValueIntNoScaleNativeUnit = mySettings[StringLookup.GetString(-766002707)].ValueIntNoScaleNativeUnit;
					mySettings[StringLookup.GetString(-766002804)].ValueIntNoScaleNativeUnit = mySettings[StringLookup.GetString(-766002774)].ValueIntNoScaleNativeUnit;
					mySettings[StringLookup.GetString(-766002615)].ValueIntNoScaleNativeUnit = mySettings[StringLookup.GetString(-766002601)].ValueIntNoScaleNativeUnit;
					flag3 = true;
					LogMessage(StringLookup.GetString(-766004301));
				}
				if (Version.Parse("1.160.21266") >= version && newVersion >= Version.Parse("1.160.20834"))
				{
					LogMessage(StringLookup.GetString(-766002660));
					// Copies 44 indexed settings, numbered 1 to 44, from "Spark mode high battery
					// engine stop" n into the looked-up name with the same number.
					for (int i = 0; i < 44; i++)
					{
						int num3 = i + 1;
						mySettings[StringLookup.GetString(-766002640) + num3].ValueIntNoScaleNativeUnit = mySettings["Spark mode high battery engine stop" + num3].ValueIntNoScaleNativeUnit;
					}
					flag3 = true;
					LogMessage(StringLookup.GetString(-766004301));
				}
				// Sets four settings to 8, then copies the first 8 entries of four lists and an
				// 8x8 block of two tables between setting pairs.
				if (Version.Parse("1.162.23911") >= version && newVersion >= Version.Parse("1.160.22345"))
				{
					LogMessage(StringLookup.GetString(-766002438));
					mySettings[StringLookup.GetString(-766002534)].ValueIntNoScaleNativeUnit = 8;
					mySettings[StringLookup.GetString(-766002512)].ValueIntNoScaleNativeUnit = 8;
					mySettings[StringLookup.GetString(-766002346)].ValueIntNoScaleNativeUnit = 8;
					mySettings[StringLookup.GetString(-766002420)].ValueIntNoScaleNativeUnit = 8;
					int num4 = 0;
					while (num4 < 8)
					{
						mySettings[StringLookup.GetString(-766002398)].GetList()[num4] = mySettings[StringLookup.GetString(-766002216)].GetList()[num4];
						mySettings[StringLookup.GetString(-766002184)].GetList()[num4] = mySettings[StringLookup.GetString(-766002274)].GetList()[num4];
						mySettings[StringLookup.GetString(-766002242)].GetList()[num4] = mySettings[StringLookup.GetString(-766002092)].GetList()[num4];
						mySettings[StringLookup.GetString(-766002060)].GetList()[num4] = mySettings[StringLookup.GetString(-766002134)].GetList()[num4];
						for (int j = 0; j < 8; j++)
						{
							mySettings[StringLookup.GetString(-766001974)].GetTable()[num4, j] = mySettings[StringLookup.GetString(-766001938)].GetTable()[num4, j];
							mySettings[StringLookup.GetString(-766002037)].GetTable()[num4, j] = mySettings[StringLookup.GetString(-766002001)].GetTable()[num4, j];
						}
						num4++;
					}
					flag3 = true;
					LogMessage(StringLookup.GetString(-766004301));
				}
				if (Version.Parse("1.162.25251") >= version && newVersion >= Version.Parse("1.161.25142"))
				{
					LogMessage(StringLookup.GetString(-766001836));
					// For each of the four channels, a source value of 255 skips the channel;
					// otherwise a selector is set to 2 and four correction values are copied over.
					if (mySettings["IntMillisRSCorrection"].ValueIntNoScaleNativeUnit != 255)
					{
						mySettings[StringLookup.GetString(-766001896)].ValueIntNoScaleNativeUnit = 2;
						mySettings[StringLookup.GetString(-766001859)].ValueIntNoScaleNativeUnit = mySettings["IntMillisRSCorrection"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001709)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS1Correction"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001775)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS2Correction"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001574)].ValueIntNoScaleNativeUnit = mySettings["IntMillisBitTimer1Correction"].ValueIntNoScaleNativeUnit;
					}
					if (mySettings["IntMillisRSCorrectionCh2"].ValueIntNoScaleNativeUnit != 255)
					{
						mySettings[StringLookup.GetString(-766001622)].ValueIntNoScaleNativeUnit = 2;
						mySettings[StringLookup.GetString(-766001457)].ValueIntNoScaleNativeUnit = mySettings["IntMillisRSCorrectionCh2"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001435)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS1Correction_2"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001501)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS2Correction_2"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001300)].ValueIntNoScaleNativeUnit = mySettings["IntMillisBitTimer1Correction_2"].ValueIntNoScaleNativeUnit;
					}
					if (mySettings["IntMillisRSCorrectionCh3"].ValueIntNoScaleNativeUnit != 255)
					{
						mySettings[StringLookup.GetString(-766001348)].ValueIntNoScaleNativeUnit = 2;
						mySettings[StringLookup.GetString(-766001199)].ValueIntNoScaleNativeUnit = mySettings["IntMillisRSCorrectionCh3"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001161)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS1Correction_3"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766001227)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS2Correction_3"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766017410)].ValueIntNoScaleNativeUnit = mySettings["IntMillisBitTimer1Correction_3"].ValueIntNoScaleNativeUnit;
					}
					if (mySettings["IntMillisRSCorrectionCh4"].ValueIntNoScaleNativeUnit != 255)
					{
						mySettings[StringLookup.GetString(-766017330)].ValueIntNoScaleNativeUnit = 2;
						mySettings[StringLookup.GetString(-766017309)].ValueIntNoScaleNativeUnit = mySettings["IntMillisRSCorrectionCh4"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766017383)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS1Correction_4"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766017209)].ValueIntNoScaleNativeUnit = mySettings["IntMillisFS2Correction_4"].ValueIntNoScaleNativeUnit;
						mySettings[StringLookup.GetString(-766017280)].ValueIntNoScaleNativeUnit = mySettings["IntMillisBitTimer1Correction_4"].ValueIntNoScaleNativeUnit;
					}
				}
				if (Version.Parse("1.162.25388") >= version && newVersion >= Version.Parse("1.162.25251"))
				{
					mySettings[StringLookup.GetString(-766017068)].ValueIntNoScaleNativeUnit = mySettings[StringLookup.GetString(-766017151)].ValueIntNoScaleNativeUnit;
				}
				if (Version.Parse("1.162.25577") >= version && newVersion >= Version.Parse("1.161.25439"))
				{
					// Scans the first count entries, capped at 170, for the value 498. When none
					// holds it and the count is below 170, it appends an entry at count+1 with
					// angle 0 and raises the count. Example: count 12 with no 498 adds entry 13;
					// count 170 adds nothing.
					int num5 = Math.Min(mySettings[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit, 170);
					bool flag4 = false;
					for (int k = 0; k < num5; k++)
					{
						if (mySettings[StringLookup.GetString(-766002640) + (k + 1)].ValueIntNoScaleNativeUnit == 498)
						{
							flag4 = true;
							break;
						}
					}
					if (170 > num5 && !flag4)
					{
						num5++;
						mySettings[StringLookup.GetString(-766002640) + num5].ValueIntNoScaleNativeUnit = 498;
						mySettings["Trigl Addon Angle at ID " + num5].ValueIntNoScaleNativeUnit = 0;
						mySettings[StringLookup.GetString(-766017103)].ValueIntNoScaleNativeUnit = num5;
					}
				}
			}
			// Applies whether or not settings were added. It needs the update to cross the range,
			// one setting equal to 1 and any of three enable settings nonzero, and then the user
			// chooses.
			if (Version.Parse("1.162.25768") >= version && newVersion >= Version.Parse("1.162.24739") && mySettings[StringLookup.GetString(-766017013)].ValueIntNoScaleNativeUnit == 1 && (mySettings[StringLookup.GetString(-766017003)].ValueIntNoScaleNativeUnit != 0 || mySettings[StringLookup.GetString(-766016976)].ValueIntNoScaleNativeUnit != 0 || mySettings[StringLookup.GetString(-766016803)].ValueIntNoScaleNativeUnit != 0))
			{
				LogMessage("Power balance equation update available..");
				DialogResult dialogResult = MessageBoxHelper.ShowMessage("New equations available with better power balance.\nUpdate to new PB and trim coefficients for proportional numbers?", "PB Equation", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
				if (dialogResult == DialogResult.Yes)
				{
					// Yes doubles every cell of the 12x12 CylPwBalValue table and of each 8x8
					// CoeffETtrim table whose enable setting is nonzero; No only logs.
					for (int l = 0; l < 12; l++)
					{
						for (int m = 0; m < 12; m++)
						{
							if (mySettings[StringLookup.GetString(-766017003)].ValueIntNoScaleNativeUnit != 0)
							{
								mySettings["CylPwBalValue"].GetTable()[l, m] = mySettings["CylPwBalValue"].GetTable()[l, m] * 2.0;
							}
						}
					}
					for (int n = 0; n < 8; n++)
					{
						for (int num6 = 0; num6 < 8; num6++)
						{
							if (mySettings[StringLookup.GetString(-766016976)].ValueIntNoScaleNativeUnit != 0)
							{
								mySettings["CoeffETtrim"].GetTable()[n, num6] = mySettings["CoeffETtrim"].GetTable()[n, num6] * 2.0;
							}
							if (mySettings[StringLookup.GetString(-766016803)].ValueIntNoScaleNativeUnit != 0)
							{
								mySettings["CoeffETtrim_2"].GetTable()[n, num6] = mySettings["CoeffETtrim_2"].GetTable()[n, num6] * 2.0;
							}
						}
					}
					flag3 = true;
					LogMessage(StringLookup.GetString(-766004301));
				}
				else if (dialogResult == DialogResult.No)
				{
					LogMessage(StringLookup.GetString(-766016451));
				}
			}
			if (Version.Parse("1.162.26243") >= version && newVersion >= Version.Parse("1.159.19578"))
			{
				bool flag5 = false;
				LogMessage("Restoring events with value of Disable for restart due to PD bug");
				// Every registered setting is looked up by name. If none holds 153 or 154, Event
				// Trail Auto Restart is cleared to 0; otherwise it is left as it is.
				foreach (ECUSetting allEventsListData in SettingsRegistry.AllSettings)
				{
					if (mySettings[allEventsListData.Name].ValueIntNoScaleNativeUnit == 153 || mySettings[allEventsListData.Name].ValueIntNoScaleNativeUnit == 154)
					{
						flag5 = true;
						break;
					}
				}
				if (!flag5)
				{
					mySettings["Event Trail Auto Restart"].ValueIntNoScaleNativeUnit = 0;
					flag3 = true;
				}
				LogMessage(StringLookup.GetString(-766004301));
			}
			if (Version.Parse(StringLookup.GetString(-766016362)) >= version && newVersion >= Version.Parse("1.162.25899"))
			{
				LogMessage("Restoring correct AS TPS source select");
				mySettings["Air shutoff TPS Source"].ValueIntNoScaleNativeUnit = mySettings["Throttle Split Source Select"].ValueIntNoScaleNativeUnit;
				mySettings["RPM GessTriglOffsetSource"].ValueIntNoScaleNativeUnit = mySettings["Throttle Split Source Select"].ValueIntNoScaleNativeUnit;
				flag3 = true;
				LogMessage(StringLookup.GetString(-766004301));
			}
			// CheckCylinderIgnTrimUpdateForBugWarning is called only when the update crosses this
			// range, and a true result forces a write.
			if (Version.Parse("1.162.26270") >= version && newVersion >= Version.Parse("1.162.25899") && mySettings.CheckCylinderIgnTrimUpdateForBugWarning())
			{
				flag3 = true;
			}
			string text2 = "1.162.27042";
			// Uses the build-inclusive versions and fires only when the old build is below
			// 1.162.27042 and the new one reaches it. Example: old 1.162.26900 with new
			// 1.162.27100.
			if (Version.Parse("1.162.27995") >= version2 && newBuildVersion >= Version.Parse(text2) && Version.Parse(text2) > version2)
			{
				LogMessage(StringLookup.GetString(-766016060));
				mySettings["IGN LIMITER BASE ADV LIMIT"].ValueIntNoScaleNativeUnit = 0;
				mySettings["IGN LIMITER USE BASE VS LIMIT RET"].ValueIntNoScaleNativeUnit = 1;
				flag3 = true;
				LogMessage(StringLookup.GetString(-766004301));
			}
			Version version4 = new Version(1, 161, 21975);
			// Imports the three named filter settings from the defaults file when the build
			// crosses 1.161.21975.
			if (newBuildVersion >= version4 && version4 > version2)
			{
				LogMessage("Importing new settings ..");
				List<string> use_importList = new List<string>
				{
					"Analog 11 input high noise filter",
					"Analog 24 input high noise filter",
					"Analog 25 input high noise filter"
				};
				flag3 = true;
				LogMessage(StringLookup.GetString(-766004301));
				mySettings.ImportNamedSettingsFromFile(ECUSettingsHandler.GetDefaultFilePath(false), use_importList);
			}
			// Any change also sets EGTCalcMethod to 204 before the buffer is built.
			if (flag3)
			{
				mySettings["EGTCalcMethod"].ValueIntNoScaleNativeUnit = 204;
			}
			if (flag3)
			{
				LogMessage("Writing settings");
				// Serializes the whole settings area and writes it in up to four attempts. Each
				// failure waits 500 ms and logs a retry, the last one included, and only the final
				// result is checked.
				byte[] array2 = new byte[mySettings.ECUMemAreaSize];
				mySettings.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, array2);
				for (int num7 = 0; num7 < 4; num7++)
				{
					eCUConnectionError = eCUConnection.WriteSettings(ECUSetting.ControllerId.MAINECU, array2);
					if (eCUConnectionError == 0)
					{
						break;
					}
					Thread.Sleep(500);
					LogMessage("Retry setting writes");
				}
				if (eCUConnectionError != 0)
				{
					ReportError("Error writing data to ECU!");
					eCUConnection.Disconnect();
					return false;
				}
				LogMessage(StringLookup.GetString(-766004301));
			}
			// Clear commands follow the write: 6667 with a 2 s wait for any of three crossed
			// ranges, 6668 with 1 s, and 6666 with a 16-byte payload and 2 s.
			if ((Version.Parse("1.162.26270") >= version && newVersion >= Version.Parse("1.162.25899")) || (Version.Parse("1.162.25577") >= version && newVersion >= Version.Parse("1.161.25439")) || (Version.Parse("1.161.25365") >= version && newVersion >= Version.Parse("1.160.23651")))
			{
				LogMessage("Clearing Floats");
				eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 6667, 0, 0);
				Thread.Sleep(2000);
				LogMessage(StringLookup.GetString(-766004301));
			}
			if (Version.Parse("1.162.24017") >= version && newVersion >= Version.Parse(StringLookup.GetString(-766016362)))
			{
				LogMessage("Clearing Bools");
				eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 6668, 0, 0);
				Thread.Sleep(1000);
				LogMessage(StringLookup.GetString(-766004301));
			}
			if ((Version.Parse("1.161.25439") >= version && newVersion >= Version.Parse("1.161.25365")) | flag)
			{
				LogMessage("Clearing Floats x16");
				eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 6666, new byte[] { 26, 43, 60, 77, 94, 111, 112, 129, 131, 159, 36, 181, 122, 215, 216, 242 });
				Thread.Sleep(2000);
				LogMessage(StringLookup.GetString(-766004301));
			}
		}
		// Runs in both modes: command 5098, then command 11 to return to app mode, a 100 ms pause
		// and a disconnect.
		eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 5098, 0, 0);
		LogMessage("Resetting to app mode.");
		eCUConnection.WriteData(ECUSetting.ControllerId.MAINECU, 11, 0, 0);
		Thread.Sleep(100);
		LogMessage(StringLookup.GetString(-766004301));
		eCUConnection.Disconnect();
		// After a substitute flash the caller starts a second pass, so the restart message is
		// withheld.
		if (!newSCPUupdateFilePath)
		{
			LogMessage("Restarted in application mode");
		}
		return true;
	}
}
