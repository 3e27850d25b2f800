using System;

namespace Devart.SSIS.PostgreSql
{
    /// <summary>
    /// Supplies the PostgreSQL side of the shared component code: names, icons, the command and
    /// schema readers, type mapping, identifier quoting and the list of SQLSTATE codes that count
    /// as transient for retry.
    /// </summary>
    internal class PostgreSqlHelper : Devart.SSIS.Common.ProviderHelperBase
    {
        public const string ShortName = "PostgreSql";
        public const string SourceDescription = "Extracts data from the PostgreSql database.";
        public const string SourceIconPath = "Devart.SSIS.PostgreSql.Images.pgsqlsource.ico";
        public const string DestinationDescription = "Loads or modifies data into an object of the PostgreSql database.";
        public const string DestinationIconPath = "Devart.SSIS.PostgreSql.Images.pgsqldest.ico";
        public const string ConnectionEditorTitle = "Devart PostgreSql Connection Manager Editor";
        public const string ConnectionManagerTypeName = "PostgreSqlConnectionManager";
        public const string CreationName = "DevartPostgreSql";
        public const string ConnectionManagerDescription = "Devart PostgreSql Connection Manager";
        public const string ConnectionManagerIconPath = "Devart.SSIS.PostgreSql.Images.pgsqlconnmgr.ico";
        public const string ProductName = "Devart PostgreSql";
        public const string ConnectionManagerUiName = "Devart PostgreSql Connection Manager";
        public const string BufferSizeProperty = "BufferSize";
        public const string BufferSizeDescription = "The size of data packet loaded to the server.";
        public const string BulkInsertModeProperty = "BulkInsertMode";
        public const string BulkInsertModeDescription = "Determines which mode is used to load external data into the PostgreSQL database.";

        // SQLSTATE
        private const string PG_CONNECTION_ERROR = "08006"; // Connection Error
        private const string PG_INVALID_CATALOG_NAME = "3D000"; //  Invalid Catalog Name
        private const string PG_INSUFFICIENT_RESOURCES = "53300"; //  Insufficient Resources

        public override string GetComponentTypeName() 
        {
            return ShortName; 
        }
        public override string GetProductName()
        {
            return ProductName;
        }
        public override string GetCreationName()
        {
            return CreationName;
        }
        public override string GetConnectionManagerDescription()
        {
            return ConnectionManagerDescription;
        }
        public override int GetCommandTimeout()
        {
            return 30;
        }
#if SSIS_DESIGNER
        public override Common.Design.IComponentDesigner CreateDesigner(IServiceProvider svp, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool lockConnection)
        {
            return new Design.PostgreSqlComponentDesigner(svp, metaData, variables, connections, lockConnection);
        }
#endif
        public override System.Data.Common.DbCommand CreateConfiguredCommand(System.Data.Common.DbConnection connection)
        {
            // The cast needs a PgSqlConnection; a connection from another provider throws
            // InvalidCastException here.
            Devart.Data.PostgreSql.PgSqlCommand cmd = (Devart.Data.PostgreSql.PgSqlCommand)connection.CreateCommand();
            cmd.SetUseExtendedProtocol(false);
            // Rows are fetched from the server 100 at a time rather than all at once.
            cmd.SetFetchSize(100);
            return cmd;
        }
        public override System.Data.DataTable GetSchemaTable(string CommandText, System.Data.IDbConnection conn, bool isCommandTableDirect)
        {
            System.Data.DataTable dt = null;
            // The command is disposed with the reader, on success or failure.
            using Devart.Data.PostgreSql.PgSqlCommand cmd = new Devart.Data.PostgreSql.PgSqlCommand(CommandText, (Devart.Data.PostgreSql.PgSqlConnection)conn);
            cmd.CommandType = (isCommandTableDirect ? System.Data.CommandType.TableDirect : System.Data.CommandType.Text);
            // SchemaOnly returns column metadata without rows, and KeyInfo adds key and base-table
            // columns to the schema table.
            using (Devart.Data.PostgreSql.PgSqlDataReader dr = cmd.ExecuteDataReader(System.Data.CommandBehavior.SchemaOnly | System.Data.CommandBehavior.KeyInfo))
            {
                dt = dr.GetSchemaTable();
            }
            return dt;
        }
        /// <summary>
        /// Turns one schema-table row into a pipeline column type. Length, precision, scale and
        /// code page start at 0 and stay 0 unless a case sets them, so code page is always 0 and
        /// every string type is Unicode.
        /// </summary>
        public override void MapColumnType(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int scale, out int precision, out int codePage, System.Data.DataRow dr)
        {
            name = (string)dr[System.Data.Common.SchemaTableColumn.ColumnName];
            length = 0;
            precision = 0;
            scale = 0;
            codePage = 0;
            Devart.Data.PostgreSql.PgSqlType sqlType = (Devart.Data.PostgreSql.PgSqlType)dr[System.Data.Common.SchemaTableColumn.ProviderType];
            switch (sqlType)
            {
                // Composite, array, large-object, geometric and range types have no pipeline type
                // of their own and are carried as Unicode text streams, which take no length, so
                // length is left at 0 and the method returns at once.
                case Devart.Data.PostgreSql.PgSqlType.Row:
                case Devart.Data.PostgreSql.PgSqlType.Array:
                case Devart.Data.PostgreSql.PgSqlType.LargeObject:
                case Devart.Data.PostgreSql.PgSqlType.Point:
                case Devart.Data.PostgreSql.PgSqlType.LSeg:
                case Devart.Data.PostgreSql.PgSqlType.Path:
                case Devart.Data.PostgreSql.PgSqlType.Box:
                case Devart.Data.PostgreSql.PgSqlType.Polygon:
                case Devart.Data.PostgreSql.PgSqlType.Line:
                case Devart.Data.PostgreSql.PgSqlType.Circle:
                case Devart.Data.PostgreSql.PgSqlType.IntRange:
                case Devart.Data.PostgreSql.PgSqlType.NumericRange:
                case Devart.Data.PostgreSql.PgSqlType.TimeStampRange:
                case Devart.Data.PostgreSql.PgSqlType.TimeStampTZRange:
                case Devart.Data.PostgreSql.PgSqlType.DateRange:
                case Devart.Data.PostgreSql.PgSqlType.BigIntRange:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NTEXT;
                    return;
                case Devart.Data.PostgreSql.PgSqlType.ByteA:
                    bool isLong = (bool)dr[System.Data.Common.SchemaTableColumn.IsLong];
                    length = (int)dr[System.Data.Common.SchemaTableColumn.ColumnSize];
                    // Binary columns up to 8000 bytes become DT_BYTES. A long flag, a larger size,
                    // or a size of zero or less (unknown) becomes DT_IMAGE with length 0. For
                    // example, size 100 gives DT_BYTES of length 100, and size 10000 gives
                    // DT_IMAGE.
                    if (isLong || length > 8000 || length <= 0)
                    {
                        dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_IMAGE;
                        length = 0;
                    }
                    else
                    {
                        dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_BYTES;
                    }
                    break;
                case Devart.Data.PostgreSql.PgSqlType.CIdr:
                case Devart.Data.PostgreSql.PgSqlType.MacAddr:
                case Devart.Data.PostgreSql.PgSqlType.Inet:
                case Devart.Data.PostgreSql.PgSqlType.Char:
                case Devart.Data.PostgreSql.PgSqlType.VarChar:
                case Devart.Data.PostgreSql.PgSqlType.Bit:
                case Devart.Data.PostgreSql.PgSqlType.VarBit:
                    isLong = (bool)dr[System.Data.Common.SchemaTableColumn.IsLong];
                    length = (int)dr[System.Data.Common.SchemaTableColumn.ColumnSize];
                    // The limit for strings is 4000 characters. Anything beyond it, marked long,
                    // or of unknown size becomes DT_NTEXT with length 0. For example, varchar(255)
                    // gives DT_WSTR of 255, and varchar(5000) gives DT_NTEXT.
                    if (isLong || length > 4000 || length <= 0)
                    {
                        dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NTEXT;
                        length = 0;
                    }
                    else
                    {
                        dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_WSTR;
                    }
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Text:
                case Devart.Data.PostgreSql.PgSqlType.Xml:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NTEXT;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.SmallInt:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_I2;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Int:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_I4;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.BigInt:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_I8;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Double:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_R8;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Real:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_R4;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Money:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_CY;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Boolean:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_BOOL;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Numeric:
                    // Convert.ToInt16 throws if the provider reports precision or scale outside
                    // the Int16 range or as DBNull.
                    precision = System.Convert.ToInt16(dr[System.Data.Common.SchemaTableColumn.NumericPrecision],
                        System.Globalization.CultureInfo.InvariantCulture);
                    scale = System.Convert.ToInt16(dr[System.Data.Common.SchemaTableColumn.NumericScale],
                        System.Globalization.CultureInfo.InvariantCulture);
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_NUMERIC;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Date:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_DBDATE;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Time:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_DBTIME;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.TimeStampTZ:
                case Devart.Data.PostgreSql.PgSqlType.TimeTZ:
                    // Fractional-second digits are read from NumericPrecision and used as the
                    // scale. A reported 0 becomes 6. For example, timestamptz(3) gives scale 3,
                    // and a bare timestamptz reporting 0 gives scale 6.
                    scale = System.Convert.ToInt16(dr[System.Data.Common.SchemaTableColumn.NumericPrecision],
                        System.Globalization.CultureInfo.InvariantCulture);
                    if (scale == 0)
                        scale = 6;
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_DBTIMESTAMPOFFSET;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.TimeStamp:
                // Interval shares DT_DBTIMESTAMP with timestamp.
                case Devart.Data.PostgreSql.PgSqlType.Interval:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_DBTIMESTAMP;
                    break;
                case Devart.Data.PostgreSql.PgSqlType.Uuid:
                    dataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_GUID;
                    break;
                // Any provider type not listed fails the whole mapping, naming the type and the
                // column.
                default:
                    throw new Exception(Devart.SSIS.Common.ProviderHelperBase.FormatMessage(UnsupportedDataTypeMessage,
                        sqlType.ToString(), name));
            }
        }
        public override string QuoteIdentifier(string name)
        {
            return Devart.Data.PostgreSql.PgSqlUtils.QuoteIfNeed(name);
        }
        /// <summary>
        /// Unquotes the name.
        /// </summary>
        /// <param name="name">The name.</param>
        public override string UnquoteIdentifier(string name)
        {
            return Devart.Data.PostgreSql.PgSqlUtils.UnQuoteName(name);
        }
        /// <summary>
        /// Gets the tables names.
        /// </summary>
        /// <param name="cn">The connection.</param>
        public override string[] GetTableNames(System.Data.IDbConnection cn)
        {
            System.Collections.Generic.List<string> _names = new System.Collections.Generic.List<string>();
            // relkind 'r' keeps ordinary tables only, so views and other relations are left out.
            // Results are sorted by schema, then by name.
            string commandText = "SELECT n.nspname as Schema, c.relname AS Name" +
                " FROM pg_class c" +
                " INNER JOIN pg_namespace n on (c.relnamespace = n.oid)" +
                " WHERE c.relkind = 'r'" +
                " ORDER BY 1,2";

            try
            {
                Devart.Data.PostgreSql.PgSqlCommand cmd = new Devart.Data.PostgreSql.PgSqlCommand(commandText, (Devart.Data.PostgreSql.PgSqlConnection)cn);
                using (Devart.Data.PostgreSql.PgSqlDataReader dr = cmd.ExecuteDataReader())
                {
                    while (dr.Read())
                    {
                        // Each part is quoted only when needed, giving names such as public.orders
                        // or "My Schema"."Order".
                        _names.Add(string.Format("{0}.{1}",
                            Devart.Data.PostgreSql.PgSqlUtils.QuoteIfNeed(dr.GetString(dr.GetOrdinal("Schema"))),
                            Devart.Data.PostgreSql.PgSqlUtils.QuoteIfNeed(dr.GetString(dr.GetOrdinal("Name")))));
                    }
                }
            }
            catch
            {
                _names = new System.Collections.Generic.List<string>();
            }
            return _names.ToArray();
        }
        public static bool IsTransientSqlError(Devart.Data.PostgreSql.PgSqlException exc)
        {
            if (exc.ErrorCode == PG_CONNECTION_ERROR ||
                exc.ErrorCode == PG_INVALID_CATALOG_NAME ||
                exc.ErrorCode == PG_INSUFFICIENT_RESOURCES)
                return true;
            return false;
        }
        public override bool IsTransientFailure(System.Exception exception)
        {
            // The base check runs first, so provider-independent transient errors are retried as
            // well as the PostgreSQL codes below.
            if (base.IsTransientFailure(exception))
                return true;

            if (exception is Devart.Data.PostgreSql.PgSqlException)
            {
                return IsTransientSqlError(exception as Devart.Data.PostgreSql.PgSqlException);
            }
            return false;
        }
        public override string GetRegistryName()
        {
            return "SSISPostgreSQL";
        }
        public override string GetComponentClassId()
        {
            return "{8228B599-64CF-447a-A5A6-BDAD67ACE8A1}";
        }
        public override string GetComponentCategory()
        {
            return "Devart SSIS 2008 Data Flow Components";
        }
        public override string GetComponentVersion()
        {
            return "1.9.810.0";
        }
        
        public override string GetTargetSystemName()
        {
            return "PostgreSQL";
        }
        public override System.Drawing.Icon GetLookupIcon()
        {
            return new System.Drawing.Icon(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.PostgreSql.Images.Lookup.ico"));
        }
        public override System.Drawing.Icon GetIcon()
        {
            return new System.Drawing.Icon(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ConnectionManagerIconPath));
        }
        /// <summary>
        /// One shared instance for all callers; it holds no per-call state.
        /// </summary>
        public static PostgreSqlHelper Instance = new PostgreSqlHelper();
    }
}
