/*
 * Turns a byte buffer into a readable listing. Disassemble reads a ten-byte header, then a block
 * of 32-bit float constants whose count comes from the header, then walks a code section of
 * variable-length opcodes, appending one line per instruction. Register operands are named through
 * GetRegisterName, and opcode 0x50's operand is named through ParameterTable.
 */
using System;
using System.Globalization;
using System.Text;

internal static class BytecodeDisassembler
{
    public static string Disassemble(byte[] e)
    {
        int i;
        var sb = new StringBuilder();

        // A null buffer or one shorter than the header produces a one-line message instead of a
        // listing.
        if (e == null || e.Length < 10)
        {
            sb.AppendLine(StringLookup.GetString(-766293823));
            return sb.ToString();
        }

        char c1 = (char)e[0];
        char c2 = (char)e[1];
        char c3 = (char)e[2];
        char c4 = (char)e[3];
        var createType = $"{c1}{c2}{c3}{c4}";

        byte par1 = e[4];
        byte br8 = e[5];
        // The code length is a little-endian 16-bit value. For example, e[6]=0x34 and e[7]=0x12
        // give 0x1234 = 4660 bytes.
        int bc = e[6] | (e[7] << 8);
        byte pc = e[8];
        byte br = e[9];

        sb.AppendLine(StringLookup.GetString(-766293784));
        sb.AppendFormat(StringLookup.GetString(-766293858), createType, par1, br8).AppendLine();
        sb.AppendFormat(StringLookup.GetString(-766293683), pc, br, bc).AppendLine();
        sb.AppendLine(StringLookup.GetString(-766293640));

        // The pc constants start at offset 10 and take four bytes each. For example, with pc=2
        // they sit at offsets 10 and 14.
        int offset = 10;
        for (int v = 0; v < pc; v++)
        {
            int vIdx = offset + v * 4;
            var bytes = new byte[] { e[vIdx], e[vIdx + 1], e[vIdx + 2], e[vIdx + 3] };
            // The bytes are stored little-endian, and reversing them on big-endian hosts makes
            // BitConverter read the same value on any machine.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            float val = BitConverter.ToSingle(bytes, 0);
            // Constants are formatted with InvariantCulture so the decimal separator does not
            // depend on the user's locale, while the other lines use the current culture.
            sb.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(-766293756), v, val).AppendLine();
        }

        sb.AppendLine(StringLookup.GetString(-766293715));
        // codeBase is 10 + pc*4 (18 for pc=2). Because i counts bytes from codeBase, printed
        // offsets and jump targets are relative to the start of the code, not to the buffer.
        int codeBase = offset + pc * 4;
        i = 0;
        // Each case advances i by its instruction's full length, so a wrong length would shift
        // every later line. The buffer must hold codeBase + bc bytes plus the operands of the last
        // instruction.
        while (i < bc)
        {
            int pos = codeBase + i;
            byte opcode = e[pos];

            sb.AppendFormat(StringLookup.GetString(-766293708), i, opcode);

            switch (opcode)
            {
                case 0x00:
                    sb.Append(StringLookup.GetString(-766293540));
                    i += 1;
                    break;
                case 0x01:
                    sb.AppendFormat(StringLookup.GetString(-766293545), e[pos + 1]);
                    i += 2;
                    break;
                // Opcodes 0x02 and 0x03 take a register index and show both the number and its
                // name.
                case 0x02:
                {
                    byte reg = e[pos + 1];
                    sb.AppendFormat(StringLookup.GetString(-766293512), reg, GetRegisterName(reg));
                    i += 2;
                    break;
                }
                case 0x03:
                {
                    byte reg = e[pos + 1];
                    sb.AppendFormat(StringLookup.GetString(-766293632), reg, GetRegisterName(reg));
                    i += 2;
                    break;
                }
                case 0x04:
                    sb.Append(StringLookup.GetString(-766293592));
                    i += 1;
                    break;
                case 0x05:
                    sb.Append(StringLookup.GetString(-766293598));
                    i += 1;
                    break;

                case 0x10:
                    sb.Append(StringLookup.GetString(-766293571));
                    i += 1;
                    break;
                case 0x11:
                    sb.Append(StringLookup.GetString(-766293577));
                    i += 1;
                    break;

                case 0x20:
                    sb.Append(StringLookup.GetString(-766293439));
                    i += 1;
                    break;
                case 0x21:
                    sb.Append(StringLookup.GetString(-766293413));
                    i += 1;
                    break;
                case 0x22:
                    sb.Append(StringLookup.GetString(-766293419));
                    i += 1;
                    break;
                case 0x23:
                    sb.Append(StringLookup.GetString(-766293393));
                    i += 1;
                    break;
                case 0x24:
                    sb.Append(StringLookup.GetString(-766293383));
                    i += 1;
                    break;
                case 0x25:
                    sb.Append(StringLookup.GetString(-766294763));
                    i += 1;
                    break;
                case 0x30:
                    sb.Append(StringLookup.GetString(-766293389));
                    i += 1;
                    break;
                case 0x31:
                    sb.Append(StringLookup.GetString(-766293492));
                    i += 1;
                    break;
                case 0x32:
                    sb.Append(StringLookup.GetString(-766293499));
                    i += 1;
                    break;
                case 0x33:
                    sb.Append(StringLookup.GetString(-766293474));
                    i += 1;
                    break;
                case 0x34:
                    sb.Append(StringLookup.GetString(-766293481));
                    i += 1;
                    break;
                case 0x35:
                    sb.Append(StringLookup.GetString(-766293472));
                    i += 1;
                    break;
                case 0x36:
                    sb.Append(StringLookup.GetString(-766293447));
                    i += 1;
                    break;
                case 0x37:
                    sb.Append(StringLookup.GetString(-766293453));
                    i += 1;
                    break;

                case 0x12:
                    sb.Append(StringLookup.GetString(-766293300));
                    i += 1;
                    break;
                case 0x38:
                    sb.Append(StringLookup.GetString(-766293305));
                    i += 1;
                    break;
                case 0x39:
                    sb.Append(StringLookup.GetString(-766293294));
                    i += 1;
                    break;
                case 0x3A:
                    sb.Append(StringLookup.GetString(-766293268));
                    i += 1;
                    break;
                case 0x3B:
                    sb.Append(StringLookup.GetString(-766293273));
                    i += 1;
                    break;
                case 0x3C:
                    sb.Append(StringLookup.GetString(-766293263));
                    i += 1;
                    break;

                case 0x40:
                {
                    // The operand is a signed 16-bit little-endian displacement counted from the
                    // end of this three-byte instruction. For example, at i=10 the bytes FD FF
                    // give o=-3 and a target of 10, which jumps to itself, while 05 00 gives a
                    // target of 18.
                    int o = (short)(e[pos + 1] | (e[pos + 2] << 8));
                    int target = i + 3 + o;
                    sb.AppendFormat(StringLookup.GetString(-766293365), o, target);
                    i += 3;
                    break;
                }
                case 0x41:
                {
                    int o = (short)(e[pos + 1] | (e[pos + 2] << 8));
                    int target = i + 3 + o;
                    sb.AppendFormat(StringLookup.GetString(-766293342), o, target);
                    i += 3;
                    break;
                }
                // Takes one operand byte, shown both as an id and as the name ParameterTable
                // returns for it.
                case 0x50:
                    sb.AppendFormat(StringLookup.GetString(-766293159), e[pos + 1], ParameterTable.GetNameById(e[pos + 1]));
                    i += 2;
                    break;

                // Unknown opcodes are printed and skipped as one byte, so decoding continues, but
                // any operands they had are read as the following opcodes.
                default:
                    sb.AppendFormat(StringLookup.GetString(-766293151), opcode);
                    i += 1;
                    break;
            }

            sb.AppendLine();
        }

        // Reports the whole buffer length, including the header and constants, not just bc.
        sb.AppendFormat(StringLookup.GetString(-766293131), e.Length).AppendLine();
        return sb.ToString();
    }

    /// <summary>
    /// Indexes 0 to 4 become the letters A to E. Higher indexes become a StringLookup prefix
    /// followed by the index minus 5, so 5 gives the prefix plus 0 and 7 gives the prefix plus 2.
    /// </summary>
    private static string GetRegisterName(byte par)
    {
        if (par <= 4)
        {
            char c = (char)('A' + par);
            return c.ToString();
        }
        return StringLookup.GetString(-766119244) + (par - 5).ToString();
    }
}
