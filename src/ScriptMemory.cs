/*
 * Holds a user data block and a Brotli-compressed UTF-8 script for one ECU setting, each with a
 * checksum and an offset into dynamic memory, and moves them between in-memory setters, a raw
 * buffer image and XML. Each setter copies or compresses its input, recomputes the checksum and
 * then passes this instance to the parent handler's DynamicMemoryHandler.RefitUserScript,
 * reporting failure if that returns false. LoadFromBuffer and WriteToBuffer use a packed header at
 * a caller-given address, with payloads at DynamicMemoryStartAddr plus each offset. Both return
 * false unless the parent handler reports isGEN2.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using BrotliSharpLib;
using FenleLin.ECUCom;

public sealed class ScriptMemory
{
    /// <summary>
    /// With Pack = 1 the fields add up to 1 + 6×4 + 39 = 64 bytes, the same as DefaultSize. Field
    /// order is the byte layout in the buffer, so reordering or resizing a field shifts every later
    /// field in existing images.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    private struct ScriptMemoryHeader
    {
        public byte                                            ActiveFlag;
        public int                                             DataOffset;
        public int                                             DataSize;
        public UInt32                                          DataChecksum;
        public int                                             ScriptOffset;
        public int                                             ScriptSize;
        public UInt32                                          ScriptChecksum;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 39)]
        public byte[]                                          Padding;

        /// <summary>
        /// Marshals the struct through a temporary unmanaged block into a new array of
        /// Marshal.SizeOf bytes, so the integers come out in the machine's native byte order.
        /// </summary>
        public static byte[] ToBytes(ScriptMemoryHeader s)
        {

            int size   =  System.Runtime.InteropServices.Marshal.SizeOf(s);
            byte[] arr = new byte[size];
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);

            System.Runtime.InteropServices.Marshal.StructureToPtr(s, ptr, true);
            System.Runtime.InteropServices.Marshal.Copy(ptr, arr, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            return arr;
        }

        /// <summary>
        /// Reads Marshal.SizeOf bytes starting at index, so buffer needs at least index + 64 bytes
        /// or Marshal.Copy throws; the ref parameter is only read.
        /// </summary>
        public static ScriptMemoryHeader FromBytes(ref byte[] buffer, int index)
        {
            ScriptMemoryHeader s = new ScriptMemoryHeader();
            int size = System.Runtime.InteropServices.Marshal.SizeOf(s);
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);

            System.Runtime.InteropServices.Marshal.Copy(buffer, index, ptr, size);
            s = (ScriptMemoryHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, s.GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

            return s;
        }
    };

    public static int DefaultSize = 64;

    private ECUSetting m_setting;
    /// <summary>
    /// Offsets of the two payloads relative to DynamicMemoryStartAddr, not absolute buffer indexes.
    /// </summary>
    private int m_dataAddress;
    private int m_scriptAddress;
    private uint m_dataChecksum;
    private uint m_scriptChecksum;
    private bool m_active;
    /// <summary>
    /// The class's own methods never set either array to null, so the Length-based accessors need
    /// no null check.
    /// </summary>
    private byte[] m_data = new byte[0];
    private byte[] m_script = new byte[0]; //compressed script text

    public ScriptMemory(ECUSetting setting)
    {
        SetSettings(setting);
    }

    public ECUSetting Settings()
    {
        return m_setting;
    }

    public void SetSettings(ECUSetting setting)
    {
        m_setting = setting;
    }

    public int DataLength()
    {
        return m_data.Length;
    }

    public int ScriptLength()
    {
        return m_script.Length;
    }

    public int DataAddress()
    {
        return m_dataAddress;
    }

    public void SetDataAddress(int address)
    {
        m_dataAddress = address;
    }

    public int ScriptAddress()
    {
        return m_scriptAddress;
    }

    public void SetScriptAddress(int address)
    {
        m_scriptAddress = address;
    }

    public uint DataChecksum()
    {
        return m_dataChecksum;
    }

    public void SetDataChecksum(uint checksum)
    {
        m_dataChecksum = checksum;
    }

    public uint ScriptChecksum()
    {
        return m_scriptChecksum;
    }

    public void SetScriptChecksum(uint checksum)
    {
        m_scriptChecksum = checksum;
    }

    public bool IsActive()
    {
        return m_active;
    }

    public void SetActive(bool active)
    {
        m_active = active;
    }

    /// <summary>
    /// Copies the input instead of keeping the caller's array, so later changes to data do not
    /// alter the stored block. Null becomes an empty array, and its checksum is computed over zero
    /// bytes.
    /// </summary>
    public bool SetDataBytes(byte[] data, bool active)
    {
        if (data == null)
        {
            m_data = new byte[0];
        }
        else
        {
            m_data = new byte[data.Length];
            Array.Copy(data, m_data, data.Length);
        }

        SetDataChecksum(Crc32.Compute(m_data, DataLength()));
        SetActive(active);

        // The new bytes, checksum and flag stay stored even when the refit fails; only the return
        // value and the message box report the failure.
        if (!Settings().ParentSettingsHandler.DynamicMemoryHandler.RefitUserScript(this))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766098510), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Null or empty text stores zero bytes rather than a compressed empty stream, and TryGetScript
    /// reads that back as an empty script. Otherwise the checksum covers the compressed bytes, not
    /// the text.
    /// </summary>
    public bool SetScript(string script)
    {
        if (string.IsNullOrEmpty(script))
        {
            m_script = new byte[0];
        }
        else
        {
            byte[] scriptBytes = Encoding.UTF8.GetBytes(script);
            using (MemoryStream output = new MemoryStream())
            {
                using (BrotliStream compressor = new BrotliStream(output, CompressionMode.Compress))
                {
                    compressor.Write(scriptBytes, 0, scriptBytes.Length);
                }
                // The array is read after the compressor's using block so the compressor has
                // flushed all of its output into the stream first.
                m_script = output.ToArray();
            }
        }

        SetScriptChecksum(Crc32.Compute(m_script, ScriptLength()));

        if (!Settings().ParentSettingsHandler.DynamicMemoryHandler.RefitUserScript(this))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766098510), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sets both payloads and then makes a single refit call. Calling SetDataBytes and SetScript in
    /// turn would refit twice. The active flag is left unchanged.
    /// </summary>
    public bool SetState(string script, byte[] data)
    {
        if (data == null)
        {
            m_data = new byte[0];
        }
        else
        {
            m_data = new byte[data.Length];
            Array.Copy(data, m_data, data.Length);
        }

        SetDataChecksum(Crc32.Compute(m_data, DataLength()));

        if (string.IsNullOrEmpty(script))
        {
            m_script = new byte[0];
        }
        else
        {
            byte[] scriptBytes = Encoding.UTF8.GetBytes(script);
            using (MemoryStream output = new MemoryStream())
            {
                using (BrotliStream compressor = new BrotliStream(output, CompressionMode.Compress))
                {
                    compressor.Write(scriptBytes, 0, scriptBytes.Length);
                }
                m_script = output.ToArray();
            }
        }

        SetScriptChecksum(Crc32.Compute(m_script, ScriptLength()));

        if (!Settings().ParentSettingsHandler.DynamicMemoryHandler.RefitUserScript(this))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766098510), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true with an empty string when nothing is stored. A checksum mismatch, or any
    /// failure while decompressing or decoding, returns false with script still empty. The checksum
    /// test runs first, so mismatched bytes never reach the decompressor.
    /// </summary>
    public bool TryGetScript(out string script)
    {
        script = string.Empty;

        if (m_script == null || m_script.Length == 0) { return true; }

        //check integrity of the compressed bytes before decompressing
        if (Crc32.Compute(m_script, ScriptLength()) != ScriptChecksum()) { return false; }

        try
        {
            using (MemoryStream input = new MemoryStream(m_script))
            using (BrotliStream decompressor = new BrotliStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                decompressor.CopyTo(output);
                script = Encoding.UTF8.GetString(output.ToArray());
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rejects a header whose data or script size exceeds 131072 bytes (128 KiB), or whose offset
    /// plus size runs past TotalDynamicMemorySize. Only the first failed test shows a status
    /// message. Example: with a total of 4096, offset 4000 with size 100 ends at 4100 and fails,
    /// while size 96 ends at exactly 4096 and passes.
    /// </summary>
    private bool IsHeaderValid(ref byte[] buffer, int startAddress)
    {
        ScriptMemoryHeader header = ScriptMemoryHeader.FromBytes(ref buffer, startAddress);

        if (header.DataSize > 131072 || header.ScriptSize > 131072)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098886));
            return false;
        }

        int totalSize = Settings().ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize;

        if (header.DataOffset + header.DataSize > totalSize)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098331));
            return false;
        }

        if (header.ScriptOffset + header.ScriptSize > totalSize)
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098432));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Validates the header, then copies each non-empty payload from memoryStart + offset and
    /// checks its stored checksum. Any mismatch clears both payloads and returns false.
    /// </summary>
    public bool LoadFromBuffer(ref byte[] buffer, int startAddress)
    {
        if (!Settings().ParentSettingsHandler.isGEN2) { return false; }

        // IsHeaderValid has already shown its own message; this one follows with the setting's
        // name appended.
        if (!IsHeaderValid(ref buffer, startAddress))
        {
            main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098803) + Settings().Name);
            return false;
        }

        ScriptMemoryHeader header = ScriptMemoryHeader.FromBytes(ref buffer, startAddress);

        // SetActive comes before Clear because Clear leaves m_active alone, so the flag survives
        // even a later checksum failure. A zero-size payload keeps Clear's empty array and its
        // zero offset and checksum.
        SetActive(header.ActiveFlag != 0);
        Clear();

        int memoryStart = Settings().ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr;

        if (header.DataSize != 0)
        {
            SetDataAddress(header.DataOffset);
            SetDataChecksum(header.DataChecksum);
            m_data = new byte[header.DataSize];
            // The header check bounds offset + size by TotalDynamicMemorySize, so buffer must
            // reach at least memoryStart + TotalDynamicMemorySize bytes or Array.Copy throws.
            Array.Copy(buffer, memoryStart + DataAddress(), m_data, 0, DataLength());

            //check integrity of these bytes directly
            if (Crc32.Compute(m_data, DataLength()) != DataChecksum())
            {
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098409));
                Clear();
                return false;
            }
        }

        if (header.ScriptSize != 0)
        {
            SetScriptAddress(header.ScriptOffset);
            SetScriptChecksum(header.ScriptChecksum);
            m_script = new byte[header.ScriptSize];
            Array.Copy(buffer, memoryStart + ScriptAddress(), m_script, 0, ScriptLength());

            //check integrity of these bytes directly
            if (Crc32.Compute(m_script, ScriptLength()) != ScriptChecksum())
            {
                main.Main.UpdateConnectionStatusMessage.ShowStatusMessage(StringLookup.GetString(-766098380));
                Clear();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the header first and then each payload. When a bounds test fails, the header is
    /// already in buffer, and a failed script test leaves the already-copied data payload in place.
    /// </summary>
    public bool WriteToBuffer(ref byte[] buffer, int startAddress)
    {
        if (!Settings().ParentSettingsHandler.isGEN2) { return false; }

        ScriptMemoryHeader header = new ScriptMemoryHeader();

        header.ActiveFlag     = (byte)(IsActive() ? 1 : 0);
        header.DataOffset     = DataAddress();
        header.DataSize       = DataLength();
        header.DataChecksum   = DataChecksum();
        header.ScriptOffset   = ScriptAddress();
        header.ScriptSize     = ScriptLength();
        header.ScriptChecksum = ScriptChecksum();
        byte[] headerBytes = ScriptMemoryHeader.ToBytes(header);
        Array.Copy(headerBytes, 0, buffer, startAddress, headerBytes.Length);

        int totalSize   = Settings().ParentSettingsHandler.DynamicMemoryHandler.TotalDynamicMemorySize;
        int memoryStart = Settings().ParentSettingsHandler.DynamicMemoryHandler.DynamicMemoryStartAddr;

        //make sure we dont write past the limit
        if (totalSize > DataAddress() + DataLength())
        {
            Array.Copy(m_data, 0, buffer, memoryStart + DataAddress(), DataLength());
        }
        else
        {
            // Failure is only written to the console here; no status message or message box is
            // shown.
            Console.WriteLine(StringLookup.GetString(-766098220));
            return false;
        }

        if (totalSize > ScriptAddress() + ScriptLength())
        {
            Array.Copy(m_script, 0, buffer, memoryStart + ScriptAddress(), ScriptLength());
        }
        else
        {
            Console.WriteLine(StringLookup.GetString(-766098280));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Attribute values use default ToString, so the flag is written as True or False and numbers
    /// in decimal, which the Parse calls in ReadXml read back. Element and attribute names come
    /// from StringLookup and must match the names ReadXml looks for.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(StringLookup.GetString(-766098836));
        writer.WriteAttributeString(StringLookup.GetString(-766047362), Settings().Name);
        writer.WriteAttributeString(StringLookup.GetString(-766098125), IsActive().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098097), DataAddress().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098091), ScriptAddress().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098051), DataChecksum().ToString());
        writer.WriteAttributeString(StringLookup.GetString(-766098161), ScriptChecksum().ToString());

        writer.WriteStartElement(StringLookup.GetString(-766098157));
        WriteBase64Lines(writer, m_data);
        writer.WriteEndElement();

        writer.WriteStartElement(StringLookup.GetString(-766098142));
        WriteBase64Lines(writer, m_script);
        writer.WriteEndElement();

        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes a leading newline, then the base64 text in 76-character lines, each followed by a
    /// newline. Example: 100 bytes give 136 characters, written as lines of 76 and 60. An empty
    /// array writes only the leading newline.
    /// </summary>
    private void WriteBase64Lines(XmlWriter writer, byte[] bytes)
    {
        string sBase64 = Convert.ToBase64String(bytes);
        int lineLength = 76;

        writer.WriteString("\n");
        for (int i = 0; i < sBase64.Length; i += lineLength)
        {
            int length = Math.Min(lineLength, sBase64.Length - i);
            writer.WriteString(sBase64.Substring(i, length));
            writer.WriteString("\n");
        }
    }

    /// <summary>
    /// Attributes are read from the current node, so the reader must be positioned on the opening
    /// element. Clear runs first, so absent attributes or child elements leave zero values and
    /// empty payloads. The active flag is not reset by Clear and keeps its old value when its
    /// attribute is missing; malformed values throw from Parse.
    /// </summary>
    public void ReadXml(XmlReader read)
    {
        Clear();

        string szTemp;
        if ((szTemp = read.GetAttribute(StringLookup.GetString(-766098125))) != null) { SetActive(bool.Parse(szTemp)); }
        if ((szTemp = read.GetAttribute(StringLookup.GetString(-766098097))) != null) { SetDataAddress(int.Parse(szTemp)); }
        if ((szTemp = read.GetAttribute(StringLookup.GetString(-766098091))) != null) { SetScriptAddress(int.Parse(szTemp)); }
        if ((szTemp = read.GetAttribute(StringLookup.GetString(-766098051))) != null) { SetDataChecksum(uint.Parse(szTemp)); }
        if ((szTemp = read.GetAttribute(StringLookup.GetString(-766098161))) != null) { SetScriptChecksum(uint.Parse(szTemp)); }

        // ReadElementContentAsString already moves the reader past the element, so advance = false
        // skips the next Read. Without this, the loop would jump over a sibling or the closing
        // tag.
        bool advance = true;
        while (!advance || read.Read())
        {
            advance = true;
            if (read.NodeType == XmlNodeType.Element)
            {
                string name = read.Name;
                if (name == StringLookup.GetString(-766098157))
                {
                    string sBase64 = read.ReadElementContentAsString();
                    advance = false;
                    if (!string.IsNullOrEmpty(sBase64))
                    {
                        //remove the line breaks written around the base64 text
                        sBase64 = sBase64.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);

                        // Decoded bytes are stored as-is and are not compared with the checksum
                        // attributes here; FromBase64String throws on invalid text.
                        m_data = Convert.FromBase64String(sBase64);
                    }
                }
                else if (name == StringLookup.GetString(-766098142))
                {
                    string sBase64 = read.ReadElementContentAsString();
                    advance = false;
                    if (!string.IsNullOrEmpty(sBase64))
                    {
                        //remove the line breaks written around the base64 text
                        sBase64 = sBase64.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);

                        m_script = Convert.FromBase64String(sBase64);
                    }
                }
            }
            else if (read.NodeType == XmlNodeType.EndElement && read.Name == StringLookup.GetString(-766098836))
            {
                break;
            }
        }

        if (m_data.Length == 0)   { SetDataAddress(0);   SetDataChecksum(0u); }   //if data is empty reset all the address info to 0
        if (m_script.Length == 0) { SetScriptAddress(0); SetScriptChecksum(0u); } //if text is empty reset all the address info to 0
    }

    /// <summary>
    /// Resets both payloads with their offsets and checksums but leaves the active flag and
    /// settings unchanged, which LoadFromBuffer relies on.
    /// </summary>
    public void Clear()
    {
        m_data   = new byte[0];
        m_script = new byte[0];
        SetDataAddress(0);
        SetDataChecksum(0u);
        SetScriptAddress(0);
        SetScriptChecksum(0u);
    }
}
