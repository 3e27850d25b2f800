/*
 * Decodes PostgreSQL column values that arrive as byte ranges into .NET and provider types,
 * reading the bytes as encoded text unless the binary subclass overrides the read hooks.
 * CreateCached hands out one shared decoder per mix of type OID, format, encoding band and option
 * flags, kept in a static table behind a lock, and builds a PgSqlBinaryValueReader for binary
 * format. Each public getter switches on the field's PgSqlType: the native type goes to a virtual
 * Parse or Read hook, text-like types are parsed from their string form, and other types fall back
 * to DbField or throw InvalidOperationException. GetValue returns plain CLR values, with many
 * geometric and range types left as raw text. ConvertValue and GetClrType build and report
 * provider-specific objects. Most getters treat a length of -1, and many also 0, as a null or
 * empty value.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Net;
using System.Text;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
	internal class PgSqlField : DbField
	{
		/// <summary>
		/// ConvertValue checks this type OID before it looks at FieldType, so any such column
		/// becomes a PgSqlCursor there; GetClrType checks it only for VarChar fields.
		/// </summary>
		private const int RefCursorOid = 1790;
		/// <summary>
		/// These are PgSqlType values with no named enum member. GetValue maps the first to short[]
		/// through GetInt16Array and the other two to int[] through GetInt32Array, and
		/// GetInt32Array accepts only those two.
		/// </summary>
		private const PgSqlType Int2VectorType = (PgSqlType)22;
		private const PgSqlType OidVectorType = (PgSqlType)30;
		private const PgSqlType ExtendedOidVectorType = (PgSqlType)10001;

		/// <summary>
		/// A process-wide cache of decoders shared by every connection, keyed by the string built
		/// in CreateCached. All reads and writes happen under lock(smDict), and the code here never
		/// removes an entry, so the table grows with each distinct key.
		/// </summary>
		private static Hashtable smDict = new Hashtable();

		/// <summary>
		/// Reads the encoding and server flags from the live server connection and forwards them to
		/// CreateCached. The IsRedshift flag is the value that becomes reverseByteOrder.
		/// </summary>
		public static PgSqlField Create(PgSqlConnection conn, PgSqlType type, int typeOID, bool textFormat, PostgreSqlConnection serverConnection)
		{
			return CreateCached(conn, type, typeOID, textFormat, serverConnection.Session.GetEncoding(), serverConnection.IntegerDatetimes,
				serverConnection.ByteaHexOutput, serverConnection.Options.AllowDateTimeOffset(), serverConnection.IsRedshift);
		}

		/// <summary>
		/// Returns a shared decoder for the given settings. A new one is built only on a cache miss
		/// or when the cached entry belongs to another connection. A zero type is rejected first
		/// with a PgSqlException.
		/// </summary>
		public static PgSqlField CreateCached(PgSqlConnection conn, PgSqlType type, int typeOID, bool textFormat,
			Encoding encoding, bool integerDatetimes, bool hexEncoded, bool useDateTimeOffset, bool reverseByteOrder)
		{
			if (type == 0)
				throw new PgSqlException("FieldType == 0");

			// Encoding has no == overload, so this is a reference test: only the shared
			// Encoding.UTF8 instance counts as UTF-8.
			bool utf8 = encoding == Encoding.UTF8;
			// The band offset encodes text or binary format, UTF-8 or not, and (for binary only)
			// integer datetimes. The cache key keeps typeOID and the band apart, so no type OID can
			// collide with another band's entry.
			int keyOffset = textFormat ? utf8 ? 50000 : 40000 : (utf8 ? (integerDatetimes ? 30000 : 20000) : (integerDatetimes ? 10000 : 0));
			// Example: OID 25 in text UTF-8, with hex output, no DateTimeOffset and normal byte
			// order, gives "25:50000:True:False:False". The same OID in binary, non-UTF-8, with
			// integer datetimes, gives "25:10000:True:False:False".
			string key = typeOID + ":" + keyOffset + ":" + hexEncoded + ":" + useDateTimeOffset + ":" + reverseByteOrder;
			lock (smDict)
			{
				PgSqlField result = null;
				// The key includes hexEncoded, useDateTimeOffset and reverseByteOrder, and an entry
				// built for another connection is replaced rather than changed.
				result = (PgSqlField)smDict[key];
				// Two connections with the same settings share one key, so each replaces the
				// other's entry in turn rather than both using one instance.
				if (result == null || result.Connection != conn)
				{
					// Text format uses this class directly. Binary format gets the
					// PgSqlBinaryValueReader subclass, which is the only branch that receives
					// integerDatetimes.
					if (textFormat)
						result = new PgSqlField(conn, type, typeOID, textFormat, encoding, hexEncoded, useDateTimeOffset, reverseByteOrder);
					else
						result = new PgSqlBinaryValueReader(conn, type, typeOID, encoding, integerDatetimes, hexEncoded, useDateTimeOffset, reverseByteOrder);

					// The new decoder overwrites whatever was stored under the key, including an
					// entry built for a different connection.
					smDict[key] = result;
				}
				else
				{
					// A cached instance is reused only by the connection it was built for, so
					// these assignments keep the values it already holds.
					result.Connection = conn;
					result.ReverseByteOrder = reverseByteOrder;
				}

				return result;
			}
		}

		/// <summary>
		/// Both DbType arguments passed to the base come from the same ToDbType mapping of the type
		/// and the DateTimeOffset flag.
		/// </summary>
		public PgSqlField(PgSqlConnection conn, PgSqlType type, int typeOID, bool textFormat, Encoding encoding,
			bool hexEncoded, bool useDateTimeOffset, bool reverseByteOrder)
			: base(ToDbType(type, useDateTimeOffset), ToDbType(type, useDateTimeOffset),
			encoding)
		{
			FieldType = type;
			TextFormat = textFormat;
			TypeOid = typeOID;
			Connection = conn;
			HexEncoded = hexEncoded;
			UseDateTimeOffset = useDateTimeOffset;
			ReverseByteOrder = reverseByteOrder;
		}

		/// <summary>
		/// The same reference test against Encoding.UTF8 as in CreateCached.
		/// </summary>
		public bool IsUtf8 { get { return Encoding == Encoding.UTF8; } }
		public bool IsTextFormat { get { return TextFormat; } }
		public PgSqlType GetFieldType() { return FieldType; }
		/// <summary>
		/// FieldType is the PgSqlType every getter switches on. TypeOid is the server OID, used for
		/// cursor detection, array element types and composite type lookup.
		/// </summary>
		protected PgSqlType FieldType;
		protected int TypeOid;
		/// <summary>
		/// TextFormat is true when values arrive as text. Among the shown getters, only
		/// GetInt16Array branches on it directly.
		/// </summary>
		protected bool TextFormat;
		/// <summary>
		/// ReverseByteOrder is read only by GetInt16Array's binary path in this class. It is
		/// reassigned each time a cached instance is reused.
		/// </summary>
		protected bool ReverseByteOrder;
		/// <summary>
		/// The connection that owns this decoder. GetClrType and ConvertValue read its server
		/// version for Line columns, and each PgSqlCursor value is bound to it.
		/// </summary>
		protected PgSqlConnection Connection;
		/// <summary>
		/// Chooses hex or escaped decoding of bytea in GetBytes and GetBytesValue.
		/// </summary>
		protected bool HexEncoded;
		/// <summary>
		/// Makes TimeStampTZ map to DbType.DateTimeOffset and makes GetValue return a
		/// DateTimeOffset. It is also passed to PgSqlUtils.PgSqlTypeToType.
		/// </summary>
		protected bool UseDateTimeOffset;

		/// <summary>
		/// Maps a PgSqlType to the DbType reported to ADO.NET. Any type not listed, including
		/// geometric, network and range types, falls to AnsiString. Interval and TimeTZ report
		/// Time, and Oid reports Int32.
		/// </summary>
		internal static DbType ToDbType(PgSqlType type, bool useDateTimeOffset)
		{
			switch (type)
			{
				case PgSqlType.BigInt:
					return DbType.Int64;
				case PgSqlType.Char:
				case PgSqlType.Bit:
					return DbType.AnsiStringFixedLength;
				case PgSqlType.Text:
				case PgSqlType.Json:
				case PgSqlType.Xml:
				case PgSqlType.VarChar:
				case PgSqlType.VarBit:
				case PgSqlType.JsonB:
					return DbType.AnsiString;
				case PgSqlType.Uuid:
					return DbType.Guid;
				case PgSqlType.Boolean:
					return DbType.Boolean;
				case PgSqlType.ByteA:
					return DbType.Binary;
				case PgSqlType.Date:
					return DbType.Date;
				case PgSqlType.Double:
					return DbType.Double;
				case PgSqlType.Int:
				case PgSqlType.Oid:
					return DbType.Int32;
				case PgSqlType.Time:
				case PgSqlType.Interval:
				case PgSqlType.TimeTZ:
					return DbType.Time;
				case PgSqlType.Money:
					return DbType.Currency;
				case PgSqlType.Numeric:
					return DbType.Decimal;
				case PgSqlType.Real:
					return DbType.Single;
				case PgSqlType.SmallInt:
					return DbType.Int16;
				case PgSqlType.TimeStamp:
					return DbType.DateTime;
				case PgSqlType.TimeStampTZ:
					if (useDateTimeOffset)
						return DbType.DateTimeOffset;
					return DbType.DateTime;
				case PgSqlType.Unknown:
					return DbType.Object;
				default:
					return DbType.AnsiString;
			}
		}

		#region Getter methods

		/// <summary>
		/// Money is true when non-zero. Bit and VarBit use bit 0 of ParseBitArray, which is the
		/// last character, so "10" gives false.
		/// </summary>
		public override bool GetBoolean(byte[] value, int offset, int length)
		{
			switch (FieldType)
			{
				case PgSqlType.Boolean:
					return GetBooleanValue(value, offset, length);
				case PgSqlType.Char:
				case PgSqlType.Text:
				case PgSqlType.VarChar:
					// Text values go through ParseBooleanText, so "yes", "T" and "1" all give
					// true.
					return ParseBooleanText(GetString(value, offset, length));
				case PgSqlType.Money:
					return this.GetMoney(value, offset, length) != new decimal(0);
				case PgSqlType.Bit:
				case PgSqlType.VarBit:
					return ParseBitArray(value, offset, length)[0];
				default:
					return base.GetBoolean(value, offset, length);
			}
		}

		/// <summary>
		/// Builds a DateTimeOffset by family. Text is parsed with the invariant culture, timestamps
		/// get a server-zone offset from ParseDateTimeWithOffset, and time values are anchored on
		/// 2000-01-01 by ParseIntervalOffset.
		/// </summary>
		public DateTimeOffset GetDateTimeOffset(byte[] value, int offset, int count)
		{
			switch (FieldType)
			{
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return DateTimeOffset.Parse(GetRawText(value, offset, count), CultureInfo.InvariantCulture);
				case PgSqlType.Date:
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					{
						TimeSpan ts;
						return new DateTimeOffset(ParseDateTimeWithOffset(value, offset, count, out ts), ts);
					}
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					return ParseIntervalOffset(value, offset, count);
				default:
					// The fallback takes the base DateTime and attaches the server zone offset for
					// the current local moment, not for the value's own date.
					return new DateTimeOffset(base.GetDateTime(value, offset, count), ServerTimeZone.GetOffsetFor(DateTime.Now));
			}
		}

		public override DateTime GetDateTime(byte[] value, int offset, int length)
		{
			switch (FieldType)
			{
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					// Parsing uses the invariant culture, so the result does not depend on the
					// thread's culture.
					return DateTime.Parse(GetRawText(value, offset, length), CultureInfo.InvariantCulture);
				case PgSqlType.Date:
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					// Timestamp types decode through GetDateTimeValue, which interprets the text
					// through PgSqlTimeStamp for this FieldType.
					return GetDateTimeValue(value, offset, length);
				default:
					return base.GetDateTime(value, offset, length);
			}
		}

		public override TimeSpan GetTimeSpan(byte[] value, int offset, int length)
		{
			switch (FieldType)
			{
				case PgSqlType.Interval:
					// An interval is parsed into PgSqlInterval first and then converted, so years
					// and months follow the rules of PgSqlInterval.ToTimeSpan.
					return PgSqlInterval.ToTimeSpan(ParseInterval(value, offset, length));
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					return GetTimeSpanValue(value, offset, length);
				default:
					return base.GetTimeSpan(value, offset, length);
			}
		}

		/// <summary>
		/// Every type, Money included, goes through ParseDecimal here. GetNumericDecimal is the
		/// path with separate Money and Numeric handling.
		/// </summary>
		public override decimal GetDecimal(byte[] value, int offset, int length)
		{
			return ParseDecimal(value, offset, length, false);
		}

		public override decimal GetNumericDecimal(byte[] value, int offset, int length)
		{
			switch (FieldType)
			{
				case PgSqlType.Money:
					return GetMoney(value, offset, length);
				case PgSqlType.Numeric:
					return ReadNumeric(value, offset, length);
				default:
					return base.GetNumericDecimal(value, offset, length);
			}
		}

		public override double GetDouble(byte[] value, int offset, int length)
		{
			if (FieldType == PgSqlType.Money)
				return Convert.ToDouble(GetMoney(value, offset, length));
			else
				return base.GetDouble(value, offset, length);
		}

		public override float GetFloat(byte[] value, int offset, int length)
		{
			switch (FieldType)
			{
				case PgSqlType.Money:
					return (float)GetMoney(value, offset, length);
				case PgSqlType.Numeric:
					// Numeric goes through GetNumericDecimal and ReadNumeric before it is narrowed
					// to float.
					return (float)GetNumericDecimal(value, offset, length);
				default:
					return base.GetFloat(value, offset, length);
			}
		}

		public override short GetInt16(byte[] value, int offset, int length)
		{
			if (FieldType == PgSqlType.Money)
				return Convert.ToInt16(GetMoney(value, offset, length));
			else
				return base.GetInt16(value, offset, length);
		}

		/// <summary>
		/// Casts from double, float and decimal drop the fraction toward zero, so 2.9 and -2.9 give
		/// 2 and -2. Money uses Convert.ToInt32, which rounds half to even, so 2.5 gives 2 and 3.5
		/// gives 4.
		/// </summary>
		public override int GetInt32(byte[] value, int offset, int length)
		{
			switch (FieldType)
			{
				case PgSqlType.BigInt:
					return (int)GetInt64Value(value, offset, length);
				case PgSqlType.Double:
					return (int)GetDouble(value, offset, length);
				case PgSqlType.Numeric:
					return (int)GetNumericDecimal(value, offset, length);
				case PgSqlType.Real:
					return (int)GetFloat(value, offset, length);
				case PgSqlType.SmallInt:
					// SmallInt reuses GetInt16 and widens the result to int.
					return GetInt16(value, offset, length);
				case PgSqlType.Money:
					return Convert.ToInt32(GetMoney(value, offset, length));
				default:
					return base.GetInt32(value, offset, length);
			}
		}

		public override long GetInt64(byte[] value, int offset, int length)
		{
			if (FieldType == PgSqlType.Money)
				return Convert.ToInt64(GetMoney(value, offset, length));
			else
				return base.GetInt64(value, offset, length);
		}

		/// <summary>
		/// An empty range returns "" before the switch, so no parser below ever sees zero bytes.
		/// Date, time and interval types are parsed into provider values and then formatted with
		/// their ToString.
		/// </summary>
		public override string GetString(byte[] value, int offset, int length)
		{
			if (length == 0)
				return "";

			switch (FieldType)
			{
				case PgSqlType.Row:
					// Row text is parsed into a PgSqlRow, which needs the composite type to be
					// cached already.
					return ParseRow(value, offset, length).ToString();
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
				case PgSqlType.Xml:
				case PgSqlType.Json:
				case PgSqlType.Bit:
				case PgSqlType.VarBit:
				case PgSqlType.Uuid:
				case PgSqlType.JsonB:
					return GetRawText(value, offset, length);
				case PgSqlType.Date:
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					return ParseTimestamp(value, offset, length, FieldType).ToString();
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					return ParseTime(value, offset, length, FieldType).ToString();
				case PgSqlType.Interval:
					return ParseInterval(value, offset, length).ToString();
				default:
					return base.GetString(value, offset, length);
			}
		}

		/// <summary>
		/// A null array or a length of -1 marks SQL NULL and yields null.
		/// </summary>
		public override byte[] GetBytes(byte[] bytes, int offset, int length)
		{
			if (bytes == null || length == -1)
				return null;

			switch (FieldType)
			{
				case PgSqlType.ByteA:
					if (HexEncoded)
						return PgSqlUtils.HexBinaryStringToBytes(bytes, offset, length, Encoding);
					else
						return PgSqlUtils.EscapedBinaryStringToBytes(bytes, offset, length, Encoding);
				default:
					return base.GetBytes(bytes, offset, length);
			}
		}

		/// <summary>
		/// A plain block copy; it is virtual so a subclass can change how raw bytes are moved.
		/// </summary>
		public virtual void CopyBytes(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int count)
		{
			Buffer.BlockCopy(source, sourceOffset, destination, destinationOffset, count);
		}

		/// <summary>
		/// Returns DBNull.Value for SQL NULL. Unlike ConvertValue, geometric, array and range types
		/// come back as their raw text, and Interval comes back as a TimeSpan.
		/// </summary>
		public override object GetValue(byte[] bytes, int offset, int length)
		{
			if (bytes == null || length == -1)
				return DBNull.Value;

			switch (FieldType)
			{
				case PgSqlType.Money:
					return ParseMoney(bytes, offset, length);
				case PgSqlType.Row:
					return ParseRow(bytes, offset, length);
				case PgSqlType.Array:
				case PgSqlType.Point:
				case PgSqlType.LSeg:
				case PgSqlType.Path:
				case PgSqlType.Box:
				case PgSqlType.Polygon:
				case PgSqlType.Line:
				case PgSqlType.Circle:
				case PgSqlType.IntRange:
				case PgSqlType.NumericRange:
				case PgSqlType.TimeStampRange:
				case PgSqlType.TimeStampTZRange:
				case PgSqlType.DateRange:
				case PgSqlType.BigIntRange:
					return GetRawText(bytes, offset, length);
				case Int2VectorType:
					return GetInt16Array(bytes, offset, length);
				case OidVectorType:
				case ExtendedOidVectorType:
					return GetInt32Array(bytes, offset, length);
				case PgSqlType.TimeStampTZ:
					// With UseDateTimeOffset, the offset comes from ParseDateTimeWithOffset.
					// Otherwise a plain DateTime is returned.
					if (UseDateTimeOffset)
						return GetDateTimeOffset(bytes, offset, length);
					return GetDateTime(bytes, offset, length);
				case PgSqlType.Bit:
				case PgSqlType.VarBit:
					return ParseBitArray(bytes, offset, length);
				case PgSqlType.Uuid:
					return GetGuid(bytes, offset, length);
				case PgSqlType.Interval:
					return PgSqlInterval.ToTimeSpan(ParseInterval(bytes, offset, length));
				default:
					return base.GetValue(bytes, offset, length);
			}
		}

		/// <summary>
		/// Removes every brace and splits on commas and spaces, so "{1,2,3}" and "1 2 3" both give
		/// {1, 2, 3}. Text that IsEmptyString judges empty gives null.
		/// </summary>
		internal static short[] ParseShortArray(string value)
		{
			if (ConnectionStringHelper.IsEmptyString(value))
				return null;

			value = value.Replace("}", "");
			value = value.Replace("{", "");
			string[] ss = value.Split(',', ' ');
			short[] a = new short[ss.Length];
			for (int i = 0; i < ss.Length; i++)
				a[i] = short.Parse(ss[i]);
			return a;
		}

		/// <summary>
		/// The typed getters from here on share one shape. Length -1 or 0 gives the type's empty or
		/// null value. The native type goes to its virtual Parse or Read hook, and text-like types
		/// go to the type's own Parse. Anything else throws InvalidOperationException with the
		/// ConvertFailed message, naming TypeName and the target type.
		/// </summary>
		public virtual PgSqlRow GetRow(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return null;

			switch (FieldType)
			{
				case PgSqlType.Row:
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return ParseRow(bytes, offset, count);
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlRow)));
			}
		}

		public virtual PgSqlPath GetPath(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlPath.Empty;

			switch (FieldType)
			{
				case PgSqlType.Path:
					return ParsePath(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlPath.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlPath)));
			}
		}

		public virtual PgSqlLSeg GetLineSegment(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlLSeg.Empty;

			switch (FieldType)
			{
				case PgSqlType.LSeg:
					return ParseLineSegment(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlLSeg.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlLSeg)));
			}
		}

		public virtual PgSqlLine GetLine(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlLine.NullValue;

			switch (FieldType)
			{
				case PgSqlType.Line:
					return ParseLine(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlLine.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlLine)));
			}
		}

		public virtual PgSqlInterval GetInterval(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlInterval.Null;

			switch (FieldType)
			{
				case PgSqlType.Interval:
					return ParseInterval(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlInterval.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlInterval)));
			}
		}

		/// <summary>
		/// Unlike most typed getters, the default case does not throw: it converts the base
		/// DateTime. Text is trimmed before parsing.
		/// </summary>
		public virtual PgSqlTimeStamp GetDate(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlTimeStamp.Empty;

			switch (FieldType)
			{
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlTimeStamp.Parse(GetRawText(bytes, offset, count).Trim());
				case PgSqlType.Date:
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					return ParseTimestamp(bytes, offset, count, FieldType);
				default:
					return PgSqlTimeStamp.FromDateTime(base.GetDateTime(bytes, offset, count));
			}
		}

		/// <summary>
		/// Interval is accepted and turned into a time of day by PgSqlTime.FromInterval. Other
		/// types fall back to the base TimeSpan rather than throwing.
		/// </summary>
		public virtual PgSqlTime GetTime(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlTime.Null;

			switch (FieldType)
			{
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlTime.Parse(GetRawText(bytes, offset, count).Trim());
				case PgSqlType.Interval:
					return PgSqlTime.FromInterval(ParseInterval(bytes, offset, count));
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					return ParseTime(bytes, offset, count, FieldType);
				default:
					return PgSqlTime.FromTimeSpan(base.GetTimeSpan(bytes, offset, count));
			}
		}

		public virtual PgSqlCircle GetCircle(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlCircle.Empty;

			switch (FieldType)
			{
				case PgSqlType.Circle:
					return ParseCircle(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlCircle.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlCircle)));
			}
		}

		public virtual PgSqlBox GetBox(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlBox.Empty;

			switch (FieldType)
			{
				case PgSqlType.Box:
					return ParseBox(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlBox.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlBox)));
			}
		}

		public virtual PgSqlPolygon GetPolygon(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlPolygon.Empty;

			switch (FieldType)
			{
				case PgSqlType.Polygon:
					return ParsePolygon(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlPolygon.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlPolygon)));
			}
		}

		public virtual PgSqlPoint GetPoint(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlPoint.Empty;

			switch (FieldType)
			{
				case PgSqlType.Point:
					return ParsePoint(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlPoint.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlPoint)));
			}
		}

		/// <summary>
		/// Text input and the ParseIntRange hook both call PgSqlInt32Range.Parse6, so in this class
		/// both paths accept the same syntax. The other range getters follow the same pairing.
		/// </summary>
		public virtual PgSqlInt32Range GetIntRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlInt32Range.Empty;

			switch (FieldType)
			{
				case PgSqlType.IntRange:
					return ParseIntRange(bytes, offset, length);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlInt32Range.Parse6(GetRawText(bytes, offset, length));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlInt32Range)));
			}
		}

		public virtual PgSqlInt64Range GetBigIntRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlInt64Range.Empty;

			switch (FieldType)
			{
				case PgSqlType.BigIntRange:
					return ParseBigIntRange(bytes, offset, length);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlInt64Range.Parse5(GetRawText(bytes, offset, length));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlInt64Range)));
			}
		}

		public virtual PgSqlNumericRange GetNumericRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlNumericRange.Empty;

			switch (FieldType)
			{
				case PgSqlType.NumericRange:
					return ParseNumericRange(bytes, offset, length);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlNumericRange.Parse4(GetRawText(bytes, offset, length));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlNumericRange)));
			}
		}

		public virtual PgSqlTimestampRange GetTimestampRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlTimestampRange.Empty;

			switch (FieldType)
			{
				case PgSqlType.TimeStampRange:
					return ParseTimestampRange(bytes, offset, length);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlTimestampRange.Parse7(GetRawText(bytes, offset, length));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlTimestampRange)));
			}
		}

		public virtual PgSqlTimestampTzRange GetTimestampTZRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlTimestampTzRange.Empty;

			switch (FieldType)
			{
				case PgSqlType.TimeStampTZRange:
					return ParseTimestampTZRange(bytes, offset, length);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlTimestampTzRange.Parse3(GetRawText(bytes, offset, length));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlTimestampTzRange)));
			}
		}

		public virtual PgSqlDateRange GetDateRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlDateRange.Empty;

			switch (FieldType)
			{
				case PgSqlType.DateRange:
					return ParseDateRange(bytes, offset, length);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlDateRange.Parse2(GetRawText(bytes, offset, length));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlDateRange)));
			}
		}

		/// <summary>
		/// MacAddr8 has its own hook. Here it reads the same text as MacAddr, but a subclass can
		/// override it separately.
		/// </summary>
		public virtual PgSqlMacAddress GetMacAddress(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlMacAddress.Null;

			switch (FieldType)
			{
				case PgSqlType.MacAddr:
					return ReadMacAddress(bytes, offset, count);
				case PgSqlType.MacAddr8:
					return ReadMacAddress8(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlMacAddress.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlMacAddress)));
			}
		}

		/// <summary>
		/// Text form only. The empty check repeats the caller's so the hook also handles empty
		/// input when called directly.
		/// </summary>
		protected virtual PgSqlMacAddress ReadMacAddress(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlMacAddress.Null;

			return PgSqlMacAddress.Parse(GetRawText(bytes, offset, count));
		}

		protected virtual PgSqlMacAddress ReadMacAddress8(byte[] bytes, int offset, int count)
		{
			return ReadMacAddress(bytes, offset, count);
		}

		public virtual PgSqlInet GetInetAddress(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlInet.Null;

			switch (FieldType)
			{
				case PgSqlType.Inet:
				case PgSqlType.CIdr:
					return ReadInet(bytes, offset, count);
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlInet.Parse(GetRawText(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(PgSqlInet)));
			}
		}

		protected virtual PgSqlInet ReadInet(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlInet.Null;

			return PgSqlInet.Parse(GetRawText(bytes, offset, count));
		}

		/// <summary>
		/// Decodes int2vector values. Text format parses the brace list. Binary format has two
		/// layouts, chosen by ReverseByteOrder.
		/// </summary>
		public virtual short[] GetInt16Array(byte[] bytes, int offset, int count)
		{
			short[] result = null;
			if (!TextFormat)
			{
				if (ReverseByteOrder)
				{
					// count becomes the number of two-byte slots. Each slot is read with
					// BitConverter in machine order and then swapped by NetworkToHostOrder, so the
					// big-endian bytes 00 05 give 5 on a little-endian host.
					count /= 2;
					result = new short[count];
					for (int i = 0; i < count; i++)
					{
						unchecked
						{
							result[i] = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bytes, offset + i * 2));
						}
						// A zero value ends the list: the elements before it are copied into a
						// shorter array, so {3, 7, 0, 9} yields {3, 7}.
						if (result[i] == 0)
						{
							short[] finalRes = new short[i];
							// BlockCopy counts bytes, hence i * 2 for i shorts.
							Buffer.BlockCopy(result, 0, finalRes, 0, i * 2);
							return finalRes;
						}
					}
					return result;
				}

				// This layout skips a 20-byte header and then reads 6-byte entries whose last two
				// bytes hold the value big-endian. For a count of 32 that gives (32-20)/6 = 2
				// elements, from bytes offset+24..25 and offset+30..31. A count of 20 or less, or
				// a null array, leaves the result null.
				int berForIpV4Length = 20;
				if (bytes != null && count > berForIpV4Length) { //header have 20 bytes
					result = new short[(count - berForIpV4Length) / 6];
					for (int i = berForIpV4Length + offset, j = 0; i < offset + count; i += 6, j++)
					{
						unchecked
						{
							result[j] = (short)(bytes[i + 4] * 256 + bytes[i + 5]);
						}
					}
				}
			}
			else
			{
				result = ParseShortArray(GetRawText(bytes, offset, count));
			}

			return result;
		}

		/// <summary>
		/// Only the two OID vector types are accepted. Their text comes from GetString and is
		/// parsed by ParseIntArray.
		/// </summary>
		public virtual int[] GetInt32Array(byte[] bytes, int offset, int count)
		{
			switch (FieldType)
			{
				case OidVectorType:
				case ExtendedOidVectorType:
					{
						if (bytes == null)
							return null;

						return ParseIntArray(GetString(bytes, offset, count));
					}
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(int[])));
			}
		}

		/// <summary>
		/// ByteA goes through BitArray(byte[]), which takes each byte's bits least-significant
		/// first. Text is parsed by ParseBitString, and Bit or VarBit by ParseBitArray.
		/// </summary>
		public virtual BitArray GetBitArray(byte[] bytes, int offset, int count)
		{
			switch (FieldType)
			{
				case PgSqlType.ByteA:
					return new BitArray(GetBytesValue(bytes, offset, count));
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return ParseBitString(GetRawText(bytes, offset, count));
				case PgSqlType.Bit:
				case PgSqlType.VarBit:
					return ParseBitArray(bytes, offset, count);
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(BitArray)));
			}
		}

		/// <summary>
		/// Money is parsed from its text. The integer and floating types are read with their value
		/// readers and widened with Convert.ToDecimal, and any other type throws. GetBoolean,
		/// GetDouble and the integer getters rely on this method for Money fields.
		/// </summary>
		public virtual decimal GetMoney(byte[] bytes, int offset, int count)
		{
			switch (FieldType)
			{
				case PgSqlType.Money:
					return ParseMoney(bytes, offset, count);
				case PgSqlType.Int:
					return Convert.ToDecimal(GetInt32Value(bytes, offset, count));
				case PgSqlType.BigInt:
					return Convert.ToDecimal(GetInt64Value(bytes, offset, count));
				case PgSqlType.SmallInt:
					return Convert.ToDecimal(GetInt16Value(bytes, offset, count));
				case PgSqlType.Real:
					return Convert.ToDecimal(GetFloatValue(bytes, offset, count));
				case PgSqlType.Double:
					return Convert.ToDecimal(GetDoubleValue(bytes, offset, count));
				default:
					throw new InvalidOperationException(
						string.Format(ExceptionMessages.GetString("ConvertFailed"), TypeName, typeof(decimal)));
			}
		}

		/// <summary>
		/// For text-like columns, the element type is looked up from TypeOid in DataTypeMap, the
		/// same lookup that ParseArray uses.
		/// </summary>
		public virtual PgSqlArray GetArray(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlArray.Empty;

			switch (FieldType)
			{
				case PgSqlType.Text:
				case PgSqlType.Char:
				case PgSqlType.VarChar:
					return PgSqlArray.Parse(GetRawText(bytes, offset, count), DataTypeMap.GetElementType(TypeOid));
				default:
					return ParseArray(bytes, offset, count);
			}
		}

		/// <summary>
		/// Reports the CLR type that ConvertValue produces. Each case mirrors a branch there, so
		/// the two switches must change together.
		/// </summary>
		public Type GetClrType()
		{
			switch (FieldType)
			{
				case PgSqlType.Box:
					return typeof(PgSqlBox);
				case PgSqlType.Circle:
					return typeof(PgSqlCircle);
				case PgSqlType.Interval:
					return typeof(PgSqlInterval);
				case PgSqlType.Date:
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					return typeof(PgSqlTimeStamp);
				case PgSqlType.LSeg:
					return typeof(PgSqlLSeg);
				case PgSqlType.Line:
					{
						// Servers whose NormalizedVersion compares below "09.04" with
						// String.Compare, for example "09.03", get line columns reported as
						// PgSqlLSeg. With no internal connection, or a ClosedConnectionImpl, the
						// test is skipped and PgSqlLine is used.
						if (Connection.InternalConnection != null && !(Connection.InternalConnection is Devart.Common.ClosedConnectionImpl) &&
							String.Compare(Connection.InternalConnection.NormalizedVersion, "09.04") < 0)
							return typeof(PgSqlLSeg);
						return typeof(PgSqlLine);
					}
				case PgSqlType.Path:
					return typeof(PgSqlPath);
				case PgSqlType.Point:
					return typeof(PgSqlPoint);
				case PgSqlType.Polygon:
					return typeof(PgSqlPolygon);
				case PgSqlType.MacAddr:
				case PgSqlType.MacAddr8:
					return typeof(PgSqlMacAddress);
				case PgSqlType.Inet:
				case PgSqlType.CIdr:
					return typeof(PgSqlInet);
				case PgSqlType.Row:
					return typeof(PgSqlRow);
				case PgSqlType.Text:
					return typeof(PgSqlString);
				case PgSqlType.ByteA:
					return typeof(PgSqlBlob);
				case PgSqlType.Array:
					return typeof(PgSqlArray);
				case PgSqlType.IntRange:
					return typeof(PgSqlInt32Range);
				case PgSqlType.BigIntRange:
					return typeof(PgSqlInt64Range);
				case PgSqlType.NumericRange:
					return typeof(PgSqlNumericRange);
				case PgSqlType.TimeStampRange:
					return typeof(PgSqlTimestampRange);
				case PgSqlType.TimeStampTZRange:
					return typeof(PgSqlTimestampTzRange);
				case PgSqlType.DateRange:
					return typeof(PgSqlDateRange);
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					return typeof(PgSqlTime);
				case PgSqlType.VarChar:
					// VarChar with the cursor OID reports PgSqlCursor. Other VarChar columns and
					// all unlisted types defer to PgSqlUtils.PgSqlTypeToType.
					if (TypeOid == RefCursorOid)
						return typeof(PgSqlCursor);
					return PgSqlUtils.PgSqlTypeToType(TypeOid, UseDateTimeOffset);
				default:
					return PgSqlUtils.PgSqlTypeToType(TypeOid, UseDateTimeOffset);
			}
		}

		/// <summary>
		/// Builds provider objects rather than plain CLR values. The cursor OID is tested before
		/// the switch and wraps the cursor name in a PgSqlCursor bound to this connection. Unlisted
		/// types fall through to GetValue.
		/// </summary>
		public object ConvertValue(byte[] bytes, int offset, int length)
		{
			if (TypeOid == RefCursorOid)
				return new PgSqlCursor(GetString(bytes, offset, length), Connection);

			switch (FieldType)
			{
				case PgSqlType.ByteA:
					return new PgSqlBlob(GetBytes(bytes, offset, length));
				case PgSqlType.Box:
					return GetBox(bytes, offset, length);
				case PgSqlType.Circle:
					return GetCircle(bytes, offset, length);
				case PgSqlType.Interval:
					return GetInterval(bytes, offset, length);
				case PgSqlType.Date:
				case PgSqlType.TimeStamp:
				case PgSqlType.TimeStampTZ:
					return GetDate(bytes, offset, length);
				case PgSqlType.Time:
				case PgSqlType.TimeTZ:
					return GetTime(bytes, offset, length);
				case PgSqlType.LSeg:
					return GetLineSegment(bytes, offset, length);
				case PgSqlType.Line:
					{
						// Uses the same version test as GetClrType, so the returned object matches
						// the reported type.
						if (Connection.InternalConnection != null && !(Connection.InternalConnection is Devart.Common.ClosedConnectionImpl) &&
							String.Compare(Connection.InternalConnection.NormalizedVersion, "09.04") < 0)
							return GetLineSegment(bytes, offset, length);
						return GetLine(bytes, offset, length);
					}
				case PgSqlType.Path:
					return GetPath(bytes, offset, length);
				case PgSqlType.Point:
					return GetPoint(bytes, offset, length);
				case PgSqlType.Polygon:
					return GetPolygon(bytes, offset, length);
				case PgSqlType.MacAddr:
				case PgSqlType.MacAddr8:
					return GetMacAddress(bytes, offset, length);
				case PgSqlType.Inet:
				case PgSqlType.CIdr:
					return GetInetAddress(bytes, offset, length);
				case PgSqlType.IntRange:
					return GetIntRange(bytes, offset, length);
				case PgSqlType.BigIntRange:
					return GetBigIntRange(bytes, offset, length);
				case PgSqlType.NumericRange:
					return GetNumericRange(bytes, offset, length);
				case PgSqlType.TimeStampRange:
					return GetTimestampRange(bytes, offset, length);
				case PgSqlType.TimeStampTZRange:
					return GetTimestampTZRange(bytes, offset, length);
				case PgSqlType.DateRange:
					return GetDateRange(bytes, offset, length);
				case PgSqlType.Array:
					return GetArray(bytes, offset, length);
				case PgSqlType.Row:
					return GetRow(bytes, offset, length);
				case PgSqlType.Text:
					// Text handles SQL NULL itself and returns PgSqlString.NullValue, because
					// GetString only special-cases length 0.
					if (length == -1 || bytes == null)
						return PgSqlString.NullValue;
					else
						return new PgSqlString(GetString(bytes, offset, length));
				default:
					return GetValue(bytes, offset, length);
			}
		}

		/// <summary>
		/// These text-form hooks are used by the getters above. Each returns the type's empty value
		/// for length -1 or 0 and otherwise parses the decoded text. The binary reader subclass can
		/// override them.
		/// </summary>
		protected virtual PgSqlPath ParsePath(byte[] value, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlPath.Empty;
			return PgSqlPath.Parse(GetRawText(value, offset, length));
		}

		protected virtual PgSqlBox ParseBox(byte[] value, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlBox.Empty;
			return PgSqlBox.Parse(GetRawText(value, offset, length));
		}

		protected virtual PgSqlLSeg ParseLineSegment(byte[] value, int offset, int length)
		{
			// LSeg and Line also treat a null array as empty.
			if (value == null || length == -1 || length == 0)
				return PgSqlLSeg.Empty;
			return PgSqlLSeg.Parse(GetRawText(value, offset, length));
		}

		protected virtual PgSqlLine ParseLine(byte[] value, int offset, int length)
		{
			if (value == null || length == -1 || length == 0)
				return PgSqlLine.NullValue;
			return PgSqlLine.Parse(GetRawText(value, offset, length));
		}

		protected virtual PgSqlCircle ParseCircle(byte[] value, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlCircle.Empty;
			return PgSqlCircle.Parse(GetRawText(value, offset, count));
		}

		protected virtual PgSqlPoint ParsePoint(byte[] value, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlPoint.Empty;
			return PgSqlPoint.Parse(GetRawText(value, offset, length));
		}

		protected virtual PgSqlPolygon ParsePolygon(byte[] value, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlPolygon.Empty;
			return PgSqlPolygon.Parse(GetRawText(value, offset, length));
		}

		protected virtual PgSqlArray ParseArray(byte[] value, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlArray.Empty;
			return PgSqlArray.Parse(GetRawText(value, offset, length), DataTypeMap.GetElementType(TypeOid));
		}

		protected virtual PgSqlInt32Range ParseIntRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlInt32Range.Empty;

			return PgSqlInt32Range.Parse6(GetRawText(bytes, offset, length));
		}

		protected virtual PgSqlInt64Range ParseBigIntRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlInt64Range.Empty;

			return PgSqlInt64Range.Parse5(GetRawText(bytes, offset, length));
		}

		protected virtual PgSqlNumericRange ParseNumericRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlNumericRange.Empty;

			return PgSqlNumericRange.Parse4(GetRawText(bytes, offset, length));
		}

		protected virtual PgSqlTimestampRange ParseTimestampRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlTimestampRange.Empty;

			return PgSqlTimestampRange.Parse7(GetRawText(bytes, offset, length));
		}

		protected virtual PgSqlTimestampTzRange ParseTimestampTZRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlTimestampTzRange.Empty;

			return PgSqlTimestampTzRange.Parse3(GetRawText(bytes, offset, length));
		}

		protected virtual PgSqlDateRange ParseDateRange(byte[] bytes, int offset, int length)
		{
			if (length == -1 || length == 0)
				return PgSqlDateRange.Empty;

			return PgSqlDateRange.Parse2(GetRawText(bytes, offset, length));
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Goes through PgSqlTimeStamp using FieldType, so Date, TimeStamp and TimeStampTZ text is
		/// interpreted per type before it is unwrapped to a DateTime.
		/// </summary>
		protected override DateTime GetDateTimeValue(byte[] bytes, int offset, int count)
		{
			return PgSqlUtils.PgSqlTimeStampConvert(GetRawText(bytes, offset, count), FieldType).GetUnderlyingValue();
		}

		/// <summary>
		/// The out offset starts as the server zone offset for the current moment. If the parsed
		/// value carries a zone, it is replaced by the offset for the parsed value itself, so a
		/// date in another daylight-saving period gets that period's offset.
		/// </summary>
		protected virtual DateTime ParseDateTimeWithOffset(byte[] bytes, int offset, int count, out TimeSpan offsetSpan)
		{
			offsetSpan = ServerTimeZone.GetOffsetFor(DateTime.Now);

			PgSqlTimeStamp timeStamp = PgSqlUtils.PgSqlTimeStampConvert(GetRawText(bytes, offset, count), FieldType);
			DateTime result = timeStamp.GetUnderlyingValue();
			if (timeStamp.HasTimeZone)
				offsetSpan = ServerTimeZone.GetOffsetFor(result);

			return result;
		}

		/// <summary>
		/// Time text is parsed into PgSqlTime according to FieldType and then converted to a
		/// TimeSpan.
		/// </summary>
		protected override TimeSpan GetTimeSpanValue(byte[] bytes, int offset, int count)
		{
			return PgSqlTime.ToTimeSpan(PgSqlUtils.PgSqlTimeConvert(GetRawText(bytes, offset, count), FieldType));
		}

		/// <summary>
		/// Parses time or timetz text with the interval parser and anchors the result on
		/// 2000-01-01. timeZone stays int.MaxValue when the text carries no zone.
		/// </summary>
		protected virtual DateTimeOffset ParseIntervalOffset(byte[] bytes, int offset, int count)
		{
			int timeZone = int.MaxValue;
			sbyte[] arrayDateTime = null;
			int year, month, weeks, days;
			double seconds;
			PgSqlUtils.ParseInterval(bytes, offset, count, out year, out month, out weeks, out days, ref arrayDateTime, out seconds, out timeZone);
			int resDay = 1;
			// An hour of 24 or more rolls into the next day, so 25:10 becomes 01:10 on 2000-01-02.
			if (arrayDateTime[0] >= 24)
			{
				arrayDateTime[0] = Convert.ToSByte(arrayDateTime[0] - 24);
				resDay++;
			}

			// The zone in seconds is negated to form the offset, so a timeZone of -3600 gives
			// +01:00. Without a zone, the DateTime is converted implicitly, which applies the
			// local zone's offset.
			if (timeZone != int.MaxValue)
				return new DateTimeOffset(2000, 1, resDay, arrayDateTime[0], arrayDateTime[1], arrayDateTime[2],
					(int)(seconds * 1000), new TimeSpan(0, 0, -1 * timeZone));
			else
				return new DateTime(2000, 1, resDay, arrayDateTime[0], arrayDateTime[1], arrayDateTime[2],
					(int)(seconds * 1000));
		}

		/// <summary>
		/// Weeks are folded into days, so 2 weeks 3 days gives 17 days. arrayDateTime supplies
		/// hour, minute and second. seconds times 1000 is truncated to an int before it is passed
		/// on, so 0.1239 gives 123.
		/// </summary>
		protected virtual PgSqlInterval ParseInterval(byte[] bytes, int offset, int count)
		{
			if (count == -1 || count == 0)
				return PgSqlInterval.Null;

			sbyte[] arrayDateTime = null;
			int year, month, weeks, days;
			double seconds;
			int tz;
			PgSqlUtils.ParseInterval(bytes, offset, count, out year, out month, out weeks, out days, ref arrayDateTime, out seconds, out tz);

			return new PgSqlInterval(year, month, days + weeks * 7, arrayDateTime[0], arrayDateTime[1], arrayDateTime[2],
				(double)(int)(seconds * 1000));
		}

		/// <summary>
		/// Empty input gives PgSqlTimeStamp.Empty. Otherwise the type argument, not FieldType,
		/// decides how PgSqlUtils reads the text.
		/// </summary>
		protected virtual PgSqlTimeStamp ParseTimestamp(byte[] bytes, int offset, int count, PgSqlType type)
		{
			if (count == -1 || count == 0)
				return PgSqlTimeStamp.Empty;

			return PgSqlUtils.PgSqlTimeStampConvert(GetRawText(bytes, offset, count), type);
		}

		protected virtual PgSqlTime ParseTime(byte[] bytes, int offset, int count, PgSqlType type)
		{
			if (count == -1 || count == 0)
				return PgSqlTime.Null;

			return PgSqlUtils.PgSqlTimeConvert(GetRawText(bytes, offset, count), type);
		}

		/// <summary>
		/// Trims braces only at the ends, so "{4,5}" gives {4, 5}. "{}" gives an empty array, and
		/// null or empty input gives null. Elements are parsed with int.Parse under the current
		/// culture.
		/// </summary>
		internal static int[] ParseIntArray(string Value)
		{
			if (ConnectionStringHelper.IsEmptyString(Value))
				return null;

			var intRow = Value.TrimStart('{').TrimEnd('}');
			if (ConnectionStringHelper.IsEmptyString(intRow))
				return new int[0];

			var ss = intRow.Split(',', ' ');
			var a = new int[ss.Length];
			for (var i = 0; i < ss.Length; i++)
				a[i] = int.Parse(ss[i]);
			return a;
		}

		/// <summary>
		/// Builds the amount from the digits alone and then divides by 100, so the text must always
		/// carry exactly two fraction digits. "$1,234.56" gives 123456/100 = 1234.56, but "$5"
		/// gives 0.05. Any '-' anywhere makes it negative. The amount is accumulated as a decimal.
		/// </summary>
		protected virtual decimal ParseMoney(byte[] bytes, int offset, int count)
		{
			string value = GetRawText(bytes, offset, count);

			bool sign = false;
			decimal money = 0;
			// Characters other than '-', '$', ',', '.' and numeric characters are ignored, so
			// spaces or other symbols do not stop the scan.
			foreach (char ch in value.ToCharArray())
				if (ch == '-')
					sign = true;
				else
					switch (ch)
					{
						case '$':
						case ',':
						case '.':
							break;
						default:
							if (Char.IsNumber(ch))
								money = money * 10 + Byte.Parse(ch.ToString());
							break;
					}

			return sign ?
				(decimal)(-money) / new decimal(100) :
				(decimal)money / new decimal(100);
		}

		/// <summary>
		/// Decodes through the field's Encoding into a char array and then builds a string from it.
		/// </summary>
		protected override string GetRawString(byte[] bytes, int offset, int count)
		{
			return new string(Encoding.GetChars(bytes, offset, count));
		}

		/// <summary>
		/// Treats '1' as set and any other byte as clear, with positions reversed so the last
		/// character is bit 0. For example, "110" sets bits 1 and 2 and leaves bit 0 clear. The
		/// array length equals the byte count.
		/// </summary>
		protected virtual BitArray ParseBitArray(byte[] bytes, int offset, int length)
		{
			BitArray result = new BitArray(length);
			int end = offset + length - 1;
			for (int i = offset; i <= end; ++i)
				if (bytes[i] == (byte)'1')
					result.Set(end - i, true);
			return result;
		}

		/// <summary>
		/// Spaces are removed first, and any character other than '0' or '1' throws CannotConvert.
		/// Bit order is reversed as in ParseBitArray.
		/// </summary>
		internal static BitArray ParseBitString(string value)
		{
			value = value.Replace(" ", "");
			BitArray result = new BitArray(value.Length);
			int end = value.Length - 1;
			for (int i = 0; i <= end; ++i)
				if (value[i] == '1')
					result.Set(end - i, true);
				else if (value[i] == '0')
					result.Set(end - i, false);
				else
					throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
			return result;
		}

		/// <summary>
		/// Skips leading characters until the first letter or digit and decides by that one
		/// character alone, so " true", "yes" and "1" are true and "no" is false. The input must
		/// contain a letter or digit, and an unknown first character throws
		/// Can_Not_Convert_To_Bool.
		/// </summary>
		internal static bool ParseBooleanText(string value)
		{
			int firstLetter = 0;
			for (; firstLetter < value.Length; ++firstLetter)
				if (Char.IsLetter(value[firstLetter]) || Char.IsDigit(value[firstLetter]))
					break;

			switch (value[firstLetter])
			{
				case 't':
				case 'y':
				case '1':
				case 'T':
				case 'Y':
					return true;
				case 'f':
				case 'n':
				case '0':
				case 'F':
				case 'N':
					return false;
				default:
					throw new PgSqlException(ExceptionMessages.GetString("Can_Not_Convert_To_Bool"));
			}
		}

		protected override bool GetBooleanValue(byte[] bytes, int offset, int count)
		{
			return ParseBooleanText(GetRawText(bytes, offset, count));
		}

		/// <summary>
		/// Uses Guid(string), so the text must be in one of the formats that constructor accepts.
		/// </summary>
		protected override Guid GetGuid(byte[] bytes, int offset, int count)
		{
			return new Guid(GetRawText(bytes, offset, count));
		}

		/// <summary>
		/// Unlike GetBytes, this has no null check, and non-ByteA types also use the escaped
		/// decoding.
		/// </summary>
		protected override byte[] GetBytesValue(byte[] bytes, int offset, int length)
		{
			if (FieldType == PgSqlType.ByteA && HexEncoded)
				return PgSqlUtils.HexBinaryStringToBytes(bytes, offset, length, Encoding);
			else
				return PgSqlUtils.EscapedBinaryStringToBytes(bytes, offset, length, Encoding);
		}

		/// <summary>
		/// Needs FieldType Row and a composite type already cached for TypeOid; if either is
		/// missing, it throws CannotConvert.
		/// </summary>
		protected virtual PgSqlRow ParseRow(byte[] bytes, int offset, int count)
		{
			if (FieldType != PgSqlType.Row)
				throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
			PgSqlCompositeType compositeType = PgSqlCompositeType.GetCachedById(TypeOid);
			if (compositeType == null)
				throw new PgSqlException(ExceptionMessages.GetString("CannotConvert"));
			return PgSqlRow.ParseBytes(compositeType, bytes, offset, count, Encoding, 0);
		}

		/// <summary>
		/// The integer readers here parse decoded text under the current culture. Int32, double and
		/// float go through PgInt32, PgDouble and PgSingle instead.
		/// </summary>
		protected override byte GetByte(byte[] bytes, int offset, int count)
		{
			return Byte.Parse(GetRawText(bytes, offset, count));
		}

		protected override double GetDoubleValue(byte[] value, int offset, int length)
		{
			return PgDouble(value, offset, length);
		}

		protected override float GetFloatValue(byte[] value, int offset, int length)
		{
			return PgSingle(value, offset, length);
		}

		protected override ulong GetUInt64(byte[] bytes, int offset, int count)
		{
			return ulong.Parse(GetRawText(bytes, offset, count));
		}

		protected override long GetInt64Value(byte[] bytes, int offset, int count)
		{
			return long.Parse(GetRawText(bytes, offset, count));
		}

		protected override uint GetUInt32(byte[] bytes, int offset, int count)
		{
			return uint.Parse(GetRawText(bytes, offset, count));
		}

		protected override int GetInt32Value(byte[] bytes, int offset, int count)
		{
			return PgInt32(bytes, offset, count);
		}

		protected override ushort GetUInt16(byte[] bytes, int offset, int count)
		{
			return ushort.Parse(GetRawText(bytes, offset, count));
		}

		protected override short GetInt16Value(byte[] bytes, int offset, int count)
		{
			return short.Parse(GetRawText(bytes, offset, count));
		}

		/// <summary>
		/// Returns only the first decoded character of the range.
		/// </summary>
		protected override char GetCharValue(byte[] bytes, int offset, int count)
		{
			return Encoding.GetChars(bytes, offset, count)[0];
		}

		/// <summary>
		/// The central text decoder behind almost every parser in this class. A null array yields
		/// null, which callers pass on to their parsers.
		/// </summary>
		protected override string GetRawText(byte[] bytes, int offset, int count)
		{
			if (bytes == null)
				return null;
			return Encoding.GetString(bytes, offset, count);
		}

		#endregion

	}
}
