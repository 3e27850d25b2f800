using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Common;
using System.Runtime.InteropServices;
using Devart.Data.PostgreSql;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
namespace Devart.Data.Amazone
{
	internal sealed class S3CopyConnection : ConnectionBase2
	{
		/// <summary>
		/// CSV bytes of the chunk being built; Upload empties it and Finish sets it to null.
		/// </summary>
		private List<byte> fileContents;
		/// <summary>
		/// Values of the row being built, one slot per column; WriteRow replaces it with a fresh
		/// array after each row, so a slot left unset in the next row is written as an empty field.
		/// </summary>
		private object[] SourceRow;
		/// <summary>
		/// True only when Open created the bucket itself, so Finish deletes that bucket and clears
		/// BucketName.
		/// </summary>
		private bool createByName;
		/// <summary>
		/// COPY text with a "{0}" placeholder left in the S3 path; Commit fills it with the current
		/// prefix.
		/// </summary>
		private string copyCommandPropertySQL;
		private S3Storage amazone;
		private bool gZipUsed;
		private Encoding encoding;
		private int chunkLimit;
		private int commitLimit;
		/// <summary>
		/// Key prefix shared by every file uploaded since the last commit, so one COPY covers all
		/// of them; it is renewed after each commit.
		/// </summary>
		private Guid transferAmzKey;
		/// <summary>
		/// Despite its name, this sums the bytes returned by Upload since the last commit,
		/// compressed size when gzip is on, and is compared with commitLimit.
		/// </summary>
		private int transferRows;
		/// <summary>
		/// Keys of uploaded objects not yet deleted; Commit removes those it deletes and Finish
		/// deletes the rest.
		/// </summary>
		private List<string> transferAmzKeys;
		private string accessKeyID;
		private string secretAccessKey;
		private string securityToken;
		private string bucket;
		private AmazonS3BucketRegion bucketRegion;
		public S3CopyConnection() : this(string.Empty)
		{
		}
		public S3CopyConnection(string connectionString) : this(connectionString, null)
		{
		}
		public S3CopyConnection(string connectionString, PgSqlConnection connection)
		{
			this.ConnectionString = connectionString;
			this.PgSqlConnection = connection;
			// Default chunk of 30 MiB (31457280 bytes) and a commit threshold ten times that
			// (314572800 bytes).
			this.chunkLimit = 30 * 1024 * 1024;
			this.commitLimit = this.chunkLimit * 10;
			this.Region = AmazonS3BucketRegion.US;
			this.gZipUsed = true;
			this.encoding = Encoding.UTF8;
		}
		protected override void Dispose(bool disposing)
		{
			// Exceptions from Finish are swallowed here so base disposal still runs.
			try
			{
				if (disposing)
					Finish();
			}
			catch { }
			base.Dispose(disposing);
		}

		public PgSqlConnection PgSqlConnection
		{
			get { return (PgSqlConnection)p(); }
			set { base.a(value); }
		}

		public string TableName
		{
			get { return r(); }
		}

		public string ConnectionString
		{
			set { base.g(value); }
		}

		public int FileSizeLimit
		{
			get { return this.chunkLimit; }
			set { this.chunkLimit = value; }
		}

		public int TotalSizeLimit
		{
			get { return this.commitLimit; }
			set { this.commitLimit = value; }
		}

		public string AccessKeyId
		{
			get { return this.accessKeyID; }
			set { this.accessKeyID = value; }
		}

		public string SecretKey
		{
			get { return this.secretAccessKey; }
			set { this.secretAccessKey = value; }
		}

		public string SessionToken
		{
			get { return this.securityToken; }
			set { this.securityToken = value; }
		}

		public string BucketName
		{
			get { return this.bucket; }
			set { this.bucket = value; }
		}

		public AmazonS3BucketRegion Region
		{
			get { return bucketRegion; }
			set { bucketRegion = value; }
		}

		public CopyColumnCollection Columns
		{
			get { return (CopyColumnCollection)s(); }
		}

		public override void Open()
		{
			// Open sets bri only at its end and returns here while it is set, so a second Open
			// does nothing until Finish clears it.
			if (bri)
				return;
			v();
			u();

			if (string.IsNullOrEmpty(this.AccessKeyId))
				throw new Exception("AWS Access Key ID is not specified.");
			if (string.IsNullOrEmpty(this.SecretKey))
				throw new Exception("AWS Secret Key is not specified.");
			amazone = new S3Storage(this.AccessKeyId, this.SecretKey, this.SessionToken, this.Region);

			// Columns set by the caller are kept; the table schema is read only when the
			// collection is empty.
			if (Columns.Count == 0)
				LoadColumns();

			if (SourceRow == null)
				SourceRow = new object[Columns.Count];
			if (fileContents == null)
				fileContents = new List<byte>();
			// Each Open starts a new batch with a fresh prefix and an empty key list.
			transferRows = 0;
			transferAmzKeys = new List<string>();
			transferAmzKey = Guid.NewGuid();

			this.createByName = false;
			// With no bucket name a bucket with a GUID name is created for this transfer alone.
			if (string.IsNullOrEmpty(this.BucketName))
			{
				this.BucketName = Guid.NewGuid().ToString();
				amazone.b(this.BucketName);
				this.createByName = true;
			}
			bool needSortRows = false;

			StringBuilder columnNames = new StringBuilder();
			for (int i = 0; i < Columns.Count; i++)
			{
				if (i > 0)
					columnNames.Append(",");
				columnNames.Append(PgSqlUtils.QuoteIfNeed(Columns.a(i).c()));
				if (Columns.a(i).b())
					needSortRows = true;
			}

			// Bucket name and keys are embedded in single-quoted SQL literals, hence
			// EscapeLiteral.
			copyCommandPropertySQL = string.Format(
				"COPY {0} ({1}) from 's3://{2}"
				, this.QuoteTableName(this.TableName), columnNames.ToString(), EscapeLiteral(this.BucketName));
			// Appended after string.Format so the "{0}" survives for Commit to fill with the
			// prefix.
			copyCommandPropertySQL += "/{0}'";
			copyCommandPropertySQL += string.Format(" CREDENTIALS 'aws_access_key_id={0};aws_secret_access_key={1}" +
				"{2}' REGION '{3}' CSV COMPUPDATE OFF STATUPDATE OFF"
			, EscapeLiteral(this.AccessKeyId), EscapeLiteral(this.SecretKey), !string.IsNullOrEmpty(this.SessionToken) ? ";token=" + EscapeLiteral(this.SessionToken) : "", S3Storage.dbi(this.Region));
			if (this.gZipUsed)
				copyCommandPropertySQL += " GZIP";
			// EXPLICIT_IDS is added when the per-column check in the loop above holds for any
			// column.
			if (needSortRows)
				copyCommandPropertySQL += " EXPLICIT_IDS";
			bri = true;
		}

		protected override ColumnCollectionBase CreateColumnCollection()
		{
			return new CopyColumnCollection();
		}

		protected override string QuoteIdentifier(string value)
		{
			return PgSqlUtils.QuoteIfNeed(value);
		}

		protected override string UnquoteIdentifier(string value)
		{
			return PgSqlUtils.UnQuoteName(value);
		}

		protected override ColumnBase CreateColumn(string name, Type type)
		{
			return new CopyColumn(QuoteIdentifier(name), MapToPgSqlType(type));
		}

		#region PgSqlType

		/// <summary>
		/// Maps a CLR type to a PgSqlType, first by TypeCode and then by exact type. Unsigned types
		/// widen to the next larger signed type: uint, whose maximum 4294967295 exceeds int's, maps
		/// to BigInt, and ulong maps to Numeric. char and any unlisted type end in
		/// NotSupportedException.
		/// </summary>
		internal static Devart.Data.PostgreSql.PgSqlType MapToPgSqlType(Type t)
		{
			switch (Type.GetTypeCode(t))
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
					if (t == typeof(byte[]) || t == typeof(PgSqlBlob) || t == typeof(char[]))
						return PgSqlType.ByteA;
					if (t == typeof(DateTimeOffset))
						return PgSqlType.TimeStampTZ;
					if (t == typeof(TimeSpan))
						return PgSqlType.TimeTZ;
					if (t == typeof(PgSqlBox))
						return PgSqlType.Box;
					if (t == typeof(PgSqlCircle))
						return PgSqlType.Circle;
					if (t == typeof(PgSqlLSeg))
						return PgSqlType.LSeg;
					if (t == typeof(PgSqlCursor))
						return PgSqlType.VarChar;
					if (t == typeof(PgSqlPath))
						return PgSqlType.Path;
					if (t == typeof(PgSqlPoint))
						return PgSqlType.Point;
					if (t == typeof(PgSqlPolygon))
						return PgSqlType.Polygon;
					if (t == typeof(PgSqlMacAddress))
						return PgSqlType.MacAddr;
					if (t == typeof(PgSqlInet))
						return PgSqlType.Inet;
					if (t == typeof(PgSqlTime))
						return PgSqlType.TimeTZ;
					if (t == typeof(PgSqlInterval))
						return PgSqlType.Interval;
					if (t == typeof(PgSqlTimeStamp))
						return PgSqlType.TimeStamp;
					if (t == typeof(PgSqlString))
						return PgSqlType.VarChar;
					if (t == typeof(BitArray))
						return PgSqlType.VarBit;
					if (t == typeof(Guid))
						return PgSqlType.Uuid;
					if (t == typeof(PgSqlRow))
						return PgSqlType.Row;
					if (t == typeof(PgSqlArray))
						return PgSqlType.Array;
					if (t == typeof(PgSqlInt32Range))
						return PgSqlType.IntRange;
					if (t == typeof(PgSqlInt64Range))
						return PgSqlType.BigIntRange;
					if (t == typeof(PgSqlNumericRange))
						return PgSqlType.NumericRange;
					if (t == typeof(PgSqlTimestampRange))
						return PgSqlType.TimeStampRange;
					if (t == typeof(PgSqlTimestampTzRange))
						return PgSqlType.TimeStampTZRange;
					if (t == typeof(PgSqlDateRange))
						return PgSqlType.DateRange;
					if (t == typeof(LargeObjectStream))
						return PgSqlType.LargeObject;
					throw new NotSupportedException(string.Format("Specified type '{0}' is not supported.", t.FullName));
			}
		}
		#endregion

		/// <summary>
		/// Reloads the columns from the table schema, read with SchemaOnly and KeyInfo so no rows
		/// are fetched.
		/// </summary>
		public override void LoadColumns()
		{
			v();
			u();
			Columns.Clear();
			using (PgSqlCommand cmd = new PgSqlCommand())
			{
				cmd.CommandText = this.QuoteTableName(this.TableName);
				cmd.CommandType = CommandType.TableDirect;
				cmd.SetConnection(this.PgSqlConnection);
				PgSqlDataReader r = cmd.ExecuteDataReader(System.Data.CommandBehavior.SchemaOnly | System.Data.CommandBehavior.KeyInfo);
				DataTable dt = r.GetSchemaTable();
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					// Auto-increment columns are left out of the collection and therefore out of
					// the COPY column list.
					if ((bool)dt.Rows[i]["IsAutoIncrement"])
						continue;
					PgSqlType type = (PgSqlType)dt.Rows[i]["ProviderType"];
					CopyColumn item = new CopyColumn();
					item.a(type);
					item.a(QuoteIdentifier((string)dt.Rows[i]["ColumnName"]));
					item.f9((int)dt.Rows[i]["ColumnSize"]);
					// The boxed value is a short, and unboxing needs the exact type, so it is
					// unboxed as short before widening to int.
					item.a((int)(short)dt.Rows[i]["NumericPrecision"]);
					item.b((short)dt.Rows[i]["NumericScale"]);
					Columns.a(item);
				}
				r.Close();
			}
		}

		public override void SetValue(int index, object value)
		{
			t();

			if (index < 0 || index >= Columns.Count)
				throw new IndexOutOfRangeException("Column with index " + index + " does not exist.");
			// Values are only stored here; nothing is encoded until WriteRow.
			SourceRow[index] = value;
		}

		public override void WriteRow()
		{
			t();

			// The separator goes before every row but the first in a buffer, so a chunk never ends
			// with a line break.
			if (fileContents.Count > 0)
				fileContents.AddRange(encoding.GetBytes("\r\n"));

			for (int i = 0; i < Columns.Count; i++)
			{
				if (i > 0)
					fileContents.AddRange(encoding.GetBytes(","));
				// Null and DBNull write nothing between the commas, giving an unquoted empty
				// field, while every other value is quoted.
				if (SourceRow[i] != null && SourceRow[i] != DBNull.Value)
				{
					string temp;
					if (Columns.a(i).a() == PgSqlType.TimeStamp)
					{
						DateTime value;
						if (SourceRow[i] is string)
							value = DateTime.Parse((string)SourceRow[i]);
						else if (SourceRow[i] is DateTimeOffset)
							value = ((DateTimeOffset)SourceRow[i]).UtcDateTime;
						else
							value = (DateTime)SourceRow[i];
						// DateTimeOffset values are turned to UTC before formatting, since this
						// column type carries no offset.
						temp = value.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
					}
					else if (Columns.a(i).a() == PgSqlType.TimeStampTZ)
					{
						DateTimeOffset value = (SourceRow[i] is string ? DateTimeOffset.Parse((string)SourceRow[i]) : (DateTimeOffset)SourceRow[i]);
						temp = value.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);
					}
					else if (Columns.a(i).a() == PgSqlType.Date)
					{
						DateTime value;
						if (SourceRow[i] is string)
							value = DateTime.Parse((string)SourceRow[i]);
						else if (SourceRow[i] is DateTimeOffset)
							value = ((DateTimeOffset)SourceRow[i]).UtcDateTime;
						else
							value = (DateTime)SourceRow[i];
						temp = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
					}
					else if (Columns.a(i).a() == PgSqlType.Time)
					{
						DateTime value;
						if (SourceRow[i] is string)
							value = DateTime.Parse((string)SourceRow[i]);
						else if (SourceRow[i] is TimeSpan)
							value = new DateTime() + (TimeSpan)SourceRow[i];
						else if (SourceRow[i] is DateTimeOffset)
							value = ((DateTimeOffset)SourceRow[i]).UtcDateTime;
						else value = (DateTime)SourceRow[i];
						// Only the time of day is printed, so a TimeSpan of 25 hours added to the
						// zero DateTime prints 01:00:00.0000000.
						temp = value.ToString("HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
					}
					else if (Columns.a(i).a() == PgSqlType.TimeTZ)
					{
						DateTime value;
						if (SourceRow[i] is string)
							value = DateTime.Parse((string)SourceRow[i]);
						else if (SourceRow[i] is TimeSpan)
							value = new DateTime() + (TimeSpan)SourceRow[i];
						else if (SourceRow[i] is DateTimeOffset)
							value = ((DateTimeOffset)SourceRow[i]).UtcDateTime;
						else value = (DateTime)SourceRow[i];
						// A DateTimeOffset was already turned to UTC, so "+00:00" is appended by
						// hand; for a DateTime the "zzz" specifier prints the local machine's
						// offset.
						temp = SourceRow[i] is DateTimeOffset ? value.ToString("HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "+00:00" : value.ToString("HH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);
					}
					else if (Columns.a(i).a() == PgSqlType.ByteA)
						temp = ConnectionStringHelper.a((byte[])SourceRow[i]);
					else
						temp = SourceRow[i] is IConvertible ? ((IConvertible)SourceRow[i]).ToString(CultureInfo.InvariantCulture) : SourceRow[i].ToString();
					// Quotes are doubled inside the quoted field, so He said "hi" becomes "He said
					// ""hi""".
					fileContents.AddRange(encoding.GetBytes("\"" + temp.Replace("\"", "\"\"") + "\""));
				}
			}
			SourceRow = new object[Columns.Count];
			// The chunk test uses the uncompressed size: with the default 31457280-byte limit the
			// first row that brings the buffer to that size triggers an upload.
			if (fileContents.Count >= chunkLimit)
			{
				transferRows += Upload();
				// After a commit the prefix is renewed so the next COPY does not load files of the
				// batch already loaded.
				if (transferRows >= commitLimit)
				{
					this.Commit();
					transferAmzKey = Guid.NewGuid();
					transferRows = 0;
				}
			}
		}

		public override void Finish()
		{
			if (!bri)
				return;
			// Cleared before any work so a later call, such as the one from Dispose, returns at
			// once even if this one throws.
			bri = false;
			try
			{
				if (fileContents.Count > 0)
					transferRows += Upload();
				// COPY runs only when something was uploaded since the last commit.
				if (transferRows > 0)
					this.Commit();
			}
			finally
			{
				// ends transfer
				this.fileContents = null;
				this.SourceRow = null;
				// Objects Commit could not delete are tried again here; failures are ignored so
				// cleanup goes on.
				foreach (string transferedKey in this.transferAmzKeys)
				{
					try
					{
						amazone.c(this.BucketName, transferedKey);
					}
					catch { }
				}
				this.transferAmzKeys.Clear();
				if (this.createByName)
				{
					try
					{
						amazone.c(this.BucketName);
					}
					catch { }
					this.BucketName = string.Empty;
				}
			}
		}
		/// <summary>
		/// Uploads the buffer as one object named "&lt;prefix&gt;_&lt;guid&gt;.csv", gzipped when
		/// enabled, empties the buffer, and returns the uploaded byte count.
		/// </summary>
		private int Upload()
		{
			string transferName = transferAmzKey.ToString() + '_' + Guid.NewGuid().ToString() + ".csv";
			var contents = fileContents.ToArray();
			fileContents.Clear();
			if (gZipUsed)
				using (MemoryStream ms = new MemoryStream())
				{
					// leaveOpen keeps the MemoryStream usable after the GZipStream is disposed,
					// and that disposal writes the gzip trailer before ToArray reads the bytes.
					using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress, true))
					{
						zipStream.Write(contents, 0, contents.Length);
					}
					ms.Position = 0;
					contents = ms.ToArray();
				}
			amazone.dbi(BucketName, transferName, contents);
			transferAmzKeys.Add(transferName);
			return contents.Length; // uploaded bytes
		}
		/// <summary>
		/// Runs the COPY for the current prefix and then deletes the uploaded objects, even when
		/// COPY throws.
		/// </summary>
		private void Commit()
		{
			try
			{
				using (PgSqlCommand cmd = this.PgSqlConnection.r())
				{
					cmd.CommandText = string.Format(copyCommandPropertySQL, transferAmzKey.ToString());
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				// Iterates over a copy because the loop removes items from the list; a key whose
				// delete fails stays listed for Finish.
				foreach (string transferedKey in this.transferAmzKeys.ToList<string>())
				{
					try
					{
						amazone.c(this.BucketName, transferedKey);
						this.transferAmzKeys.Remove(transferedKey);
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Quotes a "schema.table" name part by part, for example public.orders becomes
		/// QuoteIfNeed("public") + "." + QuoteIfNeed("orders").
		/// </summary>
		private string QuoteTableName(string value)
		{
			string[] arr = value.Split(new char[] { '.' });
			if (arr.Length <= 1)
				return PgSqlUtils.QuoteIfNeed(value);
			else
				return PgSqlUtils.QuoteIfNeed(arr[0]) + "." + PgSqlUtils.QuoteIfNeed(arr[1]);
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside a SQL string literal: ab'c becomes
		/// ab''c.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value.Replace("'", "''");
		}
	}
}
