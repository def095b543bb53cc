/*
 * Reads and decodes blocks that start with a 4-byte length. ReadPrefixedBlock decodes the header
 * with dnv to learn the length, gets the full stored size from dnq, reads the rest behind the
 * header, decodes the whole buffer and returns the length bytes after the prefix; Decode does the
 * same for an in-memory buffer.
 */
using System;

internal sealed class DataCodec : BlockCodecBase
{
	public byte[] ReadPrefixedBlock(ReadableStream stream, CodecContext context)
	{
		byte[] header = new byte[4];
		ReadFully(stream, header, 0, header.Length);
		int length = BlockCodecBase.dnt(dnv(header, false), 0);
		int total = BlockCodecBase.dnq(length);
		int remaining = total - 4;
		byte[] buffer = new byte[total];
		ReadFully(stream, buffer, 4, remaining);
		Buffer.BlockCopy(header, 0, buffer, 0, 4);
		byte[] decoded = dnv(buffer, false);
		byte[] result = new byte[length];
		Buffer.BlockCopy(decoded, 4, result, 0, length);
		return result;
	}

	public byte[] Decode(byte[] data)
	{
		byte[] decoded = dnv(data, false);
		int length = BlockCodecBase.dnt(decoded, 0);
		byte[] result = new byte[length];
		Buffer.BlockCopy(decoded, 4, result, 0, length);
		return result;
	}

	private static void ReadFully(ReadableStream stream, byte[] buffer, int offset, int? count)
	{
		// A null count means the rest of the buffer; reading stops as soon as the stream returns
		// 0.
		int remaining = count ?? (buffer.Length - offset);
		int read;
		while ((read = stream.__nc51a738f6f60f3935daa0731(buffer, offset, remaining)) > 0)
		{
			offset += read;
			remaining -= read;
		}
	}
}
