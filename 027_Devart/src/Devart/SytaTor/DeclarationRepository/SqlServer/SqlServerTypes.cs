/*
 * Holds SQL Server data type names as lowercase string constants, so code elsewhere can share one
 * spelling for each type. The constants are grouped by kind: exact numerics, approximate numerics
 * and money, date and time, character, binary, and a set of special types. The last block holds
 * words that appear in INFORMATION SCHEMA type names.
 */
using System;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.DeclarationRepository.SqlServer
{
	[global::System.Reflection.Obfuscation(Exclude = true)]
	internal static class SqlServerTypes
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

		//INFORMATION SCHEMA types

		public const string Character = "character";
		/// <summary>
		/// These are parts of multi-word type names rather than whole types: "national" and
		/// "varying" combine with "character", and "n" and "var" are the prefixes that turn char
		/// into nchar and varchar.
		/// </summary>
		public const string Varying = "varying";
		public const string National = "national";
		public const string NationalPrefix = "n";
		public const string VaryingPrefix = "var";
	}
}
