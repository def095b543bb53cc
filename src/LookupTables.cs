/// <summary>
/// Holds fixed numeric tables as nested static classes: three sets of byte codes (ShortCodes,
/// TableCodes, SignalIds) and int arrays that list those codes as ordered selections. ModeTables
/// and UnitTables draw only on TableCodes slots, while SignalGroups and SignalSubsets draw only on
/// SignalIds. Every field is public, static and writable, and each array is one shared instance, so
/// a change to an element is seen by every reader. The arrays copy the byte values when their
/// nested class is initialized, so reassigning a code field later does not alter arrays already
/// built.
/// </summary>
public sealed class LookupTables
{
	/// <summary>
	/// Seven codes valued 1 through 7; the same numbers also occur in TableCodes and SignalIds, so
	/// a bare number does not tell which set it came from.
	/// </summary>
	public static class ShortCodes
	{
		public static byte Code1 = 0x01;
		public static byte Code2 = 0x02;
		public static byte Code3 = 0x03;
		public static byte Code4 = 0x04;
		public static byte Code5 = 0x05;
		public static byte Code6 = 0x06;
		public static byte Code7 = 0x07;
	}

	/// <summary>
	/// Nine slot codes, 1 through 9, used as the elements of ModeTables and UnitTables; Slot2 and
	/// Slot9 appear in none of those arrays.
	/// </summary>
	public static class TableCodes
	{
		public static byte Slot1 = 0x01;
		public static byte Slot2 = 0x02;
		public static byte Slot3 = 0x03;
		public static byte Slot4 = 0x04;
		public static byte Slot5 = 0x05;
		public static byte Slot6 = 0x06;
		public static byte Slot7 = 0x07;
		public static byte Slot8 = 0x08;
		public static byte Slot9 = 0x09;

		/// <summary>
		/// Nine slot lists, six of them empty arrays rather than null, so callers iterating them
		/// get zero entries.
		/// </summary>
		public static class ModeTables
		{
			public static int[] Set1 = new int[0];
			public static int[] Set2 = new int[0];
			public static int[] Set3 = new int[] { TableCodes.Slot1, TableCodes.Slot3, TableCodes.Slot8 };
			public static int[] Set4 = new int[0];
			public static int[] Set5 = new int[] { TableCodes.Slot1 };
			public static int[] Set6 = new int[0];
			public static int[] Set7 = new int[0];
			public static int[] Set8 = new int[0];
			/// <summary>
			/// Six slots with Slot4 placed last rather than in numeric order; Set5 is a subset of
			/// it, and Set3 shares Slot1 and Slot3 but adds Slot8.
			/// </summary>
			public static int[] Set9 = new int[] { TableCodes.Slot1, TableCodes.Slot3, TableCodes.Slot5, TableCodes.Slot6, TableCodes.Slot7, TableCodes.Slot4 };
		}

		/// <summary>
		/// Seven slot lists; Alt1 to Alt3 are empty arrays.
		/// </summary>
		public static class UnitTables
		{
			public static int[] Alt1 = new int[0];
			public static int[] Alt2 = new int[0];
			public static int[] Alt3 = new int[0];
			public static int[] Alt4 = new int[] { TableCodes.Slot1, TableCodes.Slot8 };
			public static int[] Alt5 = new int[] { TableCodes.Slot1 };
			/// <summary>
			/// Equals ModeTables.Set9 with Slot8 appended, 7 entries; Alt7 holds its third to sixth
			/// entries and Alt4 its first and last.
			/// </summary>
			public static int[] Alt6 = new int[] { TableCodes.Slot1, TableCodes.Slot3, TableCodes.Slot5, TableCodes.Slot6, TableCodes.Slot7, TableCodes.Slot4, TableCodes.Slot8 };
			public static int[] Alt7 = new int[] { TableCodes.Slot5, TableCodes.Slot6, TableCodes.Slot7, TableCodes.Slot4 };
		}
	}

	/// <summary>
	/// Signal codes numbered 1 to 65 and 200 to 202; no Id42 is declared, so the run skips from
	/// Id41 to Id43, and Id201 and Id202 are used by none of the arrays below.
	/// </summary>
	public static class SignalIds
	{
		public static byte Id1 = 1;
		public static byte Id2 = 2;
		public static byte Id3 = 3;
		public static byte Id4 = 4;
		public static byte Id5 = 5;
		public static byte Id6 = 6;
		public static byte Id7 = 7;
		public static byte Id8 = 8;
		public static byte Id9 = 9;
		public static byte Id10 = 10;
		public static byte Id11 = 11;
		public static byte Id12 = 12;
		public static byte Id13 = 13;
		public static byte Id14 = 14;
		public static byte Id15 = 15;
		public static byte Id16 = 16;
		public static byte Id17 = 17;
		public static byte Id18 = 18;
		public static byte Id19 = 19;
		public static byte Id20 = 20;
		public static byte Id21 = 21;
		public static byte Id22 = 22;
		public static byte Id23 = 23;
		public static byte Id24 = 24;
		public static byte Id25 = 25;
		public static byte Id26 = 26;
		public static byte Id27 = 27;
		public static byte Id28 = 28;
		public static byte Id29 = 29;
		public static byte Id30 = 30;
		public static byte Id31 = 31;
		public static byte Id32 = 32;
		public static byte Id33 = 33;
		public static byte Id34 = 34;
		public static byte Id35 = 35;
		public static byte Id36 = 36;
		public static byte Id37 = 37;
		public static byte Id38 = 38;
		public static byte Id39 = 39;
		public static byte Id40 = 40;
		public static byte Id41 = 41;
		public static byte Id43 = 43;
		public static byte Id44 = 44;
		public static byte Id45 = 45;
		public static byte Id46 = 46;
		public static byte Id47 = 47;
		public static byte Id48 = 48;
		public static byte Id49 = 49;
		public static byte Id50 = 50;
		public static byte Id51 = 51;
		public static byte Id52 = 52;
		public static byte Id53 = 53;
		public static byte Id54 = 54;
		public static byte Id55 = 55;
		public static byte Id56 = 56;
		public static byte Id57 = 57;
		public static byte Id58 = 58;
		public static byte Id59 = 59;
		public static byte Id60 = 60;
		public static byte Id61 = 61;
		public static byte Id62 = 62;
		public static byte Id63 = 63;
		public static byte Id64 = 64;
		public static byte Id65 = 65;
		public static byte Id200 = 200;
		public static byte Id201 = 201;
		public static byte Id202 = 202;

		/// <summary>
		/// Eight ordered lists cut from one 38-entry sequence: Map1, Map2, Map4 and Map5 have
		/// identical contents, and the others drop some entries while keeping the rest in the same
		/// relative order.
		/// </summary>
		public static class SignalGroups
		{
			/// <summary>
			/// Entries are not in numeric order (Id16 precedes Id11, Id12 follows Id18), so sorting
			/// the array would change the position of most codes.
			/// </summary>
			public static int[] Map1 = new int[] { Id59, Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id31, Id43, Id44 };
			public static int[] Map2 = new int[] { Id59, Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id31, Id43, Id44 };
			/// <summary>
			/// Map1 without Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id61 and Id31, leaving
			/// 28 entries.
			/// </summary>
			public static int[] Map3 = new int[] { Id59, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id43, Id44 };
			public static int[] Map4 = new int[] { Id59, Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id31, Id43, Id44 };
			public static int[] Map5 = new int[] { Id59, Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id31, Id43, Id44 };
			/// <summary>
			/// Map6 and Map7 are identical: Map1 without Id59 and Id31, 36 entries.
			/// </summary>
			public static int[] Map6 = new int[] { Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id43, Id44 };
			public static int[] Map7 = new int[] { Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id43, Id44 };
			/// <summary>
			/// Map1 with only Id46 removed, 37 entries.
			/// </summary>
			public static int[] Map8 = new int[] { Id59, Id200, Id55, Id52, Id48, Id47, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id61, Id31, Id43, Id44 };
		}

		/// <summary>
		/// Eleven lists of varying length; unlike SignalGroups they are not all cut from one
		/// sequence, and they include codes found nowhere in SignalGroups, such as Id13, Id20,
		/// Id32, Id34, Id38, Id39, Id49 and Id60.
		/// </summary>
		public static class SignalSubsets
		{
			public static int[] Map1 = new int[] { Id48, Id46, Id45, Id54, Id40, Id1, Id4, Id6, Id10, Id7, Id3, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id43, Id53 };
			public static int[] Map2 = new int[] { Id59, Id55, Id52, Id48, Id47, Id45, Id54, Id53, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id16, Id11, Id17, Id18, Id12, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id36, Id43, Id44 };
			/// <summary>
			/// With 40 entries this is the longest list here; it holds Id13, Id20 and Id39 but not
			/// Id61.
			/// </summary>
			public static int[] Map3 = new int[] { Id59, Id200, Id55, Id52, Id48, Id47, Id46, Id45, Id54, Id53, Id41, Id40, Id1, Id2, Id3, Id4, Id6, Id7, Id10, Id13, Id16, Id17, Id18, Id12, Id21, Id22, Id23, Id20, Id24, Id26, Id28, Id29, Id33, Id36, Id39, Id11, Id35, Id31, Id43, Id44 };
			public static int[] Map4 = new int[] { Id46, Id43, Id45, Id44, Id7, Id4, Id3, Id17, Id18, Id12, Id21, Id23, Id24, Id26, Id28, Id29, Id33, Id35, Id2, Id36, Id61 };
			public static int[] Map5 = new int[] { Id43, Id44, Id53, Id40, Id1, Id7, Id4, Id17, Id18, Id2, Id23, Id29, Id36, Id61 };
			public static int[] Map6 = new int[] { Id59, Id48, Id47, Id46, Id44, Id54, Id53, Id4, Id3, Id17, Id18, Id7, Id12, Id40, Id1, Id21, Id22, Id23, Id24, Id26, Id28, Id29, Id32, Id33, Id35, Id38, Id2, Id36, Id61, Id31, Id43 };
			public static int[] Map7 = new int[] { Id59, Id55, Id49, Id48, Id47, Id46, Id45, Id52, Id54, Id53, Id41, Id40, Id1, Id21, Id22, Id23, Id16, Id24, Id11, Id28, Id29, Id4, Id18, Id33, Id12, Id35, Id13, Id31, Id43, Id44 };
			public static int[] Map8 = new int[] { Id16, Id34, Id12, Id18, Id4 };
			public static int[] Map9 = new int[] { Id43, Id16, Id47, Id44 };
			/// <summary>
			/// Map10 and Map11 hold a single code each; Map11's Id60 appears in no other array.
			/// </summary>
			public static int[] Map10 = new int[] { Id11 };
			public static int[] Map11 = new int[] { Id60 };
		}
	}
}
