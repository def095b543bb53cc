/*
 * Wraps an inner block cipher in cipher block chaining. Encryption XORs each plaintext block into
 * chainBlock, enciphers it and keeps the ciphertext as the next chain value; decryption saves the
 * incoming ciphertext, deciphers it, XORs in the previous chain value and then swaps the two chain
 * buffers. SetKey must run before Transform, and Reset restores the chain to the stored initial
 * vector.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class ChainedCipherTransform : ChainableCipher
{
	private byte[] initialVector;

	private byte[] chainBlock;

	private byte[] nextChainBlock;

	private int blockSize;

	private ChainableCipher inner;

	private bool encrypting;

	public ChainedCipherTransform(ChainableCipher inner)
	{
		this.inner = inner;
		blockSize = inner.GetBlockLength();
		initialVector = new byte[blockSize];
		chainBlock = new byte[blockSize];
		nextChainBlock = new byte[blockSize];
	}

	public ChainableCipher GetInner()
	{
		return inner;
	}

	public void SetKey(bool forEncryption, ByteSource parameters)
	{
		encrypting = forEncryption;
		// A KeyParameters wrapper supplies the initial vector, which must match the block length,
		// and its inner parameters are passed on to the inner cipher.
		if (parameters is KeyParameters keyParameters)
		{
			byte[] vector = keyParameters.coi();
			if (vector.Length != blockSize)
			{
				throw new ArgumentException(StringLookup.GetString(-766022205));
			}
			Array.Copy(vector, 0, initialVector, 0, vector.Length);
			parameters = keyParameters.coj();
		}
		// Reset runs after the vector is stored so the chain starts from the new one.
		Reset();
		inner.SetKey(encrypting, parameters);
	}

	[SpecialName]
	public string GetName()
	{
		return inner.GetName() + StringLookup.GetString(-766022267);
	}

	[SpecialName]
	public bool IsStreaming()
	{
		return false;
	}

	public int GetBlockLength()
	{
		return inner.GetBlockLength();
	}

	public int Transform(byte[] input, int inputOffset, byte[] output, int outputOffset)
	{
		if (encrypting)
		{
			return EncryptBlock(input, inputOffset, output, outputOffset);
		}
		return DecryptBlock(input, inputOffset, output, outputOffset);
	}

	public void Reset()
	{
		Array.Copy(initialVector, 0, chainBlock, 0, initialVector.Length);
		Array.Clear(nextChainBlock, 0, nextChainBlock.Length);
		inner.Reset();
	}

	private int EncryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
	{
		if (inputOffset + blockSize > input.Length)
		{
			throw new DataFormatException(StringLookup.GetString(-766022736));
		}
		for (int i = 0; i < blockSize; i++)
		{
			chainBlock[i] ^= input[inputOffset + i];
		}
		int result = inner.Transform(chainBlock, 0, output, outputOffset);
		// The ciphertext just written becomes the chain value for the next block.
		Array.Copy(output, outputOffset, chainBlock, 0, chainBlock.Length);
		return result;
	}

	private int DecryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
	{
		if (inputOffset + blockSize > input.Length)
		{
			throw new DataFormatException(StringLookup.GetString(-766022736));
		}
		// The ciphertext is saved before deciphering because output may overwrite input, and the
		// next block needs the unmodified ciphertext as its chain value.
		Array.Copy(input, inputOffset, nextChainBlock, 0, blockSize);
		int result = inner.Transform(input, inputOffset, output, outputOffset);
		for (int i = 0; i < blockSize; i++)
		{
			output[outputOffset + i] ^= chainBlock[i];
		}
		byte[] previous = chainBlock;
		chainBlock = nextChainBlock;
		nextChainBlock = previous;
		return result;
	}
}
