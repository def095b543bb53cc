/*
 * Holds two byte regions for an ECU setting. The primary region is stored as given; the secondary
 * holds Brotli-compressed UTF-8 text. Each region has an offset into dynamic memory and a 16-bit
 * checksum taken from a CRC32. Data enters through SetPrimaryData or SetSecondaryText, which
 * recompute the checksum and then ask the dynamic memory handler to refit, or through
 * LoadFromBuffer and ReadXml. LoadFromBuffer and WriteToBuffer move a packed header at a given
 * position, plus both regions placed at DynamicMemoryStartAddr plus each offset, into and out of
 * one image buffer, while WriteXml and ReadXml keep the same fields as base64 text.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using BrotliSharpLib;
using System.IO;
using System.IO.Compression;
using System.Text;
using FenleLin.ECUCom;

public sealed class DynamicMemoryBlock
{
    public static int DefaultBlockAlignment = 16;

    private byte[] primaryData = new byte[0];
    private byte[] secondaryData = new byte[0];

    private ECUSetting ecuSetting;

    /// <summary>
    /// Offsets are relative to the handler's DynamicMemoryStartAddr, not to the buffer start or the
    /// header position; LoadFromBuffer and WriteToBuffer add that base.
    /// </summary>
    private int primaryOffset;
    private int secondaryOffset;
    /// <summary>
    /// Checksums hold the low 16 bits of the CRC32 of each region, as the ushort casts keep only
    /// those bits; ClearData sets both to 0.
    /// </summary>
    private ushort primaryChecksum;
    private ushort secondaryChecksum;

    public DynamicMemoryBlock(ECUSetting setting)
    {
        SetEcuSetting(setting);
    }

    public ECUSetting GetEcuSetting()
    {
        return ecuSetting;
    }

    public void SetEcuSetting(ECUSetting setting)
    {
        ecuSetting = setting;
    }

    public int GetPrimaryLength()
    {
        return primaryData.Length;
    }

    public int GetSecondaryLength()
    {
        return secondaryData.Length;
    }

    public int GetPrimaryOffset()
    {
        return primaryOffset;
    }

    public void SetPrimaryOffset(int offset)
    {
        primaryOffset = offset;
    }

    public int GetSecondaryOffset()
    {
        return secondaryOffset;
    }

    public void SetSecondaryOffset(int offset)
    {
        secondaryOffset = offset;
    }

    public ushort GetPrimaryChecksum()
    {
        return primaryChecksum;
    }

    public void SetPrimaryChecksum(ushort checksum)
    {
        primaryChecksum = checksum;
    }

    public ushort GetSecondaryChecksum()
    {
        return secondaryChecksum;
    }

    public void SetSecondaryChecksum(ushort checksum)
    {
        secondaryChecksum = checksum;
    }


    /// <summary>
    /// Copies the caller's array so later changes to it do not reach this block; null gives an
    /// empty region. The checksum is recomputed from the copy and then the handler refits. When the
    /// refit fails, a message is shown and false is returned, but the new data and checksum stay in
    /// place. The offset is not changed here.
    /// </summary>
    public bool SetPrimaryData(byte[] data)
    {
        if (data == null)
            primaryData = new byte[0];
        else
        {
            primaryData = new byte[data.Length];
            Array.Copy(data, primaryData, data.Length);
        }

        SetPrimaryChecksum((ushort)Crc32.Compute(primaryData, GetPrimaryLength()));

        if (GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.RefitMiniScript(this) == false)
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766098510), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Null or empty text stores an empty region; otherwise the stored length is the compressed
    /// size. Checksum and refit follow as in SetPrimaryData, and the new bytes also stay in place
    /// when the refit fails.
    /// </summary>
    public bool SetSecondaryText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            secondaryData = new byte[0];
        }
        else
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Closing the Brotli stream at the end of this inner using finishes the compressed
                // output into memoryStream, so ToArray must come after it or the tail of the data
                // would be missing.
                using (BrotliStream brotliStream = new BrotliStream(memoryStream, CompressionMode.Compress))
                {
                    brotliStream.Write(bytes, 0, bytes.Length);
                }
                secondaryData = memoryStream.ToArray();
            }
        }

        SetSecondaryChecksum((ushort)Crc32.Compute(secondaryData, GetSecondaryLength()));

        if (GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.RefitMiniScript(this) == false)
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766098510), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reverses SetSecondaryText. An empty region yields true with empty text. A checksum mismatch
    /// yields false before any decompression. A Brotli or decoding error is caught and yields false
    /// with text left empty.
    /// </summary>
    public bool TryReadSecondaryText(out string text)
    {
        text = string.Empty;

        if (secondaryData == null || secondaryData.Length == 0)
        {
            return true;
        }

        if ((ushort)Crc32.Compute(secondaryData, GetSecondaryLength()) != GetSecondaryChecksum())
        {
            return false;
        }

        try
        {
            using (MemoryStream memoryStream = new MemoryStream(secondaryData))
            using (BrotliStream brotliStream = new BrotliStream(memoryStream, CompressionMode.Decompress) { })
            using (MemoryStream memoryStream2 = new MemoryStream())
            {
                brotliStream.CopyTo(memoryStream2);
                byte[] bytes = memoryStream2.ToArray();
                text = Encoding.UTF8.GetString(bytes);
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Parses the header and checks that each length field is at most 32768 and each offset plus
    /// length is no larger than TotalDynamicMemorySize. With a size of 4096, offset 4000 and length
    /// 96 give 4096 and pass, while length 97 fails. Each failure shows its own status message.
    /// </summary>
    private bool ValidateHeader(ref byte[] buffer, int position)
    {
        DynamicMemoryHeader header = DynamicMemoryHeader.FromBytes(ref buffer, position);
        if (header.SecondaryLengthField > 32768 || header.PrimaryLengthField > 32768)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098886));

            return false;
        }
        if (header.PrimaryOffsetField + header.PrimaryLengthField > GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098331));

            return false;
        }
        if (header.SecondaryOffsetField + header.SecondaryLengthField > GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098432));

            return false;
        }
        return true;
    }

    /// <summary>
    /// The header is validated first, then parsed again. The block is cleared before any region is
    /// copied, so a failed load leaves an empty block rather than mixed old and new data. A
    /// zero-length region keeps the zero offset and checksum from ClearData.
    /// </summary>
    public bool LoadFromBuffer(ref byte[] buffer, int position)
    {
        if (ValidateHeader(ref buffer, position) == false)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098803) + GetEcuSetting().Name);
            return false;
        }
        DynamicMemoryHeader header = DynamicMemoryHeader.FromBytes(ref buffer, position);

        ClearData();

        if (header.PrimaryLengthField != 0)
        {
            SetPrimaryOffset((int)header.PrimaryOffsetField);
            SetPrimaryChecksum(header.PrimaryChecksumField);
            primaryData = new byte[(int)header.PrimaryLengthField];
            // Region bytes come from DynamicMemoryStartAddr plus the offset; position only locates
            // the header.
            System.Array.Copy(buffer, GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + GetPrimaryOffset(), primaryData, 0, GetPrimaryLength());

            // On a mismatch, everything read so far is cleared, including a primary region that
            // already passed.
            if ((ushort)Crc32.Compute(primaryData, GetPrimaryLength()) != GetPrimaryChecksum())
            {
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098409));
                ClearData();
                return false;
            }
        }
        if (header.SecondaryLengthField != 0)
        {
            SetSecondaryOffset((int)header.SecondaryOffsetField);
            SetSecondaryChecksum(header.SecondaryChecksumField);
            secondaryData = new byte[(int)header.SecondaryLengthField];
            System.Array.Copy(buffer, GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + GetSecondaryOffset(), secondaryData, 0, GetSecondaryLength());

            if ((ushort)Crc32.Compute(secondaryData, GetSecondaryLength()) != GetSecondaryChecksum())
            {
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098380));
                ClearData();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the packed header at position, then each region at DynamicMemoryStartAddr plus its
    /// offset. Lengths go into the header as ushort, matching the 16-bit fields LoadFromBuffer
    /// reads.
    /// </summary>
    public bool WriteToBuffer(ref byte[] buffer, int position)
    {
        byte[] headerBytes = DynamicMemoryHeader.ToBytes(new DynamicMemoryHeader { PrimaryOffsetField = (uint)GetPrimaryOffset(), PrimaryLengthField = (ushort)GetPrimaryLength(), PrimaryChecksumField = GetPrimaryChecksum(), SecondaryOffsetField = (uint)GetSecondaryOffset(), SecondaryLengthField = (ushort)GetSecondaryLength(), SecondaryChecksumField = GetSecondaryChecksum() });

        System.Array.Copy(headerBytes, 0, buffer, position, headerBytes.Length);

        // A part ending exactly at the end of dynamic memory is accepted here, as ValidateHeader
        // accepts it on load.
        if (GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize >= (GetPrimaryOffset() + GetPrimaryLength()))
            System.Array.Copy(primaryData, 0, buffer, GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + GetPrimaryOffset(), GetPrimaryLength());
        else
        {
            Console.WriteLine(StringLookup.GetString(-766098220));
            return false;
        }

        if (GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize >= (GetSecondaryOffset() + GetSecondaryLength()))
            System.Array.Copy(secondaryData, 0, buffer, GetEcuSetting().ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr + GetSecondaryOffset(), GetSecondaryLength());
        else
        {
            Console.WriteLine(StringLookup.GetString(-766098280));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each region goes into its own child element as base64 text, after the setting name, both
    /// offsets and both checksums are written as attributes.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(StringLookup.GetString(-766098819));

        writer.WriteAttributeString(StringLookup.GetString(-766047362), GetEcuSetting().Name);

        writer.WriteAttributeString(StringLookup.GetString(-766098097), GetPrimaryOffset().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098091), GetSecondaryOffset().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098051), GetPrimaryChecksum().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098161), GetSecondaryChecksum().ToString());

        writer.WriteStartElement(StringLookup.GetString(-766098157));
        WriteBase64Lines(writer, primaryData);
        writer.WriteEndElement();

        writer.WriteStartElement(StringLookup.GetString(-766098142));
        WriteBase64Lines(writer, secondaryData);
        writer.WriteEndElement();

        writer.WriteEndElement();
    }

    /// <summary>
    /// Splits the base64 text into runs of at most 76 characters and writes a separator string
    /// before the first run and after every run. For 200 characters, the runs are 76, 76 and 48. An
    /// empty array writes only the leading separator.
    /// </summary>
    private void WriteBase64Lines(XmlWriter writer, byte[] data)
    {
        string text = Convert.ToBase64String(data);

        int num = 76;
        writer.WriteString(StringLookup.GetString(-766035404));
        for (int i = 0; i < text.Length; i += num)
        {
            int length = Math.Min(num, text.Length - i);
            writer.WriteString(text.Substring(i, length));
            writer.WriteString(StringLookup.GetString(-766035404));
        }
    }

    /// <summary>
    /// Expects the reader on the block's start element, since the attributes are read from the
    /// current node. It then walks forward until the block's end element or the end of input. The
    /// Parse calls throw on malformed offsets or checksums, and ushort.Parse also throws on values
    /// above 65535.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        ClearData();

        string attribute = reader.GetAttribute(StringLookup.GetString(-766098097));
        if (attribute != null)
        {
            SetPrimaryOffset(int.Parse(attribute));
        }

        string attribute2 = reader.GetAttribute(StringLookup.GetString(-766098091));
        if (attribute2 != null)
        {
            SetSecondaryOffset(int.Parse(attribute2));
        }

        string attribute3 = reader.GetAttribute(StringLookup.GetString(-766098051));
        if (attribute3 != null)
        {
            SetPrimaryChecksum(ushort.Parse(attribute3));
        }

        string attribute4 = reader.GetAttribute(StringLookup.GetString(-766098161));
        if (attribute4 != null)
        {
            SetSecondaryChecksum(ushort.Parse(attribute4));
        }

        while (true)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                string name = reader.Name;
                if (name == StringLookup.GetString(-766098157))
                {
                    // ReadElementContentAsString already moves the reader past the element, so the
                    // Read call below is not made for it.
                    string text = reader.ReadElementContentAsString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Strips the separator strings, including the one WriteBase64Lines writes
                        // around runs, so FromBase64String gets one continuous string.
                        text = text.Replace(StringLookup.GetString(-766035404), string.Empty).Replace(StringLookup.GetString(-766035259), string.Empty)
                            .Replace(StringLookup.GetString(-766034436), string.Empty);
                        primaryData = Convert.FromBase64String(text);
                    }
                    continue;
                }
                else if (name == StringLookup.GetString(-766098142))
                {
                    string text2 = reader.ReadElementContentAsString();
                    if (!string.IsNullOrEmpty(text2))
                    {
                        text2 = text2.Replace(StringLookup.GetString(-766035404), string.Empty).Replace(StringLookup.GetString(-766035259), string.Empty)
                            .Replace(StringLookup.GetString(-766034436), string.Empty);
                        secondaryData = Convert.FromBase64String(text2);
                    }
                    continue;
                }
            }
            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == StringLookup.GetString(-766098819))
            {
                break;
            }

            if (!reader.Read())
            {
                break;
            }
        }

        // An empty region has its offset and checksum reset, matching the ClearData state even if
        // the attributes carried values.
        if (primaryData.Length == 0)
        {
            SetPrimaryOffset(0);
            SetPrimaryChecksum(0);
        }

        if (secondaryData.Length == 0)
        {
            SetSecondaryOffset(0);
            SetSecondaryChecksum(0);
        }
    }

    /// <summary>
    /// Restores the state every load path starts from. Unlike the Set methods, it does not call the
    /// refit.
    /// </summary>
    public void ClearData()
    {
        primaryData = new byte[0];
        secondaryData = new byte[0];

        SetPrimaryOffset(0);
        SetPrimaryChecksum(0);
        SetSecondaryOffset(0);
        SetSecondaryChecksum(0);
    }


    /// <summary>
    /// Packed with no padding, the header is 16 bytes: two 4-byte offsets, then four 2-byte fields.
    /// They follow declaration order, not the order WriteToBuffer's initializer lists them, in the
    /// platform's native byte order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct DynamicMemoryHeader
    {
        public uint PrimaryOffsetField;
        public uint SecondaryOffsetField;
        public ushort PrimaryLengthField;
        public ushort SecondaryLengthField;
        public ushort PrimaryChecksumField;
        public ushort SecondaryChecksumField;

        public static byte[] ToBytes(DynamicMemoryHeader header)
        {
            int num = Marshal.SizeOf(header);
            byte[] array = new byte[num];

            IntPtr intPtr = Marshal.AllocHGlobal(num);
            Marshal.StructureToPtr(header, intPtr, fDeleteOld: true);
            Marshal.Copy(intPtr, array, 0, num);
            Marshal.FreeHGlobal(intPtr);

            return array;
        }

        /// <summary>
        /// Copies Marshal.SizeOf bytes from position, so the buffer must hold 16 bytes there or
        /// Marshal.Copy throws.
        /// </summary>
        public static DynamicMemoryHeader FromBytes(ref byte[] buffer, int position)
        {
            DynamicMemoryHeader structure = default(DynamicMemoryHeader);
            int num = Marshal.SizeOf(structure);
            IntPtr intPtr = Marshal.AllocHGlobal(num);

            Marshal.Copy(buffer, position, intPtr, num);

            structure = (DynamicMemoryHeader)Marshal.PtrToStructure(intPtr, structure.GetType());

            Marshal.FreeHGlobal(intPtr);

            return structure;
        }
    }
}
