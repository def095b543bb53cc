// Stand-in for the ECU device: one controller, the ECU or a PDM behind it. It holds a settings
// image, a realtime image (the ECU's, with a small engine simulation moving the channels, and
// throttle bodies that follow the program's throttle test commands and a pedal someone presses), a
// trigger log (the ECU's, while its "TriggerLogger Mode" setting is 1), a boot status, and a
// 1 MiB flash the bootloader commands erase and write (the written firmware stays in memory).
// Read/Accept/Write answer one command each: 0x80 (done) or a refusal code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace EcuStandIn
{
    public sealed class StandInDevice
    {
        public const byte Ack = 0x80;
        public const byte NackUnknownCommand = 0x01;
        public const byte NackChecksum = 0x02;
        public const byte NackNotAllowed = 0x03;
        /// <summary>Past the end of the data; the program reads it as "no more data".</summary>
        public const byte NackOutOfRange = 48;

        /// <summary>What one link has seen: the realtime image as last sent, the changes to send, a PDM reply waiting.</summary>
        public sealed class Session
        {
            public byte[] RealtimeSent;
            public byte[] Changes = new byte[0];
            public byte[] PdmReply;
            /// <summary>What the PDM behind the ECU has sent over this link.</summary>
            public Session Pdm;
        }

        // Flash at 0x08000000: four 16 KiB sectors, one of 64 KiB, seven of 128 KiB. The info
        // page (image header) is sector 2, the program starts at sector 3.
        private static readonly int[] SectorSizes = { 0x4000, 0x4000, 0x4000, 0x4000, 0x10000, 0x20000, 0x20000, 0x20000, 0x20000, 0x20000, 0x20000, 0x20000 };
        private const int InfoPage = 0x8000;
        private const int ProgramStart = 0xC000;
        // Trigger log: the last 32 tooth intervals of a 36-1 wheel, one 32-bit word each: time in
        // microseconds in bits 0-23, flags above (0x01 had cam sync, 0x02 in sync).
        private const int TriggerLogWords = 32;

        private readonly bool isPdm;
        private readonly StandInDefinitions definitions;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly byte[] settings = new byte[0x10000];
        private readonly byte[] realtime;
        private readonly byte[] flash = new byte[0x100000];
        private readonly bool[] programmed = new bool[0x100000];
        private readonly List<byte> upload = new List<byte>();
        private byte bootStatus;
        private byte mode;
        private readonly int triggerModeAddress = -1;
        private readonly byte[] triggerLog = new byte[TriggerLogWords * 4];
        private int tooth;
        // Throttle bodies 1 and 2: the test duty (%) general commands 5109/5110 last set.
        private readonly double[] throttleDuty = new double[2];
        /// <summary>How far the accelerator pedal is pressed (0-100 %).</summary>
        public double PedalPercent;

        public readonly uint Serial;
        public readonly ushort DeviceId;
        /// <summary>The PDM on the ECU's tunnel (command 47), null on a PDM.</summary>
        public StandInDevice Pdm;

        public StandInDevice(StandInDefinitions definitions, bool isPdm, ushort deviceId, uint serial)
        {
            this.definitions = definitions;
            this.isPdm = isPdm;
            DeviceId = deviceId;
            Serial = serial;
            realtime = new byte[isPdm ? 0 : definitions.RealtimeSize];
            for (int index = 0; index < flash.Length; index++)
                flash[index] = 0xFF;
            StandInDefinitions.SettingPlace triggerMode = definitions.Settings.Find(place => place.Name == "TriggerLogger Mode" && !place.OnPdm);
            if (!isPdm && triggerMode != null)
                triggerModeAddress = triggerMode.Address;
        }

        /// <summary>Starts in the bootloader (boot status 1), as a unit whose update did not finish.</summary>
        public void EnterBootloader()
        {
            bootStatus = 1;
        }

        public byte Read(Session session, byte command, int address, int length, out byte[] data)
        {
            data = new byte[length];
            switch (command)
            {
                case 1:
                    byte[] version = VersionBytes();
                    Array.Copy(version, data, Math.Min(version.Length, length));
                    return Ack;
                case 5:
                    return CopyOut(settings, address, data);
                case 16:
                    if (address == 0)
                    {
                        Simulate();
                        session.RealtimeSent = new byte[realtime.Length];
                    }
                    byte code = CopyOut(realtime, address, data);
                    if (code == Ack && session.RealtimeSent != null)
                        Array.Copy(data, 0, session.RealtimeSent, address, length);
                    return code;
                case 19:
                    Simulate();
                    session.Changes = ChangesSinceSent(session);
                    // Without a whole image sent first, a size over 1000 makes the program read the whole image.
                    Array.Copy(BitConverter.GetBytes(session.RealtimeSent == null ? (ushort)0xFFFF : (ushort)session.Changes.Length), data, Math.Min(2, length));
                    return Ack;
                case 18:
                    return CopyOut(session.Changes, address, data);
                case 22:
                    if (length > 0)
                        data[0] = bootStatus;
                    return Ack;
                case 55:
                    // CRC of each 4 KiB page of the first `address` bytes of the settings image.
                    for (int page = 0; page * 4 + 4 <= length && page * 4096 < address && address <= settings.Length; page++)
                        Array.Copy(BitConverter.GetBytes(StandInCrc.Compute(settings, page * 4096, Math.Min(4096, address - page * 4096))), 0, data, page * 4, 4);
                    return Ack;
                case 58:
                    byte[] identity = Encoding.UTF8.GetBytes((isPdm ? "PDM stand-in " : "ECU stand-in ") + Serial);
                    Array.Copy(identity, data, Math.Min(identity.Length, length));
                    return Ack;
                case 47:
                    if (isPdm || session.PdmReply == null)
                        return NackNotAllowed;
                    Array.Copy(session.PdmReply, data, Math.Min(session.PdmReply.Length, length));
                    session.PdmReply = null;
                    return Ack;
                case 49:
                    return CopyOut(triggerLog, address, data);
                case 11: case 48: case 50: case 51: case 52: case 53: case 54: case 56: case 57:
                    // Log region, log pages, memory card and capture buffers: nothing recorded.
                    return Ack;
                default:
                    return NackUnknownCommand;
            }
        }

        /// <summary>Answer to a write header, before its data comes.</summary>
        public byte Accept(byte command, int address, int length)
        {
            switch (command)
            {
                case 5:
                    return address + length <= settings.Length ? Ack : NackOutOfRange;
                case 6: case 8: case 10: case 21: case 23: case 24:
                    return Ack;
                case 47:
                    if (!isPdm && bootStatus == 0)
                        return Pdm != null && address == Pdm.DeviceId ? Ack : NackNotAllowed;
                    break;
            }
            if (command >= 0x20 && command <= 0x3F)
                return bootStatus != 0 ? Ack : NackNotAllowed;
            return NackUnknownCommand;
        }

        public byte Write(Session session, byte command, int address, byte[] data)
        {
            if (command == 47 && !isPdm && bootStatus == 0)
            {
                lock (Pdm)
                    return Pdm.Tunnel(session, data);
            }
            if (command >= 0x20 && command <= 0x3F)
                return Program(((command & 0x1F) << 16) | address, data);
            switch (command)
            {
                case 5:
                    foreach (StandInDefinitions.SettingPlace place in definitions.Settings)
                    {
                        if (place.OnPdm == isPdm && Changes(place, address, data))
                            Console.WriteLine(Name() + " setting changed: " + place.Name);
                    }
                    Array.Copy(data, 0, settings, address, data.Length);
                    return Ack;
                case 6:
                    GeneralCommand(address, data);
                    return Ack;
                case 8:
                    // Upload in three steps: 0 starts (chunk size, total), 1 carries data, 2 ends.
                    if (address == 0)
                        upload.Clear();
                    else if (address == 1)
                        upload.AddRange(data);
                    else if (address == 2)
                        Console.WriteLine(Name() + " upload received: " + upload.Count + " bytes");
                    return Ack;
                case 10:
                    // Flash block write; the address counts 512-byte units above the 0x2000 flag.
                    return Program((address & 0x1FFF) * 512, data);
                case 21:
                    mode = data.Length > 0 ? data[0] : (byte)0;
                    Console.WriteLine(Name() + " mode " + mode);
                    return Ack;
                case 23:
                    Restart();
                    return Ack;
                case 24:
                    return data.Length > 0 ? Erase(data[0]) : NackOutOfRange;
                default:
                    return NackUnknownCommand;
            }
        }

        /// <summary>
        /// A frame for the PDM, carried in command 47: a Gen1 header, and for a write its data and
        /// CRC. A read's reply ([code][data][CRC]) waits in the session for the ECU's 47 read.
        /// </summary>
        private byte Tunnel(Session session, byte[] packet)
        {
            if (packet.Length < 10 || StandInCrc.Compute(packet, 0, 6) != BitConverter.ToUInt32(packet, 6))
                return NackChecksum;
            byte direction = packet[0];
            byte command = packet[1];
            int address = BitConverter.ToUInt16(packet, 2);
            int length = BitConverter.ToUInt16(packet, 4);
            if (direction == 0)
            {
                byte[] data;
                byte[] reply = new byte[length + 5];
                if (session.Pdm == null)
                    session.Pdm = new Session();
                reply[0] = Read(session.Pdm, command, address, length, out data);
                if (reply[0] == Ack)
                {
                    Array.Copy(data, 0, reply, 1, length);
                    StandInCrc.Append(reply, length + 1);
                }
                session.PdmReply = reply;
                return Ack;
            }
            if (direction != 1 || packet.Length != 10 + length + 4 || StandInCrc.Compute(packet, 10, length) != BitConverter.ToUInt32(packet, 10 + length))
                return NackChecksum;
            byte accepted = Accept(command, address, length);
            if (accepted != Ack)
                return accepted;
            byte[] payload = new byte[length];
            Array.Copy(packet, 10, payload, 0, length);
            return Write(session.Pdm ?? (session.Pdm = new Session()), command, address, payload);
        }

        /// <summary>True when data written at address gives the setting another value.</summary>
        private bool Changes(StandInDefinitions.SettingPlace place, int address, byte[] data)
        {
            int start = Math.Max(place.Address, address);
            int end = Math.Min(place.Address + place.Size, address + data.Length);
            for (int index = start; index < end; index++)
            {
                if (settings[index] != data[index - address])
                    return true;
            }
            return false;
        }

        private void GeneralCommand(int id, byte[] data)
        {
            Console.WriteLine(Name() + " general command " + id + " (" + BitConverter.ToString(data) + ")");
            if (id == 5100)
                bootStatus = 1;
            else if (id == 11)
                Restart();
            else if ((id == 5109 || id == 5110) && data.Length >= 2)
                throttleDuty[id - 5109] = BitConverter.ToInt16(data, 0) / 10.0;
        }

        private byte Erase(int sector)
        {
            if (sector >= SectorSizes.Length)
                return NackOutOfRange;
            int start = 0;
            for (int index = 0; index < sector; index++)
                start += SectorSizes[index];
            for (int index = start; index < start + SectorSizes[sector]; index++)
            {
                flash[index] = 0xFF;
                programmed[index] = false;
            }
            bootStatus = 1;
            Console.WriteLine(Name() + " erased sector " + sector);
            return Ack;
        }

        private byte Program(int offset, byte[] data)
        {
            if (offset + data.Length > flash.Length)
                return NackOutOfRange;
            for (int index = 0; index < data.Length; index++)
            {
                flash[offset + index] = data[index];
                programmed[offset + index] = true;
            }
            return Ack;
        }

        /// <summary>
        /// Restart: faults cleared; out of the bootloader only when the image the info page names is
        /// all written (the PDM's info page also carries its CRC).
        /// </summary>
        private void Restart()
        {
            if (bootStatus != 0)
            {
                int length = ImageLength();
                bool whole = length > 0 && ProgramStart + length <= flash.Length && Array.IndexOf(programmed, false, ProgramStart, length) < 0;
                if (whole && isPdm)
                    whole = StandInCrc.Compute(flash, ProgramStart, length) == BitConverter.ToUInt32(flash, InfoPage);
                bootStatus = whole ? (byte)0 : (byte)1;
            }
            Console.WriteLine(Name() + (bootStatus == 0 ? " restarted in application mode" : " restarted in bootloader (no valid image)"));
        }

        /// <summary>Image length from the info page: ECU {address, size, 0}, PDM {CRC, length, key}.</summary>
        private int ImageLength()
        {
            if (!programmed[InfoPage])
                return 0;
            uint length = BitConverter.ToUInt32(flash, InfoPage + 4);
            return length > flash.Length ? 0 : (int)length;
        }

        private byte[] VersionBytes()
        {
            // ECUVersionStruct, packed: build, fwVersion, hwVersion, hwSystemBits (0x02: PDM
            // attached), hwLevel, serial, checksum, specialFWBits, memCardUsableBlocks,
            // uniqueNumberValidKey, uniqueNumber[3], encryptionKeyValid (no key set),
            // bootloaderStatusValidKey, bootloaderVersion, bootloaderBuild, serialChecksum.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes((ushort)27500));
            bytes.AddRange(BitConverter.GetBytes(isPdm ? (ushort)20 : (ushort)163));
            bytes.AddRange(BitConverter.GetBytes((ushort)3));
            bytes.AddRange(BitConverter.GetBytes(Pdm != null ? (ushort)0x02 : (ushort)0));
            bytes.AddRange(BitConverter.GetBytes((ushort)1));
            bytes.AddRange(BitConverter.GetBytes(Serial));
            int length = ImageLength();
            bytes.AddRange(BitConverter.GetBytes(length > 0 ? StandInCrc.Compute(flash, ProgramStart, Math.Min(length, flash.Length - ProgramStart)) : 0u));
            bytes.Add(0);
            bytes.AddRange(BitConverter.GetBytes(0u));
            bytes.AddRange(BitConverter.GetBytes(2312948238u));
            bytes.AddRange(BitConverter.GetBytes(Serial));
            bytes.AddRange(BitConverter.GetBytes((uint)DeviceId));
            bytes.AddRange(BitConverter.GetBytes(Serial ^ 0xA5A5A5A5u));
            bytes.AddRange(BitConverter.GetBytes(0u));
            bytes.AddRange(BitConverter.GetBytes(2002081143u));
            bytes.AddRange(BitConverter.GetBytes((ushort)2));
            bytes.AddRange(BitConverter.GetBytes((ushort)100));
            byte[] serial = BitConverter.GetBytes(Serial);
            bytes.AddRange(BitConverter.GetBytes(StandInCrc.Compute(serial, 0, 4)));
            return bytes.ToArray();
        }

        private static byte CopyOut(byte[] source, int address, byte[] data)
        {
            if (address + data.Length > source.Length)
                return NackOutOfRange;
            Array.Copy(source, address, data, 0, data.Length);
            return Ack;
        }

        /// <summary>Records of the words changed since last sent: offset u16, value (2 bytes).</summary>
        private byte[] ChangesSinceSent(Session session)
        {
            if (session.RealtimeSent == null)
                return new byte[0];
            List<byte> changes = new List<byte>();
            for (int offset = 0; offset + 1 < realtime.Length; offset += 2)
            {
                if (realtime[offset] == session.RealtimeSent[offset] && realtime[offset + 1] == session.RealtimeSent[offset + 1])
                    continue;
                changes.AddRange(BitConverter.GetBytes((ushort)offset));
                changes.Add(realtime[offset]);
                changes.Add(realtime[offset + 1]);
                session.RealtimeSent[offset] = realtime[offset];
                session.RealtimeSent[offset + 1] = realtime[offset + 1];
            }
            return changes.ToArray();
        }

        /// <summary>
        /// A small engine: load swings between idle and 4800 rpm over 20 s, the coolant warms up.
        /// Channels are found by the words of their names; the rest stay 0 (the data-pack sizes too,
        /// but the trigger log's while it runs).
        /// </summary>
        private void Simulate()
        {
            double t = clock.Elapsed.TotalSeconds;
            double load = 0.5 - 0.5 * Math.Cos(2 * Math.PI * t / 20);
            double rpm = 850 + 4000 * load + 15 * Math.Sin(7 * t);
            bool triggerLogging = triggerModeAddress >= 0 && settings[triggerModeAddress] == 1;
            if (triggerLogging)
                LogTriggers(rpm);
            foreach (StandInDefinitions.Channel channel in definitions.Channels)
            {
                HashSet<string> words = new HashSet<string>(channel.Name.ToLowerInvariant().Split(new[] { ' ', '_', '-', '.', '(', ')' }, StringSplitOptions.RemoveEmptyEntries));
                double value;
                if (words.Contains("datapack"))
                    value = triggerLogging && words.Contains("triggerlogger") ? triggerLog.Length : 0;
                else if (words.Contains("rpm"))
                    value = rpm;
                else if (words.Contains("map") || words.Contains("boost"))
                    value = 30 + 90 * load;
                else if (words.Contains("tps") || words.Contains("throttle"))
                    value = 100 * load;
                else if (words.Contains("clt") || words.Contains("coolant"))
                    value = 90 - 70 * Math.Exp(-t / 180);
                else if (words.Contains("iat") || words.Contains("intake"))
                    value = 25 + 10 * load;
                else if (words.Contains("battery") || words.Contains("voltage") || words.Contains("batt"))
                    value = 13.9 - 0.3 * load;
                else if (words.Contains("lambda"))
                    value = 1.0 - 0.15 * load;
                else if (words.Contains("afr"))
                    value = 14.7 * (1.0 - 0.15 * load);
                else if (words.Contains("runtime"))
                    value = t;
                else
                    continue;
                Store(channel, value);
            }
            SimulateThrottlesAndPedal();
        }

        /// <summary>
        /// A throttle body rests at 10 % on its springs and moves with the test duty: closed at -2 %,
        /// wide open at +3 %. Its motor draws 0.05 A per % of duty, and 0.25 A more per % pushed past
        /// an end stop. Main sensor 0.5-4.5 V from closed to open, backup sensor 4.5-0.5 V. The
        /// pedal's main sensor reads 0.75-4.25 V from released to pressed, its backup half of that.
        /// </summary>
        private void SimulateThrottlesAndPedal()
        {
            for (int number = 1; number <= 2; number++)
            {
                double duty = throttleDuty[number - 1];
                double position = Math.Max(0, Math.Min(100, 10 + duty * (duty > 0 ? 90 / 3.0 : 10 / 2.0)));
                double pastStop = Math.Max(0, Math.Max(duty - 3, -2 - duty));
                Store("Main throttle " + number + " position", position);
                Store("Backup throttle " + number + " position", position);
                Store("Main throttle " + number + " voltage", 0.5 + 0.04 * position);
                Store("Backup throttle " + number + " voltage", 4.5 - 0.04 * position);
                Store("DBW Current " + number, 0.05 * Math.Abs(duty) + 0.25 * pastStop);
            }
            Store("Main pedal position", PedalPercent);
            Store("Backup pedal position", PedalPercent);
            Store("Main pedal voltage", 0.75 + 0.035 * PedalPercent);
            Store("Backup pedal voltage", (0.75 + 0.035 * PedalPercent) / 2);
        }

        /// <summary>The next teeth at this speed; the gap of the missing tooth takes two teeth's time.</summary>
        private void LogTriggers(double rpm)
        {
            for (int word = 0; word < TriggerLogWords; word++, tooth = (tooth + 1) % 35)
            {
                uint time = (uint)Math.Round(60e6 / (rpm * 36) * (tooth == 34 ? 2 : 1));
                Array.Copy(BitConverter.GetBytes((time & 0xFFFFFFu) | (0x03u << 24)), 0, triggerLog, word * 4, 4);
            }
        }

        private void Store(string name, double value)
        {
            StandInDefinitions.Channel channel = definitions.Channels.Find(item => item.Name == name);
            if (channel != null)
                Store(channel, value);
        }

        private void Store(StandInDefinitions.Channel channel, double value)
        {
            if (channel.Offset + StandInDefinitions.LengthOf(channel.Type) > realtime.Length)
                return;
            double raw = Math.Round(value / (channel.Scale == 0 ? 1 : channel.Scale));
            switch (channel.Type)
            {
                case "u8":
                    realtime[channel.Offset] = (byte)Math.Max(0, Math.Min(255, raw));
                    break;
                case "s16":
                    Array.Copy(BitConverter.GetBytes((short)Math.Max(short.MinValue, Math.Min(short.MaxValue, raw))), 0, realtime, channel.Offset, 2);
                    break;
                case "wu16":
                    Array.Copy(BitConverter.GetBytes((ushort)Math.Max(0, Math.Min(0x7FFF, raw))), 0, realtime, channel.Offset, 2);
                    break;
                case "u32":
                    Array.Copy(BitConverter.GetBytes((uint)Math.Max(0, Math.Min(uint.MaxValue, raw))), 0, realtime, channel.Offset, 4);
                    break;
                case "s32":
                    Array.Copy(BitConverter.GetBytes((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, raw))), 0, realtime, channel.Offset, 4);
                    break;
                default:
                    Array.Copy(BitConverter.GetBytes((ushort)Math.Max(0, Math.Min(ushort.MaxValue, raw))), 0, realtime, channel.Offset, 2);
                    break;
            }
        }

        private string Name()
        {
            return isPdm ? "PDM " + DeviceId : "ECU";
        }
    }
}
