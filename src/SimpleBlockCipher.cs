/*
 * Implements a 32-bit block cipher as a SymmetricAlgorithm with an 80-bit key, ECB mode and no
 * padding. Each 4-byte block is split into two 16-bit halves that go through 24 Feistel rounds,
 * each XORing one half with RoundFunction of the other plus the round number. Decryption runs the
 * same rounds with the counter going from 23 down to 0, and the halves are swapped on output so
 * the two directions undo each other. The IV is ignored, and key and IV generation are not
 * supported.
 */
using System;
using System.Security.Cryptography;

internal sealed class SimpleBlockCipher : SymmetricAlgorithm
{
	private static byte[] substitutionTable;

	public SimpleBlockCipher()
	{
		LegalBlockSizesValue = new KeySizes[1] { new KeySizes(32, 32, 0) };
		LegalKeySizesValue = new KeySizes[1] { new KeySizes(80, 80, 0) };
		BlockSizeValue = 32;
		KeySizeValue = 80;
		ModeValue = CipherMode.ECB;
		PaddingValue = PaddingMode.None;
	}

	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return new BlockTransform(rgbKey, encrypting: false);
	}

	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return new BlockTransform(rgbKey, encrypting: true);
	}

	public override void GenerateIV()
	{
		throw new NotSupportedException();
	}

	public override void GenerateKey()
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Four byte-mixing steps through substitutionTable, each keyed by the next key byte; round r
	/// uses key bytes 4r to 4r+3 modulo 10, so round 3 uses bytes 2, 3, 4 and 5. Only the last two
	/// steps form the result.
	/// </summary>
	private static ushort RoundFunction(byte[] key, int round, ushort word)
	{
		byte high = (byte)(word >> 8);
		byte low = (byte)word;
		byte first = (byte)(substitutionTable[low ^ key[4 * round % 10]] ^ high);
		byte second = (byte)(substitutionTable[first ^ key[(4 * round + 1) % 10]] ^ low);
		byte third = (byte)(substitutionTable[second ^ key[(4 * round + 2) % 10]] ^ first);
		byte fourth = (byte)(substitutionTable[third ^ key[(4 * round + 3) % 10]] ^ second);
		return (ushort)((third << 8) + fourth);
	}

	private static void ProcessBlock(byte[] key, byte[] input, int inputOffset, byte[] output, int outputOffset, bool encrypting)
	{
		int step;
		int round;
		if (encrypting)
		{
			step = 1;
			round = 0;
		}
		else
		{
			step = -1;
			round = 23;
		}
		ushort left = (ushort)((input[inputOffset] << 8) + input[inputOffset + 1]);
		ushort right = (ushort)((input[inputOffset + 2] << 8) + input[inputOffset + 3]);
		for (int i = 0; i < 12; i++)
		{
			right ^= (ushort)(RoundFunction(key, round, left) ^ round);
			round += step;
			left ^= (ushort)(RoundFunction(key, round, right) ^ round);
			round += step;
		}
		output[outputOffset] = (byte)(right >> 8);
		output[outputOffset + 1] = (byte)right;
		output[outputOffset + 2] = (byte)(left >> 8);
		output[outputOffset + 3] = (byte)left;
	}

	private sealed class BlockTransform : ICryptoTransform, IDisposable
	{
		private byte[] key;

		private bool encrypting;

		public BlockTransform(byte[] key, bool encrypting)
		{
			this.key = key;
			this.encrypting = encrypting;
		}

		public int InputBlockSize
		{
			get
			{
				return 4;
			}
		}

		public int OutputBlockSize
		{
			get
			{
				return 4;
			}
		}

		public bool CanTransformMultipleBlocks
		{
			get
			{
				return true;
			}
		}

		public bool CanReuseTransform
		{
			get
			{
				return true;
			}
		}

		public void Dispose()
		{
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Without padding the input must be a whole number of 4-byte blocks, so 10 bytes is
			// rejected.
			if (inputCount % 4 != 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			for (int i = 0; i < inputCount; i += 4)
			{
				ProcessBlock(key, inputBuffer, inputOffset + i, outputBuffer, outputOffset + i, encrypting);
			}
			return inputCount;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] output = new byte[inputCount];
			TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
			return output;
		}
	}
}
