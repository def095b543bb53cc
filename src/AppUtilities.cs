/*
 * Collects stateless static helpers for a WinForms program: reading the executing assembly's
 * version, converting numbers to and from hex, base 36, base 64 and little-endian bytes, mapping a
 * sensor reading onto a 0 to 5 scale and back, walking and sorted-inserting tree nodes, and
 * comparing strings in natural order. No method keeps state between calls, so they can be called
 * in any order. A few build on each other: tree walking recurses through the TreeNode overload,
 * the natural comparer funnels into CompareNaturalWithOptions, and ChannelKey packs its fields
 * with WriteLittleEndian and serves as an equality key on its channel, id, sub-id and flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

public static class AppUtilities
{
	public static Version GetMajorMinorVersion()
	{
		var ver = Assembly.GetExecutingAssembly().GetName().Version;
		return new Version(ver.Major, ver.Minor);
	}

	public static Version GetMajorMinorBuildVersion()
	{
		var ver = Assembly.GetExecutingAssembly().GetName().Version;
		return new Version(ver.Major, ver.Minor, ver.Build);
	}

	public static string GetProductVersion()
	{
		// Reads the product version string from the version resource of the assembly's file on
		// disk, which can differ from the assembly version above.
		return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
	}

	/// <summary>
	/// Accepts an optional 0x or 0X prefix, so "0x1F" gives 31. Null or empty input throws
	/// ArgumentException with a localized message, while non-hex characters or values above
	/// uint.MaxValue surface as Convert's own exceptions.
	/// </summary>
	public static uint ParseHex(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			throw new ArgumentException(Strings.GetString("InvalidHexString"), nameof(value));
		}

		if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
		{
			value = value.Substring(2);
		}

		return Convert.ToUInt32(value, 16);
	}

	public static double GetScaleForCode(int logOffset)
	{
		// Only 101, 102 and 103 are mapped; any other code, including 0 or negative ones, falls
		// back to 0.1.
		switch (logOffset)
		{
			case 101: return 1;
			case 102: return 0.01;
			case 103: return 0.001;
			default: return 0.1;
		}
	}

	/// <summary>
	/// Returns every node in pre-order: each root followed by all of its descendants, then the next
	/// root, by recursing through the TreeNode overload.
	/// </summary>
	public static List<TreeNode> GetAllNodes(this TreeView treeView)
	{
		TreeNode rootNode;
		List<TreeNode> result = new List<TreeNode>();
		foreach (TreeNode tn in treeView.Nodes)
		{
			rootNode = tn;
			result.AddRange(rootNode.GetAllNodes());
		}

		return result;
	}

	public static List<TreeNode> GetAllNodes(this TreeNode tn)
	{
		List<TreeNode> result = new List<TreeNode>();
		// The node itself comes first so parents always precede their children in the result.
		result.Add(tn);
		TreeNode rootNode;
		foreach (TreeNode childNode in tn.Nodes)
		{
			rootNode = childNode;
			result.AddRange(rootNode.GetAllNodes());
		}

		return result;
	}

	public static bool IsRectangleOnScreen(int x, int y, int width, int height)
	{
		// True only when the whole rectangle fits inside the working area of a single screen; a
		// rectangle straddling two monitors or overlapping a taskbar returns false.
		foreach (Screen screen in Screen.AllScreens)
		{
			var r = new Rectangle(x, y, width, height);
			if (screen.WorkingArea.Contains(r))
			{
				return true;
			}
		}

		return false;
	}

	public static double ConvertSensorValueToTemperature(double adcValue)
	{
		double max_coolant_adc_voltage = 2490;
		// cten is the reciprocal of the constant plus 1/adcValue. An adcValue of 0 gives 1/0 =
		// infinity, so cten becomes 0 and the result 0.
		double cten = 1 / (0.0000072463768115942025 + 1 / adcValue);
		// 1 - 2490/(2490+cten) equals cten/(2490+cten), so the result is 5*cten/(2490+cten),
		// rounded to three decimals and lying between 0 and 5 for non-negative cten.
		double result = Math.Round((1 - (max_coolant_adc_voltage / (max_coolant_adc_voltage + cten))) * 5, 3);
		return result;
	}

	public static double ConvertTemperatureToSensorValue(double voltage)
	{
		double max_coolant_adc_voltage = 2490;
		// Inverts the formula of ConvertSensorValueToTemperature: b solves voltage = 5*b/(2490+b),
		// and the next line undoes the reciprocal step to recover the original input, rounded to a
		// whole number.
		double b = (max_coolant_adc_voltage / (1 - voltage / 5)) - max_coolant_adc_voltage;
		return Math.Round(1 / (1 / b - 0.0000072463768115942025), 0);
	}

	/// <summary>
	/// Values above MaxVal are pulled down and values below MinVal pulled up, each with a status
	/// message naming the setting; a value in range, or NaN, which fails both comparisons, is left
	/// unchanged.
	/// </summary>
	public static void ClampToRange(FenleLin.ECUCom.ECUSetting setting)
	{
		if (setting.ValueDouble > setting.MaxVal)
		{
			setting.ValueDouble = setting.MaxVal;
			main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("Value in \"" + setting.Name + "\" is outside value range");
		}
		else if (setting.MinVal > setting.ValueDouble)
		{
			setting.ValueDouble = setting.MinVal;
			main.Main.UpdateConnectionStatusMessage.ShowStatusMessage("Value in \"" + setting.Name + "\" is outside value range");
		}
	}

	/// <summary>
	/// Invoke is synchronous, so a call from a worker thread blocks until the method has run on the
	/// control's thread.
	/// </summary>
	public static void InvokeOnUiThread(this Control control, MethodInvoker method)
	{
		if (control.InvokeRequired)
		{   // If called from a different thread, we must use the Invoke method to marshal the call to the proper thread.
			control.Invoke(method);
		}
		else
		{   // If on the same thread, we can call the method directly.
			method();
		}
	}

	public static string ToBase36String(long value, int minDigits)
	{
		if (value < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(value), "value must be non-negative");
		}

		if (minDigits < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(minDigits), "minDigits must be non-negative");
		}

		// Thirteen base-36 digits cover any non-negative long, since 36^13 exceeds long.MaxValue;
		// a larger minDigits widens the buffer so the padding fits.
		char[] charArray = new char[Math.Max(13, minDigits)];
		int digit = charArray.Length;

		// Digits are filled from the right. Example with value 71 and minDigits 4: 71 % 36 = 35
		// gives 'Z', 71 / 36 = 1 gives '1', then two zeros pad the result to "001Z".
		while (value != 0)
		{
			charArray[--digit] = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(int)(value % 36)];
			value /= 36;
		}

		while (charArray.Length - digit < minDigits)
		{
			charArray[--digit] = '0';
		}

		return new string(charArray, digit, charArray.Length - digit);
	}

	public static uint FromBase36String(string value)
	{
		long result = 0;
		int charIndex = 0;

		// Reversing makes charIndex the power of 36 for each character, and ToUpper makes
		// lowercase digits valid. Example: "1z" reads Z then 1, giving 35 + 1*36 = 71.
		foreach (char c in value.ToUpper().Reverse())
		{
			result += "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(c) * (long)Math.Pow(36, charIndex);
			charIndex++;
		}

		return (uint)result;
	}

	public static uint[] ToUInt32Array(byte[] bytes)
	{
		// Trailing bytes that do not fill a whole element are ignored, so 10 bytes give 2 values.
		// BitConverter uses the machine's byte order.
		var count = bytes.Length / 4;
		uint[] result = new uint[count];

		for (int i = 0; i < count; i++)
		{
			result[i] = BitConverter.ToUInt32(bytes, i * 4);
		}

		return result;
	}

	public static ushort[] ToUInt16Array(byte[] bytes)
	{
		// As in ToUInt32Array, an odd final byte is dropped and the machine's byte order applies.
		var count = bytes.Length / 2;
		ushort[] result = new ushort[count];

		for (int i = 0; i < count; i++)
		{
			result[i] = BitConverter.ToUInt16(bytes, i * 2);
		}

		return result;
	}

	public static string EncodeToBase64(string value)
	{
		// Encodes as UTF-8 before base 64, and DecodeFromBase64 reverses both steps, so a string
		// round-trips; invalid base 64 input throws FormatException from Convert.
		var textBytes = Encoding.UTF8.GetBytes(value);
		return Convert.ToBase64String(textBytes);
	}

	public static string DecodeFromBase64(string value)
	{
		var textBytes = Convert.FromBase64String(value);
		return Encoding.UTF8.GetString(textBytes);
	}

	/// <summary>
	/// Assumes the collection is already sorted by Text with the same culture-sensitive comparison.
	/// Appending after the last node and inserting before the first are checked first so these
	/// cases avoid copying the names.
	/// </summary>
	public static void InsertSortedByText(TreeNodeCollection treeNodeCollection, TreeNode nodeToAdd)
	{
		if (treeNodeCollection.Count == 0)
		{
			treeNodeCollection.Add(nodeToAdd);
		}
		else if (treeNodeCollection[treeNodeCollection.Count - 1].Text.CompareTo(nodeToAdd.Text) <= 0)
		{
			treeNodeCollection.Add(nodeToAdd);
		}
		else if (treeNodeCollection[0].Text.CompareTo(nodeToAdd.Text) >= 0)
		{
			treeNodeCollection.Insert(0, nodeToAdd);
		}
		else
		{
			List<string> nameList = new List<string>();
			foreach (TreeNode node in treeNodeCollection)
			{
				nameList.Add(node.Text);
			}

			// BinarySearch returns the bitwise complement of the insertion point when the text is
			// absent; names a and c with new text b give ~1, restored to index 1.
			int index = nameList.BinarySearch(nodeToAdd.Text);

			if (index < 0)
			{
				index = ~index;
			}

			treeNodeCollection.Insert(index, nodeToAdd);
		}
	}

	/// <summary>
	/// Writes the least significant byte first, so 0x12345678 becomes 78 56 34 12 at startIndex
	/// through startIndex+3. The array must hold four bytes from startIndex, otherwise
	/// IndexOutOfRangeException is thrown.
	/// </summary>
	public static void WriteLittleEndian(uint value, byte[] byteArray, int startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
		byteArray[startIndex + 2] = (byte)(value >> 16);
		byteArray[startIndex + 3] = (byte)(value >> 24);
	}

	/// <summary>
	/// Negative values come out in two's complement, since each cast keeps only the low eight bits
	/// of the shifted value; -2 gives FE FF FF FF.
	/// </summary>
	public static void WriteLittleEndian(int value, byte[] byteArray, int startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
		byteArray[startIndex + 2] = (byte)(value >> 16);
		byteArray[startIndex + 3] = (byte)(value >> 24);
	}

	public static void WriteLittleEndian(ushort value, byte[] byteArray, int startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
	}

	public static void WriteLittleEndian(short value, byte[] byteArray, int startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
	}

	/// <summary>
	/// These overloads match the ones above except that the index is unsigned.
	/// </summary>
	public static void WriteLittleEndian(uint value, byte[] byteArray, uint startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
		byteArray[startIndex + 2] = (byte)(value >> 16);
		byteArray[startIndex + 3] = (byte)(value >> 24);
	}

	public static void WriteLittleEndian(int value, byte[] byteArray, uint startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
		byteArray[startIndex + 2] = (byte)(value >> 16);
		byteArray[startIndex + 3] = (byte)(value >> 24);
	}

	public static void WriteLittleEndian(ushort value, byte[] byteArray, uint startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
	}

	public static void WriteLittleEndian(short value, byte[] byteArray, uint startIndex)
	{
		byteArray[startIndex + 0] = (byte)value;
		byteArray[startIndex + 1] = (byte)(value >> 8);
	}

	public static int CompareNatural(string strA, string strB)
	{
		return CompareNaturalWithOptions(strA, strB, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
	}

	/// <summary>
	/// Splits both strings into runs of digits and non-digits and compares run by run, so "file9"
	/// sorts before "file10". Differences that matter only as tie-breakers are kept in firstDiff,
	/// with firstDiffBase recording their rank: 1 for a weak text difference, 2 for digits from
	/// different Unicode digit sets, the higher rank replacing the lower.
	/// </summary>
	public static int CompareNaturalWithOptions(string strA, string strB, CultureInfo culture, CompareOptions options)
	{
		CompareInfo cmp = culture.CompareInfo;
		int iA = 0;
		int iB = 0;
		int firstDiff = 0;
		int firstDiffBase = 0;

		while (iA < strA.Length && iB < strB.Length)
		{
			bool aDigit = char.IsDigit(strA[iA]);
			bool bDigit = char.IsDigit(strB[iB]);
			// One side has a digit where the other has text, so the rest of both strings is
			// compared as plain text.
			if (aDigit != bDigit)
			{
				return cmp.Compare(strA, iA, strB, iB, options);
			}
			else if (!aDigit && !bDigit)
			{
				int zeroA = iA + 1;
				int zeroB = iB + 1;

				while (zeroA < strA.Length && !char.IsDigit(strA[zeroA]))
				{
					++zeroA;
				}

				while (zeroB < strB.Length && !char.IsDigit(strB[zeroB]))
				{
					++zeroB;
				}

				int result = cmp.Compare(strA, iA, zeroA - iA, strB, iB, zeroB - iB, options);
				if (result != 0)
				{
					string sa = strA.Substring(iA, zeroA - iA);
					string sb = strB.Substring(iB, zeroB - iB);
					// If swapping the appended 1 and 2 does not change the outcome, the runs
					// differ on their own and the rest decides; otherwise the difference depends
					// on what follows, so it is kept only as a tie-breaker.
					if (cmp.Compare(sa + "1", sb + "2", options) == cmp.Compare(sa + "2", sb + "1", options))
					{
						return cmp.Compare(strA, iA, strB, iB, options);
					}
					else if (firstDiffBase < 1)
					{
						firstDiff = result;
						firstDiffBase = 1;
					}
				}

				iA = zeroA;
				iB = zeroB;
			}
			else
			{
				// Subtracting the digit's value gives the zero character of its digit set, so
				// digits from other Unicode scripts are read correctly and leading zeros can be
				// skipped.
				char cA = (char)(strA[iA] - char.GetNumericValue(strA[iA]));
				char cB = (char)(strB[iB] - char.GetNumericValue(strB[iB]));

				int zeroA = iA; while (zeroA < strA.Length && strA[zeroA] == cA) zeroA++;
				int zeroB = iB; while (zeroB < strB.Length && strB[zeroB] == cB) zeroB++;
				int result = 0;
				// Walks both numbers past their leading zeros digit by digit, noting the first
				// differing digit; a digit from another digit set ends the number.
				do
				{
					aDigit = zeroA < strA.Length && char.IsDigit(strA[zeroA]);
					bDigit = zeroB < strB.Length && char.IsDigit(strB[zeroB]);
					int nA = aDigit ? (int)char.GetNumericValue(strA[zeroA]) : 0;
					int nB = bDigit ? (int)char.GetNumericValue(strB[zeroB]) : 0;
					if (aDigit && (ushort)(strA[zeroA] - nA) != cA) aDigit = false;
					if (bDigit && (ushort)(strB[zeroB] - nB) != cB) bDigit = false;
					if (aDigit && bDigit)
					{
						if (nA != nB && result == 0)
						{
							result = nA < nB ? -1 : 1;
						}

						++zeroA;
						++zeroB;
					}
				} while (aDigit && bDigit);

				// The number with more significant digits is larger. Example, 9 against 10: 9 and
				// 1 differ, then only the second still has a digit, so it wins.
				if (aDigit != bDigit)
				{
					return aDigit ? 1 : -1;
				}
				else if (result != 0)
				{
					return result;
				}

				int rem = zeroA - iA;
				int rbm = zeroB - iB;

				// Equal values with different leading zeros: more zeros sort first, so "007"
				// precedes "7".
				if (rem != rbm)
				{
					return rem > rbm ? -1 : 1;
				}

				if (cA != cB && firstDiffBase < 2)
				{
					firstDiff = cmp.Compare(strA, iA, 1, strB, iB, 1, options);
					firstDiffBase = 2;
				}

				iA = zeroA;
				iB = zeroB;
			}
		}

		// When one string runs out first, the longer one sorts after.
		if (iA < strA.Length || iB < strB.Length)
		{
			return iA < strA.Length ? 1 : -1;
		}

		if (firstDiff != 0)
		{
			return firstDiff;
		}

		return 0;
	}

	public sealed class NaturalStringComparer : IComparer<string>
	{
		/// <summary>
		/// Uses the current culture and ignores case; usable with List.Sort or sorted collections.
		/// </summary>
		public int Compare(string x, string y)
		{
			return AppUtilities.CompareNatural(x, y);
		}
	}

	/// <summary>
	/// Identity rests on channel, id, sub-id and flags; payload and callback are carried along but
	/// never compared or hashed. Since the fields are settable, changing any of the four while an
	/// instance sits in a hash set or dictionary leaves it under its old hash.
	/// </summary>
	public sealed class ChannelKey : IEquatable<ChannelKey>
	{
		private FenleLin.ECUCom.ECUSetting.ControllerId channel;
		private ushort id;
		private ushort subId;
		private ushort flags;
		private byte[] payload;
		private Action<int> callback;

		public FenleLin.ECUCom.ECUSetting.ControllerId GetChannel()
		{
			return channel;
		}

		public void SetChannel(FenleLin.ECUCom.ECUSetting.ControllerId value)
		{
			channel = value;
		}

		public ushort GetId()
		{
			return id;
		}

		public void SetId(ushort value)
		{
			id = value;
		}

		public ushort GetSubId()
		{
			return subId;
		}

		public void SetSubId(ushort value)
		{
			subId = value;
		}

		public ushort GetFlags()
		{
			return flags;
		}

		public void SetFlags(ushort value)
		{
			flags = value;
		}

		public byte[] GetPayload()
		{
			return payload;
		}

		public void SetPayload(byte[] value)
		{
			payload = value;
		}

		public Action<int> GetCallback()
		{
			return callback;
		}

		public void SetCallback(Action<int> value)
		{
			callback = value;
		}

		/// <summary>
		/// A set payload is returned as is, without a copy; otherwise four bytes hold sub-id then
		/// flags, little-endian, so sub-id 0x0102 and flags 3 give 02 01 03 00.
		/// </summary>
		public byte[] ToBytes()
		{
			if (GetPayload() != null)
			{
				return GetPayload();
			}

			byte[] bytes = new byte[4];
			AppUtilities.WriteLittleEndian(GetSubId(), bytes, 0);
			AppUtilities.WriteLittleEndian(GetFlags(), bytes, 2);
			return bytes;
		}

		/// <summary>
		/// Does nothing when no callback is set.
		/// </summary>
		public void NotifyCallback(int value)
		{
			Action<int> handler = GetCallback();
			if (handler != null)
			{
				handler(value);
			}
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ChannelKey);
		}

		public bool Equals(ChannelKey other)
		{
			if (!ReferenceEquals(other, null) && GetChannel() == other.GetChannel() && GetId() == other.GetId() && GetSubId() == other.GetSubId())
			{
				return GetFlags() == other.GetFlags();
			}

			return false;
		}

		/// <summary>
		/// Mixes the same four fields that Equals compares, so equal keys hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = -217036848;
			hashCode = (hashCode + GetChannel().GetHashCode()) * -1521134295;
			hashCode = (hashCode + GetId().GetHashCode()) * -1521134295;
			hashCode = (hashCode + GetSubId().GetHashCode()) * -1521134295;
			return hashCode + GetFlags().GetHashCode();
		}

		/// <summary>
		/// EqualityComparer handles nulls: two null keys are equal, and a null against an instance
		/// is not.
		/// </summary>
		public static bool operator ==(ChannelKey left, ChannelKey right)
		{
			return EqualityComparer<ChannelKey>.Default.Equals(left, right);
		}

		public static bool operator !=(ChannelKey left, ChannelKey right)
		{
			return !(left == right);
		}
	}
}
