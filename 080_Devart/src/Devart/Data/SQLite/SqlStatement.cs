/*
 * Wraps one prepared native statement for a connection. It prepares SQL text or UTF-8 bytes and
 * returns the tail, binds parameter values, steps the statement and reads column values back
 * through the connection's native API. Binding first maps each native parameter slot to an
 * SQLiteParameter by number, name or position and caches that mapping. It then converts each value
 * by DbType into a native null, integer, double, text, blob, date-time or time value. Step records
 * the column count, whether a row was produced, and the change count that ScriptExecutor totals.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Data.SqlTypes;
using Devart.Common;
using ErrorMessages = Devart.Common.Devart.Data.SQLite1141465.ErrorMessages;

namespace Devart.Data.SQLite
{
	internal partial class SqlStatement : IDisposable
	{
		private NativeHandle handle;
		private int columnCount;
		private InternalConnection connection;
		private string sql;
		private ArrayList parameters;
		private ArrayList firstParameters;

		private int parameterOffset = 0;
		private int changes = -1;
		private bool isComplete = true;
		private bool hasRows = false;

		public SqlStatement(InternalConnection internalConnection)
			: this(internalConnection, null)
		{
		} // of Constructor SqlStatement

		public SqlStatement(InternalConnection internalConnection, string sql)
		{
			if (internalConnection == null)
				throw new ArgumentNullException("internalConnection");

			this.connection = internalConnection;
			this.sql = sql;
			this.firstParameters = null;
		} // of Constructor SqlStatement

		public void Dispose()
		{
			Dispose3(true);
		} // of Method Dispose

		/// <summary>
		/// Finalizes a held handle and swallows any error from doing so, then clears the handle and
		/// the SQL text.
		/// </summary>
		public void Dispose3(bool disposing)
		{
			if (handle.HasHandle())
			{
				try
				{
					SqliteConnectionHandle.FinalizeStatement(handle);
				}
				catch {}
			}
			handle = default(NativeHandle);
			sql = null;
		} // of Method Dispose3

		/// <summary>
		/// Replaces the current handle with a newly prepared one and returns the part of the text
		/// the native call did not consume.
		/// </summary>
		public string PrepareAndGetTail()
		{
			string tail;
			handle = connection.GetNativeApi().PrepareStatement(sql, (uint)ParameterOffset, out tail);
			return tail;
		} // of Method PrepareAndGetTail

		public byte[] PrepareBytesAndGetTail(byte[] sqlUtf8)
		{
			byte[] tail;
			handle = connection.GetNativeApi().PrepareBytes(sqlUtf8, (uint)ParameterOffset, out tail);
			return tail;
		} // of Method PrepareBytesAndGetTail

		/// <summary>
		/// The slot-to-parameter mapping is built once, on the first call, and reused afterwards.
		/// Later calls therefore rebind the current values of the same parameter objects. Native
		/// slots are numbered from 1.
		/// </summary>
		internal void BindParameters()
		{
			if (firstParameters == null)
				firstParameters = FillParameters(parameters);

			int i = 0;
			while (i < firstParameters.Count)
			{
				BindParameter(i + 1, (SQLiteParameter)firstParameters[i]);
				i++;
			}
		} // of Method BindParameters

		/// <summary>
		/// Walks native slots 1 to count. A name like ?2 or $2, whose rest passes
		/// ConnectionHelper.IsDigit, picks paramNames[1]. Other names lose a leading ':' and must
		/// equal a ParameterName exactly, with a second try without a leading '@'. An unnamed slot
		/// takes the parameter at the same position. Any slot left unmatched throws a
		/// ColumnDefinition built from the ParameterMissing message.
		/// </summary>
		private ArrayList FillParameters(ArrayList paramNames)
		{
			ArrayList result = new ArrayList();

			int c = NativeApi.GetParameterCount(this);

			int i = 0;
			while (i < c)
			{
				string name = NativeApi.GetParameterName(this, i + 1);

				SQLiteParameter param = null;

				if (!String.IsNullOrEmpty(name))  // named parameter
				{
					var indx = name.TrimStart('?', '$');
					if (!String.IsNullOrEmpty(name) && (name.StartsWith("$") || name.StartsWith("?")) && ConnectionHelper.IsDigit(indx))
					{
						var indxi = !String.IsNullOrEmpty(name) ? int.Parse(name.TrimStart('?', '$')) - 1 : i;
						// A numeric index past the end of the list leaves param null, which leads
						// to the missing-parameter error below.
						if (indxi < paramNames.Count)
							param = (SQLiteParameter)paramNames[indxi];
					}
					else
					{
						name = name.TrimStart(':');
						foreach (SQLiteParameter p in paramNames)
						{
							if (p.ParameterName == name)
							{
								param = p;
								break;
							}
						}
						// For a slot named @x, an exact match on @x is tried first and then a
						// match on x.
						if (param == null && name.StartsWith("@"))
						{
							name = name.TrimStart('@');
							foreach (SQLiteParameter p in paramNames)
							{
								if (p.ParameterName == name)
								{
									param = p;
									break;
								}
							}
						}
					}
				}
				else // unnamed parameter (?)
				{
					if (i < paramNames.Count)
						param = (SQLiteParameter)paramNames[i];
				}

				if (param != null)
					result.Add(param);
				else
					throw new ColumnDefinition(String.Format(ErrorMessages.GetString("ParameterMissing"), String.IsNullOrEmpty(name) ? "?" : name));

				i++;
			}

			return result;
		} // of Method FillParameters

		private void BindParameter(int index, SQLiteParameter param)
		{

			if (param == null)
				throw new ArgumentNullException("Command parameter.");

			object val = param.Value;

			DbType t = param.DbType;

			// DBNull, a null reference and any INullable whose IsNull is true all bind as SQL NULL
			// before the type is checked.
			bool isNull = Convert.IsDBNull(val) || val == null || (val is INullable && ((INullable)val).IsNull);

			if (isNull)
			{
				NativeApi.BindNull(this, index);
				return;
			}

			// DbType.Object means no type was set, so one is inferred from the value's runtime
			// type.
			if (t == DbType.Object)  // Param type was not set by user
				t = SQLiteTypeConverter.ToDbType(val.GetType());

			switch (t) {
				case DbType.Date:
				case DbType.DateTime:
					// An SQLiteDateTime is bound as text. Its format depends on whether it is a
					// time span, a date only, or a full date and time.
					if (val is SQLiteDateTime)
					{
						string fmt;
						if (((SQLiteDateTime)val).IsTimeSpan())
							fmt = SQLiteDateTime.TimeSpunFormats[3];
						else if (((SQLiteDateTime)val).IsDate())
							fmt = SQLiteDateTime.TimeSpunFormats[5];
						else
							fmt = SQLiteDateTime.TimeSpunFormats[4];
						NativeApi.BindText(this, index, ((SQLiteDateTime)val).ToString(fmt));
						break;
					}
					else if (val is TimeSpan)
					{
						// A TimeSpan is bound as a DateTime that many ticks after DateTime(0). For
						// example, 1.5 hours becomes 01:30 on the first day of year 1.
						NativeApi.BindDateTime(this, index, new DateTime(0) + (TimeSpan)val);
						break;
					}
					else if (val is DateTimeOffset)
					{
						NativeApi.BindDateTime(this, index, ((DateTimeOffset)val).LocalDateTime);
						break;
					}
					else
					{
						// Other values go through Convert.ToDateTime with the current culture,
						// which throws if they cannot be converted.
						DateTime dt = Convert.ToDateTime(val, CultureInfo.CurrentCulture);
						NativeApi.BindDateTime(this, index, dt);
					}

					break;
				case DbType.Time:
					if (val is SQLiteDateTime)
					{
						string fmt = SQLiteDateTime.TimeSpunFormats[10];
						NativeApi.BindText(this, index, ((SQLiteDateTime)val).ToString(fmt));
					}
					else
					{
						// The time comes from a TimeSpan, or from a string that TimeSpan.TryParse
						// accepts, or else from the time of day given by Convert.ToDateTime. A
						// string that TryParse rejects falls through to that conversion.
						TimeSpan ts;
						if (val is TimeSpan)
							ts = (TimeSpan)val;
						else if (val is string && TimeSpan.TryParse((string)val, out ts)) {}
						else
						{
							DateTime dt = Convert.ToDateTime(val, CultureInfo.CurrentCulture);
							ts = dt.TimeOfDay;
						}
						NativeApi.BindTimeSpan(this, index, ts);
					}
					break;
				case DbType.Int64:
				case DbType.UInt64:
					// A UInt64 value above long.MaxValue makes Convert.ToInt64 throw
					// OverflowException.
					NativeApi.BindInt64(this, index, Convert.ToInt64(val, CultureInfo.CurrentCulture));
					break;
				case DbType.Boolean:
				case DbType.Byte:
				case DbType.Int16:
				case DbType.Int32:
				case DbType.SByte:
				case DbType.UInt16:
				case DbType.UInt32:
					// Booleans and integers up to 32 bits bind as Int32, so true binds as 1. A
					// UInt32 above int.MaxValue makes Convert.ToInt32 throw OverflowException.
					NativeApi.BindInt32(this, index, Convert.ToInt32(val, CultureInfo.CurrentCulture));
					break;
				case DbType.Currency:
				case DbType.Decimal:
				case DbType.Double:
				case DbType.Single:
					// Currency and Decimal values are narrowed to double, so digits beyond a
					// double's precision are lost.
					NativeApi.BindDouble(this, index, Convert.ToDouble(val, CultureInfo.CurrentCulture));
					break;
				case DbType.Binary:
					// An SQLiteString takes the content-stream branch rather than GetBytes2. Any
					// other value that is not a Guid must be a byte[], or the cast throws.
					if (val is SQLiteBlob && !(val is SQLiteString))
						NativeApi.BindBlob(this, index, ((SQLiteBlob)val).GetBytes2());
					else if (val is SQLiteString)
						NativeApi.BindBlob(this, index, ((SQLiteString)val).GetContentStream().ToArray());
					else if (val is Guid)
						NativeApi.BindBlob(this, index, ((Guid)val).ToByteArray());
					else
						NativeApi.BindBlob(this, index, (byte[])val);
					break;
				case DbType.Guid:
					// With GuidAsBlob set, string and byte[] values are turned into a Guid and
					// bound as its 16-byte array. Otherwise the value is bound as its text form.
					if (connection.GuidAsBlob())
					{
						if (val is string)
							val = new Guid((string)val);
						if (val is byte[])
							val = new Guid((byte[])val);
						NativeApi.BindBlob(this, index, ((Guid)val).ToByteArray());
					}
					else
					{
						if (val is byte[])
							val = new Guid((byte[])val);
						NativeApi.BindText(this, index, val.ToString());
					}
					break;
				default :
					NativeApi.BindText(this, index, val.ToString());
					break;
			}
		} // of Method BindParameter

		/// <summary>
		/// Searches linearly by exact ParameterName and returns -1 for a null list or when nothing
		/// matches.
		/// </summary>
		private int FindParameter(ArrayList knownParameters, string paramName)
		{
			if (knownParameters == null)
				return -1;

			for (int i = 0; i < knownParameters.Count; i++)
			{
				SQLiteParameter sqlparam = (SQLiteParameter)knownParameters[i];
				if (sqlparam.ParameterName == paramName)
					return i;
			}
			return -1;
		} // of Method FindParameter

		public bool Step()
		{
			// The column count is fetched before stepping. A statement with columns reports -1
			// changes, so ScriptExecutor leaves it out of the row total.
			FetchColumnCount();

			hasRows = NativeApi.Step(this);

			if (columnCount > 0)
				changes = -1;
			else
				changes = NativeApi.RowsChanged();

			return hasRows;
		} // of Method Step

		public bool Reset()
		{
			// Returns true when the native reset result is zero or negative.
			return NativeApi.Reset(this) <= 0;
		} // of Method Reset

		internal string GetTextAndType(int indx, out SQLiteType type)
		{
			return NativeApi.GetColumnDeclType(this, indx, out type);
		} // of Method GetTextAndType

		internal SQLiteType GetColumnType(int indx)
		{
			return NativeApi.GetColumnType(this, indx);
		} // of Method GetColumnType

		internal object GetValue(int indx, SQLiteType type)
		{
			return NativeApi.GetValue(this, indx, type);
		} // of Method GetValue

		internal string GetDeclaredType(int indx)
		{
			return NativeApi.GetColumnName(this, indx);
		} // of Method GetDeclaredType

		internal void GetColumnMetadata(int i, out string schemaTableName, out string tableName, out string name)
		{
			NativeApi.GetColumnMetadataSafe(this, i, out schemaTableName, out tableName, out name);
		} // of Method GetColumnMetadata

		internal void GetColumnOrigin(int i, out string dataBaseName, out string tableName, out string name)
		{
			NativeApi.GetColumnMetadata(this, i, out dataBaseName, out tableName, out name);
		} // of Method GetColumnOrigin

		internal int GetInt32(int indx)
		{
			return NativeApi.GetInt32(this, indx);
		} // of Method GetInt32

		internal long GetInt64(int indx)
		{
			return NativeApi.GetInt64(this, indx);
		} // of Method GetInt64

		internal long GetBytes(int indx, int fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			return NativeApi.ReadBlob(this, indx, fieldOffset, buffer, bufferOffset, length);
		} // of Method GetBytes

		/// <summary>
		/// With a null buffer, returns the full text length. Otherwise the count is clipped to the
		/// room left in the buffer and in the text. Example: text length 10, fieldOffset 8, length
		/// 5 and a buffer of 20 copy 2 chars. A fieldOffset or bufferOffset past the end gives 0.
		/// </summary>
		internal long GetChars(int indx, int fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			int n = length;
			string str = NativeApi.GetText(this, indx);
			int str1Length = str.Length;
			
			if (buffer == null)
			{
				return str1Length;
			}
		
			if((n + bufferOffset) > buffer.Length)
			{
				n = buffer.Length - bufferOffset;
			}

			if ((n + fieldOffset) > str1Length)
			{
				n = (str1Length - fieldOffset);
			}

			if (n > 0)
				str.CopyTo(fieldOffset, buffer, bufferOffset, n);
			else
				n = 0;
			return n;
		} // of Method GetChars

		internal DateTime GetDateTime(int indx)
		{
			return NativeApi.GetDateTime(this, indx);
		} // of Method GetDateTime

		internal TimeSpan GetTimeSpan(int indx)
		{
			return NativeApi.GetTimeSpan(this, indx);
		} // of Method GetTimeSpan

		internal double GetDouble(int indx)
		{
			return NativeApi.GetDouble(this, indx);
		} // of Method GetDouble

		internal String GetString(int indx)
		{
			return NativeApi.GetText(this, indx);
		} // of Method GetString

		internal int GetOrdinal(String colName)
		{
			return NativeApi.GetOrdinal(this, colName);
		} // of Method GetOrdinal

		internal bool IsNull(int indx)
		{
			return NativeApi.IsNull(this, indx);
		} // of Method IsNull
		
		internal SQLiteBlob GetBlob(int indx)
		{
			if (NativeApi.IsNull(this, indx))
				return SQLiteBlob.NullBlob;
			
			// A first call with a null buffer gives the size used to allocate the array, which the
			// second call then fills.
			int bytes = (int) GetBytes(indx, 0, null, 0, 0);
			byte[] val = new byte[bytes];
			GetBytes(indx, 0, val, 0, bytes);
			return new SQLiteBlob(val);
		} // of Method GetBlob

		internal SQLiteString GetText(int indx)
		{
			if (NativeApi.IsNull(this, indx))
				return SQLiteString.NullString;
			return new SQLiteString(GetString(indx));
		} // of Method GetText

		internal SQLiteDateTime GetSqliteDateTime(int indx)
		{
			return ParseSqliteDateTime(GetString(indx));
		} // of Method GetSqliteDateTime

		internal SQLiteDateTime ParseSqliteDateTime(string val)
		{

			SQLiteDateFormats format = NativeApi.GetDateFormat();

			// In Ticks format the text is read as an integer and divided by ticksPerMicrosecond
			// (10), so 10,000,000 becomes 1,000,000, which is passed along with the julianDays
			// constant. A non-numeric value makes Convert.ToInt64 throw.
			if (format == SQLiteDateFormats.Ticks)
			{
				const int julianDays = 1721426;
				const long ticksPerMicrosecond = TimeSpan.TicksPerMillisecond / 1000;
				return new SQLiteDateTime(julianDays, Convert.ToInt64(val, CultureInfo.InvariantCulture) / ticksPerMicrosecond);
			}

			return SQLiteDateTime.Parse(val);
		} // of Method ParseSqliteDateTime

		public int Changes
		{
			get { return changes; }
		} // of Property Changes

		public int ColumnCount
		{
			get { return columnCount; }
		} // of Property ColumnCount

		public bool HasRows
		{
			get { return hasRows; }
		} // of Property HasRows

		public int ParameterOffset
		{
			get { return parameterOffset; }
			set { parameterOffset = value; }
		} // of Property ParameterOffset

		public string Sql
		{
			get { return sql; }
			set { sql = value; }
		} // of Property Sql

		/// <summary>
		/// Fetched from the connection on every access, so it always follows whatever Connection
		/// currently holds.
		/// </summary>
		public SqliteConnectionHandle NativeApi
		{
			get { return connection.GetNativeApi(); }
		} // of Property NativeApi

		public int FetchColumnCount()
		{
			columnCount = connection.GetNativeApi().GetColumnCount(this);
			return columnCount;
		} // of Method FetchColumnCount

		public bool HasHandle
		{
			get { return handle.HasHandle(); }
		} // of Property HasHandle

		public NativeHandle Handle
		{
			get { return handle; }
			set { handle = value; }
		} // of Property Handle

		public ArrayList Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		} // of Property Parameters

		internal InternalConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		} // of Property Connection

		public bool IsComplete
		{
			get { return isComplete; }
			set { isComplete = value; }
		} // of Property IsComplete
	} // of Class SqlStatement
}
