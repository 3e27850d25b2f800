/*
 * Holds a fixed lookup from lowercase SQL words and operator symbols to integer token ids, plus a
 * table of bit flags for each id. The static constructor builds both once, and the rest of the
 * code only reads them. Each named constant supplies one id, and the ids run without gaps from 41
 * to 255, so each of them indexes the 256-slot flag array. Text maps to an id through KeywordMap,
 * and that id indexes KeywordFlags, whose values are sums of the FlagBit constants. The instance
 * constructor does nothing because all the data is static.
 */
using System.Collections.Generic;

namespace Devart.Data.Internal.Parser
{
	/// <summary>
	/// The lookups are static fields set up in the static constructor, so there is one copy per
	/// application domain, shared by every instance. The const members are compiled into callers,
	/// so reading one does not run the static constructor, while the first read of KeywordMap or
	/// KeywordFlags does.
	/// </summary>
	internal class KeywordTable
	{
		/// <summary>
		/// Each FlagBitN constant names a single bit whose value is N. The entries in KeywordFlags
		/// are these bits added together, for example 2560 is FlagBit2048 + FlagBit512. The series
		/// skips the value 256, which here is TokenCount rather than a flag, and no entry set below
		/// has the 256 bit.
		/// </summary>
		public const int FlagBit1 = 1;
		public const int FlagBit2 = 2;
		public const int FlagBit4 = 4;
		public const int FlagBit8 = 8;
		public const int FlagBit16 = 16;
		public const int FlagBit32 = 32;
		public const int FlagBit64 = 64;
		public const int FlagBit128 = 128;
		/// <summary>
		/// This is the length of KeywordFlags. Every token id constant lies between 41 and 255, so
		/// each one is a valid index. An id of 256 or more would make its assignment in the static
		/// constructor throw IndexOutOfRangeException, and the type would fail to initialise.
		/// </summary>
		public const int TokenCount = 256;
		public const int FlagBit512 = 512;
		public const int FlagBit1024 = 1024;
		public const int FlagBit2048 = 2048;
		public const int FlagBit4096 = 4096;
		/// <summary>
		/// Ids from here to CaretToken belong to symbols and dollar-prefixed names. Symbol and
		/// keyword ids are all distinct values in one shared range, so each id selects its own flag
		/// slot.
		/// </summary>
		public const int ExclamationToken = 56;
		public const int ActionToken = 244;
		public const int IdentityToken = 252;
		/// <summary>
		/// "$partition" and "partition" are separate map entries with separate ids, 253 here and 99
		/// for PartitionKeyword. Their flags also differ, 576 against FlagBit2048, so the dollar
		/// sign must stay in the lookup key to reach this entry.
		/// </summary>
		public const int PartitionToken = 253;
		public const int RowguidToken = 254;
		public const int PercentToken = 47;
		public const int AmpersandToken = 49;
		public const int OpenParenToken = 68;
		public const int CloseParenToken = 69;
		public const int AsteriskToken = 48;
		public const int PlusToken = 43;
		public const int CommaToken = 95;
		public const int MinusToken = 42;
		public const int DotToken = 71;
		public const int SlashToken = 46;
		/// <summary>
		/// This is the only two-character symbol in the map. ":" on its own has no entry, and
		/// compound operators such as "&lt;=" or "&lt;&gt;" have no entries of their own either.
		/// </summary>
		public const int DoubleColonToken = 251;
		public const int LessThanToken = 55;
		public const int EqualsToken = 45;
		public const int GreaterThanToken = 54;
		public const int CaretToken = 51;
		/// <summary>
		/// Keyword constants are listed in name order, but their values follow a different order,
		/// so the next free id cannot be read off the last line. The ids in use run from 41
		/// (TildeToken) to 255 (ReturningKeyword), and every value in that range is taken.
		/// </summary>
		public const int AbsentKeyword = 218;
		public const int AllKeyword = 57;
		public const int AndKeyword = 52;
		public const int AnyKeyword = 58;
		public const int ApplyKeyword = 159;
		public const int AsKeyword = 100;
		public const int AscKeyword = 96;
		public const int AutoKeyword = 208;
		public const int AvgKeyword = 84;
		public const int Base64Keyword = 213;
		public const int BetweenKeyword = 63;
		public const int BigintKeyword = 107;
		public const int BinaryKeyword = 134;
		public const int BinaryChecksumKeyword = 80;
		public const int BitKeyword = 112;
		public const int BrowseKeyword = 206;
		public const int ByKeyword = 94;
		public const int CallKeyword = 101;
		public const int CaseKeyword = 75;
		public const int CastKeyword = 171;
		public const int CharKeyword = 128;
		public const int CharacterKeyword = 129;
		public const int ChecksumKeyword = 81;
		public const int ChecksumAggKeyword = 85;
		public const int CollateKeyword = 102;
		public const int ComputeKeyword = 205;
		public const int ConcatKeyword = 220;
		public const int ContentKeyword = 144;
		public const int CountKeyword = 82;
		public const int CountBigKeyword = 83;
		public const int CrossKeyword = 156;
		public const int CubeKeyword = 200;
		public const int DateKeyword = 117;
		public const int DatetimeKeyword = 118;
		public const int Datetime2Keyword = 121;
		public const int DatetimeoffsetKeyword = 122;
		public const int DecimalKeyword = 115;
		public const int DefaultKeyword = 72;
		public const int DeleteKeyword = 247;
		public const int DeletedKeyword = 245;
		public const int DescKeyword = 97;
		public const int DistinctKeyword = 147;
		public const int DocumentKeyword = 145;
		public const int DoubleKeyword = 105;
		public const int ElementsKeyword = 216;
		public const int ElseKeyword = 78;
		public const int EndKeyword = 79;
		public const int EscapeKeyword = 65;
		public const int ExceptKeyword = 149;
		public const int ExistsKeyword = 70;
		public const int ExpandKeyword = 234;
		public const int ExplicitKeyword = 211;
		public const int FalseKeyword = 66;
		public const int FastKeyword = 221;
		public const int FastFirstRowKeyword = 182;
		public const int FloatKeyword = 104;
		public const int ForKeyword = 168;
		public const int ForceKeyword = 222;
		public const int ForcedKeyword = 228;
		public const int ForceSeekKeyword = 178;
		public const int FromKeyword = 152;
		public const int FullKeyword = 163;
		public const int GeographyKeyword = 141;
		public const int GeometryKeyword = 142;
		public const int GroupKeyword = 199;
		public const int HashKeyword = 165;
		public const int HavingKeyword = 202;
		public const int HierarchyIdKeyword = 135;
		public const int HintKeyword = 239;
		public const int HoldlockKeyword = 183;
		public const int IgnoreConstraintsKeyword = 184;
		public const int IgnoreTriggersKeyword = 185;
		public const int ImageKeyword = 126;
		public const int InKeyword = 60;
		public const int IndexKeyword = 177;
		public const int InnerKeyword = 160;
		public const int InsertKeyword = 240;
		public const int InsertedKeyword = 246;
		public const int IntKeyword = 108;
		public const int IntegerKeyword = 109;
		public const int IntersectKeyword = 150;
		public const int IntoKeyword = 151;
		public const int IsKeyword = 61;
		public const int JoinKeyword = 157;
		public const int KeepKeyword = 232;
		public const int KeepDefaultsKeyword = 181;
		public const int KeepFixedKeyword = 233;
		public const int KeepIdentityKeyword = 180;
		public const int LeftKeyword = 161;
		public const int LikeKeyword = 64;
		public const int LimitKeyword = 203;
		public const int LoopKeyword = 164;
		public const int MaxKeyword = 86;
		public const int MaxdopKeyword = 223;
		public const int MaxRecursionKeyword = 236;
		public const int MergeKeyword = 166;
		public const int MinKeyword = 87;
		public const int MoneyKeyword = 113;
		public const int NationalKeyword = 123;
		public const int NcharKeyword = 127;
		public const int NoexpandKeyword = 176;
		public const int NolockKeyword = 175;
		public const int NotKeyword = 44;
		public const int NowaitKeyword = 186;
		public const int NtextKeyword = 125;
		public const int NullKeyword = 62;
		public const int NumericKeyword = 116;
		public const int NvarcharKeyword = 132;
		public const int OffKeyword = 74;
		public const int OffsetKeyword = 204;
		public const int OnKeyword = 73;
		public const int OptimizeKeyword = 224;
		public const int OptionKeyword = 219;
		public const int OrKeyword = 53;
		public const int OrderKeyword = 93;
		public const int OuterKeyword = 158;
		public const int OutputKeyword = 243;
		public const int OverKeyword = 98;
		public const int PaglockKeyword = 187;
		public const int ParameterizationKeyword = 226;
		public const int PartitionKeyword = 99;
		public const int PathKeyword = 212;
		public const int PivotKeyword = 154;
		public const int PlanKeyword = 231;
		public const int PrecisionKeyword = 106;
		public const int RawKeyword = 207;
		public const int ReadCommittedKeyword = 188;
		public const int ReadCommittedLockKeyword = 189;
		public const int ReadPastKeyword = 190;
		public const int ReadUncommittedKeyword = 179;
		public const int RealKeyword = 103;
		public const int RecompileKeyword = 229;
		public const int RemoteKeyword = 167;
		public const int RepeatableKeyword = 173;
		public const int RepeatableReadKeyword = 191;
		public const int ReturningKeyword = 255;
		public const int RightKeyword = 162;
		public const int RobustKeyword = 230;
		public const int RollupKeyword = 201;
		public const int RootKeyword = 215;
		public const int RowlockKeyword = 192;
		public const int RowsKeyword = 172;
		public const int RowversionKeyword = 137;
		public const int SelectKeyword = 146;
		public const int SerializableKeyword = 193;
		public const int SetKeyword = 249;
		public const int SimpleKeyword = 227;
		public const int SmalldatetimeKeyword = 119;
		public const int SmallintKeyword = 110;
		public const int SmallmoneyKeyword = 114;
		public const int SomeKeyword = 59;
		public const int SqlVariantKeyword = 136;
		public const int StdevKeyword = 89;
		public const int StdevpKeyword = 90;
		public const int SumKeyword = 88;
		public const int SysnameKeyword = 139;
		public const int SystemKeyword = 170;
		public const int TableKeyword = 238;
		public const int TablesampleKeyword = 169;
		public const int TablockKeyword = 194;
		public const int TablockxKeyword = 195;
		public const int TextKeyword = 124;
		public const int ThenKeyword = 77;
		public const int TiesKeyword = 241;
		public const int TimeKeyword = 120;
		public const int TimestampKeyword = 138;
		public const int TinyintKeyword = 111;
		public const int TopKeyword = 242;
		public const int TrueKeyword = 67;
		public const int TypeKeyword = 214;
		public const int UnionKeyword = 148;
		public const int UniqueidentifierKeyword = 140;
		public const int UnknownKeyword = 225;
		public const int UnpivotKeyword = 155;
		public const int UpdateKeyword = 248;
		public const int UpdlockKeyword = 196;
		public const int UseKeyword = 237;
		public const int ValuesKeyword = 153;
		public const int VarKeyword = 91;
		public const int VarbinaryKeyword = 133;
		public const int VarcharKeyword = 131;
		public const int VarpKeyword = 92;
		public const int VaryingKeyword = 130;
		public const int ViewsKeyword = 235;
		public const int WhenKeyword = 76;
		public const int WhereKeyword = 198;
		public const int WithKeyword = 174;
		public const int WriteKeyword = 250;
		public const int XlockKeyword = 197;
		public const int XmlKeyword = 143;
		public const int XmldataKeyword = 209;
		public const int XmlschemaKeyword = 210;
		public const int XsinilKeyword = 217;
		/// <summary>
		/// "|" and "~" come after the keywords, matching their place at the end of the map. In
		/// ordinal order these characters sort after lowercase letters, while "^" sorts before
		/// them. Initializer order has no effect on lookups.
		/// </summary>
		public const int PipeToken = 50;
		public const int TildeToken = 41;

		/// <summary>
		/// Keys are lowercase words and symbol strings. The default string comparer is ordinal and
		/// case-sensitive, so "SELECT" finds nothing unless the text is lowered first. The indexer
		/// throws KeyNotFoundException for an unknown key, while TryGetValue returns false.
		/// </summary>
		public static Dictionary<string, int> KeywordMap;
		/// <summary>
		/// Indexed by token id. Slots that are never assigned, including every index below 41, keep
		/// the default 0, which has no bits set.
		/// </summary>
		public static int[] KeywordFlags;

		/// <summary>
		/// The map is filled before the flag array. A repeated key in the initializer would make
		/// Add throw ArgumentException. That error surfaces as TypeInitializationException on first
		/// use and leaves the type unusable for the rest of the application domain.
		/// </summary>
		static KeywordTable()
		{
			// The initial capacity of 215 equals the count of ids from 41 to 255, so the
			// dictionary does not need to grow while the initializer adds one entry per id.
			KeywordMap = new Dictionary<string, int>(215) {
				{"!", ExclamationToken}, 
				{"$action", ActionToken}, 
				{"$identity", IdentityToken}, 
				{"$partition", PartitionToken}, 
				{"$rowguid", RowguidToken}, 
				{"%", PercentToken}, 
				{"&", AmpersandToken}, 
				{"(", OpenParenToken}, 
				{")", CloseParenToken}, 
				{"*", AsteriskToken}, 
				{"+", PlusToken}, 
				{",", CommaToken}, 
				{"-", MinusToken}, 
				{".", DotToken}, 
				{"/", SlashToken}, 
				{"::", DoubleColonToken}, 
				{"<", LessThanToken}, 
				{"=", EqualsToken}, 
				{">", GreaterThanToken}, 
				{"^", CaretToken}, 
				{"absent", AbsentKeyword}, 
				{"all", AllKeyword}, 
				{"and", AndKeyword}, 
				{"any", AnyKeyword}, 
				{"apply", ApplyKeyword}, 
				{"as", AsKeyword}, 
				{"asc", AscKeyword}, 
				{"auto", AutoKeyword}, 
				{"avg", AvgKeyword}, 
				{"base64", Base64Keyword}, 
				{"between", BetweenKeyword}, 
				{"bigint", BigintKeyword}, 
				{"binary", BinaryKeyword}, 
				{"binary_checksum", BinaryChecksumKeyword}, 
				{"bit", BitKeyword}, 
				{"browse", BrowseKeyword}, 
				{"by", ByKeyword}, 
				{"call", CallKeyword}, 
				{"case", CaseKeyword}, 
				{"cast", CastKeyword}, 
				{"char", CharKeyword}, 
				{"character", CharacterKeyword}, 
				{"checksum", ChecksumKeyword}, 
				{"checksum_agg", ChecksumAggKeyword}, 
				{"collate", CollateKeyword}, 
				{"compute", ComputeKeyword}, 
				{"concat", ConcatKeyword}, 
				{"content", ContentKeyword}, 
				{"count", CountKeyword}, 
				{"count_big", CountBigKeyword}, 
				{"cross", CrossKeyword}, 
				{"cube", CubeKeyword}, 
				{"date", DateKeyword}, 
				{"datetime", DatetimeKeyword}, 
				{"datetime2", Datetime2Keyword}, 
				{"datetimeoffset", DatetimeoffsetKeyword}, 
				{"decimal", DecimalKeyword}, 
				{"default", DefaultKeyword}, 
				{"delete", DeleteKeyword}, 
				{"deleted", DeletedKeyword}, 
				{"desc", DescKeyword}, 
				{"distinct", DistinctKeyword}, 
				{"document", DocumentKeyword}, 
				{"double", DoubleKeyword}, 
				{"elements", ElementsKeyword}, 
				{"else", ElseKeyword}, 
				{"end", EndKeyword}, 
				{"escape", EscapeKeyword}, 
				{"except", ExceptKeyword}, 
				{"exists", ExistsKeyword}, 
				{"expand", ExpandKeyword}, 
				{"explicit", ExplicitKeyword}, 
				{"false", FalseKeyword}, 
				{"fast", FastKeyword}, 
				{"fastfirstrow", FastFirstRowKeyword}, 
				{"float", FloatKeyword}, 
				{"for", ForKeyword}, 
				{"force", ForceKeyword}, 
				{"forced", ForcedKeyword}, 
				{"forceseek", ForceSeekKeyword}, 
				{"from", FromKeyword}, 
				{"full", FullKeyword}, 
				{"geography", GeographyKeyword}, 
				{"geometry", GeometryKeyword}, 
				{"group", GroupKeyword}, 
				{"hash", HashKeyword}, 
				{"having", HavingKeyword}, 
				{"hierarchyid", HierarchyIdKeyword}, 
				{"hint", HintKeyword}, 
				{"holdlock", HoldlockKeyword}, 
				{"ignore_constraints", IgnoreConstraintsKeyword}, 
				{"ignore_triggers", IgnoreTriggersKeyword}, 
				{"image", ImageKeyword}, 
				{"in", InKeyword}, 
				{"index", IndexKeyword}, 
				{"inner", InnerKeyword}, 
				{"insert", InsertKeyword}, 
				{"inserted", InsertedKeyword}, 
				{"int", IntKeyword}, 
				{"integer", IntegerKeyword}, 
				{"intersect", IntersectKeyword}, 
				{"into", IntoKeyword}, 
				{"is", IsKeyword}, 
				{"join", JoinKeyword}, 
				{"keep", KeepKeyword}, 
				{"keepdefaults", KeepDefaultsKeyword}, 
				{"keepfixed", KeepFixedKeyword}, 
				{"keepidentity", KeepIdentityKeyword}, 
				{"left", LeftKeyword}, 
				{"like", LikeKeyword}, 
				{"limit", LimitKeyword}, 
				{"loop", LoopKeyword}, 
				{"max", MaxKeyword}, 
				{"maxdop", MaxdopKeyword}, 
				{"maxrecursion", MaxRecursionKeyword}, 
				{"merge", MergeKeyword}, 
				{"min", MinKeyword}, 
				{"money", MoneyKeyword}, 
				{"national", NationalKeyword}, 
				{"nchar", NcharKeyword}, 
				{"noexpand", NoexpandKeyword}, 
				{"nolock", NolockKeyword}, 
				{"not", NotKeyword}, 
				{"nowait", NowaitKeyword}, 
				{"ntext", NtextKeyword}, 
				{"null", NullKeyword}, 
				{"numeric", NumericKeyword}, 
				{"nvarchar", NvarcharKeyword}, 
				{"off", OffKeyword}, 
				{"offset", OffsetKeyword}, 
				{"on", OnKeyword}, 
				{"optimize", OptimizeKeyword}, 
				{"option", OptionKeyword}, 
				{"or", OrKeyword}, 
				{"order", OrderKeyword}, 
				{"outer", OuterKeyword}, 
				{"output", OutputKeyword}, 
				{"over", OverKeyword}, 
				{"paglock", PaglockKeyword}, 
				{"parameterization", ParameterizationKeyword}, 
				{"partition", PartitionKeyword}, 
				{"path", PathKeyword}, 
				{"pivot", PivotKeyword}, 
				{"plan", PlanKeyword}, 
				{"precision", PrecisionKeyword}, 
				{"raw", RawKeyword}, 
				{"readcommitted", ReadCommittedKeyword}, 
				{"readcommittedlock", ReadCommittedLockKeyword}, 
				{"readpast", ReadPastKeyword}, 
				{"readuncommitted", ReadUncommittedKeyword}, 
				{"real", RealKeyword}, 
				{"recompile", RecompileKeyword}, 
				{"remote", RemoteKeyword}, 
				{"repeatable", RepeatableKeyword}, 
				{"repeatableread", RepeatableReadKeyword}, 
				{"returning", ReturningKeyword}, 
				{"right", RightKeyword}, 
				{"robust", RobustKeyword}, 
				{"rollup", RollupKeyword}, 
				{"root", RootKeyword}, 
				{"rowlock", RowlockKeyword}, 
				{"rows", RowsKeyword}, 
				{"rowversion", RowversionKeyword}, 
				{"select", SelectKeyword}, 
				{"serializable", SerializableKeyword}, 
				{"set", SetKeyword}, 
				{"simple", SimpleKeyword}, 
				{"smalldatetime", SmalldatetimeKeyword}, 
				{"smallint", SmallintKeyword}, 
				{"smallmoney", SmallmoneyKeyword}, 
				{"some", SomeKeyword}, 
				{"sql_variant", SqlVariantKeyword}, 
				{"stdev", StdevKeyword}, 
				{"stdevp", StdevpKeyword}, 
				{"sum", SumKeyword}, 
				{"sysname", SysnameKeyword}, 
				{"system", SystemKeyword}, 
				{"table", TableKeyword}, 
				{"tablesample", TablesampleKeyword}, 
				{"tablock", TablockKeyword}, 
				{"tablockx", TablockxKeyword}, 
				{"text", TextKeyword}, 
				{"then", ThenKeyword}, 
				{"ties", TiesKeyword}, 
				{"time", TimeKeyword}, 
				{"timestamp", TimestampKeyword}, 
				{"tinyint", TinyintKeyword}, 
				{"top", TopKeyword}, 
				{"true", TrueKeyword}, 
				{"type", TypeKeyword}, 
				{"union", UnionKeyword}, 
				{"uniqueidentifier", UniqueidentifierKeyword}, 
				{"unknown", UnknownKeyword}, 
				{"unpivot", UnpivotKeyword}, 
				{"update", UpdateKeyword}, 
				{"updlock", UpdlockKeyword}, 
				{"use", UseKeyword}, 
				{"values", ValuesKeyword}, 
				{"var", VarKeyword}, 
				{"varbinary", VarbinaryKeyword}, 
				{"varchar", VarcharKeyword}, 
				{"varp", VarpKeyword}, 
				{"varying", VaryingKeyword}, 
				{"views", ViewsKeyword}, 
				{"when", WhenKeyword}, 
				{"where", WhereKeyword}, 
				{"with", WithKeyword}, 
				{"write", WriteKeyword}, 
				{"xlock", XlockKeyword}, 
				{"xml", XmlKeyword}, 
				{"xmldata", XmldataKeyword}, 
				{"xmlschema", XmlschemaKeyword}, 
				{"xsinil", XsinilKeyword}, 
				{"|", PipeToken}, 
				{"~", TildeToken}
				};
			// Each line overwrites the slot for its id, so if two lines named the same id, the
			// later value would win without any error.
			KeywordFlags = new int[TokenCount];
			// 33 is FlagBit32 + FlagBit1. Among the symbols, ! % & * + - / < = > ^ and | get 33,
			// while the parentheses, comma, dot, :: and ~ get FlagBit32 alone, so only the first
			// group carries FlagBit1.
			KeywordFlags[ExclamationToken] = 33;
			// 2560 is FlagBit2048 + FlagBit512, the most common combined value. ActionToken,
			// IdentityToken and RowguidToken share it with many keywords, while PartitionToken
			// below gets 576 instead.
			KeywordFlags[ActionToken] = 2560;
			KeywordFlags[IdentityToken] = 2560;
			// 576 is FlagBit512 + FlagBit64. LeftKeyword and RightKeyword get the same value, and
			// unlike the 2560 entries it lacks FlagBit2048.
			KeywordFlags[PartitionToken] = 576;
			KeywordFlags[RowguidToken] = 2560;
			KeywordFlags[PercentToken] = 33;
			KeywordFlags[AmpersandToken] = 33;
			KeywordFlags[OpenParenToken] = FlagBit32;
			KeywordFlags[CloseParenToken] = FlagBit32;
			KeywordFlags[AsteriskToken] = 33;
			KeywordFlags[PlusToken] = 33;
			KeywordFlags[CommaToken] = FlagBit32;
			KeywordFlags[MinusToken] = 33;
			KeywordFlags[DotToken] = FlagBit32;
			KeywordFlags[SlashToken] = 33;
			KeywordFlags[DoubleColonToken] = FlagBit32;
			KeywordFlags[LessThanToken] = 33;
			KeywordFlags[EqualsToken] = 33;
			KeywordFlags[GreaterThanToken] = 33;
			KeywordFlags[CaretToken] = 33;
			// Entries with FlagBit2048 alone, like this one, differ from the 2560 entries only by
			// lacking FlagBit512. A test for FlagBit2048 matches both kinds, but a test for
			// FlagBit512 matches only the 2560 entries.
			KeywordFlags[AbsentKeyword] = FlagBit2048;
			KeywordFlags[AllKeyword] = 2560;
			KeywordFlags[AndKeyword] = 2560;
			KeywordFlags[AnyKeyword] = 2560;
			KeywordFlags[ApplyKeyword] = FlagBit2048;
			KeywordFlags[AsKeyword] = 2560;
			KeywordFlags[AscKeyword] = 2560;
			KeywordFlags[AutoKeyword] = FlagBit2048;
			// FlagBit64 alone goes to function names such as avg, cast, count and sum. Other
			// entries carry 64 in combination, for example DefaultKeyword and InKeyword at 2624
			// and UpdateKeyword at 3648.
			KeywordFlags[AvgKeyword] = 64;
			KeywordFlags[Base64Keyword] = FlagBit2048;
			KeywordFlags[BetweenKeyword] = 2560;
			// FlagBit16 alone goes to data type names such as bigint, int and varchar. A few type
			// words carry 16 plus other bits, as BinaryKeyword below shows.
			KeywordFlags[BigintKeyword] = FlagBit16;
			// 18 is FlagBit16 + FlagBit2. This is the only entry in the table with FlagBit2.
			KeywordFlags[BinaryKeyword] = 18;
			KeywordFlags[BinaryChecksumKeyword] = 64;
			KeywordFlags[BitKeyword] = FlagBit16;
			KeywordFlags[BrowseKeyword] = 2560;
			KeywordFlags[ByKeyword] = 2560;
			KeywordFlags[CallKeyword] = FlagBit2048;
			KeywordFlags[CaseKeyword] = 2560;
			KeywordFlags[CastKeyword] = 64;
			// 80 is FlagBit64 + FlagBit16, shared by CharKeyword and DateKeyword. Both therefore
			// carry the bit seen on names like count and the bit seen on type names.
			KeywordFlags[CharKeyword] = 80;
			// 2064 is FlagBit2048 + FlagBit16, and XmlKeyword has the same value.
			KeywordFlags[CharacterKeyword] = 2064;
			KeywordFlags[ChecksumKeyword] = 64;
			KeywordFlags[ChecksumAggKeyword] = 64;
			KeywordFlags[CollateKeyword] = 2560;
			KeywordFlags[ComputeKeyword] = 2560;
			KeywordFlags[ConcatKeyword] = 64;
			KeywordFlags[ContentKeyword] = FlagBit2048;
			KeywordFlags[CountKeyword] = 64;
			KeywordFlags[CountBigKeyword] = 64;
			KeywordFlags[CrossKeyword] = 2560;
			KeywordFlags[CubeKeyword] = FlagBit2048;
			KeywordFlags[DateKeyword] = 80;
			KeywordFlags[DatetimeKeyword] = FlagBit16;
			KeywordFlags[Datetime2Keyword] = FlagBit16;
			KeywordFlags[DatetimeoffsetKeyword] = FlagBit16;
			KeywordFlags[DecimalKeyword] = FlagBit16;
			// 2624 is FlagBit2048 + FlagBit512 + FlagBit64, which is the common 2560 plus 64.
			// InKeyword has the same value.
			KeywordFlags[DefaultKeyword] = 2624;
			// 3584 is FlagBit2048 + FlagBit1024 + FlagBit512. FlagBit1024 appears only on delete,
			// insert, select, set and use at 3584, and on update, which adds 64 to make 3648.
			KeywordFlags[DeleteKeyword] = 3584;
			KeywordFlags[DeletedKeyword] = FlagBit2048;
			KeywordFlags[DescKeyword] = 2560;
			KeywordFlags[DistinctKeyword] = 2560;
			KeywordFlags[DocumentKeyword] = FlagBit2048;
			// 2576 is 2560 + FlagBit16. NationalKeyword, PrecisionKeyword and VaryingKeyword share
			// the same value.
			KeywordFlags[DoubleKeyword] = 2576;
			KeywordFlags[ElementsKeyword] = FlagBit2048;
			// 2568 is 2560 + FlagBit8. This is the only entry with FlagBit8.
			KeywordFlags[ElseKeyword] = 2568;
			KeywordFlags[EndKeyword] = 2560;
			KeywordFlags[EscapeKeyword] = 2560;
			KeywordFlags[ExceptKeyword] = 2560;
			KeywordFlags[ExistsKeyword] = 2560;
			KeywordFlags[ExpandKeyword] = FlagBit2048;
			KeywordFlags[ExplicitKeyword] = FlagBit2048;
			KeywordFlags[FalseKeyword] = FlagBit2048;
			KeywordFlags[FastKeyword] = FlagBit2048;
			KeywordFlags[FastFirstRowKeyword] = FlagBit2048;
			KeywordFlags[FloatKeyword] = FlagBit16;
			KeywordFlags[ForKeyword] = 2560;
			KeywordFlags[ForceKeyword] = FlagBit2048;
			KeywordFlags[ForcedKeyword] = FlagBit2048;
			KeywordFlags[ForceSeekKeyword] = FlagBit2048;
			KeywordFlags[FromKeyword] = 2560;
			KeywordFlags[FullKeyword] = 2560;
			KeywordFlags[GeographyKeyword] = FlagBit16;
			KeywordFlags[GeometryKeyword] = FlagBit16;
			// 2688 is 2560 + FlagBit128. TableKeyword has the same value, and no other entry has
			// FlagBit128.
			KeywordFlags[GroupKeyword] = 2688;
			KeywordFlags[HashKeyword] = FlagBit2048;
			KeywordFlags[HavingKeyword] = 2560;
			KeywordFlags[HierarchyIdKeyword] = FlagBit16;
			KeywordFlags[HintKeyword] = FlagBit2048;
			KeywordFlags[HoldlockKeyword] = 2560;
			KeywordFlags[IgnoreConstraintsKeyword] = FlagBit2048;
			KeywordFlags[IgnoreTriggersKeyword] = FlagBit2048;
			KeywordFlags[ImageKeyword] = FlagBit16;
			KeywordFlags[InKeyword] = 2624;
			KeywordFlags[IndexKeyword] = 2560;
			KeywordFlags[InnerKeyword] = 2560;
			KeywordFlags[InsertKeyword] = 3584;
			KeywordFlags[InsertedKeyword] = FlagBit2048;
			KeywordFlags[IntKeyword] = FlagBit16;
			KeywordFlags[IntegerKeyword] = FlagBit16;
			KeywordFlags[IntersectKeyword] = 2560;
			KeywordFlags[IntoKeyword] = 2560;
			KeywordFlags[IsKeyword] = 2560;
			KeywordFlags[JoinKeyword] = 2560;
			KeywordFlags[KeepKeyword] = FlagBit2048;
			KeywordFlags[KeepDefaultsKeyword] = FlagBit2048;
			KeywordFlags[KeepFixedKeyword] = FlagBit2048;
			KeywordFlags[KeepIdentityKeyword] = FlagBit2048;
			KeywordFlags[LeftKeyword] = 576;
			KeywordFlags[LikeKeyword] = 2560;
			KeywordFlags[LimitKeyword] = 2560;
			KeywordFlags[LoopKeyword] = FlagBit2048;
			KeywordFlags[MaxKeyword] = 64;
			KeywordFlags[MaxdopKeyword] = FlagBit2048;
			KeywordFlags[MaxRecursionKeyword] = FlagBit2048;
			KeywordFlags[MergeKeyword] = 2560;
			KeywordFlags[MinKeyword] = 64;
			KeywordFlags[MoneyKeyword] = FlagBit16;
			KeywordFlags[NationalKeyword] = 2576;
			KeywordFlags[NcharKeyword] = FlagBit16;
			KeywordFlags[NoexpandKeyword] = FlagBit2048;
			KeywordFlags[NolockKeyword] = FlagBit2048;
			KeywordFlags[NotKeyword] = 2560;
			KeywordFlags[NowaitKeyword] = FlagBit2048;
			KeywordFlags[NtextKeyword] = FlagBit16;
			KeywordFlags[NullKeyword] = 2560;
			KeywordFlags[NumericKeyword] = FlagBit16;
			KeywordFlags[NvarcharKeyword] = FlagBit16;
			KeywordFlags[OffKeyword] = 2560;
			KeywordFlags[OffsetKeyword] = 2560;
			KeywordFlags[OnKeyword] = 2560;
			KeywordFlags[OptimizeKeyword] = FlagBit2048;
			KeywordFlags[OptionKeyword] = 2560;
			// 2561 is 2560 + FlagBit1, so "or" differs from "and" (2560) only in FlagBit1. That is
			// the same bit carried by the operator symbols valued 33.
			KeywordFlags[OrKeyword] = 2561;
			KeywordFlags[OrderKeyword] = 2560;
			KeywordFlags[OuterKeyword] = 2560;
			KeywordFlags[OutputKeyword] = FlagBit2048;
			KeywordFlags[OverKeyword] = 2560;
			KeywordFlags[PaglockKeyword] = FlagBit2048;
			KeywordFlags[ParameterizationKeyword] = FlagBit2048;
			KeywordFlags[PartitionKeyword] = FlagBit2048;
			KeywordFlags[PathKeyword] = FlagBit2048;
			KeywordFlags[PivotKeyword] = 2560;
			KeywordFlags[PlanKeyword] = 2560;
			KeywordFlags[PrecisionKeyword] = 2576;
			KeywordFlags[RawKeyword] = FlagBit2048;
			KeywordFlags[ReadCommittedKeyword] = FlagBit2048;
			KeywordFlags[ReadCommittedLockKeyword] = FlagBit2048;
			KeywordFlags[ReadPastKeyword] = FlagBit2048;
			KeywordFlags[ReadUncommittedKeyword] = FlagBit2048;
			KeywordFlags[RealKeyword] = FlagBit16;
			KeywordFlags[RecompileKeyword] = FlagBit2048;
			KeywordFlags[RemoteKeyword] = FlagBit2048;
			KeywordFlags[RepeatableKeyword] = FlagBit2048;
			KeywordFlags[RepeatableReadKeyword] = FlagBit2048;
			KeywordFlags[ReturningKeyword] = 2560;
			KeywordFlags[RightKeyword] = 576;
			KeywordFlags[RobustKeyword] = FlagBit2048;
			KeywordFlags[RollupKeyword] = FlagBit2048;
			KeywordFlags[RootKeyword] = FlagBit2048;
			KeywordFlags[RowlockKeyword] = FlagBit2048;
			KeywordFlags[RowsKeyword] = FlagBit2048;
			KeywordFlags[RowversionKeyword] = FlagBit16;
			KeywordFlags[SelectKeyword] = 3584;
			KeywordFlags[SerializableKeyword] = FlagBit2048;
			KeywordFlags[SetKeyword] = 3584;
			KeywordFlags[SimpleKeyword] = FlagBit2048;
			KeywordFlags[SmalldatetimeKeyword] = FlagBit16;
			KeywordFlags[SmallintKeyword] = FlagBit16;
			KeywordFlags[SmallmoneyKeyword] = FlagBit16;
			KeywordFlags[SomeKeyword] = 2560;
			KeywordFlags[SqlVariantKeyword] = FlagBit16;
			KeywordFlags[StdevKeyword] = 64;
			KeywordFlags[StdevpKeyword] = 64;
			KeywordFlags[SumKeyword] = 64;
			KeywordFlags[SysnameKeyword] = FlagBit16;
			KeywordFlags[SystemKeyword] = FlagBit2048;
			KeywordFlags[TableKeyword] = 2688;
			KeywordFlags[TablesampleKeyword] = 2560;
			KeywordFlags[TablockKeyword] = FlagBit2048;
			KeywordFlags[TablockxKeyword] = FlagBit2048;
			KeywordFlags[TextKeyword] = FlagBit16;
			KeywordFlags[ThenKeyword] = 2560;
			KeywordFlags[TiesKeyword] = FlagBit2048;
			KeywordFlags[TimeKeyword] = FlagBit16;
			KeywordFlags[TimestampKeyword] = FlagBit16;
			KeywordFlags[TinyintKeyword] = FlagBit16;
			KeywordFlags[TopKeyword] = 2560;
			KeywordFlags[TrueKeyword] = FlagBit2048;
			KeywordFlags[TypeKeyword] = FlagBit2048;
			KeywordFlags[UnionKeyword] = 2560;
			KeywordFlags[UniqueidentifierKeyword] = FlagBit16;
			KeywordFlags[UnknownKeyword] = FlagBit2048;
			KeywordFlags[UnpivotKeyword] = 2560;
			// 3648 is 3584 + FlagBit64. It is the largest value in the table and the only one with
			// four bits set.
			KeywordFlags[UpdateKeyword] = 3648;
			KeywordFlags[UpdlockKeyword] = FlagBit2048;
			KeywordFlags[UseKeyword] = 3584;
			KeywordFlags[ValuesKeyword] = 2560;
			KeywordFlags[VarKeyword] = 64;
			KeywordFlags[VarbinaryKeyword] = FlagBit16;
			KeywordFlags[VarcharKeyword] = FlagBit16;
			KeywordFlags[VarpKeyword] = 64;
			KeywordFlags[VaryingKeyword] = 2576;
			KeywordFlags[ViewsKeyword] = FlagBit2048;
			KeywordFlags[WhenKeyword] = 2560;
			KeywordFlags[WhereKeyword] = 2560;
			KeywordFlags[WithKeyword] = 2560;
			KeywordFlags[WriteKeyword] = FlagBit2048;
			KeywordFlags[XlockKeyword] = FlagBit2048;
			KeywordFlags[XmlKeyword] = 2064;
			KeywordFlags[XmldataKeyword] = FlagBit2048;
			KeywordFlags[XmlschemaKeyword] = FlagBit2048;
			KeywordFlags[XsinilKeyword] = FlagBit2048;
			KeywordFlags[PipeToken] = 33;
			// The tilde gets FlagBit32 alone, like the parentheses, rather than the 33 given to
			// the pipe just above.
			KeywordFlags[TildeToken] = FlagBit32;
		}

		/// <summary>
		/// Instances hold no state, and every member is const or static, so no instance is needed
		/// to use the tables.
		/// </summary>
		public KeywordTable()
		{
		}
	}
}
