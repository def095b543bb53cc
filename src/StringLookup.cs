/*
 * Returns strings by integer id and keeps the results in a concurrent dictionary. The static
 * constructor classifies the caller from the stack and folds the result into seedAdjustment and
 * probeFlags. On the first miss, Decrypt opens an embedded manifest resource under a lock and
 * derives a session key from that seed, an external entropy value and a mixing sequence. Later ids
 * reuse that key. Each record is located from the id and key and may redirect to another id. It is
 * then unmasked, optionally decompressed and decoded as one-byte or two-byte characters. Once the
 * cache holds a set number of entries, the reader and keys are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static partial class StringLookup
{
	/// <summary>
	/// Accumulated while the resource is opened. One particular value makes Decrypt return a fixed
	/// three-character string, and each lookup snapshots it to choose how to decode.
	/// </summary>
	private static int integrityState;

	/// <summary>
	/// Derived once when the resource is opened and reused for every later record, including
	/// unmasking per-record key bytes.
	/// </summary>
	private static int sessionKey;

	/// <summary>
	/// Caller classification from the static constructor, tested once when the session key is set.
	/// </summary>
	private static StringLookup.ProbeFlags probeFlags;

	/// <summary>
	/// Used only when the header's first length is zero; -1 means each record stores its own key
	/// length.
	/// </summary>
	private static short fixedKeyLength;

	/// <summary>
	/// The executing assembly's public key token, or null when it is empty; it drives the optional
	/// rotated-token pass.
	/// </summary>
	private static byte[] publicKeyToken;

	/// <summary>
	/// Also serves as the lock object for all reader and stream access.
	/// </summary>
	private static ConcurrentDictionary<int, string> cache;

	/// <summary>
	/// One key for every record, read when the header's first length is nonzero.
	/// </summary>
	private static byte[] sharedKey;

	/// <summary>
	/// Null until the first open and again after release; Decrypt reopens the resource whenever it
	/// is null.
	/// </summary>
	private static StringLookup.BinaryStreamReader reader;

	/// <summary>
	/// Accumulates the caller term here; Decrypt folds it into the session key and then resets it
	/// to zero.
	/// </summary>
	private static int seedAdjustment;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringLookup()
	{
		int baseKey = -493210546;
		int mixKey = baseKey ^ -917951689;
		StringLookup.cache = new ConcurrentDictionary<int, string>();
		// Skips two frames and reads frame 0 of the shortened trace. If none exists, a full trace
		// is taken and frame 1 is read instead.
		int skipFrames = 2;
		StackTrace stackTrace = new StackTrace(skipFrames, false);
		skipFrames -= 2;
		StackFrame frame = stackTrace.GetFrame(skipFrames);
		int frameIndex = skipFrames;
		if (frame == null)
		{
			stackTrace = new StackTrace();
			frameIndex = 1;
			frame = stackTrace.GetFrame(frameIndex);
		}
		int adjustment = -~-~-~~-~-~(-70181221 + baseKey ^ mixKey) ^ -~~-(-~-~~(((baseKey ^ -75303464) - mixKey)));
		MethodBase methodBase = ((frame == null) ? null : frame.GetMethod());
		if (frame != null)
		{
			adjustment ^= -~~-(-~~-(-~~(-1456516153 - baseKey ^ mixKey)));
		}
		Type declaringType = ((methodBase != null) ? methodBase.DeclaringType : null);
		// There are three outcomes: a frame declared by RuntimeMethodHandle sets Reflection, a
		// frame without a declaring type is settled by IsTrustedCaller, and any other type counts
		// as ManagedCaller. Each outcome XORs a different term into adjustment.
		if (declaringType == typeof(RuntimeMethodHandle))
		{
			StringLookup.probeFlags = StringLookup.ProbeFlags.Reflection | StringLookup.probeFlags;
			adjustment ^= (-917956882 ^ baseKey) - mixKey + skipFrames;
		}
		else if (declaringType == null)
		{
			if (StringLookup.IsTrustedCaller(stackTrace, frameIndex))
			{
				adjustment ^= -~-~-~~-~(baseKey + -242054890 ^ mixKey) - skipFrames;
				StringLookup.probeFlags |= StringLookup.ProbeFlags.ManagedCaller;
			}
			else
			{
				StringLookup.probeFlags = StringLookup.ProbeFlags.UnknownCaller | StringLookup.probeFlags;
				adjustment ^= -~~-~-~-~(242008846 - baseKey - mixKey);
			}
		}
		else
		{
			StringLookup.probeFlags = StringLookup.ProbeFlags.ManagedCaller | StringLookup.probeFlags;
			adjustment ^= -~-~~-(-~~(-242054890 + baseKey ^ mixKey)) - skipFrames;
		}
		StringLookup.seedAdjustment += adjustment;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		string text = default(string);
		// A cache hit returns without taking the lock; misses go to Decrypt with caching
		// requested.
		if (StringLookup.cache.TryGetValue(id, out text))
		{
			return text;
		}
		return StringLookup.Decrypt(id, true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decrypt(int id, bool cacheResult)
	{
		Assembly executingAssembly = null;
		int baseKey = 680614139;
		int mixKey = baseKey ^ 1528434089;
		string text = null;
		int key;
		int header;
		int length;
		int stateBefore;
		int stateReference;
		int stateCheck;
		byte[] data;
		byte[] streamKey;
		byte[] token;
		// The loop repeats only for a redirect record, which replaces id and restarts from the
		// cache check. Leaving the try through continue runs the finally block, so the lock is
		// released between passes.
		for (;;)
		{
			if (StringLookup.cache.TryGetValue(id, out text))
			{
				return text;
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(StringLookup.cache, ref lockTaken);
				// Only the first open derives a key; later calls reuse sessionKey.
				if (StringLookup.reader == null)
				{
					executingAssembly = Assembly.GetExecutingAssembly();
					Assembly assembly;
					try
					{
						assembly = Assembly.GetCallingAssembly();
					}
					catch (PlatformNotSupportedException)
					{
						assembly = executingAssembly;
					}
					StringLookup.integrityState = StringLookup.integrityState | (baseKey + 1259507417 - mixKey);
					// The resource name is built character by character from integer constants.
					StringBuilder stringBuilder = new StringBuilder();
					int chunk = 425219328 - baseKey + mixKey;
					stringBuilder.Append((char)((byte)(chunk >> 8))).Append((char)((byte)(chunk >> 24))).Append((char)((byte)(chunk >> 16)))
						.Append((char)((byte)chunk));
					chunk = 829849062 ^ baseKey ^ mixKey;
					stringBuilder.Append((char)((byte)chunk)).Append((char)((byte)(chunk >> 8))).Append((char)((byte)(chunk >> 16)))
						.Append((char)((byte)(chunk >> 24)));
					chunk = -1257896976 - baseKey + mixKey;
					stringBuilder.Append((char)((byte)chunk));
					Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(stringBuilder.ToString());
					// The encrypted resource is not shipped: without it the id alone names the string.
					if (manifestResourceStream == null)
					{
						return "s" + id.ToString("x8");
					}
					// Repeats the static constructor's caller check but folds its results into
					// integrityState instead of probeFlags.
					int skipFrames = 2;
					StackTrace stackTrace = new StackTrace(skipFrames, false);
					StringLookup.integrityState ^= baseKey + 1257903517 - mixKey | skipFrames;
					skipFrames -= 2;
					StackFrame frame = stackTrace.GetFrame(skipFrames);
					int frameIndex = skipFrames;
					if (frame == null)
					{
						stackTrace = new StackTrace();
						frameIndex = 1;
						frame = stackTrace.GetFrame(frameIndex);
					}
					MethodBase methodBase = ((frame == null) ? null : frame.GetMethod());
					StringLookup.integrityState ^= skipFrames + (-1675841843 - baseKey ^ mixKey);
					Type declaringType = ((methodBase != null) ? methodBase.DeclaringType : null);
					if (frame == null)
					{
						StringLookup.integrityState ^= (1528821502 ^ baseKey) - mixKey;
					}
					bool suspicious = declaringType == typeof(RuntimeMethodHandle);
					StringLookup.integrityState ^= baseKey + 1675842131 + mixKey;
					if (!suspicious && declaringType == null && !StringLookup.IsTrustedCaller(stackTrace, frameIndex))
					{
						suspicious = true;
						StringLookup.integrityState ^= -1675622688 - baseKey - mixKey;
					}
					if (suspicious == (stackTrace != null))
					{
						StringLookup.integrityState ^= 32;
					}
					StringLookup.integrityState ^= 1257894713 + baseKey ^ mixKey | 1 + skipFrames;
					StringLookup.reader = new StringLookup.BinaryStreamReader(manifestResourceStream);
					// The header starts with a masked 16-bit length. If it is nonzero, a shared
					// key of that many bytes follows. If it is zero, a second 16-bit value sets
					// the per-record key length.
					short keyLength = (short)(StringLookup.reader.ReadInt16()
						^ (short)~-(-~~-~-~-~(-1675860403 - baseKey - mixKey)));
					if (keyLength == 0)
					{
						StringLookup.fixedKeyLength = (short)(StringLookup.reader.ReadInt16()
							^ (short)~-~-(-~~-~((-1528495100 ^ baseKey) + mixKey)));
					}
					else
					{
						StringLookup.sharedKey = StringLookup.reader.ReadBytes(keyLength);
					}
					assembly = executingAssembly;
					AssemblyName assemblyName = StringLookup.GetAssemblyName(assembly);
					StringLookup.publicKeyToken = StringLookup.GetPublicKeyToken(assemblyName);
					// The key mixes seedAdjustment (zeroed here so it counts once), the low 32
					// bits of EntropySource.uqr(), several constants and the output of the mixing
					// sequence.
					key = StringLookup.seedAdjustment;
					key ^= 813046225 - baseKey ^ mixKey;
					StringLookup.seedAdjustment = 0;
					long entropy = EntropySource.uqr();
					key ^= (int)((uint)entropy);
					key ^= (-150212527 ^ baseKey) - mixKey;
					key ^= -158488913 + baseKey ^ mixKey;
					int seed = key ^ -1860723022 - baseKey + mixKey;
					int mixed = seed * (1257892100 + baseKey ^ mixKey) % (-1648100294 - baseKey - mixKey);
					int offset = baseKey + 1257897004 ^ mixKey;
					Sequences.MixingSequence sequence = new Sequences.MixingSequence(-1257897049 - baseKey | mixKey);
					sequence.Seed = mixed;
					ItemIterator<int> iterator = ((IterableCollection<int>)sequence).GetEnumerator();
					try
					{
						// Each sequence value, minus a running offset, is XORed into mixed, and
						// offset shrinks by (mixed + 3) >> 8, so every value affects later steps.
						while (iterator.__n67d0341ca5be523c68a5328a())
						{
							int value = iterator.__n9ce032227bcbe827c108f05a();
							mixed ^= value - offset;
							offset -= mixed + 3 >> 8;
						}
					}
					finally
					{
						if (iterator != null)
						{
							iterator.__n3e323fd3c0589cff15335a95();
						}
					}
					key ^= -~~-(-~~-~-~(baseKey ^ 98114352 ^ mixKey));
					key = mixed + key;
					StringLookup.integrityState = StringLookup.integrityState & (-1407406657 - baseKey - mixKey) ^ (baseKey + 1257895643 ^ mixKey);
					StringLookup.sessionKey = key;
					// If none of the tested probeFlags bits is set, integrityState is overwritten
					// with a constant, discarding what it had accumulated.
					if (((int)StringLookup.probeFlags & -~~-~-~-(-~~(-1257897065 - baseKey + mixKey))) == 0)
					{
						StringLookup.integrityState = baseKey + 1257941009 - mixKey;
					}
				}
				else
				{
					key = StringLookup.sessionKey;
				}
				// A match returns a fixed string without reading a record or caching it.
				if (StringLookup.integrityState == (baseKey ^ -1528557933) + mixKey)
				{
					char[] fallbackChars = new char[3];
					fallbackChars[0] = (char)(1257896975 + baseKey ^ mixKey);
					fallbackChars[1] = '0';
					fallbackChars[2] = (char)((baseKey ^ -1528433667) + mixKey);
					text = new string(fallbackChars);
					return text;
				}
				// The record offset comes from the id, the session key and two constants, and the
				// shared stream is positioned there while the lock is held.
				int position = id ^ -483728314 + baseKey - mixKey ^ key;
				position ^= 687464353 - baseKey + mixKey;
				StringLookup.reader.GetStream().Position = (long)position;
				if (StringLookup.sharedKey != null)
				{
					streamKey = StringLookup.sharedKey;
				}
				else
				{
					// Per-record key bytes are XORed with sessionKey bytes cycled little-endian:
					// byte i uses bits (i & 3) * 8, so i = 5 uses bits 8–15.
					short streamKeyLength;
					if (StringLookup.fixedKeyLength == -1)
					{
						streamKeyLength = (short)(StringLookup.reader.ReadInt16() ^ 1257910880 + baseKey - mixKey ^ position);
					}
					else
					{
						streamKeyLength = StringLookup.fixedKeyLength;
					}
					if (streamKeyLength == 0)
					{
						streamKey = null;
					}
					else
					{
						streamKey = StringLookup.reader.ReadBytes(streamKeyLength);
						for (int i = 0; i != streamKey.Length; i++)
						{
							streamKey[i] ^= (byte)(StringLookup.sessionKey >> ((i & 3) << 3));
						}
					}
				}
				// The header is masked with the position and key, and one decoded value marks a
				// redirect.
				header = StringLookup.reader.ReadInt32() ^ position ^ -~~-(-~-~-~~(972447458 - baseKey + mixKey)) ^ key;
				if (header == (1675841969 + baseKey | mixKey))
				{
					byte[] redirect = StringLookup.reader.ReadBytes(4);
					id = 388780822 - baseKey - mixKey ^ key;
					// The four bytes are arranged from high to low in the order 1, 3, 0, 2 and
					// XORed with a negated derived value to form the target id.
					id = ((int)redirect[2] | ((int)redirect[3] << 16) | ((int)redirect[0] << 8) | ((int)redirect[1] << 24)) ^ -id;
					continue;
				}
				// The state is snapshotted under the lock. stateCheck, which is the snapshot minus
				// 12, is compared with stateReference - 12 later to choose one-byte decoding and
				// to check consistency.
				stateBefore = StringLookup.integrityState;
				stateReference = baseKey ^ 1526891823 ^ mixKey;
				stateCheck = stateBefore - 12;
				// The masked low bits of the header give the data length, and the other bits are
				// flags tested after the lock is released.
				length = header & (baseKey + 1944277426 + mixKey);
				data = StringLookup.reader.ReadBytes(length);
				// The token is copied to a local so a release by another thread cannot clear it
				// during decoding.
				token = StringLookup.publicKeyToken;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(StringLookup.cache);
				}
			}
			break;
		}
		// These are three header flags: one-byte characters, compressed data and skip caching.
		bool isAscii = (header & (-602100147 - baseKey - mixKey)) != 0;
		bool isCompressed = (header & (baseKey ^ -2065305003) + mixKey) != 0;
		bool skipCache = (header & (baseKey + -889586601 - mixKey)) != 0;
		byte keyByte = streamKey[1];
		int dataLength = data.Length;
		byte previous = (byte)(11 + dataLength ^ keyByte + 7);
		uint state = (streamKey[0] | (uint)streamKey[2] << 8) + ((uint)previous << 3);
		ushort pad = 0;
		// A linear congruential state advances on each even index. Its high 16 bits give two pad
		// bytes, the low byte for the even index and the high byte for the next. Each output byte
		// is the ciphertext XOR keyByte XOR (3 + previous) XOR pad, where previous is the prior
		// ciphertext byte.
		for (int i = 0; i < dataLength; i++)
		{
			if ((1 & i) == 0)
			{
				state = state * (uint)(-1676054614 - baseKey ^ mixKey) + (uint)((baseKey ^ 1528868078) - mixKey);
				pad = (ushort)(state >> 16);
			}
			byte padByte = (byte)pad;
			pad >>= 8;
			byte current = data[i];
			data[i] = (byte)(current ^ keyByte ^ 3 + previous ^ padByte);
			previous = current;
		}
		// Runs when exactly one of two holds: a token exists, or the snapshot differs from the
		// reference. Each byte is XORed with token[i & 7] rotated left 3 bits, so 0x81 becomes
		// 0x0C.
		if (token != null != (stateBefore != stateReference))
		{
			for (int i = 0; i < length; i++)
			{
				int rotated = token[i & 7];
				rotated = (rotated << 3 | rotated >> 5) & 255;
				data[i] ^= (byte)rotated;
			}
		}
		int textLength;
		byte[] textBytes;
		if (!isCompressed)
		{
			textLength = length;
			textBytes = data;
		}
		else
		{
			// The four-byte length is read from high to low in the byte order 1, 0, 3, 2, and the
			// compressed body starts at offset 4.
			textLength = ((int)data[2] | ((int)data[0] << 16) | ((int)data[3] << 8) | ((int)data[1] << 24));
			textBytes = new byte[textLength];
			StringLookup.Decompress(data, 4, textBytes);
		}
		// One-byte decoding needs both the flag and a matching snapshot. Otherwise bytes are
		// paired little-endian, so textLength 6 gives 3 characters.
		if (isAscii && stateCheck == stateReference - 12)
		{
			char[] chars = new char[textLength];
			for (int i = 0; i < textLength; i++)
			{
				chars[i] = (char)textBytes[i];
			}
			text = new string(chars);
		}
		else
		{
			char[] chars = new char[textLength / 2];
			int charIndex = 0;
			for (int i = 0; i < textLength; i += 2)
			{
				chars[charIndex++] = (char)((int)textBytes[i] | ((int)textBytes[i + 1] << 8));
			}
			text = new string(chars);
		}
		// Applies a shift-and-add transform to stateCheck and compares it with a value derived
		// from stateReference. On mismatch, the text becomes a number formatted with a
		// one-character format string built from a constant.
		stateCheck += (1257897010 + baseKey ^ mixKey) + (stateCheck & 3) << 5;
		if (stateCheck != stateReference - 12 + (-1675841844 - baseKey - mixKey + (stateReference - 12 & 3) << 5))
		{
			int fallbackValue = id + length ^ baseKey + 1676778539 + mixKey ^ stateCheck & -1675840678 - baseKey - mixKey;
			StringBuilder formatBuilder = new StringBuilder();
			int formatChar = baseKey + 1257896975 ^ mixKey;
			formatBuilder.Append((char)((byte)formatChar));
			text = fallbackValue.ToString(formatBuilder.ToString());
		}
		// The text is interned and stored under id, which after a redirect is the target id rather
		// than the one requested.
		if (!skipCache & cacheResult)
		{
			text = string.Intern(text);
			StringLookup.cache[id] = text;
			// At a fixed entry count the reader is closed and the keys are cleared under the lock,
			// so a later miss reopens the resource.
			if (StringLookup.cache.Count == -1257876096 - baseKey + mixKey)
			{
				bool releaseLockTaken = false;
				ConcurrentDictionary<int, string> obj = StringLookup.cache;
				try
				{
					Monitor.Enter(obj, ref releaseLockTaken);
					if (StringLookup.reader != null)
					{
						StringLookup.reader.Release();
						StringLookup.reader = null;
						StringLookup.sharedKey = null;
						StringLookup.publicKeyToken = null;
					}
				}
				finally
				{
					if (releaseLockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Falls back to parsing FullName when GetName throws.
	/// </summary>
	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		AssemblyName assemblyName;
		try
		{
			AssemblyName name = assembly.GetName();
			assemblyName = name;
		}
		catch
		{
			AssemblyName fallbackName = new AssemblyName(assembly.FullName);
			assemblyName = fallbackName;
		}
		return assemblyName;
	}

	/// <summary>
	/// An empty token becomes null, so callers only test for null.
	/// </summary>
	private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
	{
		byte[] array = assemblyName.GetPublicKeyToken();
		byte[] result;
		if (array != null && array.Length == 0)
		{
			result = null;
		}
		else
		{
			result = array;
		}
		return result;
	}

	/// <summary>
	/// Checks the frame after frameIndex: its assembly passes if it has an 8-byte public key token
	/// with a specific first and last byte. Otherwise every later frame is scanned, and any method
	/// declared in this assembly makes the result true.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCaller(StackTrace stackTrace, int frameIndex)
	{
		frameIndex = frameIndex + 1;
		StackFrame stackFrame = stackTrace.GetFrame(frameIndex);
		Assembly assembly = ((stackFrame != null) ? stackFrame.GetMethod()?.DeclaringType?.Assembly : null);
		if (assembly != null)
		{
			AssemblyName assemblyName = StringLookup.GetAssemblyName(assembly);
			byte[] array = StringLookup.GetPublicKeyToken(assemblyName);
			if (array != null && array.Length == 8 && array[0] == 183 && array[7] == 137)
			{
				return true;
			}
		}
		for (;;)
		{
			frameIndex = frameIndex + 1;
			StackFrame frame = stackTrace.GetFrame(frameIndex);
			if (frame == null)
			{
				break;
			}
			Assembly callerAssembly = frame.GetMethod()?.DeclaringType?.Assembly;
			if (callerAssembly != null && callerAssembly == typeof(StringLookup).Assembly)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fills output from a stream of literals and back-references. A flag byte precedes every eight
	/// items and is read from the lowest bit up, and a set bit marks a two-byte reference. For
	/// bytes 0x08 and 0x05, count = (8 &gt;&gt; 2) + 3 = 5 and distance = 0x0805 &amp; 1023 = 5.
	/// Copies go one byte at a time, so overlapping runs repeat. A distance past the start stops
	/// decoding and leaves the rest zero.
	/// </summary>
	private static void Decompress(byte[] input, int offset, byte[] output)
	{
		int position = 0;
		int flagBit = 128;
		int flags = 0;
		int total = output.Length;
		while (position < total)
		{
			// flagBit starts at 128, so the first shift yields 0 and forces a flag byte to be read
			// before any item.
			if ((flagBit = flagBit << 1 & 255) == 0)
			{
				flagBit = 1;
				flags = input[offset++];
			}
			if ((flags & flagBit) != 0)
			{
				int count = ((int)input[offset] >> 2) + 3;
				int distance = ((int)input[offset] << 8 | (int)input[offset + 1]) & 1023;
				offset += 2;
				int source = position - distance;
				if (source < 0)
				{
					return;
				}
				while (--count >= 0 && position < total)
				{
					output[position++] = output[source++];
				}
			}
			else
			{
				output[position++] = input[offset++];
			}
		}
	}

	/// <summary>
	/// Reads little-endian integers and byte blocks from the resource stream through a four-byte
	/// scratch buffer.
	/// </summary>
	private sealed class BinaryStreamReader
	{
		private Stream stream;

		private byte[] buffer;

		public BinaryStreamReader(Stream stream)
		{
			this.stream = stream;
			this.buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return this.stream;
		}

		public short ReadInt16()
		{
			this.FillBuffer(2);
			return (short)(this.buffer[0] | (this.buffer[1] << 8));
		}

		public int ReadInt32()
		{
			this.FillBuffer(4);
			return (int)this.buffer[0] | ((int)this.buffer[1] << 8) | ((int)this.buffer[2] << 16) | ((int)this.buffer[3] << 24);
		}

		private static void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		/// <summary>
		/// A count of 1 uses ReadByte. Larger counts loop until the buffer holds count bytes, and a
		/// read returning 0 throws EndOfStreamException.
		/// </summary>
		private void FillBuffer(int count)
		{
			int total = 0;
			int read = 0;
			bool flag = count == 1;
			if (flag)
			{
				read = this.stream.ReadByte();
				bool flag2 = read == -1;
				if (flag2)
				{
					StringLookup.BinaryStreamReader.ThrowEndOfStream();
				}
				this.buffer[0] = (byte)read;
			}
			else
			{
				do
				{
					read = this.stream.Read(this.buffer, total, count - total);
					bool flag3 = read == 0;
					if (flag3)
					{
						StringLookup.BinaryStreamReader.ThrowEndOfStream();
					}
					total += read;
				}
				while (total < count);
			}
		}

		/// <summary>
		/// Closes the stream and drops the buffer, so any later read on this instance fails.
		/// </summary>
		public void Release()
		{
			Stream current = this.stream;
			this.stream = null;
			if (current != null)
			{
				current.Close();
			}
			this.buffer = null;
		}

		/// <summary>
		/// Unlike FillBuffer, a short stream returns a trimmed array instead of throwing; a
		/// negative count throws ArgumentOutOfRangeException.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			bool flag = count < 0;
			if (flag)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] array = new byte[count];
			int total = 0;
			do
			{
				int read = this.stream.Read(array, total, count);
				bool flag2 = read == 0;
				if (flag2)
				{
					break;
				}
				total += read;
				count -= read;
			}
			while (count > 0);
			bool flag3 = total != array.Length;
			if (flag3)
			{
				byte[] trimmed = new byte[total];
				Buffer.BlockCopy(array, 0, trimmed, 0, total);
				array = trimmed;
			}
			return array;
		}
	}
}
