/*
 * Loads rows into a MySQL table in two ways. In row mode, SetColumnValue encodes each value into
 * _values as literal text or escaped bytes. AppendRow then writes those values as a parenthesized
 * tuple into _sbLoaderStream after its header. When the buffer reaches PackestLimit, FlushBuffer
 * sends it over the connection and ResetBuffer rewinds it. EndTransaction flushes what is left,
 * commits or rolls back, and unlocks tables. In stream mode, the LoadData and LoadXml methods
 * build a LOAD DATA or LOAD XML LOCAL INFILE command and pass the caller's stream to the
 * connection socket, preparing and unpreparing around the load when needed. Columns come from a
 * schema-only query, and several setters refuse changes while the loader is prepared.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlTypes;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Drawing.Design;
using System.Text;
using Devart.Common;

namespace Devart.Data.MySql
{
	/// <summary>
	/// Provides accelerated MySqlCommand class for quickly loading big amounts of data into MySql server database.
	/// </summary>
	[ToolboxItem(true)]
	[Designer("Devart.Data.MySql.Design.MySqlLoaderDesigner, Devart.Data.MySql.Design")]
	[DesignerSerializer("Devart.Data.MySql.Design.MySqlLoaderSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("DbLoader_Description")]
	sealed internal class MySqlLoader : MySqlLoaderBase
	{
		public MySqlLoader()
			: this(string.Empty)
		{
		}

		public MySqlLoader(string tableName)
			: this(tableName, null)
		{
		}

		public MySqlLoader(string tableName, MySqlConnection connection)
		{
			// Delayed starts as true, and table name and connection go through the checked
			// property setters.
			_delayed = true;
			TableName = tableName;
			Connection = connection;
		}

		#region Private members

		/// <exclude/>
		private bool Prepared
		{
			get
			{
				// Counts as prepared whenever a Connection is assigned, not only after Prepare.
				return _prepared ||
					 Connection != null;
			}
		}

		#endregion

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/ImportData/doc/*'/>
		public override void Unlock()
		{
			Prepare(false);
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/LoadFromFile/doc/*'/>
		public void LoadDataFromFile(string file)
		{
			LoadOptions options = new LoadOptions();
			LoadDataFromFile(file, options);
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/LoadFromFile/doc2/*'/>
		public void LoadDataFromFile(string file, LoadOptions options)
		{
			// A null path and an empty path both raise ArgumentNullException.
			if (file == null || file == "")
				throw new ArgumentNullException("file");

			// The stream is closed after the load, whether or not the
			// load succeeds.
			using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
				LoadDataFromStream(fileStream, options);
		}
		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/LoadFromStream/doc/*'/>
		public void LoadDataFromStream(Stream stream)
		{
			LoadOptions options = new LoadOptions();
			LoadDataFromStream(stream, options);
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/LoadFromStream/doc2/*'/>

		public void LoadDataFromStream(Stream stream, LoadOptions options)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (options == null)
				throw new ArgumentNullException("options");

			LoadFromStreamInternal(stream, options);
		}

		private void LoadFromStreamInternal(Stream stream, LoadOptions options)
		{
			// Prepares only if the loader is not already prepared, and unprepares only in that
			// case, so a load inside an existing prepared session leaves it prepared. The stream
			// is closed in every case, including a stream the caller passed in directly.
			bool prepare = !_prepared;
			if (prepare)
				Prepare(true);

			try
			{
				ExecuteLoadStream(stream, options, false);
			}
			finally
			{
				if (prepare)
					Unprepare();
				stream.Close();
			}
	   }

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/ExecuteFile/doc/*'/>
		public void LoadXmlFromFile(string file)
		{
			LoadOptions options = new LoadOptions();
			this.LoadXmlFromFile(file, options);
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/ExecuteFile/doc2/*'/>
		public void LoadXmlFromFile(string file, LoadOptions options)
		{
			if (file == null || file == "")
				throw new ArgumentNullException("file");

			using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
				LoadXmlFromStream(fileStream, options);
		}
		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/ExecuteStream/doc/*'/>
		public void LoadXmlFromStream(Stream stream)
		{
			LoadOptions options = new LoadOptions();
			LoadXmlFromStream(stream, options);
		}
		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/ExecuteStream/doc2/*'/>
		public void LoadXmlFromStream(Stream stream, LoadOptions options)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (options == null)
				throw new ArgumentNullException("options");

			ExecuteStreamInternal(stream, options);
		}

		/// <summary>
		/// The same sequence as LoadFromStreamInternal, but the command is built as LOAD XML.
		/// </summary>
		private void ExecuteStreamInternal(Stream stream, LoadOptions options)
		{
			bool prepare = !_prepared;
			if (prepare)
				Prepare(true);

			try
			{
				ExecuteLoadStream(stream, options, true);
			}
			finally
			{
				if (prepare)
					Unprepare();
				stream.Close();
			}
		}

		/// <summary>
		/// Writes the encoded LOAD command to the connection's socket, hands the source stream to
		/// ReadPacket, then releases the packet. The result is always 0. If any step throws while
		/// table locking is in effect, tables are unlocked before the exception is rethrown.
		/// </summary>
		private int ExecuteLoadStream(Stream stream, LoadOptions options, bool isXmlLoader)
		{
			try
			{
				BulkWriter loadStream = (BulkWriter)Connection.GetStats().GetSocket();

				byte[] buf = Encoding.GetBytes(GenerateLoadCommand(options, isXmlLoader));
				loadStream.Write(buf, buf.Length);
				loadStream.ReadPacket(stream);
				loadStream.ReleaseReadPacket();

				return 0;
			}
			catch
			{
				if (IsLockNeeded)
				{
					MySqlCommand command = new MySqlCommand("unlock tables ", Connection);
					command.ExecuteNonQuery();
				}
				throw;
			}
		}

		public override void EndTransaction(bool commit)
		{
			Commit(commit);
		}

		private void Commit(bool commit)
		{
			// Returns at once when not prepared, so a second EndTransaction does nothing.
			if (!_prepared)
				return;

			UnsubscribeEvents();
			try
			{
				// _prepared is cleared before flushing, so the loader counts as unprepared even if
				// the flush or the commit throws.
				_prepared = false;

				// send ready stream commands
				if (commit)
					FlushBuffer();

				if (_useTransaction && !_transaction_disposed && _transaction != null)
				{
					if (commit)
						_transaction.Commit();
					else
						_transaction.Rollback();
				}
			}
			finally
			{
				// Runs even when the flush or the commit throws, so locked tables are released in
				// either case.
				if (IsLockNeeded)
				{
					using (MySqlCommand command = new MySqlCommand("unlock tables", Connection))
						command.ExecuteNonQuery();
				}

			}

			if (_sbLoaderStream != null)
				_sbLoaderStream.Close();

			_sbLoaderStream = null;
			_values = null;
			_transaction = null;
		}

		/// <summary>
		/// Errors from Unprepare are swallowed so that base disposal always runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Unprepare();
				}
				catch { }
			}
			base.Dispose(disposing);
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/PrepareColumns/doc/*'/>
		public override void ColumnBase()
		{
			GetFieldInfo();
		}

		#region Columns

		/// <exclude/>
		private void GetFieldInfo()
		{
			// Rebuilds Columns from the server. The table name is split into schema and table,
			// each part is quoted, and a "limit 0" query runs with SchemaOnly. Each schema row
			// becomes a LoadColumn with provider type, name, size, precision and scale. Existing
			// columns are cleared first, and column indexes follow the table's column order.
			CheckDisposed();
			CheckConnection();
			LoadColumnCollection columns = Columns;
			columns.Clear();

			using (MySqlCommand command = new MySqlCommand())
			{
				// get metadata from MySQL
				string schemaNameFrom;
				string tableNameFrom;
				MySqlMisc.ParseQualifiedName(TableName, out schemaNameFrom, out tableNameFrom);
				string from;
				if(DbUtils.IsEmpty(schemaNameFrom))
					from = MySqlMisc.QuoteCompoundIdentifier(tableNameFrom);
				else
					from = MySqlMisc.QuoteCompoundIdentifier(schemaNameFrom) + "." + MySqlMisc.QuoteCompoundIdentifier(tableNameFrom);

				command.CommandText = string.Concat("select * from ", from, " limit 0");
				command.Connection = Connection;
				MySqlDataReader dt = null;
				dt = command.ExecuteReader(CommandBehavior.SchemaOnly);
				try
				{
					DataTable dataTable = dt.GetSchemaTable();
					for (int i = 0; i < dataTable.Rows.Count; i++)
					{
						// Create a new column descriptor object
						LoadColumn newCd = new LoadColumn();
						newCd.ColumnType = (MySqlType)dataTable.Rows[i]["ProviderType"];
						newCd.ColumnName = (string)dataTable.Rows[i]["ColumnName"];
						newCd.ColumnSize = (int)dataTable.Rows[i]["ColumnSize"];
						// Precision and scale come from the schema table as short and are widened
						// to int.
						newCd.NumericPrecision = (int)(short)dataTable.Rows[i]["NumericPrecision"];
						newCd.NumericScale = (int)(short)dataTable.Rows[i]["NumericScale"];

						columns.Add(newCd);
					}
				}
				finally
				{
					dt.Close();
				}
			}

		}

		#endregion Columns

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/SetColumnValue/doc/*'/>
		public override void SetColumnValue(int columnIndex, object columnValue)
		{
			// The encoded value goes into _values[columnIndex], either as a string that is written
			// verbatim (NULL, numbers, quoted dates) or as a byte array that AppendRow wraps in
			// single quotes. AppendRow does not clear _values, so a column that is not set again
			// repeats its previous value.
			CheckPrepare();

			if (columnIndex < 0 || columnIndex >= Columns.Count)
				throw new IndexOutOfRangeException(string.Format(StringResources.GetString("DbLoader_ColunmWithIndexDoesNotExist"), columnIndex.ToString()));

			LoadColumn column = Columns[columnIndex];
			string resultString = null;
			byte[] resultArray = null;

			// null is special case for saving in string 
			if (DbUtils.IsDBNull(columnValue))
				resultString = "NULL";
			else
			{
				// determine the type of column and encode in it
				MySqlType type = column.ColumnType;
				switch (type)
				{
					case MySqlType.Char:
					case MySqlType.Text:
					case MySqlType.VarChar:
					case MySqlType.Json:
						if (columnValue is MySqlText)
						{
							MySqlText mySqlString = (MySqlText)columnValue;
							mySqlString.SetCharset(Connection.ClientEncoding);
							resultArray = MySqlMisc.EncodeByteArray(mySqlString.Value, (int)mySqlString.Length);
						}
						else
						{
							// With a non-Unicode client encoding the text is encoded first and its
							// bytes escaped; with Unicode, ConvertAndEncodeStringUnicode does
							// both.
							if (Connection.ClientEncoding != Encoding.Unicode)
							{
								byte[] b = Connection.ClientEncoding.GetBytes(
									columnValue.ToString());
								resultArray = MySqlMisc.EncodeByteArray(b, b.Length);
							}
							else
								resultArray = MySqlMisc.ConvertAndEncodeStringUnicode(columnValue.ToString());
						}
						break;
					case MySqlType.Binary:
					case MySqlType.VarBinary:
						if (columnValue is MySqlBinary)
						{
							if (((INullable)columnValue).IsNull)
							{
								// A null MySqlBinary is sent as SQL NULL.
								resultString = "NULL";
								break;
							}
							byte[] binValue = ((MySqlBinary)columnValue).Value;
							resultArray = MySqlMisc.EncodeByteArray(binValue, binValue.Length);
						}
						else if (Connection.ClientEncoding != Encoding.Unicode)
						{
							byte[] b = Connection.ClientEncoding.GetBytes(
								columnValue.ToString());
							resultArray = MySqlMisc.EncodeByteArray(b, b.Length);
						}
						else
							resultArray = MySqlMisc.ConvertAndEncodeStringUnicode(columnValue.ToString());
						break;
					case MySqlType.Blob:
						if (columnValue is MySqlBlob)
							columnValue = ((MySqlBlob)columnValue).Value;
						// Accepts a MySqlBlob or a byte[]; any other value makes the byte[] cast
						// throw InvalidCastException.
						resultArray = MySqlMisc.EncodeByteArray((byte[])columnValue, ((byte[])columnValue).Length);
						break;
					case MySqlType.Float:
						// Invariant culture keeps '.' as the decimal separator, so 1.5 is written
						// as 1.5 under any current culture.
						resultString = Convert.ToSingle(columnValue).ToString(NumberFormatInfo.InvariantInfo);
						break;
					case MySqlType.Double:
						resultString = Convert.ToDouble(columnValue).ToString(NumberFormatInfo.InvariantInfo);
						break;
					case MySqlType.Decimal:
						resultString = Convert.ToDecimal(columnValue).ToString("", NumberFormatInfo.InvariantInfo);
						break;
					case MySqlType.Date:
						// Date keeps only the date part, DateTime adds seconds without fractions,
						// and TimeStamp uses the compact digits-only form.
						resultString = "'" + Convert.ToDateTime(columnValue).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) + "'";
						break;
					case MySqlType.DateTime:
						resultString = "'" + Convert.ToDateTime(columnValue).ToString(
							"yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "'";
						break;
					case MySqlType.Time:
						{
							TimeSpan time;

							if (columnValue is string)
								time = TimeSpan.Parse((string)columnValue);
							else
								time = (TimeSpan)columnValue;

							// Fields other than milliseconds are not zero padded; 1 day 2:03:04.005
							// becomes '1 2:3:4.005'. A negative span gets a single leading sign.
							TimeSpan absTime = time.Duration();
							resultString = "'" + (time < TimeSpan.Zero ? "-" : "") + absTime.Days.ToString() + " " +
								absTime.Hours.ToString() + ":" +
								absTime.Minutes.ToString() + ":" +
								absTime.Seconds.ToString() + "." +
								absTime.Milliseconds.ToString("000") + "'";
						}
						break;
					case MySqlType.TimeStamp:
						resultString = "'" + Convert.ToDateTime(columnValue).ToString(
							"yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "'";
						break;
					case MySqlType.Guid:
						// With the binary GUID type the 16 bytes are sent as escaped bytes. In the
						// old format the first three groups (4, 2 and 2 bytes) are reversed, which
						// turns Guid.ToByteArray's little-endian groups into the order of the
						// GUID's text form.
						if (IsNewGuid)
						{
							if (columnValue is MySqlGuid)
							{
								if (((INullable)columnValue).IsNull)
								{
									resultString = "NULL";
									resultArray = null;
									break;
								}

								resultArray = ((MySqlGuid)columnValue).Value;

								if (IsOldGuidFormat && resultArray.Length == 16)
								{
									Array.Reverse(resultArray, 0, 4);
									Array.Reverse(resultArray, 4, 2);
									Array.Reverse(resultArray, 6, 2);
								}
								resultArray = MySqlMisc.EncodeByteArray(resultArray, resultArray.Length);
								break;
							}
							if (columnValue is Guid)
							{
								resultArray = ((Guid)columnValue).ToByteArray();
								if (IsOldGuidFormat && resultArray.Length == 16)
								{
									Array.Reverse(resultArray, 0, 4);
									Array.Reverse(resultArray, 4, 2);
									Array.Reverse(resultArray, 6, 2);
								}
								resultArray = MySqlMisc.EncodeByteArray(resultArray, resultArray.Length);
								break;
							}
						}
						else if (IsCharGuid)
						{
							resultArray = null;
							if (columnValue is MySqlGuid)
							{
								if (((INullable)columnValue).IsNull)
								{
									resultString = "NULL";
									break;
								}
								resultString = ((MySqlGuid)columnValue).Guid.ToString("D");
								break;
							}
							if (columnValue is Guid)
							{
								resultString = ((Guid)columnValue).ToString("D");
								break;
							}
						}

						// A GUID column with neither flag set, or a value of another type, is sent
						// as its text in the loader's Encoding, between quotes.
						resultArray = Encoding.GetBytes(columnValue.ToString());
						break;
					default:
						// Booleans are quoted only for server versions below 40100; otherwise the
						// value's ToString text is written bare.
						if (columnValue is bool && ((ConnectionStats)Connection.GetSession()).ServerVersion < 40100)
							resultString = "'" + columnValue.ToString() + "'";
						else
							resultString = columnValue.ToString();
						break;
				}

			}

			// When both are set, the string takes precedence over the byte array.
			_values[columnIndex] = (resultString != null ? (object)resultString : resultArray);

		}


		#region SaveTransaction and SaveRecordInTransaction

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/PushRecord/doc/*'/>
		public override void AppendRow()
		{
			SaveRecordInTransaction();
		}

		/// <summary>
		/// Appends "(v1,v2,...)" to the buffer, with a comma before every tuple except the first
		/// since the last reset. For example, values "1", the bytes of abc and null give
		/// (1,'abc',NULL).
		/// </summary>
		private void SaveRecordInTransaction()
		{
			if (_recordsInserted > 0)
				_sbLoaderStream.WriteByte((byte)',');

			_sbLoaderStream.WriteByte((byte)'(');
			int to = Columns.Count;
			for (int i = 0; i < to; i++)
			{
				if (i > 0)
					_sbLoaderStream.WriteByte((byte)',');

				object value = _values[i];

				if (value == null)
				{
					byte[] nullBytes = Encoding.GetBytes("NULL");
					_sbLoaderStream.Write(nullBytes, 0, nullBytes.Length);
				}
				else if (value is string)
				{
					// Grows the stream to two bytes per character past the position so that
					// GetBytes can write straight into the underlying buffer, then moves the
					// position to the bytes actually written. The length may then exceed the
					// position, but FlushBuffer sends only up to Position.
					_sbLoaderStream.SetLength(_sbLoaderStream.Position + ((string)value).Length * 2);

					byte[] buffer = _sbLoaderStream.GetBuffer();
					int pos = (int)_sbLoaderStream.Position;
					pos += Encoding.GetBytes((string)value, 0, ((string)value).Length, buffer, pos);

					_sbLoaderStream.Position = pos;
				}
				else
				{
					_sbLoaderStream.WriteByte((byte)'\'');
					_sbLoaderStream.Write((byte[])value, 0, ((byte[])value).Length);
					_sbLoaderStream.WriteByte((byte)'\'');
				}
			}
			_sbLoaderStream.WriteByte((byte)')');

			_recordsInserted++;

			// The row just appended belongs to the batch that is sent here.
			if (_sbLoaderStream.Position >= PackestLimit)
			{
				FlushBuffer();
				ResetBuffer();
			}
		}

		#endregion

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/SetNull/doc/*'/>
		public void SetColumnDefault(string columnName)
		{
			SetColumnDefault(GetColumnIndex(columnName));
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/SetDefault/doc/*'/>
		public void SetColumnDefault(int columnIndex)
		{
			CheckPrepare();

			if (columnIndex < 0 || columnIndex >= Columns.Count)
				throw new IndexOutOfRangeException(string.Format(StringResources.GetString("DbLoader_ColunmWithIndexDoesNotExist"), columnIndex.ToString()));
			// Stored as a string, so it is written unquoted as the DEFAULT keyword.
			_values[columnIndex] = "DEFAULT";
		}

		// Generate string to LOAD INFILE and LOAD XML INFILE
		private string GenerateLoadCommand(LoadOptions options, bool isXmlLoader)
		{
			// For example, with Priority Low, OnDuplicate Ignore, FieldsTerminatedBy ",", no
			// enclosing or escape change, LinesTerminatedBy "\n" and Columns "a;;b", the result is
			// LOAD DATA LOW_PRIORITY LOCAL INFILE 'FakeFile' IGNORE INTO TABLE t FIELDS TERMINATED
			// BY ',' (a,b).
			StringBuilder command = new StringBuilder();
			if (!isXmlLoader)
				command.Append("LOAD DATA ");
			else
				command.Append("LOAD XML ");

			if (options.Priority == LoadPriority.Low)
				command.Append("LOW_PRIORITY ");
			else if (options.Priority == LoadPriority.Concurrent)
				command.Append("CONCURRENT ");

			command.Append("LOCAL ");
			command.Append("INFILE ");
			// The file name is a fixed literal; the data itself comes from the caller's stream in
			// ExecuteLoadStream.
			command.AppendFormat("'FakeFile' ");

			if (options.OnDuplicate == DuplicateHandling.Ignore)
				command.Append("IGNORE ");
			else if (options.OnDuplicate == DuplicateHandling.Replace)
				command.Append("REPLACE ");

			// TableName is inserted as it stands, without quoting.
			command.AppendFormat("INTO TABLE {0} ", TableName);

			if (!string.IsNullOrEmpty(options.CharacterSet))
				command.AppendFormat("CHARACTER SET {0} ", options.CharacterSet);

			// --FIELDS
			if (!isXmlLoader)
			{
				StringBuilder sb = new StringBuilder(string.Empty);

				// Each clause is written only when it differs from tab, backslash or newline. An
				// enclosing character of 0 means none, and an escape character of 0 also omits the
				// clause, so unchanged options add no FIELDS or LINES clause.
				if (options.FieldsTerminatedBy != "\t")
					sb.AppendFormat("TERMINATED BY '{0}' ", EscapeLiteral(options.FieldsTerminatedBy));
				if (options.FieldsEnclosedBy != 0)
					sb.AppendFormat("{0} ENCLOSED BY '{1}' ",
						options.FieldsOptionallyEnclosed ? "OPTIONALLY" : "",
						EscapeLiteral(options.FieldsEnclosedBy.ToString()));
				if (options.FieldsEscapedBy != '\\' && options.FieldsEscapedBy != 0)
					sb.AppendFormat("ESCAPED BY '{0}' ", EscapeLiteral(options.FieldsEscapedBy.ToString()));
				if (sb.Length > 0)
					command.AppendFormat("FIELDS {0}", sb.ToString());

				sb = new StringBuilder(string.Empty);
				if (!string.IsNullOrEmpty(options.LinesStartedBy))
					sb.AppendFormat("STARTING BY '{0}' ", EscapeLiteral(options.LinesStartedBy));
				if (options.LinesTerminatedBy != "\n")
					sb.AppendFormat("TERMINATED BY '{0}' ", EscapeLiteral(options.LinesTerminatedBy));
				if (sb.Length > 0)
					command.AppendFormat("LINES {0}", sb.ToString());
			}
			else
				if (!string.IsNullOrEmpty(options.XmlRowTerminatedBy))
					command.AppendFormat("ROWS IDENTIFIED BY '{0}'", EscapeLiteral(options.XmlRowTerminatedBy));

			if (options.IgnoreRows > 0)
				command.AppendFormat("IGNORE {0} LINES ", options.IgnoreRows);

			if (!string.IsNullOrEmpty(options.Columns))
			{
				command.Append("(");
				// Columns is a ';'-separated list; empty entries are skipped.
				string[] col = options.Columns.Split(new char[] { ';' });
				if (col.Length > 0)
				{
					if (!string.IsNullOrEmpty(col[0]))
						command.Append(col[0]);

					for (int i = 1; i < col.Length; i++)
						if (!string.IsNullOrEmpty(col[i]))
							command.AppendFormat(command[command.Length - 1] == '(' ? "{0}" : ",{0}", col[i]);
				}
				command.Append(") ");
			}

			if (options.Expressions.Count > 0)
			{
				command.Append("SET ");
				command.Append(options.Expressions[0].ToString());
				for (int i = 1; i < options.Expressions.Count; i++)
					command.AppendFormat(",{0}", options.Expressions[i].ToString());
			}

			return command.ToString();
		}

		private static string EscapeLiteral(string value)
		{
			// Doubles each single quote, so it's becomes it''s inside the quoted literal.
			return value == null ? null : value.Replace("'", "''");
		}

		#region DbLoader abstract members override

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/CreateColumnCollection/doc/*'/>
		protected override DbLoaderColumnCollection ColumnCollectionBase()
		{
			return new LoadColumnCollection();
		}
		
		/// <exclude/>
		protected override DbLoaderColumn CreateColumn(string columnName, Type type)
		{
			// The name is quoted and the .NET type is mapped to a MySqlType.
			return new LoadColumn(MySqlMisc.QuoteCompoundIdentifier(columnName), MySqlMisc.TypeToMySqlType(type));
		}

		/// <exclude/>
		protected override string QuoteIdentifier(string parameterName)
		{
			return MySqlMisc.QuoteCompoundIdentifier(parameterName);
		}

		/// <exclude/>
		protected override string UnquoteIdentifier(string parameterName)
		{
			return MySqlMisc.RemoveQuotes(parameterName);
		}

		#endregion DbLoader abstract members override

		/// <exclude/>
		private void SubscribeEvents()
		{
			if (Connection != null)
			{
				Connection.AddLoader(this);
			}
		}

		/// <exclude/>
		private void UnsubscribeEvents()
		{
			if (Connection != null)
			{
				Connection.RemoveLoader(this);
			}
		}

		internal void ResetBuffer()
		{
			// Rewinds to just past the header so the next tuples overwrite the sent ones, and
			// resets the count so the next row gets no leading comma.
			_sbLoaderStream.Position = SB_HEADER_LENGTH;
			_recordsInserted = 0;
		}

		internal void FlushBuffer()
		{
			// Sends only when rows are buffered. A 0 byte is appended first and counted in the
			// sent length. On failure the transaction is rolled back, the connection's stats and
			// state are told of the error, and the original exception is rethrown; the buffer
			// itself is not reset here.
			if (_sbLoaderStream != null && _recordsInserted > 0)
			{
				_sbLoaderStream.WriteByte(0);
				try
				{
					Connection.GetConnectionInternal().SendFileQuery(_sbLoaderStream.GetBuffer(), (int)_sbLoaderStream.Position, false, null);
				}
				catch (Exception e)
				{
					Rollback(e);
					ConnectionStats connection = Connection.GetStats();
					connection.OnDataReadingException(e);
					ExceptionUtils.ProcessException(e, connection);
					Connection.OperationFinished(e);
					throw;
				}
			}
		}

		private void ClearColumns()
		{
			if (Columns != null)
				Columns.Clear();
		}

		#region Other private routines

		/// <exclude/>
		private bool IsColumnExists()
		{
			return Columns != null && Columns.Count > 0;
		}

		/// <exclude/>
		private void CheckForChange(string propertyName)
		{
			// Guards the setters of Connection, Locked, Delayed, TableName and UseTransaction,
			// which throw InvalidOperationException while prepared.
			if (_prepared)
				throw new InvalidOperationException(StringResources.GetString("MySqlLoader_ChangingProperty", propertyName));
		}

		/// <exclude/>
		private void Rollback(Exception e)
		{
			// No rollback is tried after a fatal MySqlException, and errors from Rollback are
			// swallowed so the caller rethrows the original exception.
			if (_useTransaction && !_transaction_disposed)
			{
				MySqlException mySqlException = e as MySqlException;
				if (mySqlException != null && ExceptionFilter.IsFatal(mySqlException))
					return;

				try
				{
					if (_transaction != null)
						_transaction.Rollback();
				}
				catch { }
			}
		}

		#endregion Other private routines

		#region Properties
		#region Public properties

		public new LoadColumnCollection Columns
		{
			get
			{
				return (LoadColumnCollection)base.Columns;
			}
		}

		[DefaultValue(null)]
		[Category("Data")]
		[DisplayName("Connection")]
		[Description("Specifies connection to database.")]
		public new MySqlConnection Connection
		{
			get
			{
				return (MySqlConnection)base.Connection;
			}
			set
			{
				CheckForChange("Connection");
				base.Connection = value;
			}
		}

		/// <exclude />
		[DefaultValue(true)]
		[Category("Data")]
		[DisplayName("Lock")]
		[Description("Specifies that table will be locked during the import operation.")]
		[Editor("Devart.Data.MySql.Design.BoolTypeEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
		public bool Locked
		{
			get
			{
				return _lock;
			}
			set
			{
				CheckForChange("Lock");
				_lock = value;
			}
		}

		[DefaultValue(true)]
		[Category("Data")]
		[DisplayName("Delayed")]
		[Description("Specifies whether to use INSERT DELAYED for load operation.")]
		public bool Delayed
		{
			get
			{
				return _delayed;
			}
			set
			{
				CheckForChange("Delayed");
				_delayed = value;
			}
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/TableName/doc/*'/>
		[DefaultValue("")]
		[Category("Data")]
		[DisplayName("TableName")]
		[Description("Specifies the name of the target table for the load.")]
		public new string TableName
		{
			get
			{
				return base.TableName;
			}
			set
			{
				CheckForChange("TableName");
				base.TableName = value;
			}
		}

		/// <include file='../../../../doc/include/MySqlLoader.xml' path='MySqlLoader/UseTransaction/doc/*'/>
		[DefaultValue(true)]
		[Category("Behavior")]
		[DisplayName("UseTransaction")]
		[Description("Specifies whether to use transaction in operation.")]
		public bool UseTransaction
		{
			get
			{
				return _useTransaction;
			}
			set
			{
				CheckForChange("UseTransaction");
				_useTransaction = value;
			}
		}

		#endregion

		#region Private properties
		
		private bool IsLockNeeded
		{
			get
			{
				// Tables are unlocked only when Locked is on, no transaction is used and the
				// transaction has not been disposed.
				return (_lock && !UseTransaction && !_transaction_disposed);
			}
		}

		private bool IsNewGuid
		{
			get
			{
				try
				{
					// Any failure, including a null Connection, reads as false, so GUID values
					// fall back to the other formats.
					return Connection.GetConnectionInternal().IsNewGuidType;
				}
				catch
				{
					return false;
				}
			}
		}

		private bool IsOldGuidFormat
		{
			get
			{
				try
				{
					return Connection.GetConnectionInternal().IsGuidOldFormat;
				}
				catch
				{
					return false;
				}
			}
		}

		private bool IsCharGuid
		{
			get
			{
				try
				{
					return Connection.GetConnectionInternal().IsCharGuidType;
				}
				catch
				{
					return false;
				}
			}
		}

		#endregion Private properties

		#endregion Properties
	}
}
