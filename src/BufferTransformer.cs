/*
 * Converts between typed arrays and scrambled byte buffers in 16-byte blocks. TransformBuffer
 * reorders each block's bytes through the first 16 permutation entries, then runs BlockMixer.dda
 * on each 4-byte quarter with ckl, ckm, ckn and cko. TransformTyped runs dda first and then
 * scatters the bytes through the same entries. Leftover 4-byte chunks use entries 16 to 19 and ckl
 * alone, and a tail under 4 bytes goes through BlockMixer.ddb. The permutation is fetched from the
 * factory at most once per call and zeroed at the end.
 */
using System;

internal static class BufferTransformer
{
	public static byte[] TransformBuffer(Array input, RoundKeys keys, Func<byte[]> permutationFactory)
	{
		if (input == null)
		{
			return null;
		}
		if (input.Length == 0)
		{
			return new byte[0];
		}
		// Buffer.ByteLength counts bytes, not elements, so an int[3] gives 12 and the whole method
		// works in byte offsets.
		int length = Buffer.ByteLength(input);
		byte[] output = new byte[length];
		byte[] scratch = null;
		// A byte[] is read in place; any other primitive array is copied block by block into
		// scratch, which is why baseIndex stays 0 on that path.
		byte[] direct = input as byte[];
		byte[] source;
		if (direct != null)
		{
			source = direct;
		}
		else
		{
			scratch = new byte[Math.Min(length, 16)];
			source = scratch;
		}
		int position = 0;
		byte[] permutation = null;
		int count;
		// Worked split for 22 bytes: one 16-byte block here, then (22 - 16) / 4 = 1 four-byte
		// chunk, then a 2-byte tail for ddb.
		if ((count = length / 16) > 0)
		{
			permutation = permutationFactory();
			for (int i = 0; i < count; i++)
			{
				int baseIndex = 0;
				if (direct != null)
				{
					baseIndex = position;
				}
				else
				{
					Buffer.BlockCopy(input, position, scratch, 0, 16);
				}
				int index = position;
				// output[k] takes the block's byte at offset permutation[k], so entries 0 to 15
				// are offsets inside the current 16-byte block.
				output[index++] = source[baseIndex + permutation[0]];
				output[index++] = source[baseIndex + permutation[1]];
				output[index++] = source[baseIndex + permutation[2]];
				output[index++] = source[baseIndex + permutation[3]];
				output[index++] = source[baseIndex + permutation[4]];
				output[index++] = source[baseIndex + permutation[5]];
				output[index++] = source[baseIndex + permutation[6]];
				output[index++] = source[baseIndex + permutation[7]];
				output[index++] = source[baseIndex + permutation[8]];
				output[index++] = source[baseIndex + permutation[9]];
				output[index++] = source[baseIndex + permutation[10]];
				output[index++] = source[baseIndex + permutation[11]];
				output[index++] = source[baseIndex + permutation[12]];
				output[index++] = source[baseIndex + permutation[13]];
				output[index++] = source[baseIndex + permutation[14]];
				output[index++] = source[baseIndex + permutation[15]];
				// Mixing runs on the already permuted output, one dda call per 4-byte quarter,
				// each with its own round-key word.
				BlockMixer.dda(output, position, keys.ckl);
				BlockMixer.dda(output, position + 4, keys.ckm);
				BlockMixer.dda(output, position + 8, keys.ckn);
				BlockMixer.dda(output, position + 12, keys.cko);
				position += 16;
			}
		}
		// Only reached when at least 4 bytes remain; the factory is still called once here if no
		// full block came first.
		if (position < length && (count = (length - position) / 4) > 0)
		{
			if (permutation == null)
			{
				permutation = permutationFactory();
			}
			for (int i = 0; i < count; i++)
			{
				int baseIndex = 0;
				if (direct != null)
				{
					baseIndex = position;
				}
				else
				{
					Buffer.BlockCopy(input, position, scratch, 0, 4);
				}
				int index = position;
				output[index++] = source[baseIndex + permutation[16]];
				output[index++] = source[baseIndex + permutation[17]];
				output[index++] = source[baseIndex + permutation[18]];
				output[index++] = source[baseIndex + permutation[19]];
				BlockMixer.dda(output, position, keys.ckl);
				position += 4;
			}
		}
		int remainder = length - position;
		if (remainder > 0)
		{
			// The tail of 1 to 3 bytes is copied without permutation and then handled by ddb with
			// ckl.
			Buffer.BlockCopy(input, position, output, position, remainder);
			BlockMixer.ddb(output, position, keys.ckl);
		}
		// Temporary buffers are zeroed before returning so the permutation and copied input bytes
		// do not stay in memory.
		if (permutation != null)
		{
			Array.Clear(permutation, 0, permutation.Length);
		}
		if (scratch != null)
		{
			Array.Clear(scratch, 0, scratch.Length);
		}
		return output;
	}

	/// <summary>
	/// Works in the opposite order from TransformBuffer: each block is mixed with dda before its
	/// bytes are scattered to the positions named by the permutation. offset skips leading bytes of
	/// data, and the result holds (data.Length - offset) / elementSize elements.
	/// </summary>
	public static T[] TransformTyped<T>(byte[] data, int offset, RoundKeys keys, Func<byte[]> permutationFactory, bool fixByteOrder)
	{
		if (data == null)
		{
			return null;
		}
		if (data.Length - offset <= 0)
		{
			return new T[0];
		}
		int length = data.Length - offset;
		int elementSize = TypeInfo<T>.elementSize;
		T[] result = new T[length / elementSize];
		int position = 0;
		byte[] block = new byte[Math.Min(length, 16)];
		byte[] scratch = null;
		// For T = byte the result itself is the target and baseIndex follows position; for wider
		// types each block is scattered into scratch and then block-copied into result at the same
		// byte position.
		byte[] target = (object)result as byte[];
		if (target == null)
		{
			scratch = new byte[block.Length];
			target = scratch;
		}
		byte[] permutation = null;
		int count;
		if ((count = (length - position) / 16) > 0)
		{
			permutation = permutationFactory();
			for (int i = 0; i < count; i++)
			{
				Array.Copy(data, position + offset, block, 0, 16);
				BlockMixer.dda(block, 0, keys.ckl);
				BlockMixer.dda(block, 4, keys.ckm);
				BlockMixer.dda(block, 8, keys.ckn);
				BlockMixer.dda(block, 12, keys.cko);
				int blockIndex = 0;
				int baseIndex = 0;
				if ((object)target == (object)result)
				{
					baseIndex = position;
				}
				target[baseIndex + permutation[0]] = block[blockIndex++];
				target[baseIndex + permutation[1]] = block[blockIndex++];
				target[baseIndex + permutation[2]] = block[blockIndex++];
				target[baseIndex + permutation[3]] = block[blockIndex++];
				target[baseIndex + permutation[4]] = block[blockIndex++];
				target[baseIndex + permutation[5]] = block[blockIndex++];
				target[baseIndex + permutation[6]] = block[blockIndex++];
				target[baseIndex + permutation[7]] = block[blockIndex++];
				target[baseIndex + permutation[8]] = block[blockIndex++];
				target[baseIndex + permutation[9]] = block[blockIndex++];
				target[baseIndex + permutation[10]] = block[blockIndex++];
				target[baseIndex + permutation[11]] = block[blockIndex++];
				target[baseIndex + permutation[12]] = block[blockIndex++];
				target[baseIndex + permutation[13]] = block[blockIndex++];
				target[baseIndex + permutation[14]] = block[blockIndex++];
				target[baseIndex + permutation[15]] = block[blockIndex++];
				if ((object)target != (object)result)
				{
					Buffer.BlockCopy(target, 0, result, position, 16);
				}
				position += 16;
			}
		}
		if ((count = (length - position) / 4) > 0)
		{
			if (permutation == null)
			{
				permutation = permutationFactory();
			}
			for (int i = 0; i < count; i++)
			{
				Array.Copy(data, position + offset, block, 0, 4);
				BlockMixer.dda(block, 0, keys.ckl);
				int blockIndex = 0;
				int baseIndex = 0;
				if ((object)target == (object)result)
				{
					baseIndex = position;
				}
				target[baseIndex + permutation[16]] = block[blockIndex++];
				target[baseIndex + permutation[17]] = block[blockIndex++];
				target[baseIndex + permutation[18]] = block[blockIndex++];
				target[baseIndex + permutation[19]] = block[blockIndex++];
				if ((object)target != (object)result)
				{
					Buffer.BlockCopy(scratch, 0, result, position, 4);
				}
				position += 4;
			}
		}
		int remainder = length - position;
		if (remainder > 0)
		{
			Array.Copy(data, position + offset, block, 0, remainder);
			BlockMixer.ddb(block, 0, keys.ckl);
			Buffer.BlockCopy(block, 0, result, position, remainder);
		}
		if (permutation != null)
		{
			Array.Clear(permutation, 0, permutation.Length);
		}
		Array.Clear(block, 0, block.Length);
		if (scratch != null)
		{
			Array.Clear(scratch, 0, scratch.Length);
		}
		// Only when requested and only on a big-endian host are the bytes of each multi-byte
		// element reversed; one-byte types and empty results are left as they are.
		if (fixByteOrder && !BitConverter.IsLittleEndian && result.Length != 0 && elementSize != 1)
		{
			SwapByteOrder(result);
		}
		return result;
	}

	/// <summary>
	/// Reverses each element's bytes in place, so an int stored as 01 02 03 04 becomes 04 03 02 01;
	/// float and double are instead rebuilt by FloatConverter.ddq or ddr when their native flag is
	/// false.
	/// </summary>
	private static void SwapByteOrder<T>(T[] values)
	{
		int elementSize = TypeInfo<T>.elementSize;
		if (elementSize == 1)
		{
			return;
		}
		byte[] original = new byte[elementSize];
		byte[] reversed = new byte[elementSize];
		for (int i = 0; i < values.Length; i++)
		{
			Buffer.BlockCopy(values, i * elementSize, original, 0, elementSize);
			if (typeof(T) == typeof(float) && !FloatFlags.useNativeFloat)
			{
				values[i] = (T)(object)FloatConverter.ddq(original, 0);
				continue;
			}
			if (typeof(T) == typeof(double) && !DoubleFlags.useNativeDouble)
			{
				values[i] = (T)(object)FloatConverter.ddr(original, 0);
				continue;
			}
			for (int j = 0; j < elementSize; j++)
			{
				reversed[elementSize - j - 1] = original[j];
			}
			Buffer.BlockCopy(reversed, 0, values, i * elementSize, elementSize);
		}
		Array.Clear(original, 0, original.Length);
		Array.Clear(reversed, 0, reversed.Length);
	}
}
