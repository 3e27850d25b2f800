/*
 * Static helpers for SQL identifiers, type mapping and database paths. The quoting methods decide
 * on, add or remove back-tick, double-quote or bracket quoting, and double or collapse the closing
 * character inside the name. Type mapping runs through three tables: DbType to CLR type, TypeCode
 * to SQLiteType, and declared type-name prefix to DbType. ExpandFileName resolves file names, and
 * the XML pair writes and reads xsi:nil markers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;

namespace Devart.Data.SQLite
{
	internal class SQLiteUtils
	{
		/// <summary>
		/// Both in-memory names pass through ExpandFileName untouched; the URI form matches by
		/// prefix, so parameters after it are allowed.
		/// </summary>
		internal const string MemoryDatabaseName = ":memory:";
		internal const string URIMemoryDatabaseName = "file::memory:";

		public static bool NeedQuote(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			int length = name.Length;

			// A name already wrapped in back-ticks, double quotes or brackets with something
			// between them is left as it is.
			if (IsQuoted(name))
				return false;

			char backQuote = '`';
			char doubleQuote = '"';
			char c = '\0';

			string trimmedName = name.Trim();
			// Leading or trailing white space forces quoting, so " id" needs quotes while "id" may
			// not.
			if (trimmedName != name)
				return true;

			// A name whose upper-case form has an entry in SqlKeywordTable.KeywordTokens must be
			// quoted.
			if (SqlKeywordTable.KeywordTokens[trimmedName.ToUpper()] != null)
				return true;

			length = trimmedName.Length;
			if (length > 0)
			{
				// Reached only for one- or two-character names that IsQuoted rejects by length, so
				// a lone double quote or "[]" counts as quoted.
				if ((trimmedName[0] == backQuote && trimmedName[length - 1] == backQuote) ||
					(trimmedName[0] == doubleQuote && trimmedName[length - 1] == doubleQuote) ||
					(trimmedName[0] == '[' && trimmedName[length - 1] == ']'))
					return false;

				bool needQuote = true;
				// A leading digit forces quoting, and so does any character other than a letter, a
				// digit, an underscore or a non-leading '$'. "my_col" and "a$b" pass, while
				// "2col", "$a" and "my-col" need quotes.
				for (int i = 0; i < length; i++)
				{
					c = trimmedName[i];
					// Some databases allow digits in identifiers.
					// SQL99 prohibits initial digit in identifier.
					if (needQuote && !char.IsDigit(c))
						needQuote = false;
					if (char.IsDigit(c) && i == 0)
						return true;
					if (!char.IsLetterOrDigit(c) && c != '_' && !(c == '$' && i > 0))
						return true;
				}
				if (needQuote)
					return true;
			}
			return false;
		}

		public static bool IsQuoted(string name)
		{
			if (name == null)
				return false;
			int length = name.Length;
			if (length > 2 && ((name[0] == '`' && name[length - 1] == '`') || (name[0] == '"' && name[length - 1] == '"') || (name[0] == '[' && name[length - 1] == ']')))
				return true;
			else
				return false;
		}

		public static string QuoteIfNeed(string name)
		{
			// Embedded double quotes are doubled, so a"b becomes "a""b"; a null name throws
			// ArgumentNullException from NeedQuote.
			if (SQLiteUtils.NeedQuote(name))
				return "\"" + name.Replace("\"", "\"\"") + "\"";
			else
				return name;
		}

		public static string QuoteName(string name)
		{
			// Unlike QuoteIfNeed this always quotes, except null, empty, or names that already
			// start and end with a double quote. Back-tick or bracket quoted names get wrapped
			// again.
			if (name == null || name == string.Empty || name[0] == '"' && name[name.Length - 1] == '"')
				return name;
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		public static string UnQuoteName(string name)
		{
			if (name == null || name.Length == 0)
				return name;

			int length = name.Length - 1;
			// Each branch drops the outer pair and collapses the doubled closing character, so
			// [a]]b] becomes a]b and "x""y" becomes x"y.
			if (name[0] == '`' && name[length] == '`')
			{
				name = name.Remove(length, 1);
				name = name.Remove(0, 1);
				return name.Replace("``", "`");
			}
			else if (name[0] == '"' && name[length] == '"')
			{
				name = name.Remove(length, 1);
				name = name.Remove(0, 1);
				return name.Replace("\"\"", "\"");
			}
			else if (name[0] == '[' && name[length] == ']')
			{
				name = name.Remove(length, 1);
				name = name.Remove(0, 1);
				return name.Replace("]]", "]");
			}
			else
				return name;
		}

		internal static bool StringIsNullOrEmpty(string str)
		{
			if (str != null)
				return str.Length == 0;
			else
				return true;
		}

		internal static string NormalizeServerVersion(string version)
		{
			if (version == null)
				throw new ArgumentNullException("version");

			// i is advanced by one after each number to skip the separator between parts. Each
			// part is padded to at least two digits, so parts 3, 8 and 11 give 03.08.11.
			int i = 0;
			int major = Devart.Common.ConnectionHelper.ExtractInt(version, ref i);
			i += 1;
			int minor = Devart.Common.ConnectionHelper.ExtractInt(version, ref i);
			i += 1;
			int release = Devart.Common.ConnectionHelper.ExtractInt(version, ref i);

			return major.ToString("00") + "." + minor.ToString("00") + "." + release.ToString("00");
		}

		/// <summary>
		/// Indexed by the numeric DbType value, from AnsiString at 0 to DateTimeOffset at 27, so
		/// entry order must follow the DbType enumeration. A value outside 0 to 27 throws
		/// IndexOutOfRangeException in DbTypeToType.
		/// </summary>
		private static Type[] dbtypeToType = new Type[] 
		{ 
			typeof(string), typeof(byte[]), typeof(byte), typeof(bool), typeof(decimal), typeof(DateTime), typeof(DateTime), typeof(decimal), typeof(double), 
			typeof(Guid), typeof(short), typeof(int), typeof(long), typeof(object), typeof(sbyte), typeof(float), typeof(string),
			typeof(TimeSpan), typeof(ushort), typeof(uint), typeof(ulong), typeof(double), typeof(string), typeof(string), typeof(string), typeof(string),
			typeof(DateTime), typeof(DateTimeOffset)
		};

		/// <summary>
		/// Indexed by TypeCode from 0 to 18; slot 17 has no TypeCode, and the Object slot is never
		/// read. Example: int has code 9 and maps to Int32, decimal (15) maps to Double and bool
		/// (3) maps to Int16.
		/// </summary>
		private static SQLiteType[] typecodeAffinities = new SQLiteType[]
		{
			SQLiteType.Null, SQLiteType.Blob, SQLiteType.Null, SQLiteType.Int16, SQLiteType.Int64, SQLiteType.Int64, SQLiteType.Int64, SQLiteType.Int16, 
			SQLiteType.Int16, SQLiteType.Int32, SQLiteType.Int32, SQLiteType.Int64, SQLiteType.Int64, SQLiteType.Double, SQLiteType.Double, SQLiteType.Double,
			SQLiteType.DateTime, SQLiteType.Null, SQLiteType.Text
		};

		internal struct SQLiteTypeNames
		{
			internal string TypeName;
			internal DbType DataType;

			internal SQLiteTypeNames(string newtypeName, DbType newdataType)
			{
				TypeName = newtypeName;
				DataType = newdataType;
			}
		};

		/// <summary>
		/// Order matters because TypeNameToDbType takes the first entry that is a prefix of the
		/// declared name. LONGTEXT must precede LONG, INTEGER must precede INT, DATETIME must
		/// precede DATE, and TIMESTAMP must precede TIME.
		/// </summary>
		private static SQLiteTypeNames[] typeNames = new SQLiteTypeNames[] 
		{ 
			new SQLiteTypeNames("COUNTER", DbType.Int64),
			new SQLiteTypeNames("AUTOINCREMENT", DbType.Int64),
			new SQLiteTypeNames("AUTO_INCREMENT", DbType.Int64),
			new SQLiteTypeNames("IDENTITY", DbType.Int64),

			new SQLiteTypeNames("LONGTEXT", DbType.String),
			new SQLiteTypeNames("LONGCHAR", DbType.String),
			new SQLiteTypeNames("LONGVARCHAR", DbType.String),
			new SQLiteTypeNames("LONG", DbType.Int64),

			new SQLiteTypeNames("TINYINT", DbType.Byte),
			new SQLiteTypeNames("INTEGER", DbType.Int64),
			new SQLiteTypeNames("INT64", DbType.Int64),
			new SQLiteTypeNames("INT16", DbType.Int16),
			new SQLiteTypeNames("INT", DbType.Int32),

			new SQLiteTypeNames("VARCHAR", DbType.String),
			new SQLiteTypeNames("NVARCHAR", DbType.String),
			new SQLiteTypeNames("CHAR", DbType.String),
			new SQLiteTypeNames("NCHAR", DbType.String),
			new SQLiteTypeNames("TEXT", DbType.String),
			new SQLiteTypeNames("NTEXT", DbType.String),
			new SQLiteTypeNames("STRING", DbType.String),
			
			new SQLiteTypeNames("DOUBLE", DbType.Double),
			new SQLiteTypeNames("FLOAT", DbType.Double),
			new SQLiteTypeNames("REAL", DbType.Double),
			new SQLiteTypeNames("NUMERIC", DbType.Double),
			new SQLiteTypeNames("DECIMAL", DbType.Double),
			new SQLiteTypeNames("MONEY", DbType.Double),
			new SQLiteTypeNames("CURRENCY", DbType.Double),

			new SQLiteTypeNames("BIT", DbType.Boolean),
			new SQLiteTypeNames("YESNO", DbType.Boolean),
			new SQLiteTypeNames("LOGICAL", DbType.Boolean),
			new SQLiteTypeNames("BOOL", DbType.Boolean),
			new SQLiteTypeNames("BOOLEAN", DbType.Boolean),

			new SQLiteTypeNames("DATETIME", DbType.DateTime),
			new SQLiteTypeNames("TIMESTAMP", DbType.DateTime),
			new SQLiteTypeNames("DATE", DbType.DateTime),
			new SQLiteTypeNames("SMALLDATE", DbType.DateTime),
			new SQLiteTypeNames("TIME", DbType.Time),

			new SQLiteTypeNames("BLOB", DbType.Binary),
			new SQLiteTypeNames("BINARY", DbType.Binary),
			new SQLiteTypeNames("VARBINARY", DbType.Binary),
			new SQLiteTypeNames("IMAGE", DbType.Binary),
			new SQLiteTypeNames("GENERAL", DbType.Binary),
			new SQLiteTypeNames("OLEOBJECT", DbType.Binary),
			new SQLiteTypeNames("BYTEA", DbType.Binary),

			new SQLiteTypeNames("GUID", DbType.Guid),
			new SQLiteTypeNames("UNIQUEIDENTIFIER", DbType.Guid),
			new SQLiteTypeNames("MEMO", DbType.String),
			new SQLiteTypeNames("NOTE", DbType.String),
			new SQLiteTypeNames("SMALLINT", DbType.Int16),
			new SQLiteTypeNames("BIGINT", DbType.Int64)
		}; // typeNames

		internal static SQLiteType DbTypeToSQLiteType(DbType t)
		{
			// Example: DbType.Guid gives typeof(Guid) and so SQLiteType.Guid, while
			// DbType.Currency gives decimal and so Double.
			return TypeToSQLiteType(DbTypeToType(t));
		}

		internal static SQLiteType TypeToSQLiteType(Type typ)
		{
			// TimeSpan, Guid, byte[], SQLiteDateTime and SQLiteBlob all report TypeCode.Object and
			// are resolved by the checks below; any other Object type becomes Text.
			TypeCode tc = Type.GetTypeCode(typ);

			if (tc != TypeCode.Object)
				return typecodeAffinities[(int)tc];

			if (typ == typeof(SQLiteDateTime))
				return SQLiteType.DateTime;

			if (typ == typeof(SQLiteBlob))
				return SQLiteType.Blob;

			if (typ == typeof(TimeSpan))
				return SQLiteType.Time;

			if (typ == typeof(Guid))
				return SQLiteType.Guid;

			if (typ == typeof(byte[]))
				return SQLiteType.Blob;

			return SQLiteType.Text;
		}

		internal static Type DbTypeToType(DbType typ)
		{
			return dbtypeToType[(int)typ];
		}

		/// <summary>
		/// Expands |DataDirectory| against the DataDirectory AppDomain value, or the application
		/// base folder when that is unset, and strips a "file:" prefix and any query string; the
		/// result is made absolute. Null or empty input and the in-memory database name, plain or
		/// as a file URI, are returned unchanged.
		/// </summary>
		internal static string ExpandFileName(string sourceFile)
		{
			if (StringIsNullOrEmpty(sourceFile))
				return sourceFile;

			if (string.Equals(sourceFile, MemoryDatabaseName, StringComparison.OrdinalIgnoreCase) || sourceFile.StartsWith(URIMemoryDatabaseName, StringComparison.OrdinalIgnoreCase))
				return sourceFile;

			if (sourceFile.ToLower().StartsWith("|datadirectory|"))
			{
				String baseDir = AppDomain.CurrentDomain.GetData("DataDirectory") as string;

				if (StringIsNullOrEmpty(baseDir))
					baseDir = AppDomain.CurrentDomain.BaseDirectory;

				// One separator right after the token is dropped, because Path.Combine returns its
				// second argument unchanged when that argument is rooted.
				// "|DataDirectory|\db.sqlite" thus becomes baseDir combined with "db.sqlite".
				if (sourceFile.Length > "|DataDirectory|".Length && (sourceFile["|DataDirectory|".Length] == Path.DirectorySeparatorChar || sourceFile["|DataDirectory|".Length] == Path.AltDirectorySeparatorChar))
					sourceFile = sourceFile.Remove("|DataDirectory|".Length, 1);

				sourceFile = Path.Combine(baseDir, sourceFile.Substring("|DataDirectory|".Length));
			}
			else if (sourceFile.TrimStart(' ').StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				sourceFile = sourceFile.Substring("file:".Length);
				// Everything from the first '?' on is cut off before the path is resolved.
				int queryIndex = sourceFile.IndexOf("?");
				if (queryIndex >= 0)
					sourceFile = sourceFile.Remove(queryIndex);
				sourceFile = sourceFile.TrimEnd(' ');
			}

			// Relative names are resolved against the process's current directory.
			sourceFile = Path.GetFullPath(sourceFile);
			return sourceFile;
		}

		#region XmlSerialization

		internal static void WriteNullValueToXml(XmlWriter writer)
		{
			writer.WriteAttributeString("xsi", "nil", @"http://www.w3.org/2001/XMLSchema-instance", "true");
		}

		internal static bool ReadNullValueFromXml(XmlReader reader)
		{
			string attribute = reader.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance");
			bool result = (attribute != null && XmlConvert.ToBoolean(attribute));
			// Only a nil element is consumed; otherwise the reader stays on the element so the
			// caller can read its value.
			if (result)
				reader.ReadElementString();
			return result;
		}
		#endregion

		internal static DbType TypeNameToDbType(string name)
		{
			if (StringIsNullOrEmpty(name))
				return DbType.String;

			int length = typeNames.Length;

			// Matches case-insensitively on the first TypeName.Length characters, so "varchar(50)"
			// gives String and "NUMERIC(10,2)" gives Double; no match or an empty name gives
			// String.
			for (int i = 0; i < length; ++i)
				if (string.Compare(name, 0, typeNames[i].TypeName, 0, typeNames[i].TypeName.Length, StringComparison.OrdinalIgnoreCase) == 0)
					return typeNames[i].DataType;

			return DbType.String;
		}
	}
}
