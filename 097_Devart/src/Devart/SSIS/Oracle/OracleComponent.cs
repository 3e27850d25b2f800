using Devart.Data.Oracle;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
#if SSIS_DESIGNER
using Devart.SSIS.Oracle.Design;
#endif
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.SSIS.Oracle
{
	/// <summary>
	/// Describes the Oracle flavour of the pipeline components: captions, icons, identifier
	/// quoting, column type mapping, table listing and retryable errors. A single shared instance
	/// is exposed through Instance.
	/// </summary>
	internal class OracleComponent : ComponentHelper
	{
		public static OracleComponent Instance = new OracleComponent();


		public const string ComponentCaption = "Oracle";

		public const string SourceDescription = "Extracts data from the Oracle database.";

		public const string SourceIconPath = "Devart.SSIS.Oracle.Images.oraclesource.ico";

		public const string DestinationDescription = "Loads or modifies data into an object of the Oracle database.";

		public const string DestinationIconPath = "Devart.SSIS.Oracle.Images.oracledest.ico";

		public const string ConnectionEditorTitle = "Devart Oracle Connection Manager Editor";

		public const string ConnectionManagerType = "OracleConnectionManager";

		public const string ConnectionManagerTag = "DevartOracle";

		public const string ConnectionManagerCaption = "Devart Oracle Connection Manager";

		public const string ConnectionIconPath = "Devart.SSIS.Oracle.Images.oracleconnmgr.ico";

		public const string ProviderDisplayName = "Devart Oracle";

		public const string ConnectionDescription = "Devart Oracle Connection Manager";

		public const string BufferSizeKey = "BufferSize";

		public const string BufferSizeDescription = "The size of data packet loaded to the server.";

		[SpecialName]
		public override string GetShortName()
		{
			return "Oracle";
		}

		[SpecialName]
		public override string GetConnectionName()
		{
			return "Devart Oracle";
		}

		[SpecialName]
		public override string GetCreationName()
		{
			return "DevartOracle";
		}

		[SpecialName]
		public override string GetConnectionDescription()
		{
			return "Devart Oracle Connection Manager";
		}

		[SpecialName]
		public override int GetTimeoutSeconds()
		{
			return 30;
		}

#if SSIS_DESIGNER
		public override Devart.SSIS.Common.Design.DesignerBase CreateDesigner(IServiceProvider aProvider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 component, Microsoft.SqlServer.Dts.Runtime.Variables aVariables, Microsoft.SqlServer.Dts.Runtime.Connections aConnections, bool isServer)
		{
			return new OracleConnectionDesignEditor(aProvider, component, aVariables, aConnections, isServer);
		}
#endif

		/// <summary>
		/// When isTableName is true, aTable is passed as a bare table name (TableDirect); otherwise
		/// it is run as SQL text. SchemaOnly means no rows are fetched, and KeyInfo adds key
		/// columns to the schema table.
		/// </summary>
		public override DataTable GetQuerySchema(string aTable, IDbConnection aConnection, bool isTableName)
		{
			DataTable dataTable = null;
			// The connection must be an OracleConnection, or the cast throws InvalidCastException.
			using OracleCommand oracleCommand = new OracleCommand(aTable, (OracleConnection)aConnection);
			oracleCommand.CommandType = (isTableName ? CommandType.TableDirect : CommandType.Text);
			using (OracleDataReader oracleDataReader = oracleCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
			{
				dataTable = oracleDataReader.GetSchemaTable();
			}
			return dataTable;
		}

		/// <summary>
		/// Turns one schema-table row into pipeline column metadata. Length, precision, scale and
		/// code page start at 0 and only the branches that need them set them. Any unlisted
		/// provider type throws.
		/// </summary>
		public override void MapColumnType(out string aName, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType aType, out int aLength, out int aScale, out int aPrecision, out int aCodePage, DataRow aRow)
		{
			aName = (string)aRow[SchemaTableColumn.ColumnName];
			aLength = 0;
			aPrecision = 0;
			aScale = 0;
			aCodePage = 0;
			// The ProviderType cell is unboxed as int before it is cast to the enum, so a cell of
			// any other boxed type throws.
			OracleDbType oracleDbType = (OracleDbType)(int)aRow[SchemaTableColumn.ProviderType];
			switch (oracleDbType)
			{
				case OracleDbType.Clob:
				case OracleDbType.Xml:
				case OracleDbType.NClob:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NTEXT;
					break;
				case OracleDbType.Blob:
				case OracleDbType.BFile:
				case OracleDbType.LongRaw:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_IMAGE;
					break;
				case OracleDbType.Integer:
				case OracleDbType.IntervalYM:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_I4;
					break;
				case OracleDbType.Double:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_R8;
					break;
				case OracleDbType.Float:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_R4;
					break;
				case OracleDbType.Number:
					{
						// A missing or unconvertible precision, such as DBNull, falls back to 28.
						// A missing scale falls back to -1 so that the check below treats it as
						// unknown.
						try
						{
							aPrecision = Convert.ToInt16(aRow[SchemaTableColumn.NumericPrecision], CultureInfo.InvariantCulture);
						}
						catch
						{
							aPrecision = 28;
						}
						try
						{
							aScale = Convert.ToInt16(aRow[SchemaTableColumn.NumericScale], CultureInfo.InvariantCulture);
						}
						catch
						{
							aScale = -1;
						}
						// A NUMBER declared with no precision or scale is read as precision 0. It
						// becomes 28,10. For example, 0/-1 gives 28/10.
						if (aPrecision == 0 && aScale <= 0)
						{
							aPrecision = 28;
							aScale = 10;
						}
						else
						{
							// Precision must stay in the range 1..38, and scale in the range
							// 0..precision. For example, 50/5 gives 28/5, and 10/12 gives 10/0.
							if (aPrecision > 38 || aPrecision < 1)
							{
								aPrecision = 28;
							}
							if (aScale < 0 || aScale > aPrecision)
							{
								aScale = 0;
							}
						}
						aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NUMERIC;
						break;
					}
				case OracleDbType.Date:
				case OracleDbType.TimeStamp:
				case OracleDbType.TimeStampTZ:
				case OracleDbType.IntervalDS:
				case OracleDbType.TimeStampLTZ:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_DBTIMESTAMP;
					break;
				case OracleDbType.Boolean:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_BOOL;
					break;
				case OracleDbType.Raw:
					{
						bool flag = (bool)aRow[SchemaTableColumn.IsLong];
						aLength = (int)aRow[SchemaTableColumn.ColumnSize];
						// Raw values longer than 8000 bytes, long raw values, or raw values of
						// unknown size go to DT_IMAGE with length 0. Otherwise they go to
						// fixed-length DT_BYTES.
						if (flag || aLength > 8000 || aLength <= 0)
						{
							aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_IMAGE;
							aLength = 0;
						}
						else
						{
							aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_BYTES;
						}
						break;
					}
				case OracleDbType.Char:
				case OracleDbType.VarChar:
				case OracleDbType.NChar:
				case OracleDbType.NVarChar:
				case OracleDbType.RowId:
					{
						bool flag2 = (bool)aRow[SchemaTableColumn.IsLong];
						aLength = (int)aRow[SchemaTableColumn.ColumnSize];
						// The limit for strings is 4000 characters. Anything over it, or of
						// unknown size, becomes DT_NTEXT with length 0, because DT_WSTR needs a
						// positive length.
						if (flag2 || aLength > 4000 || aLength <= 0)
						{
							aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NTEXT;
							aLength = 0;
						}
						else
						{
							aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_WSTR;
						}
						break;
					}
				case OracleDbType.Long:
					aType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NTEXT;
					break;
				default:
					throw new Exception(ComponentBase.FormatMessage(ComponentBase.UnsupportedDataTypeFormat, oracleDbType.ToString(), aName));
			}
		}

		[SpecialName]
		public override string GetComponentName()
		{
			return "SSISOracle";
		}

		[SpecialName]
		public override string GetComponentClassId()
		{
			return "{D8DFC6D1-8A9F-403e-902B-995A6DCF0CC6}";
		}

		[SpecialName]
		public override string GetComponentGroupName()
		{
			return "Devart SSIS 2008 Data Flow Components";
		}

		[SpecialName]
		public override string GetComponentVersion()
		{
			return "1.9.810.0";
		}

		[SpecialName]
		public override string GetProductName()
		{
			return OracleComponent.ComponentCaption;
		}

		public override System.Drawing.Icon GetLookupIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Oracle.Images.Lookup.ico"));
		}

		public override System.Drawing.Icon GetConnectionIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Oracle.Images.oracleconnmgr.ico"));
		}

		public OracleComponent()
		{
		}

		public override string QuoteName(string identificator)
		{
			return OracleIdentifierUtils.QuoteIdentifier(identificator);
		}

		public override string UnquoteName(string quotedIdentificator)
		{
			return OracleIdentifierUtils.UnquoteIdentifier(quotedIdentificator);
		}

		/// <summary>
		/// Returns every table visible in ALL_TABLES as "schema"."name", with both parts quoted and
		/// sorted by owner and then name. Any failure, or a connection that is not an
		/// OracleConnection, yields an empty array instead of an exception.
		/// </summary>
		public override string[] GetObjectNames(IDbConnection connection)
		{
			List<string> tableNames = new List<string>();
			try
			{
				OracleConnection oracleConnection = connection as OracleConnection;
				if (oracleConnection != null)
				{
					OracleCommand oracleCommand = new OracleCommand("SELECT t1.OWNER AS \"Schema\", t1.TABLE_NAME AS \"Name\" FROM SYS.All_Tables t1 WHERE t1.OWNER=t1.OWNER ORDER BY t1.OWNER, t1.TABLE_NAME", oracleConnection);
					using (OracleDataReader oracleDataReader = oracleCommand.ExecuteReader())
					{
						while (oracleDataReader.Read())
						{
							tableNames.Add(string.Format("{0}.{1}", OracleIdentifierUtils.QuoteIdentifier(oracleDataReader.GetString(oracleDataReader.GetOrdinal("Schema"))), OracleIdentifierUtils.QuoteIdentifier(oracleDataReader.GetString(oracleDataReader.GetOrdinal("Name")))));
						}
					}
				}
			}
			catch
			{
				// Any rows already collected are dropped, so callers never see a partial list.
				tableNames = new List<string>();
			}
			return tableNames.ToArray();
		}

		/// <summary>
		/// An error counts as retryable if the base class says so. Otherwise only an
		/// OracleException whose code is in the fixed list below counts.
		/// </summary>
		public override bool IsRetryableException(Exception ex)
		{
			if (base.IsRetryableException(ex))
			{
				return true;
			}
			if (ex is OracleException)
			{
				OracleException oracleException = (OracleException)ex;
				return oracleException.Code == 28 || oracleException.Code == 1012 || oracleException.Code == 3113 || oracleException.Code == 3114 || oracleException.Code == 3135 || oracleException.Code == 12571 || oracleException.Code == 12545;
			}
			return false;
		}
	}
}
