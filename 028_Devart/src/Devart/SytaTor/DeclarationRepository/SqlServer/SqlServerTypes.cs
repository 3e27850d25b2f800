/*
 * Holds SQL Server data type names as lowercase string constants, one per type. The last five
 * entries are not types. Character, Varying and National are the separate words of multi-word
 * spellings such as national character varying. The two prefixes are the leading parts shared by
 * nchar, nvarchar and ntext, and by varchar and varbinary.
 */
namespace Devart.SytaTor.DeclarationRepository.SqlServer
{
	static class SqlServerTypes
	{
		public const string BigInt = "bigint";
		public const string Int = "int";
		public const string SmallInt = "smallint";
		public const string TinyInt = "tinyint";
		public const string Bit = "bit";
		public const string Decimal = "decimal";
		public const string Numeric = "numeric";
		public const string Real = "real";
		public const string Float = "float";
		public const string Money = "money";
		public const string SmallMoney = "smallmoney";
		public const string Time = "time";
		public const string Date = "date";
		public const string Datetime = "datetime";
		public const string Datetime2 = "datetime2";
		public const string DatetimeOffset = "datetimeoffset";
		public const string SmallDatetime = "smalldatetime";
		public const string Char = "char";
		public const string Varchar = "varchar";
		public const string Text = "text";
		public const string NChar = "nchar";
		public const string NVarchar = "nvarchar";
		public const string NText = "ntext";
		public const string Binary = "binary";
		public const string VarBinary = "varbinary";
		public const string Image = "image";
		public const string SqlVariant = "sql_variant";
		public const string UniqueIdentifier = "uniqueidentifier";
		public const string Timestamp = "timestamp";
		public const string SysName = "sysname";
		public const string Xml = "xml";
		public const string Udt = "udt";
		public const string Geography = "geography";
		public const string Geometry = "geometry";
		public const string HierarchyId = "hierarchyid";
		public const string Structured = "structured";
		public const string Variant = "variant";
		public const string Cursor = "cursor";
		/// <summary>
		/// Single words of multi-word type spellings, not complete type names.
		/// </summary>
		public const string Character = "character";
		public const string Varying = "varying";
		public const string National = "national";
		/// <summary>
		/// Prefixes, not type names: "n" starts the national character types and "var" starts the
		/// variable-length ones.
		/// </summary>
		public const string NationalPrefix = "n";
		public const string VaryingPrefix = "var";
	}
}
