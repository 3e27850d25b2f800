/*
 * Bulk-loads rows into an existing BigQuery table by staging them as CSV files in Cloud Storage.
 * Open resolves the target table and its columns. SetValue fills the current row, and AppendRow
 * encodes that row as a quoted CSV line into a byte buffer. Whenever the buffer reaches ChunkSize,
 * it is uploaded as a temporary object, gzipped by default. Once the counted bytes reach
 * FlushThreshold, and again in Close, a load job lists the staged objects and is polled until it
 * finishes. The staged objects are deleted after each load job and in Close.
 */
extern alias SH;
using Devart.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Text;
using System.IO;
using SH::Devart.Common.Devart.Data.SqlShim1285591;
using Devart.Data;
using System.Globalization;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.IO.Compression;

namespace Devart.Data.BigQuery
{
	/// <summary>
	/// Between Open and Close the load state lives in the fields below, and InternalFlags records
	/// whether a load is open.
	/// </summary>
	[
	 LocalizedDescription("BigQueryLoader_Description"),
	 Designer("Devart.Data.BigQuery.Design.BigQueryLoaderDesigner, Devart.Data.BigQuery.Design"),
	 DesignerSerializer("Devart.Data.BigQuery.Design.BigQueryLoaderSerializer, Devart.Data.BigQuery.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")
	]
	[ToolboxBitmap(typeof(BigQueryBulkLoader), "Images.BigQueryLoader.bmp")]
	internal sealed class BigQueryBulkLoader : ILoader
	{
		#region Common
		/// <summary>
		/// This bucket name is used until the connection's settings or BucketName supply another.
		/// </summary>
		internal const string DefaultBucket = "default";

		/// <summary>
		/// BucketName sets this so that assigning a connection later does not replace a bucket that
		/// was chosen explicitly.
		/// </summary>
		private bool _targetBucketWasSet;
		internal TableInfo TargetTable;
		/// <summary>
		/// Holds encoded CSV bytes waiting for upload. Rows are separated by CRLF, and no trailing
		/// newline is written.
		/// </summary>
		private List<byte> _fileBuffer;
		/// <summary>
		/// Holds the values of the row being built, indexed like Columns. AppendRow replaces it
		/// with a fresh array after each row.
		/// </summary>
		private object[] _fileValues;
		/// <summary>
		/// DetermineTable takes this API executor from the native connection. Once it is set, it
		/// also marks the table as already resolved.
		/// </summary>
		private CommandExecutor _csvStorage;
		private bool _autoGZip;
		private Encoding _streamEncoding;
		private int _chunkLimitSizeInBytes;
		private int _fileLimitSizeInBytes;
		/// <summary>
		/// Sums the byte lengths returned by UploadChunkToCloudStorage since the last load job, and
		/// is compared against FlushThreshold.
		/// </summary>
		private int _rowsCopied;
		/// <summary>
		/// Names of the staged objects in the bucket that the next load job reads and
		/// CleanupUploads deletes.
		/// </summary>
		private List<string> _cloudStorageFiles;

		#region Constructors
		public BigQueryBulkLoader()
			: this(string.Empty)
		{
		}

		public BigQueryBulkLoader(string tableName)
			: this(tableName, null)
		{
		}

		private string _targetBucket = DefaultBucket;

		/// <summary>
		/// Defaults are 30 MiB chunks (31,457,280 bytes), a flush threshold ten times that
		/// (314,572,800 bytes), gzip on, and UTF-8 CSV text.
		/// </summary>
		public BigQueryBulkLoader(string tableName, BigQueryConnection connection)
		{
			TableName = tableName;
			Connection = connection;
			_chunkLimitSizeInBytes = 1024 * 1024 * 30;
			_fileLimitSizeInBytes = _chunkLimitSizeInBytes * 10;
			_autoGZip = true;
			_streamEncoding = Encoding.UTF8;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Exceptions from Close are swallowed so that base.Dispose still runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
					Close();
			}
			catch
			{
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties

		public new BigQueryConnection Connection
		{
			get { return (BigQueryConnection)base.Connection; }
			set
			{
				if (base.Connection != value)
				{
					base.Connection = value;
					if (base.Connection != null)
					{
						// A bucket from the connection's settings replaces the current one only
						// while BucketName has not been assigned.
						ConnectionSettings conn = Connection.DataSourceInfo as ConnectionSettings;
						if (conn != null && !_targetBucketWasSet)
						{
							_targetBucket = conn.GetDefaultBucket();
							_targetBucketWasSet = false;
						}
					}
				}
			}
		}

		public new string TableName
		{
			get { return base.TableName; }
			set { base.TableName = value; }
		}

		public int ChunkSize
		{
			get { return _chunkLimitSizeInBytes; }
			set { _chunkLimitSizeInBytes = value; }
		}

		public int FlushThreshold
		{
			get { return _fileLimitSizeInBytes; }
			set { _fileLimitSizeInBytes = value; }
		}
		public string BucketName
		{
			get	{ return _targetBucket; }
			set
			{
				_targetBucket = value;
				_targetBucketWasSet = true;
			}
		}

		/// <summary>
		/// Always reports -1 and ignores assignments.
		/// </summary>
		public int QueryTimeout { get { return -1; } set { } }

		private bool ColumnsSpecified()
		{
			if (Columns != null)
				return Columns.Count > 0;

			return false;
		}

		private void ClearColumns()
		{
			if (Columns != null)
				Columns.Clear();
		}

		public new ColumnCollection Columns
		{
			get { return (ColumnCollection)base.Columns; }
		}

		#endregion

		#region Methods
		/// <summary>
		/// Returns at once if already open. Otherwise it checks the connection, table name and
		/// bucket, then resolves the table, which sets _csvStorage for the bucket check. It loads
		/// columns from the table when none were given, and resets the staging state.
		/// </summary>
		public override void Open()
		{
			if (InternalFlags)
				return;

			EnsureCoonectionOpen();
			EnsureTableNameSpecified();

			if (string.IsNullOrEmpty(BucketName))
				throw new Exception("Cloud Storage bucket name is not specified.");

			DetermineTable();

			_csvStorage.CheckBucketExists(BucketName);

			if (Columns.Count == 0)
				RefreshColumns();

			// Close sets both of these to null, so each new load allocates them here, and the
			// value array takes its size from Columns at this point.
			if (_fileValues == null)
				_fileValues = new object[Columns.Count];
			if (_fileBuffer == null)
				_fileBuffer = new List<byte>();

			_rowsCopied = 0;
			_cloudStorageFiles = new List<string>();

			InternalFlags = true;
		}

		/// <summary>
		/// Resolves the target table by its name and data set
		/// </summary>
		private void DetermineTable()
		{
			// Runs only once per loader: after _csvStorage is set, later calls keep the cached
			// TargetTable even if TableName changes.
			if (_csvStorage == null)
			{
				// For "proj.ds.tbl", the last two parts give table "tbl" and data set "ds", and
				// any earlier parts are not used. A single part takes its data set from the
				// connection settings.
				var fullTableName = TableName.Split('.');
				string tableName, dataSetName;
				if (fullTableName.Length > 1)
				{
					tableName = BigQueryReservedWords.Unquote(fullTableName[fullTableName.Length - 1]);
					dataSetName = BigQueryReservedWords.Unquote(fullTableName[fullTableName.Length - 2]);
				}
				else
				{
					tableName = BigQueryReservedWords.Unquote(fullTableName[0]);
					dataSetName = BigQueryReservedWords.Unquote(((ConnectionSettings)Connection.DataSourceInfo).GetDataSetId());
				}
				_csvStorage = (CommandExecutor)Connection.NativeConnection.ApiActions;

				// With an empty data set name, the first table of that name in any data set
				// matches. Custom-query entries are skipped.
				TargetTable = _csvStorage.GetMetadata().GetTables().OfType<TableInfo>().FirstOrDefault(delegate (TableInfo t) { return (string.IsNullOrEmpty(dataSetName) || t.DataSet == dataSetName) && t.Table == tableName && !t.IsCustomQuery(); });

				if (TargetTable == null)
					throw new InvalidOperationException(string.Format("The table '{0}' does not exist in the database.", TableName));
			}
		}

		protected override DataLoaderColumnCollection CreateColumnCollection()
		{
			return new ColumnCollection();
		}

		protected override string QuoteName(string unquotedString)
		{
			return BigQueryReservedWords.Quote(unquotedString, false);
		}
		protected override string UnquoteName(string s)
		{
			return BigQueryReservedWords.Unquote(s);
		}

#pragma warning disable 1591
		protected override DataLoaderColumn CreateColumn(string columnName, Type dataType)
#pragma warning restore 1591
		{
			return new Column(columnName, BigQueryTypeMapper.ToDbType(dataType));
		}
		/// <summary>
		/// Rebuilds Columns from the target table's fields, skipping fields not marked Createable,
		/// so the CSV columns follow the table's field order.
		/// </summary>
		public override void RefreshColumns()
		{
			EnsureCoonectionOpen();
			EnsureTableNameSpecified();

			ColumnCollection columns = Columns;
			columns.Clear();

			DetermineTable();

			foreach (ColumnInfo field in TargetTable.GetFields())
			{
				if (!field.Createable)
					continue;

				Column column = new Column(field.Name, field.DbType, field.Length, field.Precision, field.Scale);
				columns.Add(column);
			}
		}

#pragma warning disable 1591
		/// <summary>
		/// Stores a value for the current row without converting it; conversion happens in
		/// AppendRow. An index at or past Columns.Count throws.
		/// </summary>
		public override void SetValue(int i, object value)
#pragma warning restore 1591
		{
			EnsureRowOpen();

			if (i >= Columns.Count)
				throw new IndexOutOfRangeException("Column with index " + i + " does not exist.");

			_fileValues[i] = value;
		}

		/// <summary>
		/// Encodes the current row as one CSV line. Each non-null value is double-quoted, while
		/// null and DBNull leave an empty field between the commas.
		/// </summary>
		public override void AppendRow()
		{
			EnsureRowOpen();

			// CRLF goes before every row except the first in the buffer, so an uploaded chunk
			// never ends with a line break.
			if (_fileBuffer.Count > 0)
				_fileBuffer.AddRange(_streamEncoding.GetBytes("\r\n"));

			for (int i = 0; i < Columns.Count; i++)
			{
				if (i > 0)
					_fileBuffer.AddRange(_streamEncoding.GetBytes(","));

				if (_fileValues[i] != null && _fileValues[i] != DBNull.Value)
				{
					string separateValue;

					//To be converted to format accepted by CSV format
					switch (Columns[i].DbType)
					{
						// Date and time values are written in invariant formats. Strings are
						// parsed with the current culture, and DateTimeOffset inputs are converted
						// to UTC.
						case DbType.DateTime:
						case DbType.DateTime2:
							DateTime datetimeValue;
							if (_fileValues[i] is string)
								datetimeValue = DateTime.Parse((string)_fileValues[i]);
							else if (_fileValues[i] is DateTimeOffset)
							{
								var dateWithOffset = (DateTimeOffset) _fileValues[i];
								datetimeValue = dateWithOffset.UtcDateTime;
							}
							else
								datetimeValue = (DateTime)_fileValues[i];

							separateValue = datetimeValue.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
							break;

						case DbType.DateTimeOffset:
							// Unlike the DateTime case, the offset is kept and written after the
							// microseconds, for example as +02:00.
							var datetimeOffsetValue = (_fileValues[i] is string ? DateTimeOffset.Parse((string)_fileValues[i]) : (DateTimeOffset)_fileValues[i]);
							separateValue = datetimeOffsetValue.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", CultureInfo.InvariantCulture);
							break;
						case DbType.Date:
							DateTime dateValue;
							if (_fileValues[i] is string)
								dateValue = DateTime.Parse((string)_fileValues[i]);
							else if (_fileValues[i] is DateTimeOffset)
								dateValue = ((DateTimeOffset)_fileValues[i]).UtcDateTime;
							else
								dateValue = (DateTime)_fileValues[i];
							separateValue = dateValue.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

							break;
						case DbType.Time:
							DateTime timeValue;
							if (_fileValues[i] is string)
								timeValue = DateTime.Parse((string)_fileValues[i]);
							else if (_fileValues[i] is TimeSpan)
								timeValue = DateTime.MinValue + (TimeSpan)_fileValues[i];
							else if (_fileValues[i] is DateTimeOffset)
								timeValue = ((DateTimeOffset)_fileValues[i]).UtcDateTime;
							else
								timeValue = (DateTime)_fileValues[i];
							separateValue = timeValue.ToString("HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
							break;

						case DbType.Guid:
							object guidValue = _fileValues[i];

							if (guidValue is string)
								guidValue = new Guid((string)guidValue);
							else if (guidValue is byte[])
								guidValue = new Guid((byte[])guidValue);
							else
								guidValue = (Guid)guidValue;

							separateValue = guidValue.ToString();
							break;

						case DbType.Double:
							separateValue = Convert.ToDouble(_fileValues[i], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
							break;
						case DbType.Currency:
						case DbType.Decimal:
						case DbType.VarNumeric:
							separateValue = Convert.ToDecimal(_fileValues[i], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
							break;
						case DbType.Single:
							separateValue = Convert.ToSingle(_fileValues[i], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
							break;
						case DbType.Binary:
							// Binary data is sent as Base64 text.
							separateValue = Convert.ToBase64String((byte[])_fileValues[i]);
							break;
						default:
							// IConvertible values use invariant-culture text, so a decimal keeps a
							// dot separator and a bool becomes True.
							separateValue = _fileValues[i] is IConvertible ? ((IConvertible)_fileValues[i]).ToString(CultureInfo.InvariantCulture) : _fileValues[i].ToString();
							break;
					}

					// Embedded quotes are doubled, so the value a"b is written as "a""b".
					_fileBuffer.AddRange(_streamEncoding.GetBytes(@"""" + separateValue.Replace("\"", "\"\"") + @""""));
				}
			}

			// A fresh array means that values not set for the next row stay null and are written
			// as empty fields.
			_fileValues = new object[Columns.Count];
			// Once the buffer reaches ChunkSize it is staged, and the returned byte length is
			// added to the counter. When the counter reaches FlushThreshold, a load job runs over
			// the staged objects and the counter is reset.
			if (_fileBuffer.Count >= _chunkLimitSizeInBytes)
			{
				_rowsCopied += UploadChunkToCloudStorage();

				if (_rowsCopied >= _fileLimitSizeInBytes)
				{
					UploadTableToBigQuery();
					_rowsCopied = 0;
				}
			}
		}

		/// <summary>
		/// Clears InternalFlags first so that a repeated call returns early. It stages any
		/// remaining bytes and runs a final load job if anything was counted. It always deletes the
		/// staged objects and drops the buffers.
		/// </summary>
		public override void Close()
		{
			if (!InternalFlags)
				return;

			InternalFlags = false;

			try
			{
				if (_fileBuffer.Count > 0)
					_rowsCopied += UploadChunkToCloudStorage();

				if (_rowsCopied > 0)
					UploadTableToBigQuery();
			}
			finally
			{
				CleanupUploads();
				_fileBuffer = null;
				_fileValues = null;
			}
		}

		/// <summary>
		/// Deletes every staged object from the bucket, ignoring failures of single deletes. It
		/// then empties the list so the next load job does not reference those objects.
		/// </summary>
		public void CleanupUploads()
		{
			foreach (string tmpFile in _cloudStorageFiles)
				try
				{
					_csvStorage.DeleteObject(tmpFile, BucketName);
				}
				catch (Exception) { }

			_cloudStorageFiles.Clear();
		}

		/// <summary>
		/// Stages the buffer as a uniquely named BigQueryLoader_&lt;guid&gt;.csv object and returns
		/// its uploaded size in bytes. That size is the compressed length when gzipped, otherwise
		/// the raw CSV length.
		/// </summary>
		private int UploadChunkToCloudStorage()
		{
			const string UploadFileNamePrefix = "BigQueryLoader_";
			Guid guid = Guid.NewGuid();

			string tempName = UploadFileNamePrefix + guid.ToString() + ".csv";

			byte[] fileBytes = _fileBuffer.ToArray();
			int fileLength = fileBytes.Length;

			// The buffer is copied out and emptied before uploading, so the next AppendRow starts
			// a new chunk.
			_fileBuffer.Clear();

			if (_autoGZip)
			{
				using (MemoryStream memStream = new MemoryStream())
				{
					// leaveOpen is true so the memory stream outlives the gzip stream. Disposing
					// the gzip stream first writes the complete compressed data before the memory
					// stream is rewound.
					using (GZipStream gzipStream = new GZipStream(memStream, CompressionMode.Compress, true))
					{
						gzipStream.Write(fileBytes, 0, fileBytes.Length);
					}
					memStream.Position = 0;
					_csvStorage.UploadObject(memStream, tempName, BucketName, "text/csv");
					fileLength = Convert.ToInt32(memStream.Length);
				}
			}
			else
			{
				using (MemoryStream memStream = new MemoryStream(fileBytes))
				{
					_csvStorage.UploadObject(memStream, tempName, BucketName, "text/csv");
				}
			}

			// The object is recorded after its upload so that the next load job lists it and
			// CleanupUploads removes it.
			_cloudStorageFiles.Add(tempName);
			return fileLength;
		}

		/// <summary>
		/// Insert uploaded CSV file to BigQuery
		/// </summary>
		private void UploadTableToBigQuery() {
			// Posts a BigQuery load job that reads the staged CSV objects into the target table.
			// It polls the job once a second until its state is DONE, and throws with the joined
			// error messages if any. Staged objects are deleted whatever the outcome.
			try
			{
				var url = $"https://www.googleapis.com/bigquery/v2/projects/{TargetTable.Project}/jobs";
				JObject requestObj = new JObject();
				JObject configurationObj = new JObject();
				JObject loadObj = new JObject();
				JObject destinationTableObj = new JObject();

				requestObj.Add("configuration", configurationObj);
				configurationObj.Add("load", loadObj);
				// Jagged rows let missing trailing fields load as nulls, and quoted newlines let
				// values contain line breaks inside their quotes.
				loadObj.Add("allowJaggedRows", new JValue(true));
				loadObj.Add("allowQuotedNewlines", new JValue(true));
				loadObj.Add("autodetect", new JValue(false));
				// CREATE_NEVER requires the table to exist already, and WRITE_APPEND adds the rows
				// to its existing data.
				loadObj.Add("createDisposition", new JValue("CREATE_NEVER"));
				loadObj.Add("sourceFormat", new JValue("CSV"));
				loadObj.Add("fieldDelimiter", new JValue(","));
				loadObj.Add("quote", new JValue("\""));
				loadObj.Add("writeDisposition", new JValue("WRITE_APPEND"));

				var sourceUris = new JArray();
				foreach (string tempFile in _cloudStorageFiles)
					sourceUris.Add(new JValue($"gs://{BucketName}/{tempFile}"));
				loadObj.Add("sourceUris", sourceUris);

				loadObj.Add("destinationTable", destinationTableObj);
				destinationTableObj.Add("projectId", new JValue(TargetTable.Project));
				destinationTableObj.Add("datasetId", new JValue(TargetTable.DataSet));
				destinationTableObj.Add("tableId", new JValue(TargetTable.Table));

				{
					JObject schemaObj = new JObject();
					loadObj.Add("schema", schemaObj);
					var fieldsObj = new JArray();
					schemaObj.Add("fields", fieldsObj);

					// The schema lists Columns in the order AppendRow writes them. Each column is
					// typed from the matching table field and marked REQUIRED when that field is
					// required.
					foreach (Column column in Columns)
					{
						var tableField = TargetTable.GetField(column.ColumnName);
						var schemaField = new JObject();
						schemaField.Add("name", new JValue(tableField.Name));
						schemaField.Add("type", new JValue(BigQueryTypeNames.GetTypeName((BigQueryType)tableField.NativeType)));
						if (tableField.Required)
							schemaField.Add("mode", new JValue("REQUIRED"));
						fieldsObj.Add(schemaField);
					}
				}

				JToken responseObj;
				using (MemoryStream requestMs = new MemoryStream())
				{
					var encoding = Encoding.UTF8;
					var buffer = encoding.GetBytes(requestObj.ToString());
					requestMs.Write(buffer, 0, buffer.Length);
					requestMs.Position = 0;
					responseObj = _csvStorage.ExecuteJsonRequest(url, "POST", requestMs);
				}

				// selfLink addresses the job resource and is polled for its status.
				var selfLink = (string)responseObj["selfLink"];

				while (!string.Equals((string)responseObj["status"]["state"], "DONE"))
				{
					Thread.Sleep(1000);
					responseObj = _csvStorage.ExecuteJsonRequest(selfLink, "GET", null);
				}

				// Errors in the finished job's status are joined one message per line.
				if (responseObj["status"]["errors"] != null)
				{
					var msg = String.Join(Environment.NewLine, ((JArray)responseObj["status"]["errors"]).Select(err => (string)err["message"]));
					throw new BigQueryException(msg, null);
				}
			}
			finally
			{
				CleanupUploads();
			}
		}
		#endregion
		#endregion
	}
}
