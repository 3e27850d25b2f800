using System;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Devart.Common;

namespace Devart.Data.SQLite 
{
	internal class SQLiteTypeConverter
	{
		/// <summary>
		/// Indexed by the numeric value of TypeCode, from Empty = 0 to String = 18. Position 17 has
		/// no TypeCode, so entries must stay in exactly this order.
		/// </summary>
		private static DbType[] types = new DbType[]
		{
			/*Empty*/          DbType.Object,
			/*Object*/         DbType.Binary,
			/*DBNull*/	       DbType.Object,
			/*Boolean*/        DbType.Boolean,				
			/*Char*/           DbType.SByte,         
			/*SByte*/          DbType.SByte,
			/*Byte*/           DbType.Byte,
			/*Int16*/          DbType.Int16,
			/*UInt16*/         DbType.UInt16,
			/*Int32*/          DbType.Int32,
			/*UInt32*/         DbType.UInt32,
			/*Int64*/          DbType.Int64,
			/*UInt64*/         DbType.UInt64,
			/*Single*/         DbType.Single,
			/*Double*/         DbType.Double,
			/*Decimal*/        DbType.Decimal,
			/*DateTime*/       DbType.DateTime,
			/*unused*/         DbType.Object,
			/*String*/         DbType.String
		};

		/// <summary>
		/// Indexed by the numeric value of DbType, from AnsiString = 0 to Xml = 25. Int32.MaxValue
		/// marks a variable-length type.
		/// </summary>
		private static int[] sizes = new int[]
		{
			/*AnsiString*/     Int32.MaxValue,
			/*Binary*/         Int32.MaxValue,
			/*Byte*/	       1,
			/*Boolean*/        1,				
			/*Currency*/       8,         
			/*Date*/           8,
			/*DateTime*/       8,
			/*Decimal*/        8,
			/*Double*/         8,
			/*Guid*/           16,
			/*Int16*/          2,
			/*Int32*/          4,
			/*Int64*/          8,
			/*Object*/         Int32.MaxValue,
			/*SByte*/          1,
			/*Single*/         4,
			/*String*/         Int32.MaxValue,
			/*Time*/           8,
			/*UInt16*/         2,
			/*UInt32*/	       4,
            /*UInt64*/         8,
            /*VarNumeric*/     8,
			/*AnsiStringFixedLength*/ Int32.MaxValue,
			/*StringFixedLength*/ Int32.MaxValue,
			/*unused*/         Int32.MaxValue,
			/*Xml*/            Int32.MaxValue
		};

		/// <summary>
		/// Indexed by DbType value. Numeric entries give the digit count, such as 10 for Int32 or
		/// 53 bits for Double, and DBNull.Value marks a type with no fixed size.
		/// </summary>
		private static object[] dbparamSizes = new object[]
		{
			/*AnsiString*/     DBNull.Value,
			/*Binary*/         DBNull.Value,
			/*Byte*/	       3,
			/*Boolean*/        DBNull.Value,				
			/*Currency*/       19,         
			/*Date*/           DBNull.Value,
			/*DateTime*/       DBNull.Value,
			/*Decimal*/        53,
			/*Double*/         53,
			/*Guid*/           DBNull.Value,
			/*Int16*/          5,
			/*Int32*/          10,
			/*Int64*/          19,
			/*Object*/         DBNull.Value,
			/*SByte*/          3,
			/*Single*/         24,
			/*String*/         DBNull.Value,
			/*Time*/           DBNull.Value,
			/*UInt16*/         5,
			/*UInt32*/	       10,
            /*UInt64*/         19,
            /*VarNumeric*/     53,
			/*AnsiStringFixedLength*/ DBNull.Value,
			/*StringFixedLength*/ DBNull.Value,
			/*unused*/         DBNull.Value,
			/*Xml*/            DBNull.Value
		};

		/// <summary>
		/// Indexed by DbType value, in the same order as the two tables above. Currency keeps 4
		/// decimal places and integer types keep 0.
		/// </summary>
		private static object[] dbparamPrecisions = new object[]
		{
			/*AnsiString*/     DBNull.Value,
			/*Binary*/         DBNull.Value,
			/*Byte*/	       0,
			/*Boolean*/        DBNull.Value,				
			/*Currency*/       4,         
			/*Date*/           DBNull.Value,
			/*DateTime*/       DBNull.Value,
			/*Decimal*/        DBNull.Value,
			/*Double*/         DBNull.Value,
			/*Guid*/           DBNull.Value,
			/*Int16*/          0,
			/*Int32*/          0,
			/*Int64*/          0,
			/*Object*/         DBNull.Value,
			/*SByte*/          0,
			/*Single*/         DBNull.Value,
			/*String*/         DBNull.Value,
			/*Time*/           DBNull.Value,
			/*UInt16*/         0,
			/*UInt32*/	       0,
            /*UInt64*/         0,
            /*VarNumeric*/     0,
			/*AnsiStringFixedLength*/ DBNull.Value,
			/*StringFixedLength*/ DBNull.Value,
			/*unused*/         DBNull.Value,
			/*Xml*/            DBNull.Value
		};


		/// <summary>
		/// Returns the dbtype assoiciated with the given .NET type
		/// </summary>
		/// <param name="type">The .NET value to find a SQLite type associated</param>
		/// <returns>One of the types matching the supplied value</returns>
		internal static DbType ToDbType(Type type) 
		{
			// The wrapper types are checked before TypeCode because all of them report
			// TypeCode.Object.
			if (type == typeof(SQLiteString)) 
				return DbType.String; 
			else if (type == typeof(SQLiteBlob)) 
				return DbType.Binary; 
			else if (type == typeof(SQLiteDateTime)) 
				return DbType.DateTime; 

			TypeCode tc = Type.GetTypeCode(type);
			if (tc == TypeCode.Object) 
			{
				if (type == typeof(TimeSpan))
					return DbType.Time; 

				if (type == typeof(byte[]))
					return DbType.Binary; 

				if (type == typeof(System.Guid))
					return DbType.Guid; 

				// Any other object type falls back to String.
				return DbType.String;
			}
			// Char maps to SByte through the table.
			return SQLiteTypeConverter.types[(int)tc];
		}


		internal static Type GetClrType(SQLiteType sqliteType)
		{
			switch (sqliteType)
			{
				case SQLiteType.Uninitialized:
					return null;
				case SQLiteType.Int16:
					return typeof(Int16);
				case SQLiteType.Int32:
					return typeof(Int32);
				case SQLiteType.Int64:
					return typeof(Int64);
				case SQLiteType.Double:
					return typeof(Double);
				case SQLiteType.Text:
					return typeof(String);
				case SQLiteType.Blob:
					return typeof(Byte[]);
				case SQLiteType.Null:
					return typeof(DBNull);
				case SQLiteType.DateTime:
					return typeof(DateTime);
				case SQLiteType.Time:
					return typeof(TimeSpan);
                case SQLiteType.Guid:
                    return typeof(System.Guid);
				default:
					throw new NotSupportedException();
			}
		}

		internal static Type GetWrapperType(SQLiteType dbType)
		{
			switch (dbType)
			{
				case SQLiteType.Uninitialized:
					return null;
				case SQLiteType.Int16:
					return typeof(Int16);
				case SQLiteType.Int32:
					return typeof(Int32);
				case SQLiteType.Int64:
					return typeof(Int64);
				case SQLiteType.Double:
					return typeof(Double);
				case SQLiteType.Text:
					return typeof(SQLiteString);
				case SQLiteType.Blob:
					return typeof(SQLiteBlob);
				case SQLiteType.Null:
					return typeof(DBNull);
				case SQLiteType.DateTime:
					return typeof(SQLiteDateTime);
				case SQLiteType.Time:
					return typeof(TimeSpan);
                case SQLiteType.Guid:
                    return typeof(System.Guid);
                default:
					throw new NotSupportedException();
			}
		}

		internal static DbType GetDbTypeOf(SQLiteType dbType)
        {
            // This goes through the CLR type, so Uninitialized yields null, which Type.GetTypeCode
            // reports as Empty, and so DbType.Object.
            return ToDbType(GetClrType(dbType));
        }

		/// <summary>
		/// Return DbType size in bytes
		/// </summary>
		/// <param name="type">DbType type</param>
		/// <returns>Size or 
		/// <c>Int32.MaxValue</c>.</returns>
		internal static int GetSize(DbType type)
		{
			return SQLiteTypeConverter.sizes[(int)type];
		}

		/// <summary>
		/// Return DbType scale for DbParameter
		/// </summary>
		/// <param name="type">DbType type</param>
		/// <returns>Scale or <c>DBNull.Value</c>.</returns>
		internal static object GetNativeType(DbType type) 
		{
			// Returns the dbparamPrecisions entry, for example 4 for Currency.
			return SQLiteTypeConverter.dbparamPrecisions[(int)type];
		}

		/// <summary>
		/// Return DbType precision for DbParameter
		/// </summary>
		/// <param name="type">DbType type</param>
		/// <returns>Precision or <c>DBNull.Value</c>.</returns>
		internal static object GetProviderType(DbType type)
		{
			return SQLiteTypeConverter.dbparamSizes[(int)type];
		}

		/// <summary>
		/// Converts a value to the representation stored for the given SQLiteType. A null input
		/// gives the null wrapper of that type, and DBNull always stays DBNull.
		/// </summary>
		internal static object ConvertValue(object value, SQLiteType type)
        {
            if (value == null)
            {
                switch (type)
                {
                    case SQLiteType.Blob:
                        return SQLiteBlob.NullBlob;
                    case SQLiteType.Text:
                        return SQLiteString.NullString;
                    case SQLiteType.DateTime:
                        return SQLiteDateTime.Null;
                    case SQLiteType.Null:
                        return DBNull.Value;
                    default:
                        return null;
                }
            }
            if (value is DBNull)
                return DBNull.Value;

            // This check comes before the empty-string check, so "" stays an empty text value
            // instead of turning into null.
            if (type == SQLiteType.Text)
            {
                return new SQLiteString(Convert.ToString(value, CultureInfo.InvariantCulture));
            }

            // For every non-text type an empty string means no value.
            if (((value as string) == "") && (type != SQLiteType.Text)) 
                return null;

            switch (type)
            {
                case SQLiteType.Blob:
                    if (value is byte[])
                        return new SQLiteBlob(value as byte[]);
                    return null;
                case SQLiteType.Int16:
                    return Convert.ToInt16(value);
                case SQLiteType.Int32:
                    return Convert.ToInt32(value);
                case SQLiteType.Int64:
                    return Convert.ToInt64(value);
                case SQLiteType.Double:
                    // Strings parse with the invariant culture, so "1.5" reads the same in every
                    // locale.
                    if (value is string)
                        return Convert.ToDouble((string)value, CultureInfo.InvariantCulture);
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case SQLiteType.Uninitialized:
                    return value;
                case SQLiteType.Null:
                    return DBNull.Value;
                case SQLiteType.DateTime:
                    return ConvertToDateTime(value);
                case SQLiteType.Time:
                    // Time values reuse the date path and keep only the Time part.
                    return ConvertToDateTime(value).Time;
                case SQLiteType.Guid:
                    return ConvertToGuid(value);
                default:
                    return value;
            }
        }

		/// <summary>
		/// Accepts TimeSpan, DateTime, SQLiteDateTime or string. Any other type throws
		/// ArgumentException.
		/// </summary>
		private static SQLiteDateTime ConvertToDateTime(object value)
		{
			if (value.GetType() == typeof(TimeSpan))
			{
				// 864000000000 ticks is 24 hours (10,000,000 ticks per second times 86,400
				// seconds), so only times in [00:00, 24:00) are accepted.
				if ((((TimeSpan)value) < TimeSpan.Zero) || (((TimeSpan)value) >= new TimeSpan(864000000000L)))
					throw new OverflowException("Value was either too large or too small for a Time.");
				// The TimeSpan becomes a DateTime on day zero, so 1:00 becomes 0001-01-01 01:00.
				return new SQLiteDateTime(new DateTime(((TimeSpan)value).Ticks));
			}

			if (value.GetType() == typeof(DateTime))
				return new SQLiteDateTime((DateTime)value);

			if (value.GetType() == typeof(SQLiteDateTime))
				return (SQLiteDateTime)value;

			if (value.GetType() == typeof(string))
				return SQLiteDateTime.FromString((string)value);

			throw new ArgumentException(Devart.Common.Devart.Data.SQLite1141465.ErrorMessages.GetString("CannotConvert"));
		}

		private static Guid ConvertToGuid(object value)
		{
			if (value is Guid)
				return (Guid)value;

			if (value is string)
				return new System.Guid((string)value);

			if (value is byte[])
				return new System.Guid((byte[])value);

			if (value is SQLiteBlob && !(value is SQLiteString))
				return new System.Guid(((SQLiteBlob)value).GetBytes2());

			if (value is SQLiteString)
				return new System.Guid(((SQLiteString)value).GetText());

			throw new ArgumentException(Devart.Common.Devart.Data.SQLite1141465.ErrorMessages.GetString("CannotConvert"));
		}

		/// <summary>
		/// Return type string
		/// </summary>
		/// <param name="type">SQLiteType type</param>
		/// <returns>Type name.</returns>
		internal static string GetTypeName(SQLiteType type)
		{
			// Uninitialized gives an empty name, and any type not listed here falls back to
			// "text".
			string result = string.Empty;
			switch (type)
			{
				case SQLiteType.Int16:
					result = "int16";
					break;
				case SQLiteType.Int32:
					result = "int";
					break;
				case SQLiteType.Int64:
					result = "int64";
					break;
				case SQLiteType.Blob:
					result = "blob";
					break;
				case SQLiteType.DateTime:
					result = "datetime";
					break;
				case SQLiteType.Time:
					result = "time";
					break;
				case SQLiteType.Guid:
					result = "guid";
					break;
				case SQLiteType.Double:
					result = "double";
					break;
				case SQLiteType.Null:
					result = "null";
					break;
				case SQLiteType.Text:
					result = "text";
					break;
				case SQLiteType.Uninitialized:
					result = string.Empty;
					break;
				default:
					result = "text";
					break;
			}
			return result;
		}

		internal static bool IsNullColumn(SQLiteColumnDefinition column)
		{
			// True only when the flags equal Null exactly, not when Null is combined with other
			// flags.
			if (column.DataType == SQLiteType.Null)
				return true;
			return false;
		}

		/// <summary>
		/// Builds the SQL text for one value as a literal to embed in a statement. Null, DBNull and
		/// INullable values whose IsNull is true all become the bare keyword NULL. Every quoted
		/// branch doubles single quotes, so O'Brien becomes 'O''Brien'.
		/// </summary>
		internal static string FormatSqlLiteral(SQLiteConnection connection, DbType dbType, object value)
		{
			bool parameterNull = Convert.IsDBNull(value) || value == null || (value is INullable && ((INullable)value).IsNull);
			if (!parameterNull)
			{
				// DbType.Object carries no type of its own, so the value's runtime type picks the
				// branch through ToDbType.
				if (dbType == DbType.Object)
                    dbType = ToDbType(value.GetType());
				SqliteConnectionHandle handle = connection.GetNativeConnection().GetConnectionHandle();

				switch (dbType)
				{
					case DbType.DateTime:
					case DbType.Date:
						// Date-only values use format 3, UTC values format 5 and other values
						// format 4, so a literal keeps the same shape as the stored value.
						if (value is SQLiteDateTime)
						{
							if (((SQLiteDateTime)value).IsDateOnly())
							{
								value = ((SQLiteDateTime)value).ToString(SQLiteDateTime.Formats[3]);
							}
							else
							{
								if (((SQLiteDateTime)value).IsUtc())
									value = ((SQLiteDateTime)value).ToString(SQLiteDateTime.Formats[5]);
								else
									value = ((SQLiteDateTime)value).ToString(SQLiteDateTime.Formats[4]);
							}
						}
						else if (value is TimeSpan)
						{
							// A TimeSpan is placed on day zero, so 2:30 becomes 0001-01-01 02:30
							// before formatting.
							value = ((SQLiteConverter)handle).DateToString(new DateTime(0L + (((TimeSpan)value).Ticks)));
						}
						else if (value is DateTimeOffset)
						{
							// Offsets are first converted to local time, so the literal keeps no
							// offset.
							value = ((SQLiteConverter)handle).DateToString(((DateTimeOffset)value).LocalDateTime);
						}
						else
							value = ((SQLiteConverter)handle).DateToString(Convert.ToDateTime(value, CultureInfo.CurrentCulture));

						return "'" + value.ToString().Replace("'", "''") + "'";
					case DbType.Time:
                        if (value is SQLiteDateTime)
                        {
                            value = ((SQLiteDateTime)value).ToString(SQLiteDateTime.Formats[10]);
                        }
                        else
                        {
                            // The order is a TimeSpan as is, then a string TimeSpan.TryParse
                            // accepts, then anything Convert.ToDateTime reads, of which only the
                            // time of day is kept.
                            TimeSpan timeSpanValue;
                            if (value is TimeSpan)
                                timeSpanValue = (TimeSpan)value;
                            else if (!((value is string) && TimeSpan.TryParse((string)value, out timeSpanValue)))
                            {
                                DateTime str = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
                                timeSpanValue = str.TimeOfDay;
                            }

                            value = ((SQLiteConverter)handle).TimeSpanToString(timeSpanValue);
                        }

						return "'" + value.ToString().Replace("'", "''") + "'";
					case DbType.Int64:
					case DbType.UInt64:
					case DbType.UInt32:
						// UInt64 shares the Int64 path, so the text is produced by
						// Convert.ToInt64.
						return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString();
					case DbType.Int16:
					case DbType.Int32:
					case DbType.Boolean:
					case DbType.Byte:
					case DbType.SByte:
					case DbType.UInt16:
						// Booleans also go through Convert.ToInt32, so true is written as 1 and
						// false as 0.
						return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString();
					case DbType.Double:
					case DbType.Decimal:
					case DbType.Single:
					case DbType.Currency:
						// Every floating and decimal type becomes a double in "g15" form with the
						// invariant culture. At most 15 significant digits are kept, and the
						// separator is always '.', whatever the current culture.
						return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);
					case DbType.Binary:
						if (value is SQLiteBlob && !(value is SQLiteString))
							value = ((SQLiteBlob)value).GetBytes2();
                        else if (value is SQLiteString)
                            value = ((SQLiteString)value).GetContentStream().ToArray();
						else if (value is Guid)
							value = ((Guid)value).ToByteArray();
						// Binary values become a hex blob literal, so bytes 0x01 and 0xAB give
						// X'01AB'.
						return "X'" + ConnectionHelper.BytesToHexString((byte[])value) + "'";
					case DbType.Guid:
						{
							// The connection setting decides whether a Guid is written as a
							// 16-byte blob or as quoted text.
							if (connection.GetNativeConnection().GetBinaryGuid())
							{
								if (value is string)
									value = new System.Guid((string)value);

								if (value is byte[])
									value = new System.Guid((byte[])value);

								return "X'" + ConnectionHelper.BytesToHexString(((Guid)value).ToByteArray()) + "'";
							}
							return "'" + value.ToString().Replace("'", "''") + "'";
						}
					default:
						return "'" + value.ToString().Replace("'", "''") + "'";
				}
			}

			return "NULL";
		}
    }

	/// <summary>
	/// Represents a <i>String</i> column value of an SQLite database.
	/// </summary>
	internal class SQLiteString : SQLiteBlob, IComparable, IXmlSerializable
	{
		/// <summary>
		/// A shared null instance, so it must not be changed.
		/// </summary>
		public static readonly SQLiteString NullString = new SQLiteString(true);

		internal bool IsUnicode = false;

		internal string StringValue = null;

		public SQLiteString()
		{
		}

		/// <summary>
		/// Creates an <i>SQLiteString</i> value from a <i>String</i>.
		/// </summary>
		/// <param name="value">Object that specifies the value of the column.</param>
		public SQLiteString(string value)
		{
			StringValue = value;
		}

		/// <summary>
		/// Creates an <i>SQLiteString</i> value from a <i>String</i> and flag that denotes whether the column is an ANSI string or a Unicode string.
		/// </summary>
		/// <param name="value">Object that specifies the value of the column.</param>
		/// <param name="isUnicode">An on that denotes whether the column is an ANSI string or a Unicode</param>
		public SQLiteString(string value, bool isUnicode)
		{
			StringValue = value;
			IsUnicode = isUnicode;
		}

		internal SQLiteString(int size) : base(size) {}

		internal SQLiteString(bool isNull) : base(isNull) {}

		/// <summary>
		/// Distinguished between unicode and non unicode fields
		/// </summary>
		/// <returns></returns>
		public bool GetUnicodeFlag()
		{
			return IsUnicode;
		}

		public void SetUnicodeFlag(bool value)
		{
			IsUnicode = value;
		}

		/// <summary>
		/// Represents an internal value as .NET string type
		/// </summary>
		/// <returns></returns>
		public string GetText()
		{
			// A pending StringValue wins over Content until GetContentStream moves it into the
			// stream.
			if (StringValue != null) return StringValue;

			if (IsNull || Content == null) 
				return "";
			else
			{
				// Stored bytes are UTF-16 when IsUnicode is set and UTF-8 otherwise. The same
				// choice must be made when encoding in GetContentStream.
				System.Text.Encoding encoding = (IsUnicode ? System.Text.Encoding.Unicode : System.Text.Encoding.UTF8);
                byte[] b = Content.GetBuffer();
				return encoding.GetString(b, 0, (int)Content.Length);
			}
		}

		/// <summary>
		/// Returns a <i>String</i> from the object.
		/// </summary>
		/// <returns>The current SQLiteString object as <i>String</i>.</returns>
		public override string ToString() 
		{
			return IsNull ? "" : this.GetText();

		}

		public override bool Equals(object obj)
		{
			if (!(obj is SQLiteString))
				return base.Equals(obj);

			SQLiteString other = (SQLiteString)obj;
		
			// Two null strings are equal to each other, and a null string is never equal to a
			// non-null one.
			if (this.IsNull && other.IsNull)
				return true;

			if (this.IsNull || other.IsNull)
				return false;

			return this.GetText() == other.GetText();
		}

		public override int GetHashCode()
		{
			return IsNull ? 0 : GetText().GetHashCode();
		}
		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}
		void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
		{
			if (SQLiteUtils.ReadNullValueFromXml(reader))
				NullFlag = true;
			else
			{
				// Text read from XML goes into Content as bytes from the encoding of
				// EncodingProvider.GetEncoding, and StringValue is left unchanged.
				byte[] bytes = Devart.Data.SQLite.EncodingProvider.GetEncoding().GetBytes(reader.ReadElementString());
				Content = new System.IO.MemoryStream(bytes, 0, bytes.Length, true, true);
				NullFlag = false;
			}
		}
		void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
		{
			if (IsNull)
				SQLiteUtils.WriteNullValueToXml(writer);
			else
			{
				writer.WriteString(GetText());
			}
		}

		/// <summary>
		/// Encodes a pending StringValue into Content on first use and then clears it, so from then
		/// on the stream holds the value. Content must already exist here.
		/// </summary>
		protected internal override System.IO.MemoryStream GetContentStream()
		{
			if (StringValue != null)
			{
				string str = StringValue;
				System.Text.Encoding encoding = (IsUnicode ? System.Text.Encoding.Unicode : System.Text.Encoding.UTF8);			

				// The first SetLength makes the buffer large enough for GetBytes to write into
				// directly. The second trims the length to the number of bytes actually written.
				Content.SetLength(encoding.GetByteCount(str));	
				Content.SetLength(encoding.GetBytes(str, 0, str.Length, Content.GetBuffer(), 0));	
				Content.Position = 0;

				StringValue = null;
			}
			return Content;
		}



		
		public int CompareWith(SQLiteString value)
		{
			// A null string sorts before any non-null one.
			if (IsNull)
			{
				if (value != null && !value.IsNull)
					return -1;
				else
					return 0;
			}

			// A null reference argument sorts before this non-null value.
			if (value == null) 
			{
				return 1;
			}

			return GetText().CompareTo(value.GetText());
		}

		public int CompareTo(object value)
		{
			if (!(value is SQLiteString))
				throw new System.ArgumentException(string.Format("Expecting argument of type {0}, but received type {1}", typeof(SQLiteString).ToString(), value.GetType().ToString()));

			SQLiteString str = (SQLiteString)value;
			return CompareWith(str);
		}
	}

	
	/// <summary>
	/// Represents a <i>Binary</i> column value of an SQLite database.
	/// </summary>
	internal class SQLiteBlob : Stream, IDisposable, ICloneable, INullable, System.Xml.Serialization.IXmlSerializable
	{
		/// <summary>
		/// A shared null instance, so it must not be changed.
		/// </summary>
		public static readonly SQLiteBlob NullBlob = new SQLiteBlob(true);

		protected MemoryStream Content = null;

		protected bool NullFlag = false;

		public SQLiteBlob()
		{
			Content = new MemoryStream();
		}

		/// <summary>
		/// Creates a <i>Binary</i> value from an array of <i>Byte</i>.
		/// </summary>
		/// <param name="value">The byte array from which to create the <i>Binary</i> value.</param>
		public SQLiteBlob(byte[] value)
		{
			// A null array gives a null blob with no stream.
			if (value == null)
				NullFlag = true;
			else
			{
				// After the write the position is at the end, so a reader must seek to 0 first.
				Content = new MemoryStream(value.Length);
				Content.Write(value, 0, value.Length);
			}
		}

		internal SQLiteBlob(int size)
		{
			Content = new MemoryStream(size);
			// The stream is pre-sized and zero-filled to size bytes.
			Content.SetLength(size);
		}

		internal SQLiteBlob(bool isNull)
		{
			NullFlag = isNull;
		}

		/// <summary>
		/// Retrieves the object as an array of <i>Byte</i>, or an empty array when there is no value.
		/// </summary>
		/// <returns>The array of <i>Byte</i> representing the current <i>SQLiteBlob</i> object.</returns>
		internal byte[] GetBufferOrEmpty()
        {
			// Returns an empty array for null, where GetBytes2 returns null.
			if (NullFlag || Content == null)
				return new byte[0];
			else
                return Content.GetBuffer();
		}
		
		/// <summary>
		/// Return internal stream associated with SQLiteBlob
		/// </summary>
		/// <returns>Returns Stream associated with SQLiteBlob.</returns>
		protected internal virtual MemoryStream GetContentStream()
        {
			return Content;
		}

		# region Stream implementation

		/// <summary>
		/// Checks is stream readable
		/// </summary>
		public override bool CanRead
		{
			// Null blobs report every capability as false, and every Stream member below treats
			// them as empty.
			get {return !NullFlag && Content != null && Content.CanRead;}
		}

		/// <summary>
		/// Checks is stream seekable
		/// </summary>
		public override bool CanSeek
		{
			get {return !NullFlag && Content != null && Content.CanSeek;}
		}

		/// <summary>
		/// Checks is stream writable
		/// </summary>
		public override bool CanWrite
		{
			get {return !NullFlag && Content != null && Content.CanWrite;}
		}

		/// <summary>
		/// Retrieves a value indicating whether the current <i>SQLiteBlob</i> is empty.
		/// </summary>
		/// <value>
		/// <c>true</c>, if the current <i>SQLiteBlob</i>
		/// object is empty; otherwise, <c>false</c>.
		/// </value>
		/// <returns>The Boolean value representing an empty stream.</returns>
		public bool IsEmpty
		{
			get {return (!NullFlag && Content != null) ? Content.Length == 0 : true;}
		}

		/// <summary>
		/// Retrieves whether the current <i>SQLiteBlob</i> is <b>null</b>.
		/// </summary>
		public bool IsNull
		{
			get { return NullFlag; }
		}

		/// <summary>
		/// Retrieves the length (in bytes) of the binary value.
		/// </summary>
		public override long Length
		{
			get { return (NullFlag || Content == null) ? 0L : Content.Length; }
		}

		/// <summary>
		/// Gets or Sets the current position within the binary value.
		/// </summary>
		public override long Position
		{
			get { return (NullFlag || Content == null) ? 0L : Content.Position; }
			set {if (!(NullFlag || Content == null)) Content.Seek(value, SeekOrigin.Begin);}
		}
		
		/// <summary>
		/// Retrieves the object as an array of <i>Byte</i>.
		/// </summary>
		/// <returns>The array of <i>Byte</i> representing the current <i>SQLiteBlob</i> object.</returns>
		public byte[] GetBytes2()
		{
			// Returns a copy of the stream's bytes, exactly Length long.
			if (NullFlag || Content == null) 
				return null;
			else
                return Content.ToArray();
		}

		/// <summary>
		/// Returns the current <i>SQLiteBlob</i> object itself.
		/// </summary>
		/// <returns>The current <i>SQLiteBlob</i> object.</returns>
		public object Clone()
		{
			// The same instance is returned, so a clone shares content and position with the
			// source.
			return this;
		}

        /// <summary>
        /// Close does nothing, so Dispose leaves Content readable and the shared null instances
        /// keep working.
        /// </summary>
        public override void Close()
		{
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (NullFlag || Content == null) return 0;
			return Content.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (NullFlag || Content == null) return 0;
			return Content.Seek(offset, origin);
		}

		public override void SetLength(long len)
		{
			if (NullFlag || Content == null) return;
			Content.SetLength(len);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (NullFlag || Content == null) return;
			Content.Write(buffer, offset, count);
		}


#endregion Stream implementation

		
		/// <summary>
		/// Returns a <i>String</i> from the object.
		/// </summary>
		/// <returns>The current SQLiteBlob object as <i>String</i>.</returns>
		public override string ToString() 
		{

			if (NullFlag || Content == null) return ""; 
			return "X'" + ConnectionHelper.BytesToHexString(Content.GetBuffer()) + "'";
		}

		public void Dispose()
		{
			this.Close();
			GC.SuppressFinalize(this);
		}

		System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
		{
			return null;
		}
		void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
		{
			// A null marker sets the null flag.
			if (SQLiteUtils.ReadNullValueFromXml(reader))
			{
				NullFlag = true;
			}
			else
			{
				string str = reader.ReadElementString();
				// An empty element leaves the previous content and null flag unchanged.
				if(!string.IsNullOrEmpty(str))
				{
					byte[] bytes = Convert.FromBase64String(str);
					Content = new MemoryStream(bytes, 0, bytes.Length, true, true);
					NullFlag = false;				
				}
			}
		}

		void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
		{
			if (IsNull)
				SQLiteUtils.WriteNullValueToXml(writer);
			else
				writer.WriteString(Convert.ToBase64String(GetBytes2()));
		}
	}
}
