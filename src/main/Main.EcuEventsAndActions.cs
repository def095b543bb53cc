/*
 * Handles the main form's reactions to ECU communication, and the tune file, undo/redo and layout
 * actions that sit alongside them. Each realtime frame updates the GUI and test log, can show the
 * flash-log dialog, can unpause the live log on a throttle trigger, and refreshes the measured
 * logging rate. Connect and disconnect handlers switch the online state and carry the live-log
 * "follow latest" setting across a dropped connection. ECU and PDM commands are queued in three
 * parallel lists each, and firmware dialogs first turn communication off and wait for the com
 * thread before opening. Undo and redo move an index through a list of XML snapshots of the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Dialogs;
using FenleLin.Helpers;
using CaltaVex;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Linq;
using FenleLin.Controls;
using TelveFen;

namespace main
{
    public partial class Main : Form
    {
		//Events

		//Raised when injector resistance test data has been parsed
		public event EventHandler InjResistanceTestDataEvent;

		//Raised when trigger logger data has been parsed
		public event EventHandler TriggerLoggerDataEvent;

		//Raised when trigger Scope data has been parsed
		public event EventHandler TriggerOscDataEvent;

		//Raised when CAN Analyzer data has been parsed
		public event EventHandler CANAnalyzerDataEvent;

		//Raised when CEL data has been parsed
		public event EventHandler CELDataEvent;

		//Raised when PDM CEL data has been parsed
		public event EventHandler PDMCELDataEvent;

        ///<summary>Called when new realtime data is available. Log data and update GUI</summary>
        private void OnECURealtimeData()
        {
			realtimeDataHandler.SendUpdateEvent();

			// Every realtime frame is passed to the test log object together with the data
			// handler, right after subscribers have been told about the update.
			logFileTest.LogCurrent(realtimeDataHandler);

            if (logDataInfoAvalible)
            {
                // The flag is cleared first so the flash-log dialog is refreshed and shown once
                // each time the flag is set, not on every frame. The dialog is only recreated if
                // it was never made or has been closed and disposed; otherwise the existing window
                // is reused and its file list replaced.
                logDataInfoAvalible = false;
                if (ecuFlashLogDialog == null || ecuFlashLogDialog.IsDisposed)
                {
                    ecuFlashLogDialog = new ECUFlashLogDialog();
                }
                ecuFlashLogDialog.ParentWnd = this;
                ecuFlashLogDialog.ecuFlashLogFileList = ecuFlashLogFileInfoList;
                ecuFlashLogDialog.UpdataTable();
                ecuFlashLogDialog.Show();
            }

            // Throttle works as a trigger with hysteresis: it arms below 20% and fires above 80%
            // only while armed. Example: 15% arms it, 85% on a later frame resumes following and
            // unpauses the log and disarms it, and it stays disarmed until throttle drops under
            // 20% again, so each pull fires once.
            double throtInnPerc = realtimeDataHandler["Throttle position"].Value;

            if (throtInnPerc > 80 && rpmLogTrigArm)
            {
                realtimeLogCtrl.FollowLatestData = true;
                realtimeLogCtrl.DisablePauseButton = false;
                realtimeLogCtrl.UpdateFreezeFrameData();
                realtimeLogCtrl.LogDataHandler.SetPause(false);
                rpmLogTrigArm = false;
            }
            if (20 > throtInnPerc)
                rpmLogTrigArm = true;


            // The interval since the timer was last started, which is the time since the previous
            // frame, goes into a circular buffer, and the timer is restarted for the next frame.
            rtDataTimer.Sample();
			rtDataFrameTimeLog[rtDataFrameTimeLogPtr++] = rtDataTimer.ElapsedTime().TotalSeconds;
			// The write pointer wraps to 0 at the end, so the buffer always holds the most recent
			// frame intervals.
			if (rtDataFrameTimeLogPtr >= rtDataFrameTimeLog.Length)
				rtDataFrameTimeLogPtr = 0;
			rtDataTimer.Start();

			//Build average
			int i;
			// Only intervals above 1 ms and below 1 s count, which leaves out unused zero slots
			// and long gaps such as stalls. Example: entries 0.02, 0.02, 0 and 2.5 give (0.02 +
			// 0.02) / 2 = 0.02 s.
			int aveNum = 0;
			double aveAccSum = 0;
			for (i = 0; i < rtDataFrameTimeLog.Length; i++)
			{
				if (rtDataFrameTimeLog[i] > 0.001 &&
					rtDataFrameTimeLog[i] < 1)
				{
					aveAccSum += rtDataFrameTimeLog[i];
					aveNum++;
				}
			}
			if (aveNum != 0)
			{
				// The average frame interval in seconds becomes the logging rate, which
				// StartTestLogToolStripMenuItemClick later passes on when a test log is opened.
				double aveTime = aveAccSum / aveNum;
				realtimeLogCtrl.LogDataHandler.LoggingRate = aveTime;
                realtimeLogCtrl.LogDataHandler.LoggingRateValid = true;
			}
			else
			{
                //Default to 50ms if there is no valid data (should not happen unless firmware freezes or really low logging rate)
				realtimeLogCtrl.LogDataHandler.LoggingRate = 0.05;
                // With no usable samples the 0.05 s fallback is marked invalid so consumers can
                // tell it is not measured.
                realtimeLogCtrl.LogDataHandler.LoggingRateValid = false;
            }

			// Runs last, after the logging rate has been updated for this frame.
			NewRealtimeData();
		}

        //Called on ECU connected state change
        private void OnECUConnected()
        {
            // The online flag is set before settings are read from the ECU, and the connected
            // event is sent after the read has been requested.
            settingsHandler.IsOnline = true;

            SetDisplayConnectionStatus(Main.DisplayConStatus.CONNECTED);
            this.Restore(); //Restore if minimized
            ReadSettingsFromECU();

            this.realtimeDataHandler.SendConnectedEvent();

            // restartLiveLog was captured in OnECUDisconnected, so live following resumes only if
            // it was active when the connection dropped.
            realtimeLogCtrl.FollowLatestData = restartLiveLog;
            realtimeLogCtrl.DisablePauseButton = false;
            realtimeLogCtrl.UpdateFreezeFrameData();
        }

        //Called on ECU connected state change
        private void OnECUDisconnected()
        {
            // Undoes what OnECUConnected set up: offline flag, connection status and the connected
            // event's counterpart.
            settingsHandler.IsOnline = false;

            ECUConnectedLoadingDone = false;

            // The follow state must be saved before the next line forces it off; reversing the two
            // would always save false.
            restartLiveLog = realtimeLogCtrl.FollowLatestData;

            realtimeLogCtrl.FollowLatestData = false;
            realtimeLogCtrl.DisablePauseButton = true;

            SetDisplayConnectionStatus(Main.DisplayConStatus.NOTCONNECTED);
            this.realtimeDataHandler.SendDisconnectedEvent();

            HWVersionDisconnect();
        }

        //Called on ECU version data
        private void OnECUVersionData()
        {
            // Version data is stored only for controllers that appear in both ECUsDetected and
            // ECUsComValid with both values true. A controller missing from either dictionary is
            // skipped.
            foreach (KeyValuePair<ECUSetting.ControllerId, ECUConnection.ECUVersionStruct> ECUVers in VersionStructFromECUs)
            {
                if (ECUsDetected.TryGetValue(ECUVers.Key, out bool detected) && ECUsComValid.TryGetValue(ECUVers.Key, out bool validCom))
                {
                    if (detected && validCom)
                    {
                        settingsHandler.SetECUVersionData(ECUVers.Key, ECUVers.Value);
                    }
                }
            }
			HWVersionUpdate(false);
        }

        //Add a general command to Cmd Tx queue
        public void AddGeneralECUCommand(UInt16 commandID, UInt16 param1 = 0, UInt16 param2 = 0)
        {
            //Check if a command already exist in the queue
            for (int i = 0; i < ECUGeneralCommand_commandIDList.Count; i++)
            {
                // Queues a command as three parallel lists sharing one index, so all three must
                // always be appended together. A command whose ID, param1 and param2 all match a
                // queued entry is dropped, so repeated clicks before the queue is sent add it only
                // once. The check is a linear scan of the queue.
                if (ECUGeneralCommand_commandIDList[i] == commandID)
                {
                    if (ECUGeneralCommand_param1List[i] == param1)
                    {
                        if (ECUGeneralCommand_param2List[i] == param2)
                        {
                            return; //Repeat of an existing command
                        }
                    }
                }
            }
            ECUGeneralCommand_commandIDList.Add(commandID);
            ECUGeneralCommand_param1List.Add(param1);
            ECUGeneralCommand_param2List.Add(param2);
        }
        public void AddGeneralECUCommand(UInt16 commandID, int param1_16bitsigned)
        {
            // The int is cast to ushort in the default unchecked context, keeping its low 16 bits
            // in two's complement, so -1 is sent as 65535 and param2 is 0.
            AddGeneralECUCommand(commandID, (ushort)param1_16bitsigned, 0);
        }

        //Add a general command to Cmd Tx queue
        public void AddGeneralPDMCommand(UInt16 commandID, UInt16 param1 = 0, UInt16 param2 = 0)
        {
            //Check if a command already exist in the queue
            for (int i = 0; i < PDMGeneralCommand_commandIDList.Count; i++)
            {
                // Same queue and duplicate rule as AddGeneralECUCommand, but on the separate PDM
                // lists.
                if (PDMGeneralCommand_commandIDList[i] == commandID)
                {
                    if (PDMGeneralCommand_param1List[i] == param1)
                    {
                        if (PDMGeneralCommand_param2List[i] == param2)
                        {
                            return; //Repeat of an existing command
                        }
                    }
                }
            }
            PDMGeneralCommand_commandIDList.Add(commandID);
            PDMGeneralCommand_param1List.Add(param1);
            PDMGeneralCommand_param2List.Add(param2);
        }


        private void FirmwareUpdateDlgGEN2(FirmwareFileLoader fwLoader)
        {
            {
                // Builds the ECU firmware update dialog with the loaded file and the force-write
                // option.
                FirmwareUpdateGEN2 fwUpdateGUI = new FirmwareUpdateGEN2(this);
                fwUpdateGUI.SetFWLoader(fwLoader);
				fwUpdateGUI.forceLoad = ForceWriteECUProg;

				// With the engine running the user is always warned. The killEngine flag is only
				// set for firmware 1.44 or newer.
				if (realtimeDataHandler["RPM"].Value != 0)
				{
					if (settingsHandler.ecuVersion.fwVersionNoBuild >= Version.Parse("1.44"))
					{
						fwUpdateGUI.killEngine = true;
					}
					MessageBox.Show("Stop the engine before the firmware update. (The ECU should be on)", "Stop the engine!", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

                // resumeState is true on every path, so communication is turned back on once the
                // modal dialog returns.
                bool resumeState = true;
                if (ecuComEnable)
                {
                    resumeState = true;
                }
                ecuComEnable = false;
                // Spins on the calling thread, with no sleep, until the com thread reports it is
                // offline, so the update dialog never opens while that thread is still talking to
                // the ECU.
                while (ecuComOnline)
                {
                    //Wait until ComThread is offline
                }
                fwUpdateGUI.ShowDialog();
                if (resumeState)
                {
                    ecuComEnable = true;
                }
            }
        }
        private void FirmwareUpdatePDMDlg(FirmwareFileLoader fwLoader)
        {
            {
                // Same sequence as FirmwareUpdateDlgGEN2, but for the PDM and without the
                // running-engine check.
                FirmwareUpdatePDM fwUpdateGUI = new FirmwareUpdatePDM(this);
                fwUpdateGUI.SetFWLoader(fwLoader);
                bool resumeState = true;
                if (ecuComEnable)
                {
                    resumeState = true;
                }
                ecuComEnable = false;
                while (ecuComOnline)
                {
                    //Wait until ComThread is offline
                }
                fwUpdateGUI.ShowDialog();
                if (resumeState)
                {
                    ecuComEnable = true;
                }
            }
        }

        private void ButtonStartLogClick(object sender, EventArgs e)
        {
            // Reuses the menu handler so the button and the menu item behave the same.
            StartTestLogToolStripMenuItemClick(null, null);
        }

        private void ButtonStopLogClick(object sender, EventArgs e)
        {
            StopTestLogToolStripMenuItemClick(null, null);
        }

        void Button_injteststartClick(object sender, EventArgs e)
        {
            // The injector resistance test is started and stopped through the general command
            // queue with both parameters 0.
            AddGeneralECUCommand((UInt16)ECUConstants.ECU_GeneralCommand.CMD_START_INJ_RES_TEST, 0, 0);
        }
        void ButtonInjteststopClick(object sender, EventArgs e)
        {
            AddGeneralECUCommand((UInt16)ECUConstants.ECU_GeneralCommand.CMD_STOP_INJ_RES_TEST, 0, 0);
        }

        private void LabelConnectionStatusMouseDoubleClick(object sender, MouseEventArgs e)
        {
            OpenConnectionStatusWindow();
        }

        private void OpenConnectionStatusWindow()
        {
            // Only one status window is kept. An earlier one is closed unless it is already
            // disposing or disposed.
            if (connectionStatusDlg != null)
            {
                //Close any previously opened status window
                if (!connectionStatusDlg.Disposing && !connectionStatusDlg.IsDisposed)
                {
                    connectionStatusDlg.Close();
                }
            }

            connectionStatusDlg = new ConnectionStatusDlg();
            // The new window is given the shared status and com-time lists rather than copies of
            // the messages, and is shown owned by the form.
            connectionStatusDlg.StatusList = statusList;
            connectionStatusDlg._comTimeList = ecuComTimeList;
            connectionStatusDlg.Show(this);
        }

        void ClearConnectionStatusList()
        {
            statusList.Clear();
        }

        public static void OnNewConnectionStatusMessage(string strMessage)
        {
            // The timestamp is hours, minutes, seconds and milliseconds, zero-padded, then a tab.
            // Example: 9:05:03 and 7 ms gives "09:05:03.007" followed by a tab and the message.
            // The method is static and adds to a list that only ClearConnectionStatusList empties.
            DateTime dt = DateTime.Now;
            string timeStamp = string.Format("{0:00}:{1:00}:{2:00}.{3:000}", dt.Hour, dt.Minute, dt.Second, dt.Millisecond);

            statusList.Add(timeStamp + "\t" + strMessage);
        }

        private void UpdateExpandPanelSize()
        {
            // Nothing happens while no settings page is shown. The large layout is chosen when
            // minMaxState is not 1 and the page's bottom edge reaches at least 40 px below the
            // left bar. Example: left bar top 100 and height 500 give minTopY 640, and a container
            // top of 120 with a 600 px page gives 720, which is 640 or more, so the layout is
            // large in state 0.
            if (currentSettingsPage != null)
            {
                const int verticalPxMargin = 40;
                int minTopY = fenleLinTabControlLeftBar.Top + fenleLinTabControlLeftBar.Height + verticalPxMargin;
                int topY = panelSettingsContainer.Top + currentSettingsPage.FormGenHeight;

                bool statusShowLargePanel;

                if (minMaxState == 1)
                {
                    statusShowLargePanel = false;
                }
                else if (topY >= minTopY)
                {
                    statusShowLargePanel = true;
                }
                else
                {
                    statusShowLargePanel = false;
                }

                if (minMaxState == 0)
                {
                    // The extra button's text follows minMaxState; other values leave it
                    // unchanged.
                    fenleLinTabControl1.ExtraButtonText = "a";
                }
                else if (minMaxState == 1)
                {
                    fenleLinTabControl1.ExtraButtonText = "m";
                }

                if (statusShowLargePanel)
                {
                    // SettingsFieldMaxSize records the layout already applied, so sizes change
                    // only on a switch between layouts and not on every call.
                    if (!SettingsFieldMaxSize)
                    {
                        fenleLinTabControl1.Width = fenleLinTabControlLeftBar.Width;
                        fenleLinTabControl1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

                        // In the large layout the settings container reaches down past the left
                        // bar, across the gap, and over the narrowed tab control's height, less 16
                        // px.
                        panelSettingsContainer.Height = fenleLinTabControlLeftBar.Height + fenleLinTabControl1.Height + (fenleLinTabControl1.Top - fenleLinTabControlLeftBar.Bottom) - 16;

                        SettingsFieldMaxSize = true;
                    }
                }
                else
                {
                    if (SettingsFieldMaxSize)
                    {
                        // In the small layout the tab control spans the form width less 32 px, and
                        // the container is 12 px shorter than the left bar, the same offset
                        // DoLogPanelHeightAdjustment keeps.
                        fenleLinTabControl1.Width = (this.Width - 32);
                        fenleLinTabControl1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                        panelSettingsContainer.Height = fenleLinTabControlLeftBar.Height - 12;

                        SettingsFieldMaxSize = false;
                    }
                }
            }
        }

        public void TabCtrlExtraButtonClick(object sender, EventArgs eArgs)
        {
            // minMaxState cycles 0, 1, 0 and the layout is then recomputed.
            minMaxState++;
            if (minMaxState >= 2)
                minMaxState = 0;
            UpdateExpandPanelSize();
        }

        private void ButtonOpenFileClick(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            // The first filter entry matches both the plain and the encrypted save extensions.
            openDialog.Filter = "All FenleLin save files|*.FenleLin-encrypted-save;*.FenleLin-save|FenleLin save files|*.FenleLin-save|FenleLin Encrypted save files|*.FenleLin-encrypted-save";
            openDialog.Title = "Select a file to open";

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                OpenTuneFile(openDialog.FileName);
            }
        }

        public void OpenTuneFile(string fileToOpen)
        {
            // A path that does not exist is ignored without a message.
            if (File.Exists(fileToOpen))
            {
                Version xmlVersion = ECUSettingsHandler.GetSoftwareVFromFile(fileToOpen);

                // A file saved by a newer program version only loads if the user confirms.
                if (xmlVersion > TelveFen.ECUStatic.VersionNoBuild)
                {
                    DialogResult result = MessageBox.Show("The file you are trying to open was created with a newer MTune version.\nPlease update MTune to the latest version to avoid compatibility issues.\n\nPress OK to load anyway.", "Old MTune version ", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                    if (result != DialogResult.OK)
                    {
                        return;
                    }
                }

                if (ecuComOnline)
                {
                    // When online, a confirmed load replaces the settings and then writes them all
                    // to the ECU; cancel leaves everything unchanged.
                    DialogResult result = MessageBox.Show("Setting from the selected file will be uploaded to ECU.\nCurrent settings in FenleLin will be lost!\nAre you sure to continue?\nChoose abort to cancel.\nChoose offline-mode instead to change a local saved file without writing to ECU.", "Write settings to FenleLin? ", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                    if (result == DialogResult.OK)
                    {

                        TreeView1_AutoEndUpdateSet();
                        // Loading resets the active file and the undo history, so the loaded tune
                        // becomes undo step 0.
                        ActiveSaveFileValid = settingsHandler.LoadSettingsFromFile(fileToOpen, true);
                        ActiveSaveFile = fileToOpen;
                        ClearUndoBuffer();

                        // Files older than 1.109 are imported again through the legacy converter
                        // into the same handler, after the normal load and before the post-load
                        // corrections.
                        if (Version.Parse("1.109") > xmlVersion) //Detected a file with the V1 format - Convert it on the fly
                        {
                            ECUSettingsOldTuneUpgrade legacySettings = new ECUSettingsOldTuneUpgrade();
                            legacySettings.NewSettingsHandler = settingsHandler;
                            legacySettings.ImportSettings(fileToOpen);
                        }


                        settingsHandler.PostLoadSettingsCorrections();

                        if (settingsHandler.GetForceCompleteSaveEncryption())
                        {
                            // When the loaded settings require encrypted saving, the tree
                            // selection moves to the first node.
                            treeView_ECUTuning.SelectedNode = treeView_ECUTuning.Nodes[0];
                        }

                        SendLoadedEvents();
                        WriteSettingsToECU(true);
                    }
                }
                else
                {
                    // Offline, the file is first loaded into a separate handler set up the same
                    // way as the main one, only to compare it with the current tune and with the
                    // defaults.
                    ECUSettingsHandler comparisonSetting = new ECUSettingsHandler();
                    comparisonSetting.RTDataHandler = realtimeDataHandler;
                    comparisonSetting.LoadItemsFromXMLFile();
                    comparisonSetting.SendLoadedEventForAllUpdatedSettings();
                    comparisonSetting.LoadSettingsFromFile(fileToOpen, false);
                    bool skipLoadingSelectedSetting = false;
                    bool openSameTune = comparisonSetting.CompareIsEqual(settingsHandler);
                    bool openDefaultTune = comparisonSetting.CompareToDefaultIsEqual();
                    // The user is asked only when the file differs from both the open tune and the
                    // default tune.
                    if (!openSameTune && !openDefaultTune)
                    {
                        DialogResult result = MessageBox.Show("The tune you have selected is different from the one currently loaded into MTune. Loading this file replace the one you have open." + Environment.NewLine + "Do you want to open this tune ?", "Open Tune file?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result != DialogResult.Yes) skipLoadingSelectedSetting = true;
                    }
                    if (!skipLoadingSelectedSetting)
                    {
                        // Same load steps as the online path, plus HWVersionUpdate, and nothing is
                        // written to the ECU.
                        ActiveSaveFileValid = settingsHandler.LoadSettingsFromFile(fileToOpen, false);
                        ActiveSaveFile = fileToOpen;
                        ClearUndoBuffer();

                        if (Version.Parse("1.109") > xmlVersion) //Detected a file with the V1 format - Convert it on the fly
                        {
                            ECUSettingsOldTuneUpgrade legacySettings = new ECUSettingsOldTuneUpgrade();
                            legacySettings.NewSettingsHandler = settingsHandler;
                            legacySettings.ImportSettings(fileToOpen);
                        }


                        settingsHandler.PostLoadSettingsCorrections();

                        HWVersionUpdate(false);

                        if (settingsHandler.GetForceCompleteSaveEncryption())
                        {
                            treeView_ECUTuning.SelectedNode = treeView_ECUTuning.Nodes[0];
                        }
                        SendLoadedEvents();
                    }
                }
            }
        }

        public void Timer_Tick_UndoSaveTimer(object sender, EventArgs eArgs)
        {
            // No snapshots are taken until settings loading is complete.
            if (false == settingsLoadingComplete)
                return;

            if (settingsHandler.IsSettingsChangedSinceLastUndoSave())
            {
                Debug.WriteLine("Data changed -> Undo snapshot: " + LastSelectedTreeViewNodeTag);
                AddUndoStep();
            }
        }

        public void ClearUndoBuffer()
        {
            // The current state becomes the change-tracking baseline, and the history restarts
            // with one snapshot of it, which UndoCommand never goes below.
            settingsHandler.SettingsChangedSinceLastUndoSave_SaveCurrentState();
            Debug.WriteLine("Clear Undo buffer");
            undoStepList.Clear();
            AddUndoStep();
        }

        private void AddUndoStep()
        {
            // Snapshots after the current index are redo entries, and a new change drops them.
            // Example: 5 snapshots at index 2 remove indices 3 and 4, then the new one is appended
            // at index 3.
            if (undoStepList.Count > (LastUndoStepIndex + 1)) //Another save point is already available beyond current one, remove those.
            {
                int firstIndexToRemove = LastUndoStepIndex + 1;
                int elementCountToRemove = undoStepList.Count - firstIndexToRemove;

                undoStepList.RemoveRange(firstIndexToRemove, elementCountToRemove);
                Debug.WriteLine("Removing undo steps from " + firstIndexToRemove + ". Total items removed: " + elementCountToRemove);
            }

            var newStep = new UndoStep();
            // A snapshot is the full settings XML plus the tree page that was selected, so undo
            // can return to that page.
            newStep.SaveXMLData = settingsHandler.SaveSettingsToXMLString(false);
            newStep.SnapshotPageTag = LastSelectedTreeViewNodeTag;
            undoStepList.Add(newStep);
            LastUndoStepIndex = undoStepList.Count - 1;
        }

        private void UndoCommand()
        {
            // Any pending change is recorded first, so the snapshot at LastUndoStepIndex matches
            // what is on screen.
            Timer_Tick_UndoSaveTimer(null, null);  //Add last minute changes to the undo buffer, do not rely on timer and ticks

            // The snapshot at the index is the current state, so undo loads the one before it and
            // moves the index down, keeping the current one for redo. Example: index 3 loads
            // snapshot 2 and ends at 2. The page selected is the one stored with the snapshot
            // being undone.
            if (LastUndoStepIndex >= 1)
            {
                SelectNodeByText(undoStepList[LastUndoStepIndex].SnapshotPageTag);

                //It's actually not ok, since we already have a save of the current state. Just request an additional -1 step instead of adding a reversal to the stack!
                settingsHandler.LoadSettingsFromXMLString(undoStepList[LastUndoStepIndex - 1].SaveXMLData, new Version(0, 0), ECUSetting.ControllerId.ANY, true);
                // The restored state becomes the new baseline so the undo timer does not record it
                // as a fresh change.
                settingsHandler.SettingsChangedSinceLastUndoSave_SaveCurrentState();
                SendLoadedEvents();

                LastUndoStepIndex--;
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
            }
        }

        private void RedoCommand()
        {
            // Redo moves the index up first and then loads that snapshot; a beep means there is
            // nothing left to redo.
            if (undoStepList.Count > (LastUndoStepIndex + 1))
            {
                LastUndoStepIndex++;
                SelectNodeByText(undoStepList[LastUndoStepIndex].SnapshotPageTag);
                settingsHandler.LoadSettingsFromXMLString(undoStepList[LastUndoStepIndex].SaveXMLData, new Version(0, 0), ECUSetting.ControllerId.ANY, true);
                settingsHandler.SettingsChangedSinceLastUndoSave_SaveCurrentState();
                SendLoadedEvents();
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
            }
        }


        private void ButtonSaveClick(object sender, EventArgs e)
        {
            if (ActiveSaveFileValid)
            {
                // With a valid active file a popup offers overwriting it or Save As; without one,
                // Save As opens directly.
                ContextMenuStrip saveMenu = new ContextMenuStrip();
                ToolStripMenuItem saveItem = new ToolStripMenuItem();
                saveItem.Text = "Save";
                saveItem.Image = FenleLin.Properties.Resources.Save_16;
                saveItem.Click += (menuSender, ex) =>
                {
                    settingsHandler.SaveSettingsToFile(ActiveSaveFile, true);
                };
                ToolStripMenuItem saveAsItem = new ToolStripMenuItem();
                saveAsItem.Text = "Save as...";
                saveAsItem.Image = FenleLin.Properties.Resources.Save_as_16;
                saveAsItem.Click += (menuSender, ex) =>
                {
                    OpenSaveAsDialog();
                };
                saveMenu.Items.Add(saveItem);
                saveMenu.Items.Add(saveAsItem);



                // The menu opens at the save button's top-left corner.
                saveMenu.Show(ButtonSave, new Point(0, 0));
            }
            else
            {
                OpenSaveAsDialog();
            }
        }

        private void OpenSaveAsDialog()
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            // When encryption is required, only the encrypted extension can be chosen.
            if (settingsHandler.GetForceCompleteSaveEncryption())
                saveDialog.Filter = "FenleLin Encrypted save files (*.FenleLin-encrypted-save)|*.FenleLin-encrypted-save";
            else
                saveDialog.Filter = "FenleLin save files (*.FenleLin-save)|*.FenleLin-save";
            saveDialog.Title = "Select a file to save";
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                if (saveDialog.FileName != string.Empty)
                {
                    // The active file becomes the path returned by SaveSettingsToFile, not the
                    // name typed in the dialog.
                    ActiveSaveFile = settingsHandler.SaveSettingsToFile(saveDialog.FileName, true);
                    ActiveSaveFileValid = true;
                }
            }
        }

        private void ButtonDisconnectClick(object sender, EventArgs e)
        {
            SetAutoConnect(false);
        }

        private void ButtonConnectClick(object sender, EventArgs e)
        {
            SetAutoConnect(true);
        }

        private void StartTestLogToolStripMenuItemClick(object sender, EventArgs e)
        {
            //All test log data are now logged from the GUI, previously it was done by the ECU.
            if (logFileTest.ShowFileDialogAndOpenLog(realtimeDataHandler, settingsHandler, realtimeDataHandler.GetAllItemsIndexList(), realtimeLogCtrl.LogDataHandler.LoggingRate))
            {
                buttonStopLog.Visible = true;
                buttonStartLog.Visible = false;
            }
        }

        private void StopTestLogToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The buttons are swapped before the log is stopped, whatever state it was in.
            buttonStopLog.Visible = false;
            buttonStartLog.Visible = true;
            logFileTest.StopLog();
        }

        //Jump to undefined settings
        private void VisaOvanvändaInställingarToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Lists the names of settings whose SettingUsed is false, one per line; if there are
            // none, the message box is empty.
            string undefSet = "";
            for (int i = 0; i < settingsHandler.GetItemCount(); i++)
            {
                if (false == settingsHandler.SettingsList[i].SettingUsed)
                {
                    undefSet += settingsHandler.SettingsList[i].Name + "\n";
                }
            }
            MessageBox.Show(undefSet);
        }

        private void DoLogPanelHeightAdjustment(int delta)
        {
            // A positive delta moves the log panel and tab control down, shrinks the tab control
            // and grows the left bar. The settings container follows the left bar only in the
            // small layout.
            panel2.Top += delta;
            fenleLinTabControl1.Top += delta;
            fenleLinTabControl1.Height -= delta;
            fenleLinTabControlLeftBar.Height += delta;

            if (SettingsFieldMaxSize == false)
                panelSettingsContainer.Height = fenleLinTabControlLeftBar.Height - 12;
        }

        private void Panel2MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //Adjust the panel heights if the user is dragging in the white space at the top of the log panel

            var mousePos = panel2.PointToScreen(e.Location);

            // Screen coordinates are used because panel2 moves during the drag, which would shift
            // panel-relative Y. -1 in logPanelLastY means no drag is in progress, so the first
            // move with the button down only records the position.
            if (e.Button == MouseButtons.Left)
            {
                if (logPanelLastY != -1)
                {
                    int newDelta = mousePos.Y - logPanelLastY;

                    // The running total keeps adding up outside the allowed range, but only totals
                    // strictly between -300 and 50 are applied, and only the change since the last
                    // applied total is passed on. Example: applied total 40, then +20 gives 60 and
                    // nothing happens; then -15 gives 45, which applies 45 - 40 = 5.
                    logPanelTotalHeightAdjustment += newDelta;

                    if (logPanelTotalHeightAdjustment < 50 && logPanelTotalHeightAdjustment > -300)
                    {
                        logPanelTotalHeightAdjustmentUsed = logPanelTotalHeightAdjustment;
                        DoLogPanelHeightAdjustment(logPanelTotalHeightAdjustment - logPanelTotalHeightAdjustmentUsedLast);
                        logPanelTotalHeightAdjustmentUsedLast = logPanelTotalHeightAdjustmentUsed;
                    }
                }

                logPanelLastY = mousePos.Y;
            }
            else
            {
                logPanelLastY = -1;
            }
        }
    }
}
