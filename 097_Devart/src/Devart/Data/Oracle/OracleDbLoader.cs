using Devart.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Devart.Data.Oracle
{
	[DbLoaderDescription("DbLoader_Description")]
	[Designer("Devart.Data.Oracle.Design.OracleLoaderDesigner, Devart.Data.Oracle.Design"), DesignerSerializer("Devart.Data.Oracle.Design.OracleLoaderSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	internal partial class OracleDbLoader : OracleLoaderBase
	{
		private ILoaderStrategy core;

		private int notifyAfter;

		private LoaderMode m_Behavior;

		private string table;

		private int? batchSize;

		private bool connectionSpecified;

		[SpecialName]
		public int GetNotifyAfter()
		{
			return this.notifyAfter;
		}

		[SpecialName]
		public void SetNotifyAfter(int value)
		{
			// Zero is allowed. Only negative counts are rejected.
			if (value < 0)
			{
				throw new ArgumentOutOfRangeException("NotifyAfter");
			}
			this.notifyAfter = value;
		}

		[SpecialName]
		public void AddNotifyHandler(NotifyHandler value)
		{
			this.Events.AddHandler(OracleLoaderBase.NotifyEventKey, value);
		}

		[SpecialName]
		public void RemoveNotifyHandler(NotifyHandler value)
		{
			this.Events.RemoveHandler(OracleLoaderBase.NotifyEventKey, value);
		}

		[SpecialName]
		internal static object NotifyHandlerKey()
		{
			return OracleLoaderBase.NotifyEventKey;
		}

		private bool IsConnectionSpecified()
		{
			return this.connectionSpecified || this.GetConnection() != null;
		}

		[SpecialName]
		public OracleConnection GetConnection()
		{
			return (OracleConnection)this.GetDbConnection();
		}

		[SpecialName]
		public void SetConnection(OracleConnection value)
		{
			base.SetDbConnection(value);
		}

		[SpecialName]
		public string GetTargetName()
		{
			return base.GetTable();
		}

		[SpecialName]
		public void SetTargetName(string value)
		{
			base.SetTable(value);
		}

		private bool IsColumnsSpecified()
		{
			return this.GetColumns() != null && this.GetColumns().Count > 0;
		}

		[SpecialName]
		public LoaderColumnCollection GetColumns()
		{
			return (LoaderColumnCollection)this.GetColumnList();
		}

		[SpecialName]
		public void AddRowsLoadedHandler(RowsLoadedHandler value)
		{
			this.Events.AddHandler(OracleLoaderBase.RowsLoadedEventKey, value);
		}

		[SpecialName]
		public void RemoveRowsLoadedHandler(RowsLoadedHandler value)
		{
			this.Events.RemoveHandler(OracleLoaderBase.RowsLoadedEventKey, value);
		}

		[SpecialName]
		internal static object RowsLoadedKey()
		{
			return OracleLoaderBase.RowsLoadedEventKey;
		}

		[SpecialName]
		public LoaderMode GetLoaderMode()
		{
			return this.m_Behavior;
		}

		[SpecialName]
		public void SetLoaderMode(LoaderMode value)
		{
			this.m_Behavior = value;
		}

		[SpecialName]
		public string GetTableName()
		{
			return this.table;
		}

		[SpecialName]
		public void SetTableName(string value)
		{
			this.table = value;
		}

		[SpecialName]
		public int? GetBatchSize()
		{
			return this.batchSize;
		}

		[SpecialName]
		public void SetBatchSize(int? value)
		{
			// A null value is allowed. Only a negative size is rejected.
			if (value.HasValue && value.Value < 0)
			{
				throw new ArgumentException("Invalid BatchSize value.");
			}
			this.batchSize = value;
		}

		protected override string QuoteColumnName(string name)
		{
			return OracleIdentifierUtils.QuoteIdentifier(name);
		}

		protected override string UnquoteColumnName(string name)
		{
			return OracleIdentifierUtils.UnquoteIdentifier(name);
		}

		public OracleDbLoader()
			: this(string.Empty)
		{
		}

		public OracleDbLoader(LoaderMode behavior)
			: this(string.Empty, null, behavior)
		{
		}

		public OracleDbLoader(string table)
			: this(table, null, LoaderMode.Default2)
		{
		}

		public OracleDbLoader(string table, OracleConnection connection)
			: this(table, connection, LoaderMode.Default2)
		{
		}

		public OracleDbLoader(string table, OracleConnection connection, LoaderMode behavior)
			: base(table, connection)
		{
			this.m_Behavior = behavior;
		}

		/// <summary>
		/// When called from Dispose, a failure while closing is rethrown. On the finalizer path it
		/// is swallowed, so the base cleanup still runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					this.CloseCommand();
				}
			}
			catch
			{
				if (disposing)
				{
					throw;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private static int CompareVersions(string a, string b)
		{
			string[] x = (a ?? "").Split('.');
			string[] y = (b ?? "").Split('.');
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
			{
				int p = 0, q = 0;
				if (i < x.Length) int.TryParse(x[i], out p);
				if (i < y.Length) int.TryParse(y[i], out q);
				if (p != q) return p.CompareTo(q);
			}
			return 0;
		}

		/// <summary>
		/// The strategy is chosen once and then kept. Direct path is used unless NoCheck is set,
		/// the connection is an entity connection, the server or NLS version is known to be lower,
		/// or any column type is unsupported by direct path. In any of those cases
		/// BulkInsertExecutor is used instead.
		/// </summary>
		private void SelectCore()
		{
			if (this.core != null)
			{
				return;
			}
#if OCI // the direct-path load is the OCI mode's (OracleDirectPathLoader, left out; nothing opens that mode)
			bool flag = true;
			if ((this.GetLoaderMode() & LoaderMode.NoCheck) == LoaderMode.NoCheck)
			{
				flag = false;
			}
			else
			{
				// The versions are compared numerically, part by part.
				if (this.GetConnection().IsEntityConnection || (this.GetConnection().IsServerVersionSpecified && (OracleDbLoader.CompareVersions(this.GetConnection().ServerVersionString, "10.2.0.1") < 0 || OracleDbLoader.CompareVersions(this.GetConnection().GetConnectionVersion().NlsVersion, "10.02") < 0)))
				{
					flag = false;
				}
				else
				{
					// Every column must be direct-path capable. A single unsupported column
					// switches the whole load to the insert path.
					foreach (ColumnDefinition oracleLoaderColumn in this.GetColumns())
					{
						if (!OracleDirectPathLoader.IsSupportedType(oracleLoaderColumn.DbType))
						{
							flag = false;
							break;
						}
					}
				}
			}
			if (flag)
			{
				this.core = new OracleDirectPathLoader(this, this.Events);
				return;
			}
#endif
#if BULK_INSERT // the insert path of another version (BulkInsertExecutor, left out); this version's base, RowLoader, has no concrete loader in any file
			this.core = new BulkInsertExecutor(this, this.Events);
#else
			throw new NotSupportedException("No load strategy is built: the direct path is the OCI mode's and the insert path's loader is in no file.");
#endif
		}

		protected void RegisterWithConnection()
		{
			this.GetConnection().RegisterLoader(this);
		}

		/// <summary>
		/// This throws NullReferenceException if the strategy has not been chosen yet.
		/// </summary>
		public override void ExecuteRow()
		{
			this.core.Flush();
		}

		public override void CloseCommand()
		{
			// CheckConnection runs even when no load was started. The core is completed only once,
			// because the flag is cleared before Commit.
			this.CheckConnection();
			if (base.IsCoreStarted)
			{
				base.IsCoreStarted = false;
				this.core.Commit();
			}
		}

		private void CheckConnection()
		{
			if (this.GetConnection() != null)
			{
				this.GetConnection().CheckConnectionLoader(this);
			}
		}

		/// <summary>
		/// Order matters here. The table and connection are validated, and the connection must be
		/// open, before the schema query runs against it.
		/// </summary>
		public override void LoadSchema()
		{
			this.TableUninitialized();
			this.ConnectionMustBeSpecified();
			this.GetConnection().ConnectionMustBeOpen();
			OracleDbLoader.GetColumnsFromTable(this.GetConnection(), this.GetColumns(), this.GetTargetName());
		}

		/// <summary>
		/// Rebuilds cols from the table's schema and skips read-only columns. Any existing column
		/// definitions are discarded first.
		/// </summary>
		private static void GetColumnsFromTable(OracleConnection conn, LoaderColumnCollection cols, string tbl)
		{
			cols.Clear();
			using (OracleCommand oracleCommand = new OracleCommand())
			{
				oracleCommand.CommandText = tbl;
				oracleCommand.CommandType = CommandType.TableDirect;
				oracleCommand.Connection = conn;
				using (OracleDataReader oracleDataReader = oracleCommand.ExecuteReader(CommandBehavior.SchemaOnly))
				{
					using (DataTable schemaTable = oracleDataReader.GetSchemaTable())
					{
						int num = 0;
						while (num < schemaTable.Rows.Count)
						{
							string text = (string)schemaTable.Rows[num]["ColumnName"];
							if (!(bool)schemaTable.Rows[num]["IsReadOnly"])
							{
								ColumnDefinition oracleLoaderColumn = new ColumnDefinition();
								oracleLoaderColumn.ParameterName = text;
								oracleLoaderColumn.DbType = (OracleDbType)schemaTable.Rows[num]["ProviderType"];
								int num2 = (int)schemaTable.Rows[num]["ColumnSize"];
								// Ordinal is set to the column position.
								oracleLoaderColumn.Ordinal = num;
								OracleDbType type = oracleLoaderColumn.DbType;
								// BLOB and CLOB get a fixed size of 32767 instead of the reported
								// size.
								if (type == OracleDbType.Blob || type == OracleDbType.Clob)
								{
									oracleLoaderColumn.Size = 32767;
								}
								else
								{
									oracleLoaderColumn.Size = num2;
								}
								oracleLoaderColumn.Precision = (short)schemaTable.Rows[num]["NumericPrecision"];
								oracleLoaderColumn.Scale = (short)schemaTable.Rows[num]["NumericScale"];
								object obj = schemaTable.Rows[num]["TypeSchemaName"];
								object obj2 = schemaTable.Rows[num]["TypeName"];
								// ColumnName is set only for columns with a user-defined type
								// name. It is qualified as "schema"."type" when a schema is
								// reported.
								if (obj2 != DBNull.Value && (string)obj2 != "")
								{
									if (obj == DBNull.Value || (string)obj == "")
									{
										oracleLoaderColumn.ColumnName = (string)obj2;
									}
									else
									{
										oracleLoaderColumn.ColumnName = OracleIdentifierUtils.QuoteIdentifier((string)obj) + "." + OracleIdentifierUtils.QuoteIdentifier((string)obj2);
									}
								}
								type = oracleLoaderColumn.DbType;
								switch (type)
								{
									case OracleDbType.TimeStamp:
									case OracleDbType.TimeStampLTZ:
										// A positive scale means fractional seconds, so FF is
										// added to the format.
										if (oracleLoaderColumn.Scale > 0)
										{
											oracleLoaderColumn.SourceColumn = "DD.MM.YYYY fmHH24fm:MI:SS.FF";
										}
										else
										{
											oracleLoaderColumn.SourceColumn = "DD.MM.YYYY fmHH24fm:MI:SS";
										}
										break;
									case OracleDbType.TimeStampTZ:
										if (oracleLoaderColumn.Scale > 0)
										{
											oracleLoaderColumn.SourceColumn = "DD.MM.YYYY fmHH24fm:MI:SS.FF TZH:TZM";
										}
										else
										{
											oracleLoaderColumn.SourceColumn = "DD.MM.YYYY fmHH24fm:MI:SS TZH:TZM";
										}
										break;
									case OracleDbType.Date:
										oracleLoaderColumn.SourceColumn = "dd.mm.yyyy";
										break;
								}
								cols.Add(oracleLoaderColumn);
							}
							num++;
						}
					}
					oracleDataReader.Close();
				}
			}
		}

		protected override ColumnCollectionBase CreateColumnCollection()
		{
			return new LoaderColumnCollection();
		}

		protected override ColumnBase CreateColumn(string name, Type type)
		{
			// The column name is stored quoted, and its Oracle type is derived from the .NET type.
			return new ColumnDefinition(this.QuoteColumnName(name), OracleIdentifierUtils.ToOracleDbType(type));
		}

		public void SetValue(string columnName, int value)
		{
			// The name is resolved to an index, and the index overload does the open and table
			// checks.
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, int value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetInt32Value(columnIndex, value, this.GetColumns());
		}

		public void SetValue(string columnName, double value)
		{
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, double value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetDoubleValue(columnIndex, value, this.GetColumns());
		}

		public void SetValue(string columnName, OracleNumber value)
		{
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, OracleNumber value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetNumberValue(columnIndex, value, this.GetColumns());
		}

		public void SetValue(string columnName, string value)
		{
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, string value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetStringValue(columnIndex, value, this.GetColumns());
		}

		public void SetValue(string columnName, DateTime value)
		{
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, DateTime value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetDateTimeValue(columnIndex, value, this.GetColumns());
		}

		public void SetValue(string columnName, OracleTimeStampValue value)
		{
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, OracleTimeStampValue value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetTimeStampValue(columnIndex, value, this.GetColumns());
		}

		public void SetValue(string columnName, LoaderStringValue value)
		{
			int num = this.IndexOfColumn(columnName);
			this.SetValue(num, value);
		}

		public void SetValue(int columnIndex, LoaderStringValue value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetObjectValue(columnIndex, value, this.GetColumns());
		}

		/// <summary>
		/// This generic path hands an untyped value to the current strategy. It applies the same
		/// open-connection and table checks as the typed setters.
		/// </summary>
		public override void SetParameterValue(int columnIndex, object value)
		{
			this.ConnectionMustBeOpenAndTableSpecified();
			this.core.SetValue(columnIndex, value, this.GetColumns());
		}
	}
}
