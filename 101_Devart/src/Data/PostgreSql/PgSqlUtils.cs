/*
 * Gathers the static helpers the PostgreSQL provider uses for identifiers, metadata lookups, type
 * mapping and parameter encoding. Identifiers are quoted, unquoted and split into database, schema
 * and object parts. Type OIDs are mapped to and from PgSqlType, DbType and CLR types. Loosely
 * typed values are coerced into the provider's value types by the ObjectTo* converters, which
 * ParamValueToBytes and ParamValueToStr reuse. ParamValueToBytes builds binary, big-endian wire
 * values and recurses for arrays and ranges; ParamValueToStr builds text or inline SQL literals.
 * In the other direction, the bytea decoders, GetInt32/GetInt64 and ParseInterval read raw text
 * bytes, and the only state kept between calls is the cached server list.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Schema;

namespace Devart.Data.PostgreSql
{
	/// <summary>
	/// Every member is static, so the class serves as a namespace of helpers.
	/// </summary>
	internal class PgSqlUtils
	{
		/// <summary>
		/// Keywords are checked as well, so any name listed in PgSqlConnectionDefaults.Keywords is
		/// reported as needing quotes.
		/// </summary>
		public static bool NeedQuote(string name)
		{
			return NeedQuote(name, true);
		}

		/// <summary>
		/// Decides whether an identifier must be wrapped in double quotes before it goes into SQL.
		/// A name already enclosed in backticks or double quotes is left alone. Any of these forces
		/// quoting: surrounding whitespace, a listed keyword (when checkKeywords is set), an
		/// uppercase letter, a leading digit, or a character other than a letter, digit, underscore
		/// or non-leading dollar sign. A null name throws ArgumentNullException.
		/// </summary>
		public static bool NeedQuote(string name, bool checkKeywords)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			int len = name.Length;
			// This first enclosure test needs more than two characters, so the name holds
			// something between its matching quote characters.
			if (len > 2)
				if (name[0] == '`' && name[len - 1] == '`' || name[0] == '"' && name[len - 1] == '"')
					return false;
			char c1 = '`';
			char c2 = '"';
			char c = '\0';
			string str = name.Trim();

			// Trim changing the string means the name has leading or trailing whitespace, which
			// would be lost if the name were left unquoted.
			if (str != name)
				return true;

			// The lookup key is the uppercase form, so keyword matching ignores case; any non-null
			// entry counts as reserved.
			if (checkKeywords && PgSqlConnectionDefaults.Keywords[str.ToUpper()] != null)
				return true;

			len = str.Length;
			// This second enclosure test runs on the trimmed string and also accepts lengths 1 and
			// 2, so a lone backtick or a pair of double quotes returns false without the character
			// checks.
			if (len > 0)
				if (str[0] != c1 || str[len - 1] != c1)
					if (str[0] != c2 || str[len - 1] != c2)
					{
						// PostgreSQL folds unquoted identifiers to lowercase, so any character
						// that ToLower would change has to be protected by quotes.
						if (str.ToLower() != str)
							return true;
						for (int i = 0; i < len; i++)
						{
							c = str[i];

							// Examples: "1abc" needs quotes because of the leading digit, "a-b"
							// because of the hyphen, and "$a" because of the leading dollar sign;
							// "a$b" and "_x" pass.
							if (Char.IsDigit(c) && i == 0 || !Char.IsDigit(c) && !ConnectionStringHelper.IsLetter(c) && c != '_' && (c != '$' || i <= 0))
								return true;
						}
					}

			return false;
		}

		/// <summary>
		/// Uses the same enclosure rule as the first check in NeedQuote (more than two characters,
		/// matching backticks or double quotes at both ends), but returns false for null instead of
		/// throwing.
		/// </summary>
		public static bool IsQuoted(string name)
		{
			if (name == null)
				return false;

			int len = name.Length;
			if (len > 2)
				if (name[0] == '`' && name[len - 1] == '`' || name[0] == '"' && name[len - 1] == '"')
					return true;

			return false;
		}

		public static string QuoteIfNeed(string name)
		{
			return QuoteIfNeed(name, true);
		}

		/// <summary>
		/// A null or empty name comes back unchanged. When quoting is needed, embedded double
		/// quotes are doubled first, so a name containing one double quote gets that quote doubled
		/// inside the new pair.
		/// </summary>
		public static string QuoteIfNeed(string name, bool checkKeywords)
		{
			if (name == null || name.Length == 0)
				return name;

			if (NeedQuote(name, checkKeywords))
				return '"' + name.Replace("\"", "\"\"") + '"';
			else
				return name;
		}

		/// <summary>
		/// Quotes without checking whether quoting is needed. The name is returned as given when it
		/// is null, empty, or has a double quote at either end.
		/// </summary>
		public static string QuoteName(string name)
		{
			if (name != null && name != string.Empty && name[0] != '"' && name[name.Length - 1] != '"')
				return '"' + name.Replace("\"", "\"\"") + '"';
			else
				return name;
		}

		/// <summary>
		/// Reverses QuoteIfNeed and QuoteName: one pair of matching backticks or double quotes is
		/// stripped and doubled inner quote characters collapse to one. Strings shorter than two
		/// characters, or without matching ends, are returned unchanged.
		/// </summary>
		public static string UnQuoteName(string name)
		{
			if (name == null || name.Length < 2)
				return name;

			int len = name.Length - 1;
			if (name[0] == '`' && name[len] == '`')
			{
				name = name.Remove(len, 1);
				name = name.Remove(0, 1);
				return name.Replace("``", "`");
			}
			else if (name[0] == '"' && name[len] == '"')
			{
				name = name.Remove(len, 1);
				name = name.Remove(0, 1);
				return name.Replace("\"\"", "\"");
			}
			return name;
		}

		/// <summary>
		/// Splits a dotted name by scanning from right to left, so the last segment is the object,
		/// the one before it the schema, and any earlier one the database. Dots inside double
		/// quotes or backticks are ignored, and each part is trimmed and unquoted. An empty name
		/// leaves all three outputs null. A null name throws at Trim. With four or more segments,
		/// database ends up holding the leftmost one, because each extra pass overwrites it.
		/// </summary>
		public static void ParseName(string name, out string database, out string schema, out string dbObject)
		{
			name = name.Trim();
			int len = name.Length;
			char quote = '\0';
			int prevDot = len - 1;
			int dot = prevDot;
			int nameIndex = 0;

			database = null;
			schema = null;
			dbObject = null;

			// Each outer pass extracts one segment that ends at dot. prevDot drops below zero once
			// the scan reaches the start of the string, which ends the loop.
			while (prevDot > -1)
			{
				prevDot = dot;

				// quote serves as scanner state: '\0' outside quotes, '"' or '`' inside one, and
				// 's' once an unquoted dot stops the scan. Because the loop decrements after the
				// dot is seen, prevDot stops one position to the left of the dot.
				for (; prevDot > -1 && quote != 's'; prevDot--)
				{
					char c = name[prevDot];

					switch (c)
					{
						case '"':
							quote = (quote == '"') ? '\0' : '"';
							break;
						case '.':
							if (quote == '\0')
								quote = 's';
							break;
						case '`':
							quote = (quote == '`') ? '\0' : '`';
							break;
					}
				}

				// prevDot + 2 steps back over the dot to the first character of the segment.
				// Example "s.t": the first pass stops with prevDot 0, giving start 2 and length 1
				// ("t"); the second pass reaches -1, giving start 0 and length 1 ("s").
				int start = prevDot < 0 ? 0 : prevDot + 2;
				int length = dot - start + 1;

				nameIndex++;
				quote = '\0';
				dot = prevDot;

				if (nameIndex == 1)
					dbObject = UnQuoteName(name.Substring(start, length).Trim());
				else if (nameIndex == 2)
					schema = UnQuoteName(name.Substring(start, length).Trim());
				else
					database = UnQuoteName(name.Substring(start, length).Trim());
			}
		}

		/// <summary>
		/// Becomes true once GetServers has finished, even if the scan found no servers.
		/// </summary>
		public static bool DataSourcesObtained { get { return dataSourceValuesObtained; } }
		/// <summary>
		/// Cache of distinct, sorted server names filled by GetServers. While it stays empty, each
		/// call scans again.
		/// </summary>
		private static ArrayList dataSourceValues = new ArrayList();
		private static bool dataSourceValuesObtained = false;

		internal const string GettingServerListMessage = "Scanning the network...";
		/// <summary>
		/// Enumerates data sources through the provider once and caches the result; later calls
		/// return the cached list as long as it is non-empty. An empty ServerName is reported as
		/// localhost, duplicates are dropped, and the list is sorted. Every caller receives the
		/// same ArrayList instance, so a change made by one caller shows up in later calls.
		/// </summary>
		public static System.Collections.ArrayList GetServers()
		{
			lock (dataSourceValues.SyncRoot)
			{
				if (dataSourceValues.Count == 0)
				{
					System.Data.DataTable table = PgSqlProviderInfo.Instance.GetDataSources();
					ArrayList serversList = new ArrayList(table.Rows.Count);
					foreach (System.Data.DataRow row in table.Rows)
					{
						string sName = row["ServerName"] as string;
						if (ConnectionStringHelper.IsNullOrEmpty(sName))
							sName = "localhost";
						if (!serversList.Contains(sName))
							serversList.Add(sName);
					}
					serversList.Sort();
					dataSourceValues = serversList;
				}
			}
			dataSourceValuesObtained = true;
			return dataSourceValues;
		}

		/// <summary>
		/// Lists databases that accept connections, excluding template1. Any failure while opening
		/// or reading is swallowed, so the caller gets whatever names were read before the error,
		/// possibly none, always sorted.
		/// </summary>
		public static List<string> GetDatabases(string connStr)
		{
			List<string> databaseList = new List<string>();
			PgSqlConnection connection = new PgSqlConnection(connStr);
			// Clearing Database and Schema discards those values from the connection string before
			// the connection opens.
			connection.Database = "";
			connection.Schema = "";

			string sql = "SELECT datname FROM pg_database WHERE datallowconn = true and datname <> 'template1'";

			try
			{
				connection.Open();
				using (IDataReader reader = ((IDbCommand)new PgSqlCommand(sql, connection)).ExecuteReader())
				{
					while (reader.Read())
						databaseList.Add(reader.GetString(0));
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				connection.Close();
			}
			databaseList.Sort();
			return databaseList;
		}

		/// <summary>
		/// Covers exactly the seven geometric PgSqlType values; any other value, including Array,
		/// returns false.
		/// </summary>
		internal static bool IsGeometricTypes(PgSqlType type)
		{
			switch (type)
			{
				case PgSqlType.Point:
				case PgSqlType.Circle:
				case PgSqlType.Box:
				case PgSqlType.Path:
				case PgSqlType.Polygon:
				case PgSqlType.LSeg:
				case PgSqlType.Line:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Xml, Json and JsonB count as text here, together with Char, Text and VarChar. This is
		/// the same set that ObjectToPgSqlValue, ParamValueToBytes and ParamValueToStr handle as
		/// plain strings.
		/// </summary>
		internal static bool IsTextTypes(PgSqlType type)
		{
			switch (type)
			{
				case PgSqlType.Char:
				case PgSqlType.Text:
				case PgSqlType.VarChar:
				case PgSqlType.Xml:
				case PgSqlType.Json:
				case PgSqlType.JsonB:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Covers the six built-in range types, the same ones that ParamValueToBytes and
		/// ParamValueToStr encode.
		/// </summary>
		internal static bool IsRangeTypes(PgSqlType type)
		{
			switch (type)
			{
				case PgSqlType.BigIntRange:
				case PgSqlType.IntRange:
				case PgSqlType.DateRange:
				case PgSqlType.NumericRange:
				case PgSqlType.TimeStampRange:
				case PgSqlType.TimeStampTZRange:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Reads the connection's Schemas metadata and keeps only rows whose nsptyp is 2. Names are
		/// quoted when needed, except public, which is added as is. Like GetDatabases, it swallows
		/// errors and returns a sorted list.
		/// </summary>
		public static List<string> GetSchemas(string connStr)
		{
			List<string> schemaList = new List<string>();
			PgSqlConnection connection = new PgSqlConnection(connStr);
			connection.Schema = "";

			try
			{
				connection.Open();
				DataTable dtSchema = connection.GetSchema("Schemas");

				// Null and DBNull are both ruled out before the unboxing cast to int, which would
				// throw on either one.
				foreach (DataRow row in dtSchema.Rows)
					if (row["nsptyp"] != null && row["nsptyp"] != DBNull.Value && (int)row["nsptyp"] == 2)
						if ((string)row["name"] != "public")
						{
							schemaList.Add(PgSqlUtils.QuoteIfNeed((string)row["name"]));
						}
						else
							schemaList.Add("public");
			}
			catch (Exception)
			{
			}
			finally
			{
				connection.Close();
			}
			schemaList.Sort();
			return schemaList;
		}

		/// <summary>
		/// Reverses length bytes starting at offset; the encoders below use it to turn BitConverter
		/// output into big-endian order. With createNew, the source is untouched and a new array of
		/// exactly length bytes is returned. Without it, the array is reversed in place and the
		/// same instance is returned, so callers may ignore the return value.
		/// </summary>
		internal static byte[] GetReversedBytes(byte[] bytes, int offset, int length, bool createNew)
		{
			if (createNew)
			{
				byte[] reverseBytes = new byte[length];
				Buffer.BlockCopy(bytes, offset, reverseBytes, 0, length);
				Array.Reverse(reverseBytes, 0, length);
				return reverseBytes;
			}
			else
			{
				Array.Reverse(bytes, offset, length);
				return bytes;
			}
		}

		/// <summary>
		/// With bits true, mirrors the bit order inside each byte of the range (0x80 becomes 0x01)
		/// without moving bytes. With bits false, it reverses byte order the way GetReversedBytes
		/// does. createNew first copies the range into a new array, so indices then start at zero.
		/// </summary>
		internal static byte[] GetReversedBits(byte[] bytes, int offset, int length, bool createNew, bool bits)
		{
			int startIndex = 0;
			int lastIndex = length;
			byte[] reverseBytes;
			if (createNew)
			{
				reverseBytes = new byte[length];
				Buffer.BlockCopy(bytes, offset, reverseBytes, 0, length);
			}
			else
			{
				// When working in place, the loop bounds move to the caller's range, from offset
				// up to offset + length.
				lastIndex += offset;
				startIndex = offset;
				reverseBytes = bytes;
			}
			if (bits)
			{
				for (int index = startIndex; index < lastIndex; index++)
				{
					byte b = reverseBytes[index];
					byte c = 0;
					// Each step moves the current top bit of b into position j of c, so bit 7
					// lands in bit 0 and bit 0 in bit 7; 0xA0 becomes 0x05.
					for (int j = 0; j < 8; j++)
					{
						if ((b & 0x80) > 0)
							c += (byte)(1 << j);
						b = (byte)(b << 1);
					}
					reverseBytes[index] = c;
				}
			}
			else
				Array.Reverse(reverseBytes, startIndex, length);
			return reverseBytes;
		}

		/// <summary>
		/// Accepts a function name with an optional 1-based overload suffix after a colon, such as
		/// myfunc:2. It returns the name without the suffix and sets overload to the number, or 0
		/// when there is none. Only the first dot separates a schema prefix; text after a second
		/// dot is dropped. A null or empty name is returned unchanged.
		/// </summary>
		internal static string ParseStoredProcName(string name, out int overload)
		{
			overload = 0;
			if (name == null || name.Length == 0)
				return name;

			string proc = "";
			string db = null;
			string[] lst;
			lst = name.Split(new char[] { '.' });
			if (lst.Length > 1)
			{
				db = lst[0];
				name = lst[1];
			}
			// A name that starts with a double quote but has text after its last quote must
			// continue with ':' and a number. Example: "f:g":3 gives proc "f:g" and overload 3, so
			// a colon inside the quotes is not treated as a separator.
			if (name.IndexOf("\"") == 0 && name.LastIndexOf("\"") != name.Length - 1)
			{
				proc = name.Substring(0, name.LastIndexOf("\"") + 1);
				string over;
				over = name.Substring(name.LastIndexOf("\"") + 1).Trim();
				if (over.IndexOf(":") != 0)
					throw new FormatException("Incorect function name");
				// Int32.Parse throws FormatException for a non-numeric suffix; zero and negative
				// numbers are rejected separately as InvalidOperationException.
				overload = Int32.Parse(over.Substring(1));
				if (overload <= 0)
					throw new InvalidOperationException("Wrong overload index. The numeration is 1-based.");
			}
			else
			{
				int l = name.Length;
				// An unquoted name containing a colon is split on it, and more than one colon is a
				// format error. Fully quoted names skip this branch, so their colons stay part of
				// the name.
				if (l > 0 && name.IndexOf(":") != -1 && (name[0] != '`' || name[l - 1] != '`') && (name[0] != '"' || name[l - 1] != '"'))
				{
					lst = name.Split(new char[] { ':' });
					if (lst.Length > 2)
						throw new FormatException("Incorect function name");
					proc = lst[0].Trim();
					if (lst.Length > 1)
					{
						overload = Int32.Parse((lst[1]).Trim());
						if (overload <= 0)
							throw new InvalidOperationException("Wrong overload index. The numeration is 1-based.");
					}
				}
				else
					proc = name;
			}
			if (db != null)
				return String.Concat(db, ".", proc);
			else
				return proc;
		}

		/// <summary>
		/// Turns a server version banner into a zero-padded major.minor.patch string, so that
		/// String.Compare on the result orders versions correctly against constants such as
		/// "08.01". The second space-separated word of the banner is used, so a banner with 8.1.0
		/// there yields 08.01.00. A null banner throws a connection-failure PgSqlException.
		/// </summary>
		public static string NormalizeServerVersion(string version)
		{
			if (version == null)
				throw new PgSqlException(ExceptionMessages.GetString("CONNECTION FAILURE"));
			// If the banner has fewer than two spaces, dot1 is -1 and the Substring call throws
			// ArgumentOutOfRangeException.
			int dot = version.IndexOf(' ');
			int dot1 = version.IndexOf(' ', dot + 1);
			version = version.Substring(dot + 1, dot1 - dot - 1);
			int indx = 0;

			int ch_1 = ConnectionStringHelper.ReadInt(version, ref indx);
			indx++;
			int ch_2 = ConnectionStringHelper.ReadInt(version, ref indx);
			indx++;
			int ch_3 = ConnectionStringHelper.ReadInt(version, ref indx);

			return ch_1.ToString("00") + "." + ch_2.ToString("00") + "." + ch_3.ToString("00");
		}

		/// <summary>
		/// Builds a quoted string literal for a LIKE pattern that matches objectName literally,
		/// escaping underscore so it is not a single-character wildcard. From 08.01 on, and on
		/// servers whose version text does not contain "Redshift", it emits an E'' literal. There
		/// each backslash is doubled and each underscore gets two backslashes, which the E'' string
		/// reduces to one. Otherwise a plain literal with a single backslash before each underscore
		/// is used.
		/// </summary>
		internal static string FormatObjectNameLikePattern(string objectName, DbConnection connection)
		{
			if (string.Compare(((PgSqlConnection)connection).GetInternalConnection().NormalizedVersion, "08.01") >= 0 && ((PgSqlConnection)connection).ServerVersion.IndexOf("Redshift", StringComparison.InvariantCultureIgnoreCase) == -1)
				return string.Format("E'{0}'", objectName.Replace("\\", "\\\\").Replace("'", "''").Replace("_", "\\\\_"));
			else
				return string.Format("'{0}'", objectName.Replace("'", "''").Replace("_", "\\_"));
		}

		/// <summary>
		/// Unwraps provider values into plain CLR values. Geometric, string, MAC and inet values
		/// become their ToString text; blobs become byte arrays; intervals and times become
		/// TimeSpan; timestamps become DateTime; cursors become their name. null becomes
		/// DBNull.Value and anything else is returned unchanged. Types are compared exactly, so
		/// subclasses are not converted.
		/// </summary>
		internal static object PgSqlValueToValue(object value)
		{
			if (value == null)
				return DBNull.Value;

			if (
				value.GetType() == typeof(PgSqlBox) ||
				value.GetType() == typeof(PgSqlCircle) ||
				value.GetType() == typeof(PgSqlLSeg) ||
				value.GetType() == typeof(PgSqlLine) ||
				value.GetType() == typeof(PgSqlPath) ||
				value.GetType() == typeof(PgSqlPoint) ||
				value.GetType() == typeof(PgSqlPolygon) ||
				value.GetType() == typeof(PgSqlString) ||
				value.GetType() == typeof(PgSqlMacAddress) ||
				value.GetType() == typeof(PgSqlInet))
					return value.ToString();
			else if (value.GetType() == typeof(PgSqlBlob))
				return ((PgSqlBlob)value).GetBytes();
			else if (value.GetType() == typeof(PgSqlInterval))
				return PgSqlInterval.ToTimeSpan((PgSqlInterval)value);
			else if (value.GetType() == typeof(PgSqlTimeStamp))
				return ((PgSqlTimeStamp)value).GetDateTime();
			else if (value.GetType() == typeof(PgSqlTime))
				return PgSqlTime.ToTimeSpan((PgSqlTime)value);
			else if (value.GetType() == typeof(PgSqlCursor))
				return ((PgSqlCursor)value).Name;

			return value;
		}

		/// <summary>
		/// Maps a type OID to the plain CLR type used for that column's values. timestamptz maps to
		/// DateTimeOffset only when allowDateTimeOffset is set, and to DateTime otherwise. An
		/// unlisted OID becomes object when a composite type with that id is cached, and string
		/// otherwise.
		/// </summary>
		internal static Type PgSqlTypeToType(int typeOid, bool allowDateTimeOffset)
		{
			switch (typeOid)
			{
				case 1: // composite row
					return typeof(object);
				case 25: // type text
				case 114: // type json
				case 142: // xml
				case 650: // type cidr
				case 774: // type macaddr8
				case 829: // type macaddr
				case 869: // type inet
				case 1042: // type char
				case 1043: // type varchar
				case 3802: // type jsonb
					return typeof(string);
				case 16: // type bool
					return typeof(bool);
				case 17: // type bytea
					return typeof(Byte[]);
				case 21: // postgres internal type for Int16
					return typeof(Int16);
				case 22: // postgres internal type for Int16 Array
					return typeof(Int16[]);
				case 23: // type int4
				case 26: // type oid
					return typeof(int);
				case 20: // type int8 
					return typeof(long);
				case 30: // postgres internal type for UInt2 Array
				case 1028: // type oid[]
				case 10001: // some ODBC internal type
					return typeof(int[]);
				case 700: // type float4
					return typeof(float);
				case 701: // type float8
					return typeof(double);
				case 790: // type money
				case 1700: // type numeric
					return typeof(decimal);
				case 1082: // type date
				case 1114: // type timestamp
					return typeof(DateTime);
				case 1184: // type timestamptz 
					if (allowDateTimeOffset)
						return typeof(DateTimeOffset);
					else
						return typeof(DateTime);
				case 1083: // type time
				case 1266: // type timetz
					return typeof(TimeSpan);
				case 1186: // type interval
				case 10000:
					return typeof(TimeSpan);
				case 1560: // type bit
				case 1562: // type varbit
					return typeof (BitArray);
				case 2950: // type uuid
					return typeof(Guid);
				default:
					if (PgSqlCompositeType.GetCachedById(typeOid) != null)
						return typeof(object);
					else
						return typeof(string);
			}
		}

		/// <summary>
		/// Counterpart of PgSqlTypeToType that returns the provider's own types (PgSqlBlob,
		/// PgSqlTimeStamp, geometric and range classes) rather than plain CLR types. For unlisted
		/// OIDs the order of checks matters: a cached composite type wins over the array check, and
		/// string is the fallback.
		/// </summary>
		internal static Type PgSqlTypeToPgSqlType(int typeOid, string serverVersionNormalized)
		{
			switch (typeOid)
			{
				case 1: // composite row
					return typeof (PgSqlRow);
				case 2: // array
					return typeof (PgSqlArray);
				case 16: // type bool
					return typeof (bool);
				case 17: // type bytea
					return typeof (PgSqlBlob);
				case 20: // type int8 
					return typeof (long);
				case 21: // postgres internal type for Int16
					return typeof (short);
				case 22: // postgres internal type for Int16 Array
					return typeof (Int16[]);
				case 23: // type int4
				case 26: // type oid
					return typeof (int);
				case 25: // type text
					return typeof (PgSqlString);
				case 30: // postgres internal type for UInt2 Array
				case 1028: // type oid[]
				case 10001: // some ODBC internal type
					return typeof (int[]);
				case 114: // type json
				case 142: // xml
				case 1042: // type char
				case 1043: // type varchar
				case 1790:
				case 3802: // type jsonb
					return typeof(string);
				case 600:
					return typeof(PgSqlPoint);
				case 601:
					return typeof(PgSqlLSeg);
				case 602:
					return typeof(PgSqlPath);
				case 603:
					return typeof (PgSqlBox);
				case 604:
					return typeof(PgSqlPolygon);
				case 628:
					// A null version selects PgSqlLine. The comparison relies on
					// NormalizeServerVersion's zero padding, so "09.03.05" sorts before "09.04"
					// and selects PgSqlLSeg.
					if (serverVersionNormalized != null && string.Compare(serverVersionNormalized, "09.04") < 0)
						return typeof(PgSqlLSeg);
					else
						return typeof(PgSqlLine);
				case 650: // type cidr
				case 869: // type inet
					return typeof(PgSqlInet);
				case 700: // type float4
					return typeof (float);
				case 701: // type float8
					return typeof (double);
				case 718:
					return typeof(PgSqlCircle);
				case 774: // type macaddr8
				case 829: // type macaddr
					return typeof(PgSqlMacAddress);
				case 790: // type money
				case 1700: // type numeric
					return typeof (decimal);
				case 1082: // type date
				case 1114: // type timestamp
				case 1184: // type timestamptz
					return typeof (PgSqlTimeStamp);
				case 1186: // type interval
				case 10000:
					return typeof (PgSqlInterval);
				case 1083: // type time
				case 1266: // type timetz
					return typeof(PgSqlTime);
				case 1560: // type bit
				case 1562: // type varbit
					return typeof(BitArray);
				case 2950: // type uuid
					return typeof(Guid);
				case 3904: // type int4range
					return typeof(PgSqlInt32Range);
				case 3926: // type int8range
					return typeof(PgSqlInt64Range);
				case 3906: // type numrange
					return typeof(PgSqlNumericRange);
				case 3908: // type tsrange
					return typeof(PgSqlTimestampRange);
				case 3910: // type tstzrange
					return typeof(PgSqlTimestampTzRange);
				case 3912: // type daterange
					return typeof(PgSqlDateRange);
				default:
					if (PgSqlCompositeType.GetCachedById(typeOid) != null)
						return typeof(object);

					if (DataTypeMap.IsArrayType(typeOid))
						return typeof(PgSqlArray);

					return typeof(string);
			}
		}

		/// <summary>
		/// Infers a PgSqlType from a CLR or provider type. Unsigned and small types widen: UInt16
		/// to Int, UInt32 to BigInt, UInt64 to Numeric, and SByte or Byte to SmallInt. Types not
		/// caught by their TypeCode are compared one by one. Anything unlisted, such as char,
		/// throws NotSupportedException.
		/// </summary>
		internal static PgSqlType TypeToPgSqlType(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.String:
					return PgSqlType.VarChar;
				case TypeCode.UInt32:
				case TypeCode.Int64:
					return PgSqlType.BigInt;
				case TypeCode.Boolean:
					return PgSqlType.Boolean;
				case TypeCode.Double:
					return PgSqlType.Double;
				case TypeCode.UInt16:
				case TypeCode.Int32:
					return PgSqlType.Int;
				case TypeCode.DateTime:
					return PgSqlType.TimeStamp;
				case TypeCode.Single:
					return PgSqlType.Real;
				case TypeCode.UInt64:
				case TypeCode.Decimal:
					return PgSqlType.Numeric;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
					return PgSqlType.SmallInt;
				default:
					// byte[], char[] and PgSqlBlob all map to ByteA. TimeSpan and PgSqlTime map to
					// TimeTZ rather than Interval.
					if (type == typeof(byte[]) || type == typeof(PgSqlBlob) || type == typeof(char[]))
						return PgSqlType.ByteA;
					if (type == typeof(DateTimeOffset))
						return PgSqlType.TimeStampTZ;
					if (type == typeof(TimeSpan))
						return PgSqlType.TimeTZ;
					if (type == typeof(PgSqlBox))
						return PgSqlType.Box;
					if (type == typeof(PgSqlCircle))
						return PgSqlType.Circle;
					if (type == typeof(PgSqlLine))
						return PgSqlType.Line;
					if (type == typeof(PgSqlLSeg))
						return PgSqlType.LSeg;
					if (type == typeof(PgSqlCursor))
						return PgSqlType.VarChar;
					if (type == typeof(PgSqlPath))
						return PgSqlType.Path;
					if (type == typeof(PgSqlPoint))
						return PgSqlType.Point;
					if (type == typeof(PgSqlPolygon))
						return PgSqlType.Polygon;
					if (type == typeof(PgSqlMacAddress))
						return PgSqlType.MacAddr;
					if (type == typeof(PgSqlInet))
						return PgSqlType.Inet;
					if (type == typeof(PgSqlTime))
						return PgSqlType.TimeTZ;
					if (type == typeof (PgSqlInterval))
						return PgSqlType.Interval;
					if (type == typeof(PgSqlTimeStamp))
						return PgSqlType.TimeStamp;
					if (type == typeof(PgSqlString))
						return PgSqlType.VarChar;
					if (type == typeof(BitArray))
						return PgSqlType.VarBit;
					if (type == typeof(Guid))
						return PgSqlType.Uuid;
					if (type == typeof(PgSqlRow))
						return PgSqlType.Row;
					if (type == typeof(PgSqlArray))
						return PgSqlType.Array;
					if (type == typeof(PgSqlInt32Range))
						return PgSqlType.IntRange;
					if (type == typeof(PgSqlInt64Range))
						return PgSqlType.BigIntRange;
					if (type == typeof(PgSqlNumericRange))
						return PgSqlType.NumericRange;
					if (type == typeof(PgSqlTimestampRange))
						return PgSqlType.TimeStampRange;
					if (type == typeof(PgSqlTimestampTzRange))
						return PgSqlType.TimeStampTZRange;
					if (type == typeof(PgSqlDateRange))
						return PgSqlType.DateRange;
					if (type == typeof(LargeObjectStream))
						return PgSqlType.LargeObject;
					throw new NotSupportedException(string.Format("Specified type '{0}' is not supported.", type.FullName));
			}
		}

		/// <summary>
		/// Switches on the numeric value of the PgSqlType, which these cases treat as the type OID,
		/// as the comments in the other mappers label them. bit maps to AnsiStringFixedLength and
		/// varbit to AnsiString; time, interval and timetz all map to DbType.Time; every unlisted
		/// value falls back to DbType.String.
		/// </summary>
		public static DbType PgSqlTypeToDbType(PgSqlType pgSqlDbType)
		{
			switch ((int)pgSqlDbType)
			{
				case 20:
					return DbType.Int64;
				case 1042:
				case 1560:
					return DbType.AnsiStringFixedLength;
				case 25:
				case 114:
				case 142:
				case 1043:
				case 1562:
				case 3802:
					return DbType.AnsiString;
				case 2950:
					return DbType.Guid;
				case 16:
					return DbType.Boolean;
				case 17:
					return DbType.Binary;
				case 1082:
					return DbType.Date;
				case 701:
					return DbType.Double;
				case 23:
				case 26:
					return DbType.Int32;
				case 1083:
				case 1186:
				case 1266:
					return DbType.Time;
				case 790:
					return DbType.Currency;
				case 1700:
					return DbType.Decimal;
				case 700:
					return DbType.Single;
				case 21:
					return DbType.Int16;
				case 1114:
					return DbType.DateTime;
				case 1184:
					return DbType.DateTimeOffset;
				case 1:
					return DbType.Object;
				default:
					return DbType.String;
			}
		}

		/// <summary>
		/// Reverse mapping, used when only a DbType is known. Both fixed-length string kinds become
		/// Char and both variable-length kinds VarChar. DbType.Time becomes Interval and
		/// DbType.Object becomes Row. Unlisted values such as Byte or UInt32 throw
		/// NotSupportedException.
		/// </summary>
		internal static PgSqlType DbTypeToPgSqlType(DbType dbType)
		{
			switch (dbType)
			{
				case DbType.Int64:
					return PgSqlType.BigInt;
				case DbType.AnsiStringFixedLength:
				case DbType.StringFixedLength:
					return PgSqlType.Char;
				case DbType.AnsiString:
				case DbType.String:
					return PgSqlType.VarChar;
				case DbType.Boolean:
					return PgSqlType.Boolean;
				case DbType.Binary:
					return PgSqlType.ByteA;
				case DbType.Guid:
					return PgSqlType.Uuid;
				case DbType.Date:
					return PgSqlType.Date;
				case DbType.Double:
					return PgSqlType.Double;
				case DbType.Int32:
					return PgSqlType.Int;
				case DbType.Time:
					return PgSqlType.Interval;
				case DbType.Currency:
					return PgSqlType.Money;
				case DbType.Decimal:
					return PgSqlType.Numeric;
				case DbType.Single:
					return PgSqlType.Real;
				case DbType.Int16:
					return PgSqlType.SmallInt;
				case DbType.DateTime:
					return PgSqlType.TimeStamp;
				case DbType.DateTimeOffset:
					return PgSqlType.TimeStampTZ;
				case DbType.Object:
					return PgSqlType.Row;
				case DbType.Xml:
					return PgSqlType.Xml;
				default:
					throw new NotSupportedException(string.Format("Specified DbType '{0}' is not supported.", dbType.ToString()));
			}
		}

		/// <summary>
		/// Estimates the binary size of an array element. ParamValueToBytes adds these estimates,
		/// plus 4 bytes per element, to presize its MemoryStream. Because the result only sets the
		/// stream's initial capacity, an estimate that is off does not change the bytes written.
		/// Strings use the encoding's byte count and arrays their element count; unrecognised
		/// values count as 0.
		/// </summary>
		internal static int GetObjectSize(object value, PgSqlType type, string version, Encoding encoding)
		{
			if (value == null)
				return 0;
			if (value is string)
				return encoding.GetByteCount((string)value);
			else if (value is Array)
				return ((Array)value).Length;
			else if (value is bool)
				return 1;
			else if (value is short || value is byte || value is short)
				return 2;
			else if (value is int)
				return 4;
			else if (value is float)
				return 4;
			else if (value is Guid)
				return 16;
			else if (value is long || value is double || value is TimeSpan || value is DateTime)
			{
				// These two cases match the layouts ParamValueToBytes writes: money as an int
				// before 08.03, and timetz as 8 time bytes plus a 4-byte zone.
				if (type == PgSqlType.Money && String.Compare(version, "08.03") == -1)
					return 4;
				if (type == PgSqlType.TimeTZ)
					return 12;
				return 8;
			}
			else if (value is decimal)
			{
				// A zero decimal takes 8 bytes because DecimalToBytes returns just its 8-byte
				// header for zero.
				if ((decimal)value != 0)
					return 12;
				else
					return 8;
			}
			else if (value is PgSqlInterval)
				return 16;
			else if (value is PgSqlTimeStamp)
			{
				if (type == PgSqlType.TimeStamp || type == PgSqlType.TimeStampTZ)
					return 8;
				else
					return 4;
			}
			else if (value is PgSqlLine)
				return 24;
			else if (value is PgSqlLSeg || value is PgSqlBox)
				return 32;
			else if (value is PgSqlPoint)
				return 16;
			else if (value is PgSqlCircle)
				return 24;
			else if (value is PgSqlPath)
				return ((PgSqlPath)value).GetPoints().Length * 16 + 5;
			else if (value is PgSqlPolygon)
				return ((PgSqlPolygon)value).GetPoints().Length * 16 + 4;
			else if (value is PgSqlBlob)
				return (((PgSqlBlob)value).GetBytes()).Length;
			else if (value is PgSqlMacAddress)
				return 6;
			else if (value is PgSqlInet)
			{
				// An inet value is a 4-byte header followed by 16 address bytes for IPv6 or 4 for
				// IPv4, as ParamValueToBytes writes it.
				if (((PgSqlInet)value).GetAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
					return 20;
				else
					return 8;
			}
			return 0;
		}

		/// <summary>
		/// BitArray.CopyTo packs bit 0 into the lowest bit of dst[dstIndex], eight bits per byte.
		/// </summary>
		internal static void CopyBitArray(BitArray src, byte[] dst, int dstIndex)
		{
			src.CopyTo(dst, dstIndex);
		}
		/// <summary>
		/// Maps a severity string to ErrorCodes by exact, case-sensitive comparison with the
		/// ServerTimeZone constants; any other text gives Unknown.
		/// </summary>
		internal static ErrorCodes StringToSeverity(string str)
		{
			if (str == ServerTimeZone.SeverityError)
				return ErrorCodes.Error;
			else if (str == ServerTimeZone.SeverityFatal)
				return ErrorCodes.Fatal;
			else if (str == ServerTimeZone.SeverityPanic)
				return ErrorCodes.Panic;
			else if (str == ServerTimeZone.SeverityWarning)
				return ErrorCodes.Warning;
			else if (str == ServerTimeZone.SeverityNotice)
				return ErrorCodes.Notice;
			else if (str == ServerTimeZone.SeverityDebug)
				return ErrorCodes.Debug;
			else if (str == ServerTimeZone.SeverityInfo)
				return ErrorCodes.Info;
			else if (str == ServerTimeZone.SeverityLog)
				return ErrorCodes.Log;
			else
				return ErrorCodes.Unknown;
		}

		/// <summary>
		/// Produces raw bytes. Text types go through the given encoding. Numeric types use
		/// BitConverter and so keep the machine's byte order, not network order. A decimal yields
		/// the 16 bytes of its four GetBits integers. Any other type throws ArgumentException.
		/// </summary>
		internal static byte[] ObjectToByteArray(object value, Type type, Encoding encoding)
		{
			if (type == typeof(byte[]))
				return (byte[])value;
			else if (type == typeof(PgSqlBlob))
				return ((PgSqlBlob)value).GetBytes();
			else if (type == typeof(char[]))
				return encoding.GetBytes((char[])value);
			else if (type == typeof(string))
				return encoding.GetBytes((string)value);
			else if (type == typeof(PgSqlString))
				return encoding.GetBytes(((PgSqlString)value).AsString);
			else if (type == typeof(int))
				return BitConverter.GetBytes((int)value);
			else if (type == typeof(short))
				return BitConverter.GetBytes((short)value);
			else if (type == typeof(long))
				return BitConverter.GetBytes((long)value);
			else if (type == typeof(double))
				return BitConverter.GetBytes((double)value);
			else if (type == typeof(ushort))
				return BitConverter.GetBytes((ushort)value);
			else if (type == typeof(uint))
				return BitConverter.GetBytes((uint)value);
			else if (type == typeof(ulong))
				return BitConverter.GetBytes((ulong)value);
			else if (type == typeof(float))
				return BitConverter.GetBytes((float)value);
			else if (type == typeof(bool))
				return BitConverter.GetBytes((bool)value);
			else if (type == typeof(char))
				return BitConverter.GetBytes((char)value);
			else if (type == typeof(decimal))
			{
				int[] numbers = decimal.GetBits((decimal)value);
				byte[] b = new byte[numbers.Length * 4];
				Buffer.BlockCopy(numbers, 0, b, 0, b.Length);
				return b;
			}
			else if (type == typeof(BitArray))
			{
				BitArray bitarr = (BitArray)value;
				// This allocates one byte per eight bits, rounded up, which is what CopyTo needs.
				byte[] vals = new byte[(bitarr.Length + 7) / 8];
				CopyBitArray(bitarr, vals, 0);
				return vals;
			}
			throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Accepts a TimeSpan, a PgSqlTime, interval text, or an existing PgSqlInterval. The type
		/// argument, not the value's runtime type, picks the branch, so the two must agree or the
		/// cast throws.
		/// </summary>
		internal static PgSqlInterval ObjectToPgSqlInterval(object value, System.Type type)
		{
			if (type == typeof(TimeSpan))
				return new PgSqlInterval((TimeSpan)value);
			else if (type == typeof(PgSqlTime))
				return PgSqlTime.ToInterval((PgSqlTime)value);
			else if (type == typeof(string))
				return PgSqlInterval.Parse((string)value);
			else if (type == typeof(PgSqlInterval))
				return (PgSqlInterval)value;
			throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Converts to PgSqlTimeStamp and flags the result as timestamptz when dbType is
		/// TimeStampTZ. For a DateTimeOffset with TimeStampTZ, the clock time is kept and the
		/// offset is passed as text. For any other dbType the offset is dropped and only DateTime
		/// is used.
		/// </summary>
		internal static PgSqlTimeStamp ObjectToPgSqlTimeStamp(object value, System.Type type, PgSqlType dbType)
		{
			if (type == typeof(TimeSpan))
			{
				if (dbType == PgSqlType.TimeStampTZ)
				{
					PgSqlTimeStamp ts1 = new PgSqlTimeStamp((DateTime)value);
					ts1.SetAsTimeStampTZ(true);
					return ts1;
				}
				else
					return new PgSqlTimeStamp((DateTime)value);

			}
			else if (type == typeof(DateTime))
			{
				if (dbType == PgSqlType.TimeStampTZ)
				{
					PgSqlTimeStamp ts1 = new PgSqlTimeStamp((DateTime)value);
					ts1.SetAsTimeStampTZ(true);
					return ts1;
				}
				else
					return new PgSqlTimeStamp((DateTime)value);
			}
			else if (type == typeof(DateTimeOffset))
			{
				if (dbType != PgSqlType.TimeStampTZ)
					return new PgSqlTimeStamp(((DateTimeOffset)value).DateTime);

				TimeSpan offset = ((DateTimeOffset)value).Offset;
				// The sign comes from the offset's ticks and each part from its absolute value, so
				// an offset of minus 3 hours 30 formats as -03:30:00.
				PgSqlTimeStamp ts = new PgSqlTimeStamp(((DateTimeOffset)value).DateTime, string.Format("{0}{1:00}:{2:00}:{3:00}", offset.Ticks >= 0 ? '+' : '-', Math.Abs(offset.Hours), Math.Abs(offset.Minutes), Math.Abs(offset.Seconds)));
				ts.SetAsTimeStampTZ(true);

				return ts;
			}

			else if (type == typeof(PgSqlTimeStamp))
				if (dbType == PgSqlType.TimeStampTZ)
				{
					PgSqlTimeStamp ts = ((PgSqlTimeStamp)value);
					ts.SetAsTimeStampTZ(true);
					return ts;
				}
				else
					return (PgSqlTimeStamp)value;
			else if (type == typeof(string))
			{
				// String input tries progressively looser parses. For TimeStampTZ: Parse with
				// true, then Parse with false followed by the TZ flag, then the current culture's
				// short date pattern. For TimeStamp: Parse with false, then the short date
				// pattern. For Date, the short date pattern comes first. If the last fallback also
				// throws, the outer catch hands the text to PgSqlTimeStampConvert. Other dbTypes
				// fall through to the ArgumentException at the end.
				string strValue = value.ToString().Trim();
				try
				{
					if (dbType == PgSqlType.TimeStampTZ)
						try
						{
							try
							{
								return PgSqlTimeStamp.Parse(strValue, true);
							}
							catch
							{
								PgSqlTimeStamp ts = PgSqlTimeStamp.Parse(strValue, false);
								ts.SetAsTimeStampTZ(true);
								return ts;
							}
						}
						catch
						{
							PgSqlTimeStamp ts = PgSqlTimeStamp.ParseExact(strValue, PgSqlTimeStamp.DateTimeFormatToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern, false));
							ts.SetAsTimeStampTZ(true);

							return ts;
						}
					if (dbType == PgSqlType.TimeStamp)
						try
						{
							return PgSqlTimeStamp.Parse(strValue, false);
						}
						catch
						{
							return PgSqlTimeStamp.ParseExact(strValue, PgSqlTimeStamp.DateTimeFormatToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern, false));
						}
					if (dbType == PgSqlType.Date)
						try
						{
							PgSqlTimeStamp ts = PgSqlTimeStamp.ParseExact(strValue, PgSqlTimeStamp.DateTimeFormatToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern, false));
							ts.SetAsDate(true);
							return ts;
						}
						catch
						{
							PgSqlTimeStamp ts = PgSqlTimeStamp.Parse(strValue, false);
							ts.SetAsDate(true);
							return ts;
						}
				}
				catch
				{
					return PgSqlTimeStampConvert(strValue, dbType);
				}
			}
			throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Converts to PgSqlTime. For a PgSqlTimeStamp, any dbType other than TimeTZ gives a time
		/// carrying the server zone offset valid at that stamp's date; TimeTZ builds the time from
		/// GetDateTime alone. A DateTimeOffset keeps its offset only for TimeTZ.
		/// </summary>
		internal static PgSqlTime ObjectToPgSqlTime(object value, System.Type type, PgSqlType dbType)
		{
			if (type == typeof(PgSqlTime))
				return (PgSqlTime)value;
			else if (type == typeof(TimeSpan))
				return new PgSqlTime((TimeSpan)value);
			else if (type == typeof(PgSqlInterval))
				return PgSqlTime.FromInterval((PgSqlInterval)value);
			else if (type == typeof(DateTime))
				return new PgSqlTime((DateTime)value);
			else if (type == typeof(DateTimeOffset))
			{
				if (dbType != PgSqlType.TimeTZ)
					return new PgSqlTime(((DateTimeOffset)value).DateTime);
				else
					return new PgSqlTime((DateTimeOffset)value);
			}
			else if (type == typeof(PgSqlTimeStamp))
			{
				if (dbType != PgSqlType.TimeTZ)
				{
					PgSqlTimeStamp ts = (PgSqlTimeStamp)value;
					DateTime dt = ts.GetDateTime();
					DateTime d;
					// When GetDateTime yields DateTime.MinValue or MaxValue, a substitute date is
					// built from the stamp's month, day and time in year 2000 or in the maximum
					// year, so that GetOffsetFor still receives a usable date.
					if (dt != DateTime.MinValue)
						if (dt != DateTime.MaxValue)
							d = dt;
						else
						{
							DateTime dateTime = DateTime.MaxValue;
							d = new DateTime(dateTime.Year, ts.GetMonth(), ts.GetDay(), ts.GetHour(), ts.GetMinute(), ts.GetSecond(), ts.GetMicrosecond() / 1000);
						}
					else
						d = new DateTime(2000, ts.GetMonth(), ts.GetDay(), ts.GetHour(), ts.GetMinute(),
						ts.GetSecond(), ts.GetMicrosecond() / 1000);
					TimeSpan offset = ServerTimeZone.GetOffsetFor(d);
					PgSqlTime pgSqlTime = new PgSqlTime(dt);
					pgSqlTime.SetTimeZoneOffset(offset);
					return pgSqlTime;
				}
				else
					return new PgSqlTime(((PgSqlTimeStamp)value).GetDateTime());
			}
			else if (type == typeof(string))
			{
				// String input: TimeTZ tries ParseWithTimeZone(true), then (false), then
				// PgSqlTimeConvert; Time tries ParseWithTimeZone(false), then PgSqlTimeConvert. If
				// the last step throws, the outer catch tries the current culture's short time
				// pattern. Other dbTypes fall through to the ArgumentException.
				string strValue = value.ToString().Trim();

				try
				{
					if (dbType == PgSqlType.TimeTZ)
						try
						{
							try
							{
								return PgSqlTime.ParseWithTimeZone(strValue, true);
							}
							catch
							{
								return PgSqlTime.ParseWithTimeZone(strValue, false);
							}
						}
						catch
						{
							return PgSqlTimeConvert(strValue, dbType);
						}
					else if (dbType == PgSqlType.Time)
						try
						{
							return PgSqlTime.ParseWithTimeZone(strValue, false);
						}
						catch
						{
							return PgSqlTimeConvert(strValue, dbType);
						}
				}
				catch
				{
					return PgSqlTime.ParseExact(strValue, PgSqlTime.ToPgFormat(DateTimeFormatInfo.CurrentInfo.ShortTimePattern, false));
				}
			}
			throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Accepts the circle itself or its text form; anything else throws. As in the converters
		/// above, the type argument selects the branch.
		/// </summary>
		internal static PgSqlCircle ObjectToPgSqlCircle(object value, Type type)
		{
			if (type == typeof(PgSqlCircle))
				return (PgSqlCircle)value;
			else if (type == typeof(string))
				return PgSqlCircle.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		internal static PgSqlBox ObjectToPgSqlBox(object value, Type type)
		{
			if (type == typeof(PgSqlBox))
				return (PgSqlBox)value;
			else if (type == typeof(string))
				return PgSqlBox.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		internal static PgSqlLSeg ObjectToPgSqlLSeg(object value, Type type)
		{
			if (type == typeof(PgSqlLSeg))
				return (PgSqlLSeg)value;
			else if (type == typeof(string))
				return PgSqlLSeg.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		internal static PgSqlLine ObjectToPgSqlLine(object value, Type type)
		{
			if (type == typeof(PgSqlLine))
				return (PgSqlLine)value;
			else if (type == typeof(string))
				return PgSqlLine.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		/// <summary>
		/// From here on, the converters test the value's runtime type with is, so the type argument
		/// does not affect the result.
		/// </summary>
		internal static PgSqlPath ObjectToPgSqlPath(object value, Type type)
		{
			if (value is PgSqlPath)
				return (PgSqlPath)value;
			else if (value is string)
				return PgSqlPath.Parse((string)value);

			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));

		}

		internal static PgSqlPoint ObjectToPgSqlPoint(object value, Type type)
		{
			if (value is PgSqlPoint)
				return (PgSqlPoint)value;
			else if (value is string)
				return PgSqlPoint.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		internal static PgSqlPolygon ObjectToPgSqlPolygon(object value, Type type)
		{
			if (value is PgSqlPolygon)
				return (PgSqlPolygon)value;
			else if (value is string)
				return PgSqlPolygon.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		internal static PgSqlMacAddress ObjectToPgSqlMacAddr(object value, Type type)
		{
			if (value is PgSqlMacAddress)
				return (PgSqlMacAddress)value;
			else if (value is string)
				return PgSqlMacAddress.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		internal static PgSqlInet ObjectToPgSqlInet(object value, Type type)
		{
			if (value is PgSqlInet)
				return (PgSqlInet)value;
			else if (value is string)
				return PgSqlInet.Parse((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// A string goes to the range type's Parse6 method; any value that is neither a string nor
		/// a PgSqlInt32Range throws ArgumentException.
		/// </summary>
		internal static PgSqlInt32Range ObjectToPgSqlIntRange(object value, Type type)
		{
			if (value is PgSqlInt32Range)
				return (PgSqlInt32Range)value;
			else if (value is string)
				return PgSqlInt32Range.Parse6((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		
		private static PgSqlInt64Range ObjectToPgSqlBigIntRange(object value, Type type)
		{
			if (value is PgSqlInt64Range)
				return (PgSqlInt64Range)value;
			else if (value is string)
				return PgSqlInt64Range.Parse5((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		
		private static PgSqlNumericRange ObjectToPgSqlNumericRange(object value, Type type)
		{
			if (value is PgSqlNumericRange)
				return (PgSqlNumericRange)value;
			else if (value is string)
				return PgSqlNumericRange.Parse4((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		
		private static PgSqlTimestampRange ObjectToPgSqlTimeStampRange(object value, Type type)
		{
			if (value is PgSqlTimestampRange)
				return (PgSqlTimestampRange)value;
			else if (value is string)
				return PgSqlTimestampRange.Parse7((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		
		private static PgSqlTimestampTzRange ObjectToPgSqlTimeStampTZRange(object value, Type type)
		{
			if (value is PgSqlTimestampTzRange)
				return (PgSqlTimestampTzRange)value;
			else if (value is string)
				return PgSqlTimestampTzRange.Parse3((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}
		
		private static PgSqlDateRange ObjectToPgSqlDateRange(object value, Type type)
		{
			if (value is PgSqlDateRange)
				return (PgSqlDateRange)value;
			else if (value is string)
				return PgSqlDateRange.Parse2((string)value);
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		private static object ObjectToPgSqlObject(object value, Type type)
		{
			return value;
		}

		private static TimeSpan ObjectToTimeSpan(object value, Type type, PgSqlType dbType)
		{
			if (type == typeof(TimeSpan))
				return (TimeSpan)value;
			else if (type == typeof(DateTime))
				return ((DateTime)value).TimeOfDay;
			else if (value is string)
			{
				string timeValue = (string)value;
				TimeSpan timeSpan;
				if (dbType == PgSqlType.TimeTZ)
					if (timeValue.IndexOf("+") > -1 || timeValue.IndexOf("-") > -1)
					{
						int index = timeValue.IndexOf("+");
						if (index == -1)
							index = timeValue.IndexOf("-");

						int offset = PgSqlTimeStamp.ParseOffset(timeValue.Substring(index));

						timeSpan = TimeSpan.Parse(timeValue.Remove(index, timeValue.Length - index));
						timeSpan -= new TimeSpan(0, 0, offset);
					}
					else
						timeSpan = TimeSpan.Parse(timeValue);
				else
					timeSpan = TimeSpan.Parse(timeValue);
				return timeSpan;
			}
			else if (value is PgSqlInterval)
				return PgSqlInterval.ToTimeSpan((PgSqlInterval)value);
			else if (value is PgSqlTime)
				return PgSqlTime.ToTimeSpan((PgSqlTime)value);
			else if (value is PgSqlTimeStamp)
				return ((PgSqlTimeStamp)value).GetTime();
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Only an existing LargeObjectStream is accepted; an OID number is not turned into a
		/// stream here.
		/// </summary>
		private static LargeObjectStream ObjectToPgSqlLargeObject(object value, Type type)
		{
			if (value is LargeObjectStream)
				return (LargeObjectStream)value;
			else
				throw new ArgumentException(ExceptionMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Coerces a loosely typed parameter value into the form expected for dbType, switching on
		/// the enum's OID value. null, DBNull and PgSqlRow pass through untouched. Text types are
		/// converted with the invariant culture. Unlisted types are returned unchanged.
		/// </summary>
		internal static object ObjectToPgSqlValue(object value, PgSqlType dbType)
		{
			if (value == null || value == DBNull.Value || value is PgSqlRow)
				return value;

			Type type = value.GetType();

			switch (dbType)
			{
				case PgSqlType.VarChar:
				case PgSqlType.Char:
				case PgSqlType.Text:
				case PgSqlType.Xml:
				case PgSqlType.Json:
				case PgSqlType.JsonB:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				default:
					// For every non-text type an empty string becomes null, so '' given for an
					// integer parameter is sent as NULL instead of failing to parse.
					if (value is string && (string)value == "")
						return null;
					break;
			}

			switch ((int)dbType)
			{
				case 1560: // type bit
				case 1562: // type varbit
					return value;
				case 2950: // type uuid
					if (value is string)
						return new System.Guid((string)value);
					else
						return (System.Guid)value;
				case 21: // type int2
					return Convert.ToInt16(value);
				case 23: // type int4 
					// int4 and oid also accept a LargeObjectStream, which is returned as the
					// stream itself rather than as its number.
					if (value is LargeObjectStream)
						return ObjectToPgSqlLargeObject(value, type);
					return Convert.ToInt32(value);
				case 20: // type int8 
					return Convert.ToInt64(value);
				case 188:
				case 700: // type float4
					if (value is string)
						return Convert.ToSingle((string)value, CultureInfo.InvariantCulture);
					else
						return Convert.ToSingle(value, CultureInfo.InvariantCulture);
				case 701: // type float8
					if (value is string)
						return Convert.ToDouble((string)value, CultureInfo.InvariantCulture);
					else
						return Convert.ToDouble(value, CultureInfo.InvariantCulture);
				case 1700: // type numeric
					if (value is string)
						return Convert.ToDecimal((string)value, CultureInfo.InvariantCulture);
					else
						return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				case 26: // type oid
					if (value is LargeObjectStream)
						return ObjectToPgSqlLargeObject(value, type);
					return Convert.ToInt32(value);
				case 790: // type money
					// A leading dollar sign is stripped after trimming, so " $12.50 " becomes
					// 12.50; any other text goes to Convert.ToDecimal as is.
					if (value is string && ((string)value).Trim().StartsWith("$"))
						return Convert.ToDecimal(((string)value).Trim().Substring(1), CultureInfo.InvariantCulture);
					else
						return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				case 16: // type bool
					// A BitArray contributes only bit 0. Strings go through BoolConvert's word
					// list rather than Convert.ToBoolean, so "t", "yes" and "1" are accepted.
					if (value.GetType() == typeof(BitArray))
						return ((BitArray)value)[0];
					if (value.GetType() == typeof(string))
						return BoolConvert((string)value);
					return Convert.ToBoolean(value);
				case 1082:
				case 1114:
				case 1184:
					return ObjectToPgSqlTimeStamp(value, type, dbType);
				case 1083:
				case 1266:
					return ObjectToPgSqlTime(value, type, dbType);
				case 1186:
					return ObjectToPgSqlInterval(value, type);
				case 17:
					// bytea conversion uses Encoding.Default for text input.
					return ObjectToByteArray(value, type, Encoding.Default);
				case 603: // type box
					return ObjectToPgSqlBox(value, type);
				case 718: // type circle
					return ObjectToPgSqlCircle(value, type);
				case 628: // type line
					return ObjectToPgSqlLine(value, type);
				case 601: // type lseg
					return ObjectToPgSqlLSeg(value, type);
				case 602: // type path
					return ObjectToPgSqlPath(value, type);
				case 600: // type point
					return ObjectToPgSqlPoint(value, type);
				case 604: // type polygon
					return ObjectToPgSqlPolygon(value, type);
				case 774:
				case 829:
					return ObjectToPgSqlMacAddr(value, type);
				case 650:
				case 869:
					return ObjectToPgSqlInet(value, type);
				case 3: // type largeobject
					return ObjectToPgSqlLargeObject(value, type);
				case 3904: // type int4range
					return ObjectToPgSqlIntRange(value, type);
				case 3926: // type int8range
					return ObjectToPgSqlBigIntRange(value, type);
				case 3906: // type numrange
					return ObjectToPgSqlNumericRange(value, type);
				case 3908: // type tsrange
					return ObjectToPgSqlTimeStampRange(value, type);
				case 3910: // type tstzrange
					return ObjectToPgSqlTimeStampTZRange(value, type);
				case 3912: // type daterange
					return ObjectToPgSqlDateRange(value, type);
				default:
					return value;
			}
		}

		internal static bool BoolConvert(Encoding encoding, byte[] bytes)
		{
			return BoolConvert(encoding.GetString(bytes, 0, bytes.Length));
		}

		/// <summary>
		/// Accepts only the spellings listed, compared case-sensitively; "T", "Yes" and null all
		/// throw PgSqlException.
		/// </summary>
		internal static bool BoolConvert(string boolValue)
		{
			switch (boolValue)
			{
				case "t":
				case "true":
				case "TRUE":
				case "True":
				case "y":
				case "yes":
				case "1":
					return true;
				case "f":
				case "false":
				case "FALSE":
				case "False":
				case "n":
				case "no":
				case "0":
					return false;
			}
			throw new PgSqlException(ExceptionMessages.GetString("Can_Not_Convert_To_Bool"));
		}

		internal static DateTime PgSqlTimeStampConvert(byte[] bytes, int offset, int length, PgSqlType dbType, System.Text.Encoding encoding)
		{
			return PgSqlTimeStampConvert(encoding.GetString(bytes, offset, length), dbType).GetDateTime();
		}

		/// <summary>
		/// Parses server text with fixed format strings chosen from dbType and from the text
		/// itself: a dot selects the microsecond format, and BC, bc, AD or ad adds the era marker.
		/// Null, empty, or NULL in any case yields PgSqlTimeStamp.Null, and epoch, infinity and
		/// -infinity map to their constants. Types other than Date, the timestamp kinds, abstime,
		/// Time and TimeTZ throw PgSqlException.
		/// </summary>
		internal static PgSqlTimeStamp PgSqlTimeStampConvert(string dateTimeValue, PgSqlType dbType)
		{
			if (dateTimeValue == null || dateTimeValue == string.Empty || dateTimeValue.ToUpper() == "NULL")
				return PgSqlTimeStamp.Null;

			if (dateTimeValue == "epoch")
				return PgSqlTimeStamp.Epoch;

			if (dateTimeValue == "infinity")
				return PgSqlTimeStamp.PositiveInfinity;

			if (dateTimeValue == "-infinity")
				return PgSqlTimeStamp.NegativeInfinity;

			string format = "";
			switch (dbType)
			{
				case PgSqlType.Date:
					PgSqlTimeStamp ts;
					// Only the presence of an era marker switches to the era-aware pattern; the
					// timestamp cases below repeat the same test.
					if (dateTimeValue.IndexOf("BC") > -1 || dateTimeValue.IndexOf("bc") > -1 || dateTimeValue.IndexOf("AD") > -1 || dateTimeValue.IndexOf("ad") > -1)
						ts = PgSqlTimeStamp.ParseExact(dateTimeValue, "YYYY-MM-DD BC");
					else
						ts = PgSqlTimeStamp.ParseExact(dateTimeValue, "YYYY-MM-DD");

					ts.SetAsDate(true);

					return ts;
				case PgSqlType.TimeStamp:
					if (dateTimeValue.IndexOf(".") > -1)
						format = "YYYY-MM-DD HH24:MI:SS.US";
					else
						format = "YYYY-MM-DD HH24:MI:SS";
					if (dateTimeValue.IndexOf("BC") > -1 || dateTimeValue.IndexOf("bc") > -1 || dateTimeValue.IndexOf("AD") > -1 || dateTimeValue.IndexOf("ad") > -1)
						format += " BC";

					return PgSqlTimeStamp.ParseExact(dateTimeValue, format);
				case (PgSqlType)702: // abstime
				case PgSqlType.TimeStampTZ:
					if (dateTimeValue.IndexOf(".") > -1)
						format = "YYYY-MM-DD HH24:MI:SS.USTZ";
					else
						format = "YYYY-MM-DD HH24:MI:SSTZ";
					if (dateTimeValue.IndexOf("BC") > -1 || dateTimeValue.IndexOf("bc") > -1 || dateTimeValue.IndexOf("AD") > -1 || dateTimeValue.IndexOf("ad") > -1)
						format += " BC";
					return PgSqlTimeStamp.ParseExact(dateTimeValue, format);
				case PgSqlType.Time:
					if (dateTimeValue.IndexOf(".") > -1)
						format = "HH24:MI:SS.US";
					else
						format = "HH24:MI:SS";
					return PgSqlTimeStamp.ParseExact(dateTimeValue, format);
				case PgSqlType.TimeTZ:
					if (dateTimeValue.IndexOf(".") > -1)
						format = "HH24:MI:SS.USTZ";
					else
						format = "HH24:MI:SSTZ";
					return PgSqlTimeStamp.ParseExact(dateTimeValue, format);
				default:
					throw new PgSqlException(string.Format(ExceptionMessages.GetString("CannotConvert"), dbType.ToString(), typeof(DateTime).ToString()));
			}
		}

		/// <summary>
		/// Parses server text into PgSqlTime. Interval text is parsed as an interval first.
		/// Timestamp kinds go through PgSqlTimeStampConvert and keep only the time of day. Null,
		/// empty or NULL text yields PgSqlTime.Null, and types not listed throw PgSqlException.
		/// </summary>
		internal static PgSqlTime PgSqlTimeConvert(string dateTimeValue, PgSqlType dbType)
		{
			if (dateTimeValue == null || dateTimeValue == string.Empty || dateTimeValue.ToUpper() == "NULL")
				return PgSqlTime.Null;

			string format = "";
			switch (dbType)
			{
				case PgSqlType.Interval:
					return PgSqlTime.FromInterval(PgSqlInterval.Parse(dateTimeValue));
				case (PgSqlType)702: // abstime
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					return PgSqlTime.FromTimeSpan(PgSqlTimeStampConvert(dateTimeValue, dbType).GetTime());
				case PgSqlType.Time:
					if (dateTimeValue.IndexOf(".") > -1)
						format = "HH24:MI:SS.US";
					else
						format = "HH24:MI:SS";
					return PgSqlTime.ParseExact(dateTimeValue, format);
				case PgSqlType.TimeTZ:
					// A plus or minus sign anywhere in the text means a zone is present, so the TZ
					// format is used; without one, TimeTZ text parses like plain Time.
					if (dateTimeValue.IndexOf("+") > -1 || dateTimeValue.IndexOf("-") > -1)
						if (dateTimeValue.IndexOf(".") > -1)
							format = "HH24:MI:SS.USTZ";
						else
							format = "HH24:MI:SSTZ";
					else
						if (dateTimeValue.IndexOf(".") > -1)
							format = "HH24:MI:SS.US";
						else
							format = "HH24:MI:SS";
					return PgSqlTime.ParseExact(dateTimeValue, format);
				default:

					throw new PgSqlException(string.Format(ExceptionMessages.GetString("CannotConvert"), dbType.ToString(), typeof(DateTime).ToString()));
			}
		}

		/// <summary>
		/// Puts a backslash before each NUL and each backslash. Single quotes are left alone, so
		/// callers building quoted literals double them afterwards, as ParamValueToStr does.
		/// </summary>
		internal static StringBuilder EscapeString(string from)
		{
			StringBuilder to = new StringBuilder();
			int len = from.Length;
			for (int i = 0; i < len; i++)
			{
				switch (from[i])
				{
					case '\0':
						to.Append(('\\'));
						to.Append(('\0'));
						break;
					case '\\':
						to.Append(('\\'));
						to.Append(('\\'));
						break;
					default:
						to.Append(from[i]);
						break;
				}
			}
			return to;
		}

		/// <summary>
		/// Decodes escape-format bytea. Two backslashes become one backslash byte, a backslash plus
		/// three octal digits becomes that byte, and every other character is copied as its low
		/// byte; the text a\101 yields 0x61 0x41. The result buffer is sized for one byte per
		/// character and trimmed to pos at the end.
		/// </summary>
		internal static byte[] EscapedBinaryStringToBytes(byte[] bytes, int offset, int length, Encoding encoding)
		{
			if (bytes == null)
				return null;

			string escaped = encoding.GetString(bytes, offset, length);

			if (escaped == null)
				return null;

			int len = escaped.Length;
			byte[] result = new byte[len];
			int pos = 0;

			for (int i = 0; i < len; i++)
			{
				char c = escaped[i];
				// A backslash at the very end, or one followed by fewer than three characters,
				// moves i past the string and throws IndexOutOfRangeException.
				if (c == '\\')
				{
					// Escape sequence
					char nextChar = escaped[++i];
					if (nextChar == '\\')
						result[pos++] = 0x5c;

					else
					{
						// Parsing nnn (n = [0..3]), digit by digit
						int v = (nextChar - 0x30) * 64;        // 64 = 8 ^ (n-1)
						v += ((escaped[++i]) - 0x30) * 8;      // 8 = 8 ^ (n-2)
						v += (escaped[++i]) - 0x30;            // 1 = 8 ^ (n-3)
						result[pos++] = (byte)v;
					}
				}
				else
				{
					result[pos++] = (byte)c;
				}
			}

			byte[] byteResult = new byte[pos];
			Buffer.BlockCopy(result, 0, byteResult, 0, pos);
			return byteResult;
		}

		/// <summary>
		/// Streaming form that pulls escape-format text from source and writes decoded bytes into
		/// dest starting at offset; with dest null it only counts. It stops at Eof or after length
		/// output bytes and returns how many bytes were produced.
		/// </summary>
		internal static int EscapedBinaryStringToBytes(PgSqlByteSource source, byte[] dest, int offset, int length)
		{
			int destOffset = offset;
			int totalLength = 0;

			while (!source.Eof())
			{
				byte b = source.Read();
				if (b == 0x5c)
				{
					// Escape sequence
					byte b1;

					// When an escape sequence is cut off by the end of the available data, the
					// position is moved back to its backslash (one byte here, two in the octal
					// branch) so that a later call can decode it whole.
					if (source.Available() > 0)
						b1 = source.Read();
					else
					{
						source.GoTo(source.Position() - 1, source.Origin());
						break;
					}
					if (b1 == 0x5c)
					{
						if (dest != null)
							dest[destOffset++] = b1;
					}
					else
					{
						if (source.Available() > 1)
						{
							int value = ((b1 - 0x30) * 64) + ((source.Read()) - 0x30) * 8 + ((source.Read()) - 0x30);
							if (dest != null)
								dest[destOffset++] = (byte)value;
						}
						else
						{
							source.GoTo(source.Position() - 2, source.Origin());
							break;
						}
					}
				}
				else
				{
					if (dest != null)
						dest[destOffset++] = b;
				}

				// totalLength counts decoded bytes, not source bytes, so a four-character octal
				// escape counts once against length.
				totalLength++;
				if (totalLength >= length)
					break;
			}

			return totalLength;
		}

		/// <summary>
		/// Decodes hex-format bytea from source into dest, two hex digits per byte, stopping at Eof
		/// or after length bytes. A backslash consumes itself and the next character, which skips
		/// the leading prefix. If a digit pair or the prefix is cut off, the position moves back
		/// one so that a later call can resume. Unlike the escape decoder, it writes into dest
		/// unconditionally, so dest must not be null.
		/// </summary>
		internal static int HexBinaryStringToBytes(PgSqlByteSource source, byte[] dest, int offset, int length)
		{
			int totalLength = 0;
			while (!source.Eof())
			{
				byte b = source.Read();
				if (b == 0x5c)
				{
					if (source.Available() > 0)
					{
						source.Read();
						continue;
					}
					else
					{
						source.GoTo(source.Position() - 1, source.Origin());
						break;
					}
				}
				else
				{
					if (source.Available() > 0)
					{
						// Anything that is not 0-9 or A-F is treated as a lowercase digit by
						// subtracting the code of 'a'.
						if (b >= 0x30 && b <= 0x39)  //0-9
							b = (byte)(b - 0x30);
						else if (b >= 0x41 && b <= 0x46) // A-F
							b = (byte)(((int)b - 0x41) + 10);
						else
							b = (byte)(((int)b - 0x61) + 10);

						// Parsing digit by digit
						byte b1 = source.Read();

						if (b1 >= 0x30 && b1 <= 0x39)  //0-9
							b1 = (byte)(b1 - 0x30);
						else if (b1 >= 0x41 && b1 <= 0x46) // A-F
							b1 = (byte)(((int)b1 - 0x41) + 10);
						else
							b1 = (byte)(((int)b1 - 0x61) + 10);

						// Example: the pair 4 and f gives 4 * 16 + 15 = 0x4F.
						int value = b * 16 + b1;
						dest[offset++] = (byte)value;
					}
					else
					{
						source.GoTo(source.Position() - 1, source.Origin());
						break;
					}
				}
				totalLength++;
				if (totalLength >= length)
					break;
			}
			return totalLength;
		}

		/// <summary>
		/// Whole-buffer hex decoder. It returns null for a null or empty buffer or zero length;
		/// otherwise it decodes the text, reads two characters per byte, and ignores an odd
		/// trailing character.
		/// </summary>
		internal static byte[] HexBinaryStringToBytes(byte[] bytes, int offset, int length, Encoding encoding)
		{
			if (bytes == null || bytes.Length == 0 || length == 0)
				return null;

			string stringBytes = encoding.GetString(bytes, offset, length);

			if (stringBytes == null)
				return null;

			// Removes all leading backslashes and then all leading x characters, so \x0a1b becomes
			// 0a1b and decodes to 0x0A 0x1B.
			stringBytes = stringBytes.TrimStart('\\').TrimStart('x');
			int len = stringBytes.Length / 2;
			byte[] result = new byte[len];

			for (int i = 0; i < len; i++)
				result[i] = HexToByte(stringBytes.Substring(i * 2, 2));

			return result;
		}

		/// <summary>
		/// Same pairwise decoding without prefix handling. An odd trailing character is ignored,
		/// and a non-hex pair makes byte.Parse throw FormatException.
		/// </summary>
		internal static byte[] HexStringToByteArray(String stringValue)
		{
			int len = stringValue.Length / 2;
			byte[] result = new byte[len];

			for (int i = 0; i < len; i++)
				result[i] = HexToByte(stringValue.Substring(i * 2, 2));

			return result;
		}

		/// <summary>
		/// HexNumber accepts either letter case; input of length other than one or two is rejected
		/// before parsing.
		/// </summary>
		static byte HexToByte(string hex)
		{
			if (hex.Length > 2 || hex.Length <= 0)
				throw new ArgumentException("hex must be 1 or 2 characters in length");

			return byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
		}

		/// <summary>
		/// Returns the SQL type name for a PgSqlType using its OID value. An unlisted value becomes
		/// "composite" when a composite type with that id is cached, and "varchar" otherwise.
		/// </summary>
		internal static string PgSqlTypeToString(PgSqlType dbType)
		{
			string type = string.Empty;
			switch ((int)dbType)
			{
				case 20: //bigint
					type = "bigint";
					break;
				case 1560: //		bit
					type = "bit";
					break;
				case 16: //		boolean
					type = "boolean";
					break;
				case 603: //		box
					type = "box";
					break;
				case 17: //		bytea
					type = "bytea";
					break;
				case 1042: //	char
					type = "char";
					break;
				case 650: //		cidr
					type = "cidr";
					break;
				case 718: //		circle
					type = "circle";
					break;
				case 1082: //		date
					type = "date";
					break;
				case 701: //		double precision
					type = "double precision";
					break;
				case 869: //		inet
					type = "inet";
					break;
				case 23: //		integer
					type = "integer";
					break;
				case 1186: //	interval
					type = "interval";
					break;
				case 628: //		line
					type = "line";
					break;
				case 601: //		lseg
					type = "lseg";
					break;
				case 829: //		macaddr
					type = "macaddr";
					break;
				case 774: //		macaddr8
					type = "macaddr8";
					break;
				case 790: //		money
					type = "money";
					break;
				case 1700: //		numeric
					type = "numeric";
					break;
				case 602: //		path
					type = "path";
					break;
				case 600: //		point
					type = "point";
					break;
				case 604: //		polygon
					type = "polygon";
					break;
				case 3904: //		int4range
					type = "int4range";
					break;
				case 3926: //		int8range
					type = "int8range";
					break;
				case 3906: //		numrange
					type = "numrange";
					break;
				case 3908: //		tsrange
					type = "tsrange";
					break;
				case 3910: //		tstzrange
					type = "tstzrange";
					break;
				case 3912: //		daterange
					type = "daterange";
					break;
				case 700: //		real
					type = "real";
					break;
				case 21: //		smallint
					type = "smallint";
					break;
				case 25: //		text
					type = "text";
					break;
				case 142: //		xml
					type = "xml";
					break;
				case 114: //		json
					type = "json";
					break;
				case 3802: //		jsonb
					type = "jsonb";
					break;
				case 1083: //	time
					type = "time";
					break;
				case 1114: //	timestamp
					type = "timestamp";
					break;
				case 1184: //	timestamp with time zone
					type = "timestamp with time zone";
					break;
				case 1266: //	time with time zone
					type = "time with time zone";
					break;
				case 1562: //	bit varying
					type = "bit varying";
					break;
				case 2950: //	uuid
					type = "uuid";
					break;
				case 1043: //	varchar
					type = "varchar";
					break;
				default:
					if (PgSqlCompositeType.GetCachedById((int)dbType) != null)
						type = "composite";
					else
						type = "varchar";
					break;
			}
			return type;
		}

		internal static string BytesToBinaryString(byte[] bytesValue)
		{
			return BytesToBinaryString(bytesValue, null);
		}

		/// <summary>
		/// Encodes bytes for an escape-format bytea literal. Bytes below 32 or above 126 become two
		/// backslashes and three octal digits, a backslash becomes four backslashes, a single quote
		/// becomes two backslashes and 047, and other bytes are copied as characters. Inside an E''
		/// literal, as ParamValueToStr builds, each doubled backslash reads as one. When writer is
		/// given, the output goes there and the returned string is empty.
		/// </summary>
		internal static string BytesToBinaryString(byte[] bytesValue, TextWriter writer)
		{
			if (bytesValue == null)
				return null;

			StringBuilder resultBuilder = new StringBuilder();

			for (int i = 0; i < bytesValue.Length; i++)
			{
				int byteToConvert = (int)bytesValue[i];
				if (byteToConvert < 32 || byteToConvert > 126)
				{
					if (writer == null)
					{
						resultBuilder.Append(@"\\");
						// The top octal digit takes only two bits because 2 + 3 + 3 covers eight
						// bits; byte 10 becomes 012.
						resultBuilder.Append((char)(((byteToConvert >> 6) & 3) + 0x30));
						resultBuilder.Append((char)(((byteToConvert >> 3) & 7) + 0x30));
						resultBuilder.Append((char)(((byteToConvert >> 0) & 7) + 0x30));
					}
					else
					{
						writer.Write(@"\\");
						writer.Write((char)(((byteToConvert >> 6) & 3) + 0x30));
						writer.Write((char)(((byteToConvert >> 3) & 7) + 0x30));
						writer.Write((char)(((byteToConvert >> 0) & 7) + 0x30));
					}
				}
				else if (bytesValue[i] == 0x5c)
				{
					if (writer == null)
						resultBuilder.Append(@"\\\\");
					else
						writer.Write(@"\\\\");
				}
				else if (bytesValue[i] == 0x27)
				{
					if (writer == null)
						resultBuilder.Append(@"\\047");
					else
						writer.Write(@"\\047");
				}
				else
				{
					if (writer == null)
						resultBuilder.Append((char)bytesValue[i]);
					else
						writer.Write((char)bytesValue[i]);
				}
			}
			return resultBuilder.ToString();
		}

		/// <summary>
		/// Reads a text bit string into a BitArray in reverse, so the last character becomes bit 0;
		/// "100" sets only bit 2. Any byte other than the character 1 counts as zero.
		/// </summary>
		internal static BitArray BinaryStringToBitArray(byte[] bytes)
		{
			BitArray ba = new BitArray(bytes.Length);
			int len = bytes.Length - 1;

			for (int i = 0; i <= len; i++)
				if (bytes[i] == 0x31) //'1'
					ba.Set(len - i, true);
			return ba;
		}

		// Converts PgSql bit to byte arrays that can be sent to Postgres
		internal static byte[] BitStringToBytes(string str)
		{
			// Produces the binary bit/varbit layout: a 4-byte bit count, then the bits packed most
			// significant first and padded with zeros to a whole byte. Example: "101" gives 3 in
			// the count, 4 + 1 = 5 bytes in all, and data byte 0xA0. An empty string gives the
			// count alone. Characters other than 0 and 1 throw PgSqlException with their position.
			int len = str.Length;
			double size = (double)len / 8;
			int byteLen = (int)size;
			size = size - byteLen;
			byteLen += size > 0 ? 5 : 4;

			byte[] result = new byte[byteLen];

			// SetInt stores the low byte first, so the value passed through HostToNetworkOrder
			// lands big-endian in bytes 0 to 3 on a little-endian machine.
			SetInt(result, IPAddress.HostToNetworkOrder(len));

			int last = len - 1;
			int j = 4;
			byte m = 0;

			for (int i = 0; i <= last; i++)
			{
				// m is the bit position inside result[j]; after eight bits, the next byte begins.
				if (m > 7)
				{
					m = 0;
					j++;
				}
				if (str[i] == '1')
					result[j] += (byte)(1 << (7 - m));
				else if (str[i] != '0')
					throw new PgSqlException(string.Format("Wrong BIT value at position {0}", i));
				m++;
			}
			return result;
		}

		// Converts Decimal to byte arrays that can be sent to Postgres.
		private static byte[] DecimalToBytes(Decimal dval)
		{
			// Encodes the binary numeric layout: an 8-byte header of digit-group count, weight,
			// sign and display scale, then base-10000 groups as 2-byte big-endian values. Zero is
			// sent as the header alone, all zeros. Example 12.5: groups 12 and 5000, weight 0,
			// scale 1. Trailing all-zero groups are dropped.
			if (dval == 0)
				return new byte[8];
			ArrayList dataList = new ArrayList();

			byte[] buffer = null;
			ushort fr = 0;
			int digits = 0;
			bool sign = false;

			if (dval < 0)
			{
				dval = Decimal.Negate(dval);
				sign = true;
			}

			Decimal integerPart = Decimal.Truncate(dval);
			Decimal fractionalPart = Decimal.Subtract(dval, integerPart);

			// zeroIndex becomes the weight field: 65535 for a pure fraction, which the 16-bit
			// field carries as -1 (first group just after the point), otherwise the index of the
			// top integer group, set after both loops.
			ushort zeroIndex = 0;

			//fill integer part
			if (integerPart == 0)
				zeroIndex = 65535;

			// Dividing by 10000 and truncating peels off the lowest base-10000 group on each pass.
			// Groups are collected from low to high and reversed afterwards, and fr is left
			// holding the most significant group.
			while (Math.Abs(integerPart) >= 1)
			{
				Decimal m = Decimal.Divide(integerPart, 10000);
				integerPart = Decimal.Truncate(m);

				fr = Decimal.ToUInt16(Decimal.Multiply(Decimal.Subtract(m, integerPart), 10000));
				buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)fr));
				dataList.Add(buffer);

				digits++;
			}

			ushort digits1 = 0;
			ushort digits2 = 0;
			if (digits != 0)
			{
				// digits1 counts the decimal digits of the integer part: 4 for each lower group
				// plus the width of the top group. Example 12345: groups 1 and 2345 give 4 + 1 =
				// 5, and weight (5 - 1) / 4 = 1.
				digits1 = (ushort)((digits - 1) * 4);

				if (fr >= 10000)
					digits1 += 5;
				else if (fr >= 1000)
					digits1 += 4;
				else if (fr >= 100)
					digits1 += 3;
				else if (fr >= 10)
					digits1 += 2;
				else if (zeroIndex == 0)
					digits1 += 1;
			}
			dataList.Reverse();

			ushort oldDigits1 = digits1;

			//fill fractional part
			ushort i = 0;
			// Multiplying by 10000 and truncating takes the next four decimal places as one group;
			// for 12.5 the fraction gives the single group 5000.
			while (Math.Abs(fractionalPart) > 0)
			{
				Decimal m = fractionalPart;
				i = 0;
				// i counts the decimal places still present, capped at 4, and becomes this group's
				// share of the display scale. For 0.12345, the first pass yields 4 (group 1234),
				// the second yields 1 (group 5000), so the scale is 5.
				while (i < 4 && Decimal.Truncate(m) != m)
				{
					m = Decimal.Multiply(m, 10);
					i++;
				}

				m = Decimal.Multiply(fractionalPart, 10000);
				integerPart = Decimal.Truncate(m);
				fractionalPart = Decimal.Subtract(m, integerPart);

				fr = Decimal.ToUInt16(integerPart);

				buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)fr));
				dataList.Add(buffer);

				digits1 += i;
			}

			digits2 = (ushort)(digits1 - oldDigits1);

			if (zeroIndex == 0)
				zeroIndex = (ushort)((oldDigits1 - 1) / 4);

			//remove trailing zeroes
			digits = (int)dataList.Count - 1;
			// Only the last two bytes of each 4-byte big-endian buffer carry the group, so a group
			// is zero when bytes 2 and 3 are both zero.
			while (digits > -1)
			{
				buffer = (byte[])dataList[digits];
				if (buffer[2] != 0 || buffer[3] != 0)
					break;
				dataList.RemoveAt(digits);
				digits--;
			}

			ushort count = (ushort)dataList.Count;
			byte[] bytes = new byte[count * 2 + 8];

			// Each header field is a 16-bit big-endian value taken from the low half of a
			// network-order int, which is why the copy starts at offset 2.
			buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)count)); //ndigits
			Buffer.BlockCopy(buffer, 2, bytes, 0, 2);

			buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)zeroIndex)); //weight
			Buffer.BlockCopy(buffer, 2, bytes, 2, 2);

			// Setting only the high byte to 0x40 writes the 16-bit sign 0x4000, because the low
			// byte is already zero.
			if (sign)
				bytes[4] = 0x40; //0x4000 == NEG

			buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)digits2)); //digits
			Buffer.BlockCopy(buffer, 2, bytes, 6, 2);

			for (digits = 0; digits < dataList.Count; digits++)
				Buffer.BlockCopy((byte[])dataList[digits], 2, bytes, digits * 2 + 8, 2);

			return bytes;
		}

		/// <summary>
		/// Writes len into bytes 0 to 3, low byte first. Callers pass a value already passed
		/// through HostToNetworkOrder, so the final order is big-endian.
		/// </summary>
		private static void SetInt(byte[] bytes, int len)
		{
			for (int i = 0; i < 4; i++)
			{
				bytes[i] = (byte)len;
				len = len >> 8;
			}
		}

		/// <summary>
		/// Encodes a parameter in PostgreSQL binary format. It returns null for null, DBNull or a
		/// null INullable, so the caller can send NULL. Multi-byte numbers come out big-endian, via
		/// HostToNetworkOrder or by reversing BitConverter output. version, a normalized string
		/// such as "08.03", selects the older money, interval and line layouts; integerDateTime
		/// picks 8-byte integer microseconds over float8 seconds for times, timestamps and
		/// intervals. Arrays and ranges call this method again for each element or bound.
		/// </summary>
		internal static byte[] ParamValueToBytes(string version, System.Text.Encoding encoding, PgSqlType pgSqlType, object val, int typeOid, bool integerDateTime)
		{
			if (val == null || val == DBNull.Value || val is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)val).IsNull)
				return null;

			switch (pgSqlType)
			{
				case PgSqlType.Char:
				case PgSqlType.VarChar:
				case PgSqlType.Text:
				case PgSqlType.Xml:
				case PgSqlType.Json:
				case PgSqlType.JsonB:
					{
						string valStr = null;
						// A BitArray sent as text is rendered most significant bit first by
						// BitArrayToString with reverse set.
						if (val.GetType() == typeof(string))
							valStr = (string)val;
						else if (val.GetType() == typeof(BitArray))
							valStr = BitArrayToString((BitArray)val, true);
						else if (val.GetType() == typeof(PgSqlString))
						{
							PgSqlString pgVal = (PgSqlString)val;
							if (pgVal.IsNull)
								valStr = null;
							else
								valStr = pgVal.AsString;
						}
						else
							valStr = Convert.ToString(val, CultureInfo.InvariantCulture);

						if (valStr == null)
							return null;
						else
							return encoding.GetBytes(valStr);
					}
				case PgSqlType.ByteA:
					return ObjectToByteArray(val, val.GetType(), encoding);
				case PgSqlType.Boolean:
					{
						bool bval = false;
						if (val.GetType() == typeof(BitArray))
							bval = ((BitArray)val)[0];
						else
							bval = Convert.ToBoolean(val);

						// A boolean is a single byte: 1 for true, 0 for false.
						if (bval == true)
							return new byte[] { 1 };
						else
							return new byte[1];
					}
				case PgSqlType.BigInt:
					// The integer types use HostToNetworkOrder, which reorders bytes only on a
					// little-endian host.
					return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Convert.ToInt64(val)));
				case PgSqlType.Int:
				case (PgSqlType)26: // oid
					// int and oid also accept a LargeObjectStream and send its Oid.
					if (val is LargeObjectStream)
						return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(((LargeObjectStream)val).Oid));
					return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Convert.ToInt32(val)));
				case PgSqlType.SmallInt:
					return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)Convert.ToInt32(val)));
				case PgSqlType.Real:
					{
						byte[] floatBytes = BitConverter.GetBytes(Convert.ToSingle(val));
						return GetReversedBytes(floatBytes, 0, floatBytes.Length, false);
					}
				case PgSqlType.Double:
					{
						byte[] doubleBytes = BitConverter.GetBytes(Convert.ToDouble(val));
						GetReversedBytes(doubleBytes, 0, doubleBytes.Length, false);
						return doubleBytes;
					}
				case PgSqlType.Money:
					{
						decimal decimalVal = 0;
						if (val is string)
							if (((string)val).Trim().StartsWith("$"))
								decimalVal = Convert.ToDecimal(((string)val).Trim().Substring(1), CultureInfo.InvariantCulture);
							else
								decimalVal = Convert.ToDecimal(((string)val).Trim(), CultureInfo.InvariantCulture);
						else
							decimalVal = Convert.ToDecimal(val, CultureInfo.InvariantCulture);

						byte[] bytes = new byte[0];
						// Money is sent as a scaled integer. new decimal(1000, 0, 0, false, 1) is
						// 100.0, so 12.34 becomes 1234, with the fraction truncated. From 08.03 on
						// it is 8 bytes, before that 4.
						if (String.Compare(version, "08.03") >= 0)
							bytes = BitConverter.GetBytes((long)(decimalVal * new decimal(1000, 0, 0, false, 1)));
						else
							bytes = BitConverter.GetBytes((int)(decimalVal * new decimal(1000, 0, 0, false, 1)));
						GetReversedBytes(bytes, 0, bytes.Length, false);
						return bytes;
					}
				case PgSqlType.Numeric:
					return DecimalToBytes(Convert.ToDecimal(val));
				case PgSqlType.TimeTZ:
				case PgSqlType.Time:
					{
						// The value is first normalized through ObjectToPgSqlTime, then sent as 8
						// bytes: microseconds when integerDateTime is set, float seconds
						// otherwise.
						PgSqlTime val1 = ObjectToPgSqlTime(val, val.GetType(), pgSqlType);

						double seconds = 0;
						long ticks = 0;
						TimeSpan span = val1.ToClampedTimeSpan();
						seconds = span.TotalSeconds;
						ticks = val1.TotalMicroseconds();

						byte[] bits;
						if (integerDateTime)
							bits = BitConverter.GetBytes(ticks);
						else
							bits = BitConverter.GetBytes(seconds);
						GetReversedBytes(bits, 0, bits.Length, false);

						// TimeTZ adds a 4-byte zone field holding the offset in seconds with the
						// sign flipped, so an offset of +02:00 is sent as -7200. A value without
						// its own zone takes the server zone's offset for the current moment.
						if (pgSqlType == PgSqlType.TimeTZ)
						{
							byte[] newBits = new byte[12];
							Buffer.BlockCopy(bits, 0, newBits, 0, 8);
							bits = newBits;

							int count;
							if (!val1.HasTimeZone())
							{
								span = ServerTimeZone.GetOffsetFor(DateTime.Now);
								count = -Convert.ToInt32(span.TotalSeconds);
							}
							else
							{
								span = val1.GetTimeZoneOffset();
								count = -Convert.ToInt32(span.TotalSeconds);
							}
							byte[] b2 = BitConverter.GetBytes(count);

							GetReversedBytes(b2, 0, b2.Length, false);
							Buffer.BlockCopy(b2, 0, bits, 8, 4);
						}
						return bits;
					}
				case PgSqlType.Date:
					{
						PgSqlTimeStamp stampVal = ObjectToPgSqlTimeStamp(val, val.GetType(), pgSqlType);
						// Infinite dates are sent as Int32.MinValue or Int32.MaxValue. Other dates
						// are the day count since the PgSqlTimeStamp(2000, 1, 1) built below, and
						// a Null stamp sends NULL.
						if (PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.NegativeInfinity) || PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.PositiveInfinity))
						{
							byte[] infinite = BitConverter.GetBytes(PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.NegativeInfinity) ? Int32.MinValue : Int32.MaxValue);
							GetReversedBytes(infinite, 0, infinite.Length, false);
							return infinite;
						}
						if (PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.Null))
							return null;
						PgSqlTimeStamp dt3 = new PgSqlTimeStamp(2000, 1, 1);
						return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(stampVal.GetTotalDays() - dt3.GetTotalDays()));
					}
				case PgSqlType.Interval:
					{
						byte[] bytes = null;
						int days = 0;
						int months = 0;
						double micro = 0.0;

						Type type = val.GetType();

						// From 08.01 on, an interval takes 16 bytes (time, days, months). Older
						// servers get 12 bytes, with days folded into the time field below.
						if (String.Compare(version, "08.01") >= 0)
							bytes = new byte[16];
						else
							bytes = new byte[12];

						if (type == typeof(TimeSpan))
						{
							TimeSpan tSpan = (TimeSpan)val;
							// A TimeSpan puts its whole days in the day field and the remainder,
							// in seconds, in the time field; months stay 0.
							days = (int)tSpan.TotalDays;
							TimeSpan span = tSpan - new TimeSpan(days, 0, 0, 0);
							micro = span.TotalSeconds;
						}
						else if (type == typeof(PgSqlTime))
						{
							PgSqlInterval pval = PgSqlTime.ToInterval((PgSqlTime)val);
							months = pval.GetTotalMonths();
							days = pval.GetTotalDays();
							micro = pval.GetTotalSeconds();
						}
						else if (type == typeof(PgSqlInterval))
						{
							PgSqlInterval intervalVal = (PgSqlInterval)val;
							months = intervalVal.GetTotalMonths();
							days = intervalVal.GetTotalDays();
							micro = intervalVal.GetTotalSeconds();
						}
						else if (type == typeof(string))
						{
							PgSqlInterval intVal = PgSqlInterval.Parse((string)val);
							months = intVal.GetTotalMonths();
							days = intVal.GetTotalDays();
							micro = intVal.GetTotalSeconds();
						}
						else
							throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));

						// Fields are written months, then days, then time, each little-endian. The
						// final whole-buffer reversal turns this into big-endian time, days,
						// months, the order the wire format uses.
						int tmp = 0;
						Buffer.BlockCopy(BitConverter.GetBytes(months), 0, bytes, tmp, 4);
						tmp += 4;
						if (String.Compare(version, "08.01") >= 0)
						{
							Buffer.BlockCopy(BitConverter.GetBytes(days), 0, bytes, tmp, 4);
							tmp += 4;
						}
						else
							micro += days * 3600 * 24;

						// micro holds seconds; multiplying by 1000000 gives microseconds for the
						// integer format.
						long tics = (long)(micro * 1000000);
						if (integerDateTime)
							Buffer.BlockCopy(BitConverter.GetBytes(tics), 0, bytes, tmp, 8);
						else
							Buffer.BlockCopy(BitConverter.GetBytes(micro), 0, bytes, tmp, 8);

						GetReversedBytes(bytes, 0, bytes.Length, false);

						return bytes;
					}
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					{
						// Infinities become long.MinValue or long.MaxValue, or the double
						// infinities. Other stamps are the distance from PgSqlTimeStamp(2000, 1,
						// 1), in microseconds or in seconds, and a Null stamp sends NULL.
						PgSqlTimeStamp stampVal = ObjectToPgSqlTimeStamp(val, val.GetType(), pgSqlType);

						long microsecs = 0L;
						double secs = 0.0;
						if (PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.PositiveInfinity))
						{
							secs = double.PositiveInfinity;
							microsecs = long.MaxValue;
						}
						else if (PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.NegativeInfinity))
						{
							secs = double.NegativeInfinity;
							microsecs = long.MinValue;
						}
						else
						{
							if (PgSqlTimeStamp.AreEqual(stampVal, PgSqlTimeStamp.Null))
								return null;
							PgSqlTimeStamp dt3 = new PgSqlTimeStamp(2000, 1, 1);

							if (integerDateTime)
								microsecs = Convert.ToInt64((Math.Abs(stampVal.GetTotalDays()) - Math.Abs(dt3.GetTotalDays())) * 86400d) * 1000000 + stampVal.GetFraction();
							else
							{
								secs = (Math.Abs(stampVal.GetTotalDays()) - Math.Abs(dt3.GetTotalDays())) * 86400d * 1000000 + (stampVal.GetFraction() - dt3.GetFraction());
								secs = secs / 1000000;
							}

							// For TimeStampTZ, the server zone's offset at that stamp is
							// subtracted from the computed distance.
							if (pgSqlType == PgSqlType.TimeStampTZ)
							{
								DateTime dt = stampVal.GetDateTime();
								DateTime d;
								if (dt != DateTime.MinValue)
									if (dt != DateTime.MaxValue)
										d = dt;
									else
									{
										DateTime dateTime = DateTime.MaxValue;
										d = new DateTime(dateTime.Year, stampVal.GetMonth(), stampVal.GetDay(), stampVal.GetHour(), stampVal.GetMinute(), stampVal.GetSecond(), stampVal.GetMicrosecond() / 1000);
									}
								else
									d = new DateTime(2000, stampVal.GetMonth(), stampVal.GetDay(), stampVal.GetHour(), stampVal.GetMinute(),
									stampVal.GetSecond(), stampVal.GetMicrosecond() / 1000);
								TimeSpan timeOffset = ServerTimeZone.GetOffsetFor(d);

								if (integerDateTime)
									microsecs -= Convert.ToInt64(timeOffset.TotalSeconds * 1000000);
								else
									secs -= timeOffset.TotalSeconds;
							}
						}
						byte[] tArr = null;
						if (integerDateTime)
							tArr = BitConverter.GetBytes(microsecs);
						else
							tArr = BitConverter.GetBytes(secs);

						GetReversedBytes(tArr, 0, tArr.Length, false);
						return tArr;
					}
				case PgSqlType.Bit:
				case PgSqlType.VarBit:
					{
						// A BitArray, or a bool turned into a one-bit BitArray, is sent as a
						// 4-byte bit count followed by the bits, most significant first.
						// CopyBitArray packs bit 0 into the low bit of each byte, and
						// GetReversedBits then mirrors every data byte. Example: bits true, false,
						// true give count 3 and byte 0xA0.
						byte[] bitArray = null;
						BitArray ba = val as BitArray;
						if (ba == null && val.GetType() == typeof(bool))
						{
							ba = new BitArray(1);
							ba.Set(0, (bool)val);
						}
						if (ba != null)
						{
							double tot = (double)ba.Length / 8;
							int sett = (int)tot;
							if (tot - sett > 0)
								sett++;
							bitArray = new byte[sett + 4];
							CopyBitArray(ba, bitArray, 4);
							SetInt(bitArray, IPAddress.HostToNetworkOrder(ba.Length));
							return GetReversedBits(bitArray, 4, bitArray.Length - 4, false, true);
						}
						// A raw byte array is sent as is, with a count of 8 bits per byte; a
						// string of 0 and 1 characters goes through BitStringToBytes.
						bitArray = val as byte[];
						if (bitArray == null)
						{
							if (val is string)
								return BitStringToBytes((string)val);
							throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
						}
						byte[] result = new byte[bitArray.Length + 4];
						SetInt(result, IPAddress.HostToNetworkOrder(bitArray.Length * 8));
						Buffer.BlockCopy(bitArray, 0, result, 4, bitArray.Length);
						return result;
					}
				case PgSqlType.Uuid:
					{
						Guid guid;
						if (val.GetType() == typeof(string))
							guid = new Guid((string)val);
						else if (val.GetType() == typeof(Guid))
							guid = (Guid)val;
						else
							return null;

						// Guid.ToByteArray stores the first three fields little-endian. Swapping
						// bytes 0 to 3, 4 to 5 and 6 to 7 gives the big-endian order uuid expects;
						// a value that is neither string nor Guid sends NULL.
						byte[] guidBytes = guid.ToByteArray();
						byte[] res = new byte[guidBytes.Length];
						guidBytes.CopyTo(res, 0);
						res[0] = guidBytes[3];
						res[1] = guidBytes[2];
						res[2] = guidBytes[1];
						res[3] = guidBytes[0];
						res[4] = guidBytes[5];
						res[5] = guidBytes[4];
						res[6] = guidBytes[7];
						res[7] = guidBytes[6];
						return res;
					}
				// Each range accepts the range object or its text. RangeTypeValueToBytes then
				// encodes the bounds through the matching element case of this method.
				case PgSqlType.TimeStampTZRange:
					{
						PgSqlTimestampTzRange tszVal;
						if (val is string)
							tszVal = PgSqlTimestampTzRange.Parse3((string)val);
						else
							tszVal = (PgSqlTimestampTzRange)val;
						return RangeTypeValueToBytes<PgSqlTimeStamp>(tszVal, version, encoding, PgSqlType.TimeStampTZ, integerDateTime);
					}
				case PgSqlType.TimeStampRange:
					{
						PgSqlTimestampRange tsVal;
						if (val is string)
							tsVal = PgSqlTimestampRange.Parse7((string)val);
						else
							tsVal = (PgSqlTimestampRange)val;
						return RangeTypeValueToBytes<PgSqlTimeStamp>(tsVal, version, encoding, PgSqlType.TimeStamp, integerDateTime);
					}
				case PgSqlType.IntRange:
					{
						PgSqlInt32Range intVal;
						if (val is string)
							intVal = PgSqlInt32Range.Parse6((string)val);
						else
							intVal = (PgSqlInt32Range)val;
						return RangeTypeValueToBytes<int>(intVal, version, encoding, PgSqlType.Int, integerDateTime);
					}
				case PgSqlType.BigIntRange:
					{
						PgSqlInt64Range bigIntVal;
						if (val is string)
							bigIntVal = PgSqlInt64Range.Parse5((string)val);
						else
							bigIntVal = (PgSqlInt64Range)val;
						return RangeTypeValueToBytes<long>(bigIntVal, version, encoding, PgSqlType.BigInt, integerDateTime);
					}
				case PgSqlType.NumericRange:
					{
						PgSqlNumericRange numVal;
						if (val is string)
							numVal = PgSqlNumericRange.Parse4((string)val);
						else
							numVal = (PgSqlNumericRange)val;
						return RangeTypeValueToBytes<decimal>(numVal, version, encoding, PgSqlType.Numeric, integerDateTime);
					}
				case PgSqlType.DateRange:
					{
						PgSqlDateRange dtVal;
						if (val is string)
							dtVal = PgSqlDateRange.Parse2((string)val);
						else
							dtVal = (PgSqlDateRange)val;
						return RangeTypeValueToBytes<PgSqlTimeStamp>(dtVal, version, encoding, PgSqlType.Date, integerDateTime);
					}
				case PgSqlType.Point:
					{
						//[x,y] pairs of pgDouble
						PgSqlPoint point;
						if (val is string)
							point = PgSqlPoint.Parse((string)val);
						else
							point = (PgSqlPoint)val;
						double x = point.GetX();
						double y = point.GetY();
						// y is written before x, both little-endian, so that the whole-buffer
						// reversal produces big-endian x followed by y.
						byte[] bytesPoint = new byte[16];
						Buffer.BlockCopy(BitConverter.GetBytes(y), 0, bytesPoint, 0, 8);
						Buffer.BlockCopy(BitConverter.GetBytes(x), 0, bytesPoint, 8, 8);

						GetReversedBytes(bytesPoint, 0, bytesPoint.Length, false);
						return bytesPoint;
					}
				case PgSqlType.Circle:
					{
						//Byte<=[x0,y0],r>  - pgDouble,pgDouble,pgDdouble
						PgSqlCircle circle;
						if (val is string)
							circle = PgSqlCircle.Parse((string)val);
						else
							circle = (PgSqlCircle)val;
						double x0 = circle.GetCenter().GetX();
						double y = circle.GetCenter().GetY();
						double r = circle.GetRadius();
						// Written as r, y, x before the reversal, which yields big-endian x, y,
						// radius.
						byte[] bytesCircle = new byte[24];
						Buffer.BlockCopy(BitConverter.GetBytes(r), 0, bytesCircle, 0, 8);
						Buffer.BlockCopy(BitConverter.GetBytes(y), 0, bytesCircle, 8, 8);
						Buffer.BlockCopy(BitConverter.GetBytes(x0), 0, bytesCircle, 16, 8);
						GetReversedBytes(bytesCircle, 0, bytesCircle.Length, false);
						return bytesCircle;
					}
				case PgSqlType.Box:
					{
						//Byte<=[x1,y1],[x2,y2]> pairs of pgDouble
						PgSqlPoint x1;
						PgSqlPoint y1;

						if (val is string)
						{
							PgSqlBox tempBox = PgSqlBox.Parse((string)val);
							x1 = tempBox.GetFirstCorner();
							y1 = tempBox.GetSecondCorner();
						}
						else
						{
							PgSqlBox tempBox = (PgSqlBox)val;
							x1 = tempBox.GetFirstCorner();
							y1 = tempBox.GetSecondCorner();
						}
						// PointsToBytes handles both the ordering and the byte reversal, so the
						// corners come out as consecutive big-endian x, y pairs.
						byte[] bytesBox = new byte[32];
						PointsToBytes(new PgSqlPoint[] { x1, y1 }, bytesBox, 0);
						return bytesBox;
					}
				case PgSqlType.Line:
					{
						// From 09.04 on, a line is sent as its coefficients A, B, C, written C, B,
						// A before the reversal. Older versions get the two points of a segment,
						// 32 bytes.
						if (String.Compare(version, "09.04") >= 0)
						{
							//A, B and C are the coefficients in the linear equation 
							double a;
							double b;
							double c;
							if (val is string)
							{
								PgSqlLine line = PgSqlLine.Parse((string)val);
								a = line.CoefficientA;
								b = line.CoefficientB;
								c = line.CoefficientC;
							}
							else
							{
								PgSqlLine line = (PgSqlLine)val;
								a = line.CoefficientA;
								b = line.CoefficientB;
								c = line.CoefficientC;
							}
							byte[] bytesLine = new byte[24];
							Buffer.BlockCopy(BitConverter.GetBytes(c), 0, bytesLine, 0, 8);
							Buffer.BlockCopy(BitConverter.GetBytes(b), 0, bytesLine, 8, 8);
							Buffer.BlockCopy(BitConverter.GetBytes(a), 0, bytesLine, 16, 8);
							GetReversedBytes(bytesLine, 0, bytesLine.Length, false);
							return bytesLine;
						}

						PgSqlPoint start;
						PgSqlPoint end;
						if (val is string)
						{
							PgSqlLSeg tempLseg = PgSqlLSeg.Parse((string)val);
							start = tempLseg.GetStart();
							end = tempLseg.GetEnd();
						}
						else
						{
							PgSqlLSeg tempLseg = (PgSqlLSeg)val;
							start = tempLseg.GetStart();
							end = tempLseg.GetEnd();
						}
						byte[] bytesOldLine = new byte[32];
						PointsToBytes(new PgSqlPoint[] { start, end }, bytesOldLine, 0);
						return bytesOldLine;
					}
				case PgSqlType.LSeg:
					{
						PgSqlPoint x1;
						PgSqlPoint y1;
						if (val is string)
						{
							PgSqlLSeg tempLsed = PgSqlLSeg.Parse((string)val);
							x1 = tempLsed.GetStart();
							y1 = tempLsed.GetEnd();
						}
						else
						{
							PgSqlLSeg tempLsed = (PgSqlLSeg)val;
							x1 = tempLsed.GetStart();
							y1 = tempLsed.GetEnd();
						}
						byte[] bytesLSeg = new byte[32];
						PointsToBytes(new PgSqlPoint[] { x1, y1 }, bytesLSeg, 0);
						return bytesLSeg;
					}
				case PgSqlType.Path:
					{
						//Path:Byte<nbpal'><npts>   - boolean, integer (int4), <[x1,y1],[x2,y2] ... > -  pairs of pgDouble
						PgSqlPath path;
						if (val is string)
							path = PgSqlPath.Parse((string)val);
						else
							path = (PgSqlPath)val;

						PgSqlPoint[] points = path.GetPoints();
						int pointsLen = points.Length;

						// Layout: a 1-byte closed flag, a 4-byte big-endian point count, then the
						// points. PointsToBytes runs first because it reverses the whole buffer;
						// the header is written afterwards so that the reversal does not scramble
						// it.
						byte[] bytesPath = new byte[points.Length * 16 + 5];
						PointsToBytes(points, bytesPath, 5);
						bytesPath[0] = (byte)(path.IsClosed() ? 1 : 0);
						Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(pointsLen)), 0, bytesPath, 1, 4);
						return bytesPath;
					}
				case PgSqlType.Polygon:
					{
						//Polygon: Byte<> => Byte<npts> - int4, <[x1,y1],[x2,y2] ... > -  pairs of pgDouble
						PgSqlPolygon polygon;
						if (val is string)
							polygon = PgSqlPolygon.Parse((string)val);
						else
							polygon = (PgSqlPolygon)val;

						PgSqlPoint[] points = polygon.GetPoints();
						int pointsLen = points.Length;

						// Same approach as a path, with only the 4-byte count in front.
						byte[] bytesPolygon = new byte[points.Length * 16 + 4];
						PointsToBytes(points, bytesPolygon, 4);
						Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(pointsLen)), 0, bytesPolygon, 0, 4);
						return bytesPolygon;
					}
				case PgSqlType.MacAddr:
				case PgSqlType.MacAddr8:
					{
						PgSqlMacAddress macAddr;
						if (val is string)
							macAddr = PgSqlMacAddress.Parse((string)val);
						else
							macAddr = (PgSqlMacAddress)val;

						return macAddr.GetBytes();
					}
				case PgSqlType.Inet:
				case PgSqlType.CIdr:
					{
						PgSqlInet inet;
						if (val is string)
							inet = PgSqlInet.Parse((string)val);
						else
							inet = (PgSqlInet)val;

						byte[] bytes2;
						int ix = 0;

						// Layout: family, mask bits, cidr flag, address length, then the address,
						// so 8 bytes for IPv4 and 20 for IPv6.
						if (inet.GetAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
							bytes2 = new byte[20];
						else
							bytes2 = new byte[8];

						bytes2[ix++] = inet.GetAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? (byte)3 : (byte)2;          // - Address family: 2 = IPv4, 3 = IPv6
						bytes2[ix++] = inet.GetMask();                                                                                                   // - bits in netmask  i.e. "/24"
						bytes2[ix++] = pgSqlType == PgSqlType.CIdr ? (byte)1 : (byte)0;                                                                 // - always 0 (cidr 1)
						byte addrLen = inet.GetAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? (byte)16 : (byte)4;         // - length in bytes 4 or 16
						bytes2[ix++] = addrLen;
						Buffer.BlockCopy(inet.GetAddress().GetAddressBytes(), 0, bytes2, 4, addrLen);                                                    // - ip address followed by mask bytes
						return bytes2;
					}
				// Layout: dimension count, a zero int, element type OID, then a length and lower
				// bound per dimension, then each element as a 4-byte length (-1 for null) followed
				// by its bytes. totalLen only presizes the stream.
				case PgSqlType.Array:
					{
						PgSqlArray array;
						if (val is string)
							array = PgSqlArray.Parse((string)val, DataTypeMap.GetArrayElementType(typeOid));
						else
							array = (PgSqlArray)val;

						int offset = 0;
						int totalLen = 4 * (3 + 2 * array.GetRank());
						for (int i = 0; i < array.Values.Length; i++)
						{
							totalLen += 4;
							// Bit and varbit elements are estimated at 5 bytes each instead of
							// going through GetObjectSize.
							if (array.GetElementType() == PgSqlType.Bit || array.GetElementType() == PgSqlType.VarBit)
								totalLen += 5;
							else
								totalLen += GetObjectSize(array.Values[i], array.GetElementType(), version, encoding);
						}
						MemoryStream memStream = new MemoryStream(totalLen);
						byte[] data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(array.GetRank()));
						memStream.Write(data, 0, 4);
						data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(offset));
						memStream.Write(data, 0, 4);
						data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)array.GetElementType()));
						memStream.Write(data, 0, 4);
						for (int k = 1; k < array.GetRank() + 1; k++)
						{
							data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(array.GetLength(k)));
							memStream.Write(data, 0, 4);
							data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(array.GetLowerBound(k)));
							memStream.Write(data, 0, 4);
						}

						// Elements are encoded by a recursive call with the element type as both
						// pgSqlType and typeOid; a null result becomes length -1 with no data.
						for (int k = 0; k < array.Values.Length; k++)
						{
							byte[] byteData = ParamValueToBytes(version, encoding, array.GetElementType(), array.Values[k], (int)array.GetElementType(), integerDateTime);
							data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(byteData != null ? byteData.Length : -1));
							memStream.Write(data, 0, 4);
							if (byteData != null)
								memStream.Write(byteData, 0, byteData.Length);
						}

						return memStream.ToArray();
					}
				// A PgSqlRow serializes itself. Text is parsed against the composite type cached
				// for typeOid, and a parse that yields null sends NULL.
				case PgSqlType.Row:
					if (val is PgSqlRow)
						return ((PgSqlRow)val).ToBinary(encoding);
					else if (val is string)
					{
						PgSqlRow row = PgSqlRow.Parse(PgSqlCompositeType.GetCachedById(typeOid), (string)val);
						if (row != null)
							return row.ToBinary(encoding);
						else
							return null;
					}
					else
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
				// For other types, only a string of a non-extended type is sent as encoded text;
				// everything else throws PgSqlException.
				default:
					if (!DataTypeMap.IsExtendedType((int)pgSqlType))
						if (val.GetType() == typeof(string))
						{
							string strVal = (string)val;
							return encoding.GetBytes(strVal);
						}
					throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
			}
		}

		/// <summary>
		/// Range layout: one flags byte (0x01 empty, 0x02 lower inclusive, 0x04 upper inclusive,
		/// 0x08 lower infinite, 0x10 upper infinite), then for each finite bound a 4-byte length
		/// (-1 for null) and the bound bytes. An empty range is the flags byte alone. Example: the
		/// int range [1,10) gives flags 0x02, length 4 with 1, then length 4 with 10.
		/// </summary>
		private static byte[] RangeTypeValueToBytes<T>(RangeBase<T> pgSqlRange, string version, Encoding encoding, PgSqlType pgSqlBoundType, bool integerDateTime)
		{
			// range type header
			byte range_flags = 0;
			if (pgSqlRange.IsEmpty())
			{
				range_flags |= 0x01; // put empty flag
				return new byte[] { range_flags };
			}
			if (pgSqlRange.IsLowerInclusive()) range_flags |= 0x02;
			if (pgSqlRange.IsUpperInclusive()) range_flags |= 0x04;
			if (pgSqlRange.IsLowerInfinite()) range_flags |= 0x08;
			if (pgSqlRange.IsUpperInfinite()) range_flags |= 0x10;

			// collect range type's bounds
			MemoryStream memStream = new MemoryStream();
			memStream.Write(new byte[] { range_flags }, 0, 1);
			if (!pgSqlRange.IsLowerInfinite())
			{
				byte[] lower = ParamValueToBytes(version, encoding, pgSqlBoundType, pgSqlRange.GetLower(), (int)pgSqlBoundType, integerDateTime);
				byte[] lb_len = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(lower != null ? lower.Length : -1));
				memStream.Write(lb_len, 0, 4);
				if (lower != null)
					memStream.Write(lower, 0, lower.Length);
			}
			if (!pgSqlRange.IsUpperInfinite())
			{
				byte[] upper = ParamValueToBytes(version, encoding, pgSqlBoundType, pgSqlRange.GetUpper(), (int)pgSqlBoundType, integerDateTime);
				byte[] ub_len = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(upper != null ? upper.Length : -1));
				memStream.Write(ub_len, 0, 4);
				if (upper != null)
					memStream.Write(upper, 0, upper.Length);
			}
			return memStream.ToArray();
		}

		private static string GetMicroseconds(long tics)
		{
			string s = tics.ToString();
			if (s.Length >= 7)
				return s.Substring(s.Length - 7, 6);
			else
				return ((new string('0', 7 - s.Length)) + s);
		}

		/// <summary>
		/// Single quotes are doubled only when a quote character is in use; with an empty quote,
		/// the value is returned as is.
		/// </summary>
		private static string EscapeLiteral(string value, string quote)
		{
			if (quote.Length == 0)
				return value;
			return value.Replace("'", "''");
		}

		#region PgSqlParameter
		/// <summary>
		/// Formats a parameter as text. With isProtocolVersion20 set, the result is an inline SQL
		/// literal: null becomes the word NULL, most values are wrapped in single quotes, and text
		/// and bytea get an E prefix unless isRedshift. Otherwise the bare value is returned and
		/// null stays null. A provider value whose IsNull is true gives the text null in both
		/// modes. Numbers use the invariant culture, so the decimal separator is always a dot.
		/// </summary>
		internal static string ParamValueToStr(System.Text.Encoding encoding, PgSqlType pgSqlType, object val, bool isProtocolVersion20, bool isRedshift)
		{
			string strVal = null;

			if (val == null || System.Convert.IsDBNull(val) || (val is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)val).IsNull))
			{
				if (isProtocolVersion20)
					return "NULL";
				else
					return null;
			}

			string quote = string.Empty;
			if (isProtocolVersion20)
				quote = "'";

			switch (pgSqlType)
			{
				case PgSqlType.Char:
				case PgSqlType.VarChar:
				case PgSqlType.Text:
				case PgSqlType.Xml:
				case PgSqlType.Json:
				case PgSqlType.JsonB:
					if (isProtocolVersion20)
					{
						// byte[], BitArray and char[] values given for a text type are written as
						// an escaped binary string or a bit string instead of through ToString.
						string prefix = !isRedshift ? "E" : "";
						byte[] bytesVal = val as byte[];
						if (bytesVal != null)
							strVal = prefix + quote + BytesToBinaryString(bytesVal) + quote;
						else if (val.GetType() == typeof(BitArray))
							strVal = prefix + quote + BitArrayToString((System.Collections.BitArray)val, false) + quote;
						else if (val.GetType() == typeof(char[]))
							strVal = prefix + quote + BytesToBinaryString(encoding.GetBytes((char[])val)) + quote;
						else
						{
							// Backslashes and NULs are escaped first, then quotes are doubled, so
							// a value with one quote and one backslash comes out with both doubled
							// inside E'...'.
							StringBuilder tmpStr = EscapeString(val.ToString());
							tmpStr.Replace("'", "''");
							tmpStr.Insert(0, quote);
							tmpStr.Append(quote);
							tmpStr.Insert(0, prefix);
							strVal = tmpStr.ToString();
						}
					}
					else
						strVal = EscapeString(val.ToString()).ToString();
					break;
				case PgSqlType.ByteA:
					{
						StringBuilder binary = new StringBuilder();
						if (isProtocolVersion20 && !isRedshift)
							binary.Append("E");
						binary.Append(quote);
						binary.Append(BytesToBinaryString(ObjectToByteArray(val, val.GetType(), encoding)));
						binary.Append(quote);
						strVal = binary.ToString();
					}
					break;
				case PgSqlType.Boolean:
					bool valB;
					try
					{
						if (val.GetType() == typeof(BitArray))
							valB = ((BitArray)val)[0];
						else
							valB = Convert.ToBoolean(val);
						strVal = quote + valB.ToString() + quote;
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.BigInt:
					long valBi;
					try
					{
						valBi = Convert.ToInt64(val);
						strVal = valBi.ToString(NumberFormatInfo.InvariantInfo);
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.SmallInt:
					try
					{
						short si = (short)Convert.ToInt32(val);
						strVal = si.ToString(NumberFormatInfo.InvariantInfo);
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.Int:
					int valI;
					try
					{
						valI = Convert.ToInt32(val);
						strVal = valI.ToString(NumberFormatInfo.InvariantInfo);
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.Real:
					float valF;
					try
					{
						valF = Convert.ToSingle(val);
						strVal = valF.ToString(NumberFormatInfo.InvariantInfo);
						// Only values printed with an exponent get quote marks; when quote is
						// empty, this changes nothing.
						if (strVal.IndexOf("E", StringComparison.OrdinalIgnoreCase) != -1)
							strVal = quote + strVal + quote;
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.Money:
					decimal valMon;
					try
					{
						if (val != null && val is string)
						{
							if (((string)val).Trim().StartsWith("$"))
								val = ((string)val).Trim().Substring(1);
							valMon = Convert.ToDecimal((string)val, CultureInfo.InvariantCulture);
						}
						else
							valMon = Convert.ToDecimal(val);
						strVal = valMon.ToString(NumberFormatInfo.InvariantInfo);
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.Double:
					double valD;
					try
					{
						if (val.GetType() == typeof(float))
						{
							float f = (float)val;
							// A float uses its own round-trip format so that 0.1f prints as 0.1
							// rather than with the extra digits that widening to double would
							// expose.
							strVal = f.ToString("R", NumberFormatInfo.InvariantInfo);
						}
						else
						{
							valD = Convert.ToDouble(val);
							strVal = valD.ToString("R", NumberFormatInfo.InvariantInfo);
						}
						if (strVal.IndexOf("E", StringComparison.OrdinalIgnoreCase) != -1)
							strVal = quote + strVal + quote;
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.Numeric:
					try
					{
						strVal = Convert.ToDecimal(val).ToString("", NumberFormatInfo.InvariantInfo);
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				case PgSqlType.Bit:
				case PgSqlType.VarBit:
					if (val is string)
						strVal = quote + EscapeLiteral((string)val, quote) + quote;
					else if (val is BitArray)
						strVal = quote + BitArrayToString((BitArray)val, true) + quote;
					else if (val.GetType() == typeof(bool))
						strVal = quote + ((bool)val ? "1" : "0") + quote;
					else
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
					break;
				case PgSqlType.Uuid:
					if (val is string)
						strVal = quote + EscapeLiteral((string)val, quote) + quote;
					else if (val is Guid)
						strVal = quote + ((Guid)val).ToString() + quote;
					else
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
					break;
				case PgSqlType.Date:
					{
						PgSqlTimeStamp dateVal = ObjectToPgSqlTimeStamp(val, val.GetType(), pgSqlType);
						// Dates print with an era suffix through PgSqlTimeStamp.Format.
						if (dateVal.IsNull)
							strVal = "null";
						else
							strVal = quote + dateVal.Format("yyyy-MM-dd AD") + quote;
					}
					break;
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					{
						PgSqlTimeStamp stampVal = ObjectToPgSqlTimeStamp(val, val.GetType(), pgSqlType);
						if (stampVal.IsNull)
							strVal = "null";
						else if (pgSqlType == PgSqlType.TimeStampTZ)
							strVal = quote + stampVal.Format("yyyy-MM-dd HH24:MI:SS.USTZH:TZM BC") + quote;
						else
							strVal = quote + stampVal.Format("yyyy-MM-dd HH24:MI:SS.US BC") + quote;
					}
					break;
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					{
						PgSqlTime timeVal = ObjectToPgSqlTime(val, val.GetType(), pgSqlType);
						if (timeVal.IsNull)
							strVal = "null";
						else if (pgSqlType == PgSqlType.TimeTZ)
							strVal = quote + timeVal.ToFormattedString("HH24:MI:SS.USTZH:TZM") + quote;
						else
							strVal = quote + timeVal.ToFormattedString("HH24:MI:SS.US") + quote;
					}
					break;
				case PgSqlType.Interval:
					{
						PgSqlInterval intervalVal;
						if (val.GetType() == typeof(PgSqlInterval))
							intervalVal = (PgSqlInterval)val;
						else if (val.GetType() == typeof(TimeSpan))
							intervalVal = new PgSqlInterval((TimeSpan)val);
						else if (val.GetType() == typeof(string))
							intervalVal = PgSqlInterval.Parse((string)val);
						else
							throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));

						if (intervalVal.IsNull)
							strVal = "null";
						else
							strVal = quote + intervalVal.ToString() + quote;
					}
					break;
				case PgSqlType.Point:
				case PgSqlType.Box:
				case PgSqlType.LSeg:
				case PgSqlType.Circle:
				case PgSqlType.Line:
				case PgSqlType.Polygon:
				case PgSqlType.Path:
				case PgSqlType.CIdr:
				case PgSqlType.Inet:
				case PgSqlType.MacAddr:
				case PgSqlType.MacAddr8:
				case PgSqlType.IntRange:
				case PgSqlType.NumericRange:
				case PgSqlType.TimeStampRange:
				case PgSqlType.TimeStampTZRange:
				case PgSqlType.DateRange:
				case PgSqlType.BigIntRange:
					// These types rely on their ToString text, with quotes doubled in literal
					// mode.
					strVal = quote + EscapeLiteral(val.ToString(), quote) + quote;
					break;
				case PgSqlType.Array:
					string data = val.ToString();
					// In literal mode, the array text is escaped and quoted like a string, but
					// without the E prefix.
					if (isProtocolVersion20)
					{
						StringBuilder tmpStr = EscapeString(data);
						tmpStr.Replace("'", "''");
						tmpStr.Insert(0, quote);
						tmpStr.Append(quote);
						strVal = tmpStr.ToString();
					}
					else
						strVal = quote + data + quote;
					break;
				case PgSqlType.Row:
					if (val is PgSqlRow)
					{
						string rowStr = ((PgSqlRow)val).ToString();
						if (!ConnectionStringHelper.IsNullOrEmpty(rowStr))
							strVal = quote + EscapeLiteral(rowStr, quote) + quote;
						else
							strVal = "null";
					}
					else if (val is string)
						strVal = quote + EscapeLiteral((string)val, quote) + quote;
					else
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
					break;
				case PgSqlType.LargeObject:
					try
					{

						int valLO;

						// A LargeObjectStream contributes its Oid; any other value must convert to
						// Int32.
						if (val is LargeObjectStream)
							valLO = System.Convert.ToInt32(((LargeObjectStream)val).Oid);
						else
							valLO = Convert.ToInt32(val);
						strVal = valLO.ToString(NumberFormatInfo.InvariantInfo);
					}
					catch (Exception e)
					{
						throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"), e);
					}
					break;
				default:
					strVal = quote + EscapeLiteral(val.ToString(), quote) + quote;
					break;
			}

			return strVal;
		}
		#endregion

		/// <summary>
		/// Parses simple one-dimensional array text by removing one brace at each end, splitting on
		/// commas and spaces, and converting each piece with Convert.ChangeType. Example: {1,2,3}
		/// with int gives a three-element int array.
		/// </summary>
		internal static Array ParseArrayType(string arr, Type arrItemType)
		{
			if (arr[0] == '{')
				arr = arr.Remove(0, 1);
			if (arr[arr.Length - 1] == '}')
				arr = arr.Remove(arr.Length - 1, 1);
			string[] arrayStr = arr.Split(',', ' ');
			Array res = Array.CreateInstance(arrItemType, arrayStr.Length);
			for (int i = 0; i < res.Length; i++)
				res.SetValue(Convert.ChangeType(arrayStr[i], arrItemType), i);
			return res;
		}

		/// <summary>
		/// Parses an ASCII decimal number straight from the bytes between start and start + length,
		/// with an optional leading sign. Any other byte throws FormatException. Example: -42 with
		/// length 3 gives -42; a sign alone gives 0.
		/// </summary>
		internal static int GetInt32(byte[] rowBuffer, int start, int length)
		{
			int limit = length + start;
			bool neg;
			if (rowBuffer[start] == '-')
			{
				neg = true;
				start++;
			}
			else
			{
				neg = false;
				if (rowBuffer[start] == '+')
					start++;
			}
			int res = 0;
			for (int i = start; i < limit; i++)
			{
				if (rowBuffer[i] < '0' || rowBuffer[i] > '9')
					throw new FormatException("IncorrectFormat");
				res = res * 10 + rowBuffer[i] - '0';
			}
			return neg ? -res : res;
		}

		/// <summary>
		/// Reads up to 19 digits without a 64-bit accumulator in the loops. All digits but the last
		/// ten go into hi, the next nine into lo, and the final digit is added separately: hi *
		/// 10^10 + lo * 10 + last.
		/// </summary>
		internal static long GetInt64(byte[] rowBuffer, int start, int length)
		{
			int limit = length + start;
			bool neg;
			if (rowBuffer[start] == '-')
			{
				neg = true;
				start++;
			}
			else
			{
				neg = false;
				if (rowBuffer[start] == '+')
					start++;
			}
			// Example 12345678901 (11 digits): limit9 is one digit in, so hi is 1, lo is
			// 234567890, the last digit is 1, and the result is 12345678901.
			int limit9 = limit - 10;
			if (limit9 < start)
				limit9 = start;
			uint hi = 0;
			int i;
			for (i = start; i < limit9; i++)
			{
				if (rowBuffer[i] < '0' || rowBuffer[i] > '9')
					throw new FormatException("IncorrectFormat");
				hi = hi * 10 + rowBuffer[i] - '0';
			}
			uint lo = 0;
			limit--;
			for (i = limit9; i < limit; i++)
			{
				if (rowBuffer[i] < '0' || rowBuffer[i] > '9')
					throw new FormatException("IncorrectFormat");
				lo = lo * 10 + rowBuffer[i] - '0';
			}
			long result = hi * 10000000000L + lo * 10L + rowBuffer[limit] - '0';
			return neg ? -result : result;
		}

		/// <summary>
		/// Returns true only for the three error codes listed.
		/// </summary>
		internal static bool IsFatalError(PgSqlException exception)
		{
			if (exception.ErrorCode == "08006" || exception.ErrorCode == "3D000" || exception.ErrorCode == "53300")
				return true;
			return false;
		}

		/// <summary>
		/// Fills points as big-endian x, y pairs starting at startPos, but writes them backwards:
		/// point i goes in little-endian as y then x at its mirrored slot from the end, and
		/// reversing the whole buffer moves everything into place. Because the entire buffer is
		/// reversed, any header must be written after this call.
		/// </summary>
		private static void PointsToBytes(PgSqlPoint[] points, byte[] bytes, int startPos)
		{
			int totalLen = bytes.Length;
			for (int i = 0; i < points.Length; i++)
			{
				double x = points[i].GetX();
				double y = points[i].GetY();

				int position = (i + 1) * 16 + startPos;

				Buffer.BlockCopy(BitConverter.GetBytes(y), 0, bytes, totalLen - position, 8);
				Buffer.BlockCopy(BitConverter.GetBytes(x), 0, bytes, totalLen - position + 8, 8);
			}
			GetReversedBytes(bytes, 0, bytes.Length, false);
		}

		/// <summary>
		/// With reverse, bit 0 becomes the last character, matching BinaryStringToBitArray; without
		/// it, bit 0 comes first. Example: bits true, true, false give 011 reversed and 110
		/// otherwise.
		/// </summary>
		internal static string BitArrayToString(BitArray ba, bool reverse)
		{
			StringBuilder sb = new StringBuilder(ba.Length);
			for (int i = 0; i < ba.Length; i++)
				if (reverse)
					sb.Insert(0, ba[i] ? "1" : "0", 1);
				else
					sb.Append(ba[i] ? "1" : "0");
			return sb.ToString();
		}

		/// <summary>
		/// Converts a fetched value toward targetType in three cases: int[] to a string with each
		/// number followed by a semicolon (1;2;), byte[] to char[] through the encoding, and byte[]
		/// to a new PgSqlBlob. Any other mismatch returns the value unchanged.
		/// </summary>
		internal static object PgSqlTypeToTargetType(System.Type targetType, object pgValue, Encoding encoding)
		{
			if (pgValue == null)
				return null;

			Type type = pgValue.GetType();

			if (type == targetType)
				return pgValue;
			else if (targetType == typeof(string) && type == typeof(int[]))
			{
				int[] array = (int[])pgValue;
				StringBuilder strBuild = new StringBuilder();
				for (int i = 0; i < array.Length; i++)
				{
					strBuild.Append(array[i]);
					strBuild.Append(";");
				}
				return strBuild.ToString();
			}
			else if (targetType == typeof(char[]) && type == typeof(byte[]))
				return ByteAToCharA(encoding, (byte[])pgValue);
			else if (targetType == typeof(PgSqlBlob) && type == typeof(byte[]))
				return (new PgSqlBlob((byte[])pgValue));

			return pgValue;
		}

		internal static char[] ByteAToCharA(Encoding encoding, byte[] bytes)
		{
			return encoding.GetChars(bytes);
		}

		/// <summary>
		/// Returns conn itself when it is null, not open, or its internal connection is ready. Only
		/// a busy open connection is cloned, so the caller receives a separate connection object.
		/// </summary>
		internal static PgSqlConnection GetCloneIfConnectionIsBusy(PgSqlConnection conn)
		{
			if (conn == null || conn.State != ConnectionState.Open || conn.GetInternalConnection().IsReady)
				return conn;

			return (PgSqlConnection)conn.Clone();
		}

		/// <summary>
		/// Parses interval text bytes, either with unit words or in clock form such as 1 day
		/// 02:03:04, optionally followed by a zone offset. Fields start at sentinels (int.MinValue,
		/// double.MinValue, int.MaxValue for the zone) so the finally block can tell unset from
		/// zero. That example gives days 1 and time 2, 3, 4.
		/// </summary>
		internal static void ParseInterval(byte[] bytes, int offset, int length, out int years, out int mons, out int weeks, out int days, ref sbyte[] time, out double milliseconds, out int timeZone)
		{
			years = int.MinValue;
			mons = int.MinValue;
			days = int.MinValue;
			weeks = int.MinValue;
			milliseconds = double.MinValue;
			byte delimetrs = 0;

			time = new sbyte[3];
			timeZone = int.MaxValue;

			bool daysAreAlone = true;
			bool negative = false;

			int index = offset;

			int start = -1;
			int valEnd = -1;

			int lengt = length + offset;

			try
			{
				char keyWord = '\0';

				for (; index < lengt; index++)
				{
					bool isDigit = bytes[index] >= 48 && bytes[index] <= 57;

					// The first digit or sign opens a value. A sign after digits ends the current
					// value (seconds, or the fraction after a dot) and starts a trailing zone
					// offset, which leaves the loop.
					if (isDigit || bytes[index] == '-' || bytes[index] == '+')
					{
						if (start < 0)
						{
							start = index;
							continue;
						}
						if (isDigit)
							continue;

						if (keyWord == '.')
						{
							milliseconds = GetInt32(bytes, start, index - start);
							// Dividing by ten to the power of the digit count turns the digits
							// into a fraction, e.g. 12345 over five digits gives 0.12345.
							milliseconds = milliseconds / (double)PgSqlUtils.divideArray[index - start];
							valEnd = -1;
						}
						else
							time[2] = (sbyte)GetInt32(bytes, start, index - start);

						keyWord = (char)bytes[index];
						start = index + 1;
						break;
					}

					if (start >= 0 && valEnd < 0)
						valEnd = index;

					if (bytes[index] != ' ')
					{
						keyWord = (char)bytes[index];

						if (valEnd > 0 && start >= 0)
						{
							switch (keyWord)
							{
								case 'Y':
								case 'y':
									years = GetInt32(bytes, start, valEnd - start);
									valEnd = -1;
									start = -1;
									continue;
								case 'M':
								case 'm':
									// After M, the next letters decide the unit: i then l means
									// milliseconds, i alone means minutes, anything else means
									// months.
									if (bytes[index + 1] == 'i' && bytes[index + 2] == 'l')
									{
										milliseconds = GetInt32(bytes, start, valEnd - start);
										milliseconds = milliseconds / (double)PgSqlUtils.divideArray[index - start];
										if (bytes[start] == '-')
											negative = true;
									}
									else if (bytes[index + 1] == 'i')
									{
										time[1] = (sbyte)GetInt32(bytes, start, valEnd - start);
										if (bytes[start] == '-')
											negative = true;
									}
									else
										mons = GetInt32(bytes, start, valEnd - start);
									valEnd = -1;
									start = -1;
									continue;
								case 'W':
								case 'w':
									weeks = GetInt32(bytes, start, valEnd - start);
									valEnd = -1;
									start = -1;
									continue;
								case 'D':
								case 'd':
									days = GetInt32(bytes, start, valEnd - start);
									valEnd = -1;
									start = -1;

									daysAreAlone = false;
									continue;
								case 'S':
								case 's':
									time[2] = (sbyte)GetInt32(bytes, start, valEnd - start);
									if (bytes[start] == '-')
										negative = true;
									valEnd = -1;
									start = -1;

									daysAreAlone = false;
									continue;
								case 'H':
								case 'h':
									time[0] = (sbyte)GetInt32(bytes, start, valEnd - start);
									if (bytes[start] == '-')
										negative = true;

									valEnd = -1;
									start = -1;

									daysAreAlone = false;
									continue;
								case ':':
									// An hour field of 24 or more spills into days, so 25:00:00
									// gives one extra day and hour 1.
									int u = GetInt32(bytes, start, valEnd - start);
									if (delimetrs == 0 && u >= 24)
									{
										if (days == int.MinValue)
											days = 0;
										days += u / 24;
										u = u % 24;
									}

									time[delimetrs] = (sbyte)u;
									if (bytes[start] == '-')
										negative = true;
									delimetrs++;

									valEnd = -1;
									start = -1;

									daysAreAlone = false;
									continue;
								// A dot falls out of the switch: the number before it is taken as
								// days if no days or time field has been seen yet, and as seconds
								// otherwise.
								case '.':
									break;
								default:
									continue;
							}
							if (daysAreAlone)
							{
								days = GetInt32(bytes, start, valEnd - start);
								daysAreAlone = false;
							}
							else
								time[2] = (sbyte)GetInt32(bytes, start, valEnd - start);
							valEnd = -1;
							start = -1;
						}
					}
				}

				// The value still open at the end is seconds after a colon, a fraction after a
				// dot, or a zone offset after a sign.
				if (start >= 0) //last value
				{
					if (valEnd < 0)
						valEnd = lengt;
					switch (keyWord)
					{
						case ':':
							time[2] = (sbyte)GetInt32(bytes, start, valEnd - start);
							if (bytes[start] == '-')
								negative = true;
							break;
						case '.':
							milliseconds = GetInt64(bytes, start, valEnd - start);
							milliseconds = milliseconds / (double)PgSqlUtils.divideArray[valEnd - start];
							if (bytes[start] == '-')
								negative = true;
							break;

						case '+':
						case '-':
							// The zone is read as hours from two bytes (one when the buffer ends
							// sooner), plus minutes after a colon, in seconds; a plus sign makes
							// it negative, so +05:30 yields -19800.
							if (bytes.Length > start + 1)
								timeZone = GetInt32(bytes, start, 2) * 3600;
							else
								timeZone = GetInt32(bytes, start, 1) * 3600;
							if (bytes.Length > start + 2 && bytes[start + 2] == ':')
								timeZone = timeZone + GetInt32(bytes, start + 3, valEnd - start - 3) * 60;
							if (keyWord == '+')
								timeZone = -timeZone;

							break;
					}
				}
			}
			finally
			{
				// Because this check sits in finally, it also runs when parsing throws, and its
				// FormatException then replaces that exception whenever nothing was set.
				if (years == int.MinValue && mons == int.MinValue && days == int.MinValue && weeks == int.MinValue && milliseconds == double.MinValue && delimetrs == 0)
					throw new FormatException("Interval format is not recognized.");

				if (years == int.MinValue)
					years = 0;
				if (mons == int.MinValue)
					mons = 0;
				if (days == int.MinValue)
					days = 0;
				if (weeks == int.MinValue)
					weeks = 0;
				if (milliseconds == double.MinValue)
					milliseconds = 0;

				// Any negative component makes all time parts and the fraction negative together,
				// so -01:02:03 gives hours -1, minutes -2 and seconds -3.
				if (negative)
				{
					milliseconds = milliseconds <= 0 ? milliseconds : -milliseconds;
					time[0] = (sbyte)-Math.Abs(time[0]);
					time[1] = (sbyte)-Math.Abs(time[1]);
					time[2] = (sbyte)-Math.Abs(time[2]);
				}
			}
		}

		/// <summary>
		/// Marks the current element as null with xsi:nil="true"; ReadNullValueFromXml handles the
		/// reading side.
		/// </summary>
		internal static void WriteNullValueToXml(System.Xml.XmlWriter writer)
		{
			writer.WriteAttributeString("xsi", "nil", XmlSchema.InstanceNamespace, "true");
		}

		/// <summary>
		/// Returns true and consumes the element when xsi:nil is true. Otherwise the reader stays
		/// where it was, so the caller can read the value.
		/// </summary>
		internal static bool ReadNullValueFromXml(System.Xml.XmlReader reader)
		{
			string nullAttr = reader.GetAttribute("nil", XmlSchema.InstanceNamespace);
			bool res = nullAttr != null && System.Xml.XmlConvert.ToBoolean(nullAttr);
			if (res)
				reader.ReadElementString();
			return res;
		}

		private static DateTime baseDate = new DateTime(2000, 1, 1);

		private static decimal[] decimalArray = new decimal[]
			{
				1,
				10000,
                100000000,
                1000000000000,
                10000000000000000,
                100000000000000000000m,
                1000000000000000000000000m,
                10000000000000000000000000000m
			};

		/// <summary>
		/// Powers of ten indexed by digit count, used by ParseInterval to scale fraction digits;
		/// the last entry needs the ul suffix because it exceeds long.
		/// </summary>
		internal static decimal[] divideArray = new decimal[]
        {
        1,
        10,
        100,
        1000,
        10000,
        100000,
        1000000,
        10000000,
        100000000,
        1000000000,
        10000000000,
        100000000000,
        1000000000000,
        10000000000000,
        100000000000000,
        1000000000000000,
        10000000000000000,
        100000000000000000,
        1000000000000000000,
        10000000000000000000ul
        };
	}
}
