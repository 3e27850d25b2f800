/*
 * Two tables of integer constants: token kind codes and single-bit parse flags.
 */
namespace Devart.Data.SQLite
{
	/// <summary>
	/// Kind codes run consecutively from 0 for none to 26, and the two comment kinds sit apart at
	/// 100 and 101; because kinds are plain ints, each value must stay distinct.
	/// </summary>
	internal class TokenKinds
	{
		public const int KindNone = 0;
		public const int KindIdentifier = 1;
		public const int KindNumber = 2;
		public const int KindString = 3;
		public const int KindSymbol = 4;
		public const int KindKeyword = 5;
		public const int KindOperator = 6;
		public const int KindComma = 7;
		public const int KindSemicolon = 8;
		public const int KindDot = 9;
		public const int KindOpenParen = 10;
		public const int KindCloseParen = 11;
		public const int KindBracket = 12;
		public const int KindColon = 13;
		public const int KindAt = 14;
		public const int KindQuestion = 15;
		public const int KindDollar = 16;
		public const int KindPlus = 17;
		public const int KindMinus = 18;
		public const int KindStar = 19;
		public const int KindSlash = 20;
		public const int KindEquals = 21;
		public const int KindLess = 22;
		public const int KindGreater = 23;
		public const int KindPipe = 24;
		public const int KindAmpersand = 25;
		public const int KindBackslash = 26;
		public const int KindBlockComment = 100;
		public const int KindLineComment = 101;
	}

	/// <summary>
	/// Every FlagBitN equals N and sets exactly one bit, from 0x01 up to 0x80000, so flags combine
	/// with | and are tested with &amp;. For example, FlagBit1 | FlagBit4 is 5, and (5 &amp;
	/// FlagBit4) != 0.
	/// </summary>
	internal class ParseFlags
  {
		public const int FlagBit1 = 0x01;
		public const int FlagBit2 = 0x02;
		public const int FlagBit4 = 0x04;
		public const int FlagBit8 = 0x08;
		public const int FlagBit16 = 0x10;
		public const int FlagBit32 = 0x20;
		public const int FlagBit64 = 0x40;
		public const int FlagBit128 = 0x80;
		public const int FlagBit256 = 0x100;
		public const int FlagBit512 = 0x200;
		public const int FlagBit1024 = 0x400;
		public const int FlagBit2048 = 0x800;
		public const int FlagBit4096 = 0x1000;
		public const int FlagBit8192 = 0x2000;
		public const int FlagBit16384 = 0x4000;
		public const int FlagBit32768 = 0x8000;
		public const int FlagBit65536 = 0x10000;
		public const int FlagBit131072 = 0x20000;
		public const int FlagBit262144 = 0x40000;
		public const int FlagBit524288 = 0x80000;
  }
}
