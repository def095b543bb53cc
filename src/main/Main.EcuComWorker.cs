/*
 * Runs one polling cycle of the ECU link per timer tick. It first moves a connection state machine
 * forward (DISABLED, NOCONNECTION, DRIVEROPEN, CONNECTED). While connected, it reads realtime data
 * and every data pack whose size the realtime data reports, then handles pending settings reads or
 * writes, queued general commands and log list or download requests. Any failed transfer sets the
 * status to NOCONNECTION, which skips the remaining ECU work in this tick and makes the next tick
 * reconnect. Results are left in shared fields, and the form is notified afterwards through
 * BeginInvoke calls.
 */
using FenleLin.Controls;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;
using FenleLin.Dialogs;
using TelveFen;
using System;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Diagnostics;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using System.Collections.Concurrent;
using Result = FenleLin.ECUCom.ECUComResult;

// ECU Connection Com Handling
namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Timer Elapsed handler that does one full communication cycle. Each stage runs only if
        /// conStatus is still CONNECTED when the stage is reached, so the stages form a chain that
        /// stops at the first failure. The local *OK flags record which stages ran, and the UI
        /// notifications at the end are chosen from them.
        /// </summary>
        private void ECUCOMWorker(Object sender, ElapsedEventArgs e)
        {
            // The timer stays disabled for the whole cycle and is re-enabled on the last line, so
            // a new tick cannot start while a slow transfer or a blocking message box is still
            // running.
            ECUComTimer.Enabled = false;

            HighResTimer watch_overAll = new HighResTimer();
            watch_overAll.Start();

            // This snapshot is compared with the final conStatus near the end to detect a new
            // connection or a lost one in this tick.
            lastConStatus = conStatus;  // Save old connection status

            // Declared outside the retry loop so that, after the loop, it holds the index of the
            // attempt that succeeded, or 3 when every attempt failed.
            int retryCounter = 0;

            // Only set when the connection is CONNECTED at the end of this tick but was not at the
            // start. It is the trigger for OnECUDisconnected.
            bool ECULost = false;
            bool ECUValid = false;
            bool RealtimeDataOK = false;
            bool InjRtDataOK = false;
            bool TriggerLoggerDataOK = false;
            bool CanAnalyzerDataOK = false;
            bool TriggerOscDataOK = false;
            bool CELDataOK = false;
            bool PDMCELDataOK = false;

            // ecuComEnable switches the link on and off. Re-enabling moves DISABLED to
            // NOCONNECTION so the connect step below runs in this same tick. Disabling from any
            // other state disconnects the port.
            if (conStatus == ECUConStatusEnum.DISABLED)
            {
                if (ecuComEnable)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;  // Start engine to pick up connection
                }
            }
            else
            {
                if (!ecuComEnable)
                {
                    conStatus = ECUConStatusEnum.DISABLED;
                    ecuCon.Disconnect();
                }
            }

            // The stages use separate ifs rather than else-ifs. A single tick can therefore go
            // from NOCONNECTION through DRIVEROPEN to CONNECTED and read realtime data straight
            // away.
            if (conStatus == ECUConStatusEnum.NOCONNECTION)
            {
                // Connect
                realtimeDataHandler.DoFullECURead = true;

                // DoFullECURead is set before every connect attempt, so the first realtime read
                // after a connection is a full one. ERROR_CONNECT_NOTARGET leaves the status at
                // NOCONNECTION without a message, so the port is simply tried again on the next
                // tick.
                Result res = ecuCon.OpenECUPort(ECUConnection.ECUGeneration.ALL);
                if (res == Result.OK)
                {
                    conStatus = ECUConStatusEnum.DRIVEROPEN;
                }
                else if(res == Result.ERROR_CONNECT_NOTARGET)
                {
                    // Do nothing, no status update...
                }
                else
                {
                    UpdateConnectionStatusMessage.ShowStatusMessage("OpenECUPort failed! (" + res.ToString() + ")");
                }
            }
            // Port is open; the bootloader status is checked before anything else.
            // ERROR_READ_TIMEOUT leaves the status at DRIVEROPEN with no message, so ReadStatus is
            // retried on the next tick. Any other error falls back to NOCONNECTION.
            if (conStatus == ECUConStatusEnum.DRIVEROPEN)
            {
                int bootStatus = 0;
                Result getBootStatusRes = ecuCon.ReadStatus(ECUConnection.EcuTarget.Ecu, ref bootStatus);
                if(getBootStatusRes == Result.OK)
                {
                    // A nonzero boot status means a failed firmware upload. The connection is not
                    // used, and auto-connect is turned off.
                    if(bootStatus != 0) // If not OK
                    {
                        // MessageBox.Show is called from this worker thread and blocks until the
                        // user closes it. The timer stays disabled during that time, so polling
                        // pauses.
                        MessageBox.Show("Firmware upload failed!\n Reboot ECU and restart Mtune and try to upload new firmware again!\n" +
                            "If problem persist, please contact support!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        conStatus = ECUConStatusEnum.NOCONNECTION;
                        UpdateConnectionStatusMessage.ShowStatusMessage("Bootloader failure detected!");
                        // SetAutoConnect is posted to the form's thread without waiting, so it
                        // runs after this tick has moved on.
                        this.BeginInvoke(new MethodInvoker(() =>
                        {
                            SetAutoConnect(false);
                        }));
                    }
                    else
                    {
                        ECUConnection.ECUVersionStruct ecuVerStruct;
                        Result getVerRes = ecuCon.ECUGetVersion(ECUConnection.EcuTarget.Ecu, out ecuVerStruct);
                        // The version struct and the main ECU's detected and valid flags are
                        // stored before getVerRes is checked, so they are set even when the
                        // version read fails.
                        VersionStructFromECUs[ECUSetting.ControllerId.MAINECU] = ecuVerStruct;
                        ECUsDetected[ECUSetting.ControllerId.MAINECU] = true;
                        ECUsComValid[ECUSetting.ControllerId.MAINECU] = true;

                        if(getVerRes == Result.OK)
                        {
                            ECUValid = true;

                            // Bit 0x02 of hwSystemBits marks PDM 1 as present. It is flagged as
                            // detected but not yet valid until its own version read succeeds
                            // below.
                            if ((ecuVerStruct.hwSystemBits & 0x02) > 0)
                            {
                                ECUsDetected[ECUSetting.ControllerId.Pdm1] = true;
                                ECUsComValid[ECUSetting.ControllerId.Pdm1] = false;
                                UpdateConnectionStatusMessage.ShowStatusMessage("PDM 1 Detected!");
                            }
                            // The PDM is queried whenever ECUDetected reports it, which includes
                            // the case set just above. A failed PDM version read only leaves the
                            // PDM invalid and does not stop the main ECU from becoming CONNECTED.
                            if (ECUDetected(ECUSetting.ControllerId.Pdm1))
                            {
                                ECUConnection.ECUVersionStruct pdmVerStruct;
                                Result getPDMVerRes = ecuCon.ECUGetVersion(ECUConnection.EcuTarget.Pdm1, out pdmVerStruct);
                                VersionStructFromECUs[ECUSetting.ControllerId.Pdm1] = pdmVerStruct;
                                if (getPDMVerRes == Result.OK)
                                {
                                    ECUsComValid[ECUSetting.ControllerId.Pdm1] = true;
                                }
                                else
                                {
                                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUGetVersion from PDM failed! (" + getPDMVerRes.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                                }
                            }

                            // Entering CONNECTED here is what the transition check near the end
                            // treats as a new connection.
                            conStatus = ECUConStatusEnum.CONNECTED;
                        }
                        else
                        {
                            conStatus = ECUConStatusEnum.NOCONNECTION;
                        }
                    }
                }
                else if(getBootStatusRes == Result.ERROR_READ_TIMEOUT)
                {
                    // Do nothing, no status update...
                }
                else
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUGetBootstatus failed! (" + getBootStatusRes.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
            }

            // One stopwatch is restarted for several timed transfers below (invalidation list,
            // settings read, settings write). Its ToString is used in the duration messages.
            HighResTimer watch_ECURealtimeDataRead = new HighResTimer();
            if (conStatus == ECUConStatusEnum.CONNECTED)
            {
                Result res = Result.OK;

                // Up to three attempts. The first uses ReadRealtimeData, and each retry uses
                // ReadFullRealtimeData. All attempts pass the seconds elapsed since start as the
                // sample time.
                for (retryCounter = 0; retryCounter < 3; retryCounter++)
                {
                    if(retryCounter == 0)
                        res = ecuCon.ReadRealtimeData(ref realtimeDataHandler, TimeSinceStart.Elapsed.TotalSeconds);
                    else
                        res = ecuCon.ReadFullRealtimeData(ref realtimeDataHandler, TimeSinceStart.Elapsed.TotalSeconds);

                    if (res == Result.OK)
                    {
                        break; // Negative exit, continue watch dog...
                    }
                }

                // Example: attempt 0 fails and attempt 1 succeeds, so the loop breaks with
                // retryCounter = 1 and "success after retry 1" is shown. If all three fail, res is
                // not OK and the connection is dropped.
                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECURealtimeDataRead failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                else if(retryCounter > 0)
                {
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECURealtimeDataRead success after retry " + retryCounter.ToString());
                }

                // Set whenever this block ran, whatever res was. OnECURealtimeData is therefore
                // also posted after a failed read.
                RealtimeDataOK = true;
            }

            // Each "Datapack ..." realtime value gives the byte count of a pending data block. The
            // block is fetched only when that count is nonzero and the link is still CONNECTED.
            // The number passed first to ReadBlocks selects the block, and the result buffer is a
            // shared field that the matching UI event handler reads.
            if (conStatus == ECUConStatusEnum.CONNECTED && realtimeDataHandler["Datapack injresistancetest"].Value != 0)
            {
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 48, 0, (int)realtimeDataHandler["Datapack injresistancetest"].Value, ref injectorResitanceTestResultData);

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                InjRtDataOK = true;
            }

            // The length is read from the realtime data even when not connected. In that case it
            // just holds the last value seen, and the block is not read.
            int triggerLoggerLength = (int)realtimeDataHandler["Datapack triggerlogger"].Value;
            if (conStatus == ECUConStatusEnum.CONNECTED && triggerLoggerLength > 0)
            {
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 49, 0, triggerLoggerLength, ref triggerLoggerResultData);

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                TriggerLoggerDataOK = true;
            }

            int CanTxtDataSize = (int)realtimeDataHandler["Datapack CAN"].Value;
            if (conStatus == ECUConStatusEnum.CONNECTED && CanTxtDataSize > 0)
            {
                // The CAN buffer is filled under canAnalyzerResultDataLock, so code that takes the
                // same lock never sees a half-written buffer.
                lock (canAnalyzerResultDataLock)
                {
                    Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 56, 0, CanTxtDataSize, ref canAnalyzerResultData, 510);

                    if (res != Result.OK)
                    {
                        conStatus = ECUConStatusEnum.NOCONNECTION;
                        UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                    }
                }
                CanAnalyzerDataOK = true;
            }

            // The invalidation list names ECU memory regions whose contents changed. Each region
            // is then read and queued for other code to consume.
            int invListLength = (int)realtimeDataHandler["Datapack Invalidation"].Value;
            if (conStatus == ECUConStatusEnum.CONNECTED && invListLength > 0)
            {
                byte[] invListData = null;
                watch_ECURealtimeDataRead.Start();
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 57, 0, invListLength, ref invListData, 511);

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }

                // Records are 7 bytes each. If the total length is not a multiple of 7, or nothing
                // was read, the whole list is ignored.
                if (invListData != null && (invListData.Length % 7) == 0)  // 7 bytes per item
                {
                    for (int i = 0; i < (invListData.Length / 7); i++)
                    {
                        ECUConnection.ECUMemInvalidationStruct memInfo;

                        memInfo.bits = invListData[i * 7];
                        // Byte 0 is bits, bytes 1 to 4 are the address and bytes 5 and 6 the
                        // length, read with BitConverter in the machine's byte order. Example: a
                        // 14-byte list has two records; the second record's address comes from
                        // bytes 8 to 11 and its length from bytes 12 and 13.
                        memInfo.addr = BitConverter.ToUInt32(invListData, (i * 7) + 1);
                        memInfo.length = BitConverter.ToUInt16(invListData, (i * 7) + 5);
                        memInfo.dataBuffer = null;

                        // Records with a length of 512 or more, or an address of 65000 or more,
                        // are logged to the console and skipped. The remaining records are still
                        // processed.
                        if(memInfo.length >= 512 || memInfo.addr >= 65000)
                        {
                            Console.WriteLine("Invalid Mem Invalidation data");
                            continue;
                        }

                        // A failed region read drops the connection, but the loop still goes on to
                        // read the remaining records.
                        res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 5, (int)memInfo.addr, (int)memInfo.length, ref memInfo.dataBuffer);

                        if (res != Result.OK)
                        {
                            conStatus = ECUConStatusEnum.NOCONNECTION;
                            UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                        }
                        else
                        {
                            // Only successfully read regions are queued, each carrying its own
                            // dataBuffer filled by ReadBlocks.
                            ecuMemoryInvalidationDataList.Enqueue(memInfo);
                        }
                    }
                }
            }

            if (conStatus == ECUConStatusEnum.CONNECTED && realtimeDataHandler["Datapack DebugText"].Value != 0)
            {
                // Preallocated 512-byte buffer, passed by ref so ReadBlocks may replace it.
                byte[] buffer = new byte[512];
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 52, 0, (int)realtimeDataHandler["Datapack DebugText"].Value, ref buffer);

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                else
                {
                    // The received bytes are decoded as UTF-8 and shown directly as a status
                    // message.
                    string str = Encoding.UTF8.GetString(buffer);
                    UpdateConnectionStatusMessage.ShowStatusMessage(str);
                }
            }

            if (conStatus == ECUConStatusEnum.CONNECTED && realtimeDataHandler["Datapack triggerosc"].Value != 0)
            {
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 50, 0, (int)realtimeDataHandler["Datapack triggerosc"].Value, ref triggerOscResultData);

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                TriggerOscDataOK = true;
            }

            // The counter is only incremented while CONNECTED, and the increment happens before
            // the Datapack check. Values 0 to 10 fail the test, so CEL is read at the earliest on
            // the 12th connected tick after a reset. If the CEL count is 0 at that point, the
            // counter keeps growing, and the first tick with a nonzero count reads immediately.
            if (conStatus == ECUConStatusEnum.CONNECTED && getCELDataCounter++ > 10 && realtimeDataHandler["Datapack CEL"].Value != 0)
            {
                // Two bytes more than the reported CEL count are requested.
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Ecu, 51, 0, (int)realtimeDataHandler["Datapack CEL"].Value + 2, ref CELResultData);

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                CELDataOK = true;

                getCELDataCounter = 0;
            }

            // Same scheme for the PDM, but the counter only advances while PDM 1 is detected and
            // valid. Values 0 to 39 fail, so a read happens at most once every 41 such ticks.
            if (conStatus == ECUConStatusEnum.CONNECTED && ECUDetectedAndValid(ECUSetting.ControllerId.Pdm1) && getPDMCELDataCounter++ > 39 && realtimeDataHandler["Datapack PDM CEL"].Value != 0)
            {
                Result res = ecuCon.ReadBlocks(ECUConnection.EcuTarget.Pdm1, 51, 0, (int)realtimeDataHandler["Datapack PDM CEL"].Value + 2, ref PDMCELResultData);
                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                    UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock PDM failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                }
                PDMCELDataOK = true;

                getPDMCELDataCounter = 0;
            }

            // Incremented on every tick, whatever the connection state.
            comSupervisionCntr++;

            // Settings transfers requested elsewhere are serviced here. A read request takes
            // priority, so a pending write waits while a read is requested.
            if (settCommandReadHandler.GetReadRequest() || settCommandWriteHandler.GetWritePending())
            {
                // Without a connection, both handlers get ERROR_PORTNOTOPEN straight away instead
                // of waiting for a reconnect.
                if (conStatus != ECUConStatusEnum.CONNECTED)
                {
                    settCommandReadHandler.SetResult(Result.ERROR_PORTNOTOPEN);
                    settCommandWriteHandler.SetResult(Result.ERROR_PORTNOTOPEN);
                }
                else
                {
                    Result res = Result.ERROR_COMMANDERR;
                    // Records whether this tick served a read. The existing rule below uses it to
                    // decide whether the write handler receives a result.
                    bool readDone = settCommandReadHandler.GetReadRequest();
                    if (readDone)
                    {
                        watch_ECURealtimeDataRead.Start();
                        // The main ECU settings are read into settingsHandlerTemp. The PDM read
                        // below writes into the same temporary handler.
                        res = ecuCon.ReadSettings(ECUSetting.ControllerId.MAINECU, ref settingsHandlerTemp, true, null);
                        UpdateConnectionStatusMessage.ShowStatusMessage("ECU read completed in " + watch_ECURealtimeDataRead.ToString() + ".");
                     
                        if (res != Result.OK)
                        {
                            UpdateConnectionStatusMessage.ShowStatusMessage("ECUSettingsLoadFromECU failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                        }

                        // The PDM is read only after the main read succeeded. A PDM failure also
                        // marks PDM 1 as not valid, which stops later PDM stages until it is
                        // validated again.
                        if (ECUDetectedAndValid(ECUSetting.ControllerId.Pdm1) && res == Result.OK)
                        {
                            watch_ECURealtimeDataRead.Start();
                            res = ecuCon.ReadSettings(ECUSetting.ControllerId.Pdm1, ref settingsHandlerTemp, true, null);
                            UpdateConnectionStatusMessage.ShowStatusMessage("PDM read completed in " + watch_ECURealtimeDataRead.ToString() + ".");

                            if (res != Result.OK)
                            {
                                UpdateConnectionStatusMessage.ShowStatusMessage("ECUSettingsLoadFromPDM failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                                ECUsComValid[ECUSetting.ControllerId.Pdm1] = false;
                            }
                        }
                    }
                    else if (settCommandWriteHandler.GetWritePending())
                    {
                        watch_ECURealtimeDataRead.Start();
                        // Up to three write attempts with a 100 ms sleep after each failed one,
                        // including the last. Example: three failures add about 300 ms to this
                        // tick before the error is reported.
                        for (int ecuWriteRetry = 0; ecuWriteRetry < 3; ecuWriteRetry++)
                        {
                            res = ecuCon.WriteSettings(ECUSetting.ControllerId.MAINECU, ecuWriteBuffer_ECU);
                            if (res == Result.OK)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                            UpdateConnectionStatusMessage.ShowStatusMessage("Retrying write... ");
                        }

                        UpdateConnectionStatusMessage.ShowStatusMessage("ECU write completed in " + watch_ECURealtimeDataRead.ToString() + ".");

                        if (res != Result.OK)
                        {
                            UpdateConnectionStatusMessage.ShowStatusMessage("ECUSettingsWriteToECU failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                        }

                        // The PDM write uses its own buffer and the same retry scheme, and runs
                        // only after the ECU write succeeded.
                        if (ECUDetectedAndValid(ECUSetting.ControllerId.Pdm1) && res == Result.OK)
                        {
                            watch_ECURealtimeDataRead.Start();
                            for (int ecuWriteRetry = 0; ecuWriteRetry < 3; ecuWriteRetry++)
                            {
                                res = ecuCon.WriteSettings(ECUSetting.ControllerId.Pdm1, ecuWriteBuffer_PDM);
                                if (res == Result.OK)
                                {
                                    break;
                                }
                                Thread.Sleep(100);
                                UpdateConnectionStatusMessage.ShowStatusMessage("Retrying PDM write... ");
                            }

                            UpdateConnectionStatusMessage.ShowStatusMessage("PDM write completed in " + watch_ECURealtimeDataRead.ToString() + ".");

                            if (res != Result.OK)
                            {
                                UpdateConnectionStatusMessage.ShowStatusMessage("ECUSettingsWriteToPDM failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                                ECUsComValid[ECUSetting.ControllerId.Pdm1] = false;
                            }
                        }
                    }
                    watch_ECURealtimeDataRead.Sample();
                    // Any failed settings operation drops the connection. A pending write is only
                    // given a result when the write itself ran this tick.
                    if (res != Result.OK)
                    {
                        conStatus = ECUConStatusEnum.NOCONNECTION;
                    }
                    settCommandReadHandler.SetResult(res);
                    if (!readDone)
                        settCommandWriteHandler.SetResult(res);
                }
            }

            // Queued general commands are stored as three parallel lists. Index i in each list
            // forms one command: the id and its two parameters.
            if (conStatus == ECUConStatusEnum.CONNECTED && ECUGeneralCommand_commandIDList.Count > 0)
            {
                Result res = Result.OK;
                // Sending stops at the first failure.
                for (int i = 0; i < ECUGeneralCommand_commandIDList.Count; i++)
                {
                    HighResTimer wo = new HighResTimer();
                    wo.Start();
                    res = ecuCon.WriteData(ECUSetting.ControllerId.MAINECU, ECUGeneralCommand_commandIDList[i], ECUGeneralCommand_param1List[i], ECUGeneralCommand_param2List[i]);
                    wo.Sample();
                    if (res != Result.OK)
                    {
                        UpdateConnectionStatusMessage.ShowStatusMessage("ECUSendGeneralCommand failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                        break;
                    }
                }
                // All three lists are cleared whether or not every command was sent, so commands
                // after a failed one are dropped rather than retried.
                ECUGeneralCommand_commandIDList.Clear();
                ECUGeneralCommand_param1List.Clear();
                ECUGeneralCommand_param2List.Clear();

                if (res != Result.OK)
                {
                    conStatus = ECUConStatusEnum.NOCONNECTION;
                }
            }

            // Same for PDM commands, but here a failure only shows a message and does not change
            // conStatus.
            if (conStatus == ECUConStatusEnum.CONNECTED && PDMGeneralCommand_commandIDList.Count > 0)
            {
                Result res = Result.OK;
                for (int i = 0; i < PDMGeneralCommand_commandIDList.Count; i++)
                {
                    HighResTimer wo = new HighResTimer();
                    wo.Start();
                    res = ecuCon.WriteData(ECUSetting.ControllerId.Pdm1, PDMGeneralCommand_commandIDList[i], PDMGeneralCommand_param1List[i], PDMGeneralCommand_param2List[i]);
                    wo.Sample();
                    // Each PDM command's duration is written to the debug output in microseconds.
                    Debug.WriteLine(wo.ElapsedMicroseconds().ToString() + "µs");
                    if (res != Result.OK)
                    {
                        UpdateConnectionStatusMessage.ShowStatusMessage("PDMSendGeneralCommand failed! (" + res.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                        break;
                    }
                }
                PDMGeneralCommand_commandIDList.Clear();
                PDMGeneralCommand_param1List.Clear();
                PDMGeneralCommand_param2List.Clear();
            }

            if (conStatus == ECUConStatusEnum.CONNECTED)
            {
                // A one-shot request for the ECU's list of flash logs. It is cleared, and the list
                // marked available, even when reading it failed.
                if (requestLogDataInfo)
                {
                    ECULogHandler logInfoHandler = new ECULogHandler();
                    logInfoHandler.EcuConnection = ecuCon;
                    logInfoHandler.RtDataHandler = realtimeDataHandler;
                    logInfoHandler.SettingsHandler = settingsHandler;

                    logInfoHandler.GetLogListFromECU();

                    if (logInfoHandler.result != Result.OK)
                    {
                        conStatus = ECUConStatusEnum.NOCONNECTION;
                        UpdateConnectionStatusMessage.ShowStatusMessage("ECUReadDataBlock failed! (" + logInfoHandler.result.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                    }

                    // The list is taken from the handler even after a failure.
                    ecuFlashLogFileInfoList = logInfoHandler.ecuFlashLogFileList;

                    requestLogDataInfo = false;
                    logDataInfoAvalible = true;
                }

                // All pending download requests go to one DownloadLogs call.
                if (ecuLogDownLoadRequestList.Count > 0)
                {
                    ECULogHandler ldh = new ECULogHandler();
                    ldh.EcuConnection = ecuCon;
                    ldh.RtDataHandler = realtimeDataHandler;
                    ldh.SettingsHandler = settingsHandler;

                    // The first request's file path is captured before downloading, because it is
                    // the file that may be reopened afterwards.
                    string openFile = ecuLogDownLoadRequestList[0].filePath;

                    ldh.DownloadLogs(ecuLogDownLoadRequestList);
                    if (ldh.result != Result.OK)
                    {
                        conStatus = ECUConStatusEnum.NOCONNECTION;
                        UpdateConnectionStatusMessage.ShowStatusMessage("Log download failed! ECUReadDataBlock failed! ("+ ldh.result.ToString() + ", NACK= " + ecuCon.LastTargetError.ToString() + ")");
                    }
                    if(ldh.result == Result.OK)
                    {
                        // After a successful download, and only if OpenECULogWhenDone is set and
                        // the file exists, the path is handed over to be opened, and
                        // logFileOpeningDone is reset so the open is treated as pending.
                        if (OpenECULogWhenDone)  // We should restart open...
                        {
                            if(File.Exists(openFile))
                            {
                                logFileToOpenPath = openFile;
                                logFileOpeningDone = false;
                                // The flash log dialog, if it is still open, is told on the UI
                                // thread to close and restart logging.
                                if(ecuFlashLogDialog != null && !ecuFlashLogDialog.IsDisposed)
                                    ECUStatic.InvokeIfRequired(this, new MethodInvoker(delegate { ecuFlashLogDialog.CloseRestartLogging(); }));
                            }
                        }
                    }
                }
            }

            // Total duration of this tick in microseconds, including any message box or retry
            // sleeps, is appended to ecuComTimeList.
            watch_overAll.Sample();
            ecuComTimeList.Add(watch_overAll.ElapsedMicroseconds());

            // Connection state change monitor
            if (lastConStatus != ECUConStatusEnum.CONNECTED && conStatus == ECUConStatusEnum.CONNECTED)
            {
                // New Connection established
                newConnect = true;
                // Caches are cleared both on a new connection and on a lost one, so data from a
                // previous session is not reused.
                ecuCon.ClearCaches();
                UpdateConnectionStatusMessage.ShowStatusMessage("ECU Connected.");
            }
            else if (lastConStatus == ECUConStatusEnum.CONNECTED && conStatus != ECUConStatusEnum.CONNECTED)
            {
                // Connection lost
                ECULost = true;
                ecuCon.ClearCaches();
            }
            lastConStatus = conStatus;  // Save old connection status

            // ecuComOnline mirrors the final state of this tick for code outside the worker.
            if (conStatus == ECUConStatusEnum.CONNECTED)
            {
                ecuComOnline = true;
            }
            else
            {
                ecuComOnline = false;
            }

            if (ECUValid)
            {
                // The notifications below are posted to the form's thread without waiting, in this
                // order. Version data is posted on every tick where the version read succeeded,
                // not only on a new connection.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    OnECUVersionData();
                }));
            }

            if (newConnect)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    OnECUConnected();
                }));
                // newConnect is a field. It is reset once the OnECUConnected call is queued, so it
                // fires once per connection.
                newConnect = false;
            }

            if(RealtimeDataOK)
            {
                // Created is checked before posting realtime and data-pack events, so nothing is
                // posted to a form whose window does not exist yet.
                if (Created)
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        OnECURealtimeData();
                    }));
            }

            if (ECULost)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    OnECUDisconnected();
                }));
            }

            if (InjRtDataOK)
            {
                // Each data-pack event fires only if its block ran this tick and a handler is
                // attached. The lambda reads the event field again when it runs on the UI thread.
                if (InjResistanceTestDataEvent != null)
                {
                    if (Created)
                        this.BeginInvoke(new MethodInvoker(() =>
                        { InjResistanceTestDataEvent(this, EventArgs.Empty); }));
                }
            }
            
            if (TriggerLoggerDataOK)
            {
                if (TriggerLoggerDataEvent != null)
                {
                    if (Created)
                        this.BeginInvoke(new MethodInvoker(() =>
                        { TriggerLoggerDataEvent(this, EventArgs.Empty); }));

                }
            }

            if (TriggerOscDataOK)
            {
                if (TriggerOscDataEvent != null)
                {
                    if (Created)
                        this.BeginInvoke(new MethodInvoker(() =>
                        { TriggerOscDataEvent(this, EventArgs.Empty); }));

                }
            }

            if (CELDataOK)
            {
                if (CELDataEvent != null)
                {
                    if (Created)
                        this.BeginInvoke(new MethodInvoker(() =>
                        { CELDataEvent(this, EventArgs.Empty); }));

                }
            }
            if (CanAnalyzerDataOK)
            {
                if (CANAnalyzerDataEvent != null)
                {
                    if (Created)
                        this.BeginInvoke(new MethodInvoker(() =>
                        { CANAnalyzerDataEvent(this, EventArgs.Empty); }));

                }
            }

            if (PDMCELDataOK)
            {
                if (PDMCELDataEvent != null)
                {
                    if (Created)
                        this.BeginInvoke(new MethodInvoker(() =>
                        { PDMCELDataEvent(this, EventArgs.Empty); }));
                }
            }

            // Re-enables the timer so the next cycle can start.
            ECUComTimer.Enabled = true;
        }

        /// <summary>
        /// Forwards the notice of newly added realtime data to the realtime log control.
        /// </summary>
        public void NewRealtimeData()
        {
            realtimeLogCtrl.NewDataAdded();
        }


        /// <summary>
        /// Builds the in-memory plot log over the realtime data handler, adding the EGT, speed,
        /// lambda and boost value groups.
        /// </summary>
        public void InitMemLogging()
        {
            RealtimeDataPlotLogHandler RealtimeDataPlotLogHandler = new RealtimeDataPlotLogHandler(realtimeDataHandler);
            RealtimeDataPlotLogHandler.AddValueGroup(realtimeDataHandler.EGTGroupList);
            RealtimeDataPlotLogHandler.AddValueGroup(realtimeDataHandler.SpeedGroupList);
            RealtimeDataPlotLogHandler.AddValueGroup(realtimeDataHandler.LambdaGroupList);
            RealtimeDataPlotLogHandler.AddValueGroup(realtimeDataHandler.BoostGroupList);
            // Channels 219 to 221 get a fixed plot range of -1 to 1.
            RealtimeDataPlotLogHandler.SetChMaxValue(219, 1);
            RealtimeDataPlotLogHandler.SetChMaxValue(220, 1);
            RealtimeDataPlotLogHandler.SetChMaxValue(221, 1);
            RealtimeDataPlotLogHandler.SetChMinValue(219, -1);
            RealtimeDataPlotLogHandler.SetChMinValue(220, -1);
            RealtimeDataPlotLogHandler.SetChMinValue(221, -1);

            realtimeLogCtrl.freezeFrameHandler = freezeFrameHandler;
            realtimeLogCtrl.autoTuner = autoTune;
            realtimeLogCtrl.rtDataHandler = realtimeDataHandler;
            realtimeLogCtrl.settingsHandler = settingsHandler;

            // The control receives the shared freeze-frame, auto-tune, realtime and settings
            // handlers first, and the plot log handler last.
            realtimeLogCtrl.LogDataHandler = RealtimeDataPlotLogHandler;
        }

        /// <summary>
        /// Returns true for every tag; helpTag is not used.
        /// </summary>
        private bool DropDownSelectionIsHelpAvailible(string helpTag)
        {
            return true;
        }
    }
}
