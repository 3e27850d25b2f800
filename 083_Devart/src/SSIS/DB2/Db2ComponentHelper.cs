using Devart.SSIS.Common;
using Devart.Data.DB2;
using System;
using System.Drawing;
using System.Reflection;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Devart.SSIS.DB2
{

    // Helper class for DB2 Data Flow Components
    internal class Db2ComponentHelper : Devart.SSIS.Common.ComponentHelper
    {
        public const string ShortName = "DB2";
        public const string SourceDescription = "Extracts data from the DB2 database.";

        public const string SourceIconName = "Devart.SSIS.DB2.Images.db2source.ico";
        public const string DestinationDescription = "Loads or modifies data into an object of the DB2 database.";
        public const string DestinationIconName = "Devart.SSIS.DB2.Images.db2dest.ico";

        public const string ConnectionEditorName = "Devart DB2 Connection Manager Editor";
        public const string ConnectionManagerCaption = "DB2ConnectionManager";
        public const string CreationName = "DevartDB2";
        public const string ConnectionManagerDisplayName = "Devart DB2 Connection Manager";
        public const string ConnectionIconName = "Devart.SSIS.DB2.Images.db2connmgr.ico";

        public const string ProviderDisplayName = "Devart DB2";
        public const string ConnectionManagerTitle = "Devart DB2 Connection Manager";


        #region User properties

        public const string BatchSizeProperty = "BatchSize";
        public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server. A value of 0 specifies that one commit will be issued at the end of data insertion.";

        public const string TimeoutProperty = "Timeout";
        public const string TimeoutDescription = "Number of seconds for the operation to complete before it times out. The default is zero, which means timeout is not set.";

        public const string KeepIdentityProperty = "BulkInsertKeepIdentity";
        public const string KeepIdentityDescription = "Indicates whether the values supplied for identity columns will be copied to the destination. If False? values for identity columns will be auto-generated at the destination. Corresponds to the bulk insert KeepIdentity option.";

        public const string TableLockProperty = "BulkInsertTableLock";
        public const string TableLockDescription = "Specifies that a table-lavel lock is acquired for the duration of the data copy operation. Corresponds to the bulk insert TableLock option.";

        public const string TruncateProperty = "BulkInsertTruncate";
        public const string TruncateDescription = "Clears the data in the destination table before the copy operation starts. Corresponds to the bulk insert Truncate option.";
        #endregion

        /// <summary>
        /// Shared instance with no per-call state. All members only return constants or work on the
        /// arguments passed in.
        /// </summary>
        public static Db2ComponentHelper Instance = new Db2ComponentHelper();

        public override string GetShortName()
        {
            return Db2ComponentHelper.ShortName;
        }

        public override string GetConnectionName()
        {
            return Db2ComponentHelper.ProviderDisplayName;
        }

        public override string GetCreationName()
        {
            return Db2ComponentHelper.CreationName;
        }

        public override string GetConnectionDescription()
        {
            return Db2ComponentHelper.ConnectionManagerDisplayName;
        }

        public override int GetTimeoutSeconds()
        {
            return 30;
        }

#if SSIS_DESIGNER // the DB2 query designer is left out, as 095's and 098's are
        public override Devart.SSIS.Common.Design.DesignerBase CreateDesigner(
            IServiceProvider serviceProvider,
            Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData,
            Variables packageVariables,
            Connections packageConnections,
            bool isSourceComponent)
        {
            return new Devart.SSIS.DB2.Design.Db2Designer(serviceProvider, metaData, packageVariables, packageConnections, isSourceComponent);
        }
#endif

        /// <summary>
        /// Retrieve DataTable from query or table.
        /// </summary>
        /// <param name="table">Table name or query.</param>
        /// <param name="connection">Connection to the database.</param>
        /// <param name="isCommand">True - input string is table name, false - is query.</param>
        /// <returns>DataTable with schema information retrieved from the database.</returns>
        public override DataTable GetQuerySchema(string table, IDbConnection connection, bool isCommand)
        {
            DataTable dt = null;
            using Db2Command cmd = new Db2Command(table, (DB2Connection)connection);
            // isCommand true means the string is a table name, read with TableDirect. False means
            // it is query text.
            cmd.CommandType = isCommand ? CommandType.TableDirect : CommandType.Text;
            // KeyInfo adds key columns to the schema table alongside SchemaOnly metadata, without
            // fetching any rows.
            using (DB2DataReader reader = cmd.ExecuteDataReaderWithBehavior(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                dt = reader.GetSchemaTable();
            }
            return dt;
        }

        public override void MapColumnType(out string dtsColumn, out DataType dtsType, out int dtsLength, out int dtsScale, out int dtsPrecision, out int dtsCodepage, DataRow schemaRow)
        {
            dtsColumn = (string)schemaRow[SchemaTableColumn.ColumnName];
            dtsLength = 0;
            dtsPrecision = 0;
            dtsScale = 0;
            dtsCodepage = 0;

            DB2Type colType = (DB2Type)schemaRow[SchemaTableColumn.ProviderType];
            switch (colType)
            {
                case DB2Type.Binary:
                case DB2Type.VarBinary:
                    bool isLong = (bool)schemaRow[SchemaTableColumn.IsLong];
                    dtsLength = (int)schemaRow[SchemaTableColumn.ColumnSize];
                    // 8000 bytes is the largest fixed-length binary pipeline column. Longer,
                    // long-flagged or unknown (zero or less) sizes become DT_IMAGE with length 0,
                    // as blob types require.
                    if (isLong || dtsLength > 8000 || dtsLength <= 0)
                    {
                        dtsType = DataType.DT_IMAGE;
                        dtsLength = 0;
                    }
                    else
                    {
                        dtsType = DataType.DT_BYTES;
                    }
                    break;

                case DB2Type.LongVarBinary:
                case DB2Type.Blob:
                case DB2Type.BinaryXml:
                    dtsType = DataType.DT_IMAGE;
                    break;

                case DB2Type.Char:
                case DB2Type.VarChar:
                    isLong = (bool)schemaRow[SchemaTableColumn.IsLong];
                    dtsLength = (int)schemaRow[SchemaTableColumn.ColumnSize];
                    // Character columns map to Unicode DT_WSTR, capped at 4000 characters. Larger
                    // or unsized columns become DT_NTEXT with length 0.
                    if (isLong || dtsLength > 4000 || dtsLength <= 0)
                    {
                        dtsType = DataType.DT_NTEXT;
                        dtsLength = 0;
                    }
                    else
                    {
                        dtsType = DataType.DT_WSTR;
                    }
                    break;

                case DB2Type.LongVarChar:
                case DB2Type.Clob:
                case DB2Type.DbClob:
                case DB2Type.Xml:
                    dtsType = DataType.DT_NTEXT;
                    break;

                case DB2Type.SmallInt:
                    dtsType = DataType.DT_I2;
                    break;

                case DB2Type.Integer:
                    dtsType = DataType.DT_I4;
                    break;

                case DB2Type.BigInt:
                    dtsType = DataType.DT_I8;
                    break;

                case DB2Type.Double:
                case DB2Type.Float:
                    dtsType = DataType.DT_R8;
                    break;

                case DB2Type.Real:
                    dtsType = DataType.DT_R4;
                    break;

                case DB2Type.Decimal:
                case DB2Type.DecimalFloat:
                    try
                    {
                        // If precision is null or not convertible, 28 is used, the maximum
                        // precision of DT_DECIMAL.
                        dtsPrecision = Convert.ToInt16(schemaRow[SchemaTableColumn.NumericPrecision], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        dtsPrecision = 28;
                    }

                    try
                    {
                        dtsScale = Convert.ToInt16(schemaRow[SchemaTableColumn.NumericScale], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        // 255 marks an unreadable scale so the branch below can derive one.
                        dtsScale = 255; // dummy value
                    }

                    if (dtsScale == 255)
                    {
                        // With no scale, a precision up to 14 is split evenly. For example,
                        // precision 10 becomes scale 10 and precision 20. A larger precision caps
                        // precision at 28 with the remainder as scale and a minimum of 4, so
                        // precision 20 becomes scale 8 and precision 28, and precision 26 becomes
                        // scale 4 and precision 28.
                        if (dtsPrecision <= 14)
                        {
                            dtsScale = dtsPrecision;
                            dtsPrecision = dtsScale * 2;
                        }
                        else
                        {
                            dtsScale = 28 - dtsPrecision;
                            dtsPrecision = 28;
                            if (dtsScale < 5)
                                dtsScale = 4;
                        }
                    }
                    dtsType = DataType.DT_DECIMAL;
                    break;

                case DB2Type.Numeric:
                    try
                    {
                        dtsPrecision = Convert.ToInt16(schemaRow[SchemaTableColumn.NumericPrecision], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        // The Numeric path uses 38 as its default and cap in place of 28.
                        dtsPrecision = 38;
                    }

                    try
                    {
                        dtsScale = Convert.ToInt16(schemaRow[SchemaTableColumn.NumericScale], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        dtsScale = 255; // dummy value
                    }

                    if (dtsScale == 255)
                    {
                        // Same derivation as for Decimal, with bounds of 19 and 38. For example,
                        // precision 19 becomes scale 19 and precision 38, and precision 30 becomes
                        // scale 8 and precision 38.
                        if (dtsPrecision <= 19)
                        {
                            dtsScale = dtsPrecision;
                            dtsPrecision = dtsScale * 2;
                        }
                        else
                        {
                            dtsScale = 38 - dtsPrecision;
                            dtsPrecision = 38;
                            if (dtsScale < 5)
                                dtsScale = 4;
                        }
                    }
                    dtsType = DataType.DT_DECIMAL;
                    break;

                case DB2Type.Time:
                    dtsType = DataType.DT_DBTIME;
                    break;

                case DB2Type.Date:
                // DATE is widened to a timestamp pipeline type, so values carry a midnight time
                // part.
                case DB2Type.Timestamp:
                    dtsType = DataType.DT_DBTIMESTAMP;
                    break;

                case DB2Type.TimeStampWithTimeZone:
                    dtsType = DataType.DT_DBTIMESTAMPOFFSET;
                    break;

                case DB2Type.Graphic: 
                case DB2Type.VarGraphic:
                case DB2Type.LongVarGraphic:
                // These types are exposed as Unicode strings. No length is set here, so dtsLength
                // stays 0.
                case DB2Type.Datalink:
                case DB2Type.RowId:
                    dtsType = DataType.DT_WSTR;
                    break;

                default:
                    // Any provider type not listed stops metadata mapping for the whole component,
                    // naming the type and the column.
                    throw new System.Exception(string.Format(UnsupportedTypeErrorMessage, colType.ToString(), dtsColumn));
            }
        }
        
        public override string QuoteName(string obj)
        {
            return DB2Utils.QuoteIfNeed(obj);
        }

        public override string UnquoteName(string obj)
        {
            return DB2Utils.UnQuoteName(obj);
        }

        public override string[] GetObjectNames(IDbConnection connection)
        {
            System.Collections.Generic.List<string> schemas = new System.Collections.Generic.List<string>();

            try
            {
                // Any failure while listing objects yields an empty list rather than an error, so
                // callers cannot tell a failed lookup from a database without tables.
                DB2Utils.FillTableNames(connection, schemas, true);
            }
            catch
            {
                schemas = new System.Collections.Generic.List<string>();
            }
            return schemas.ToArray();
        }

        #region Product properties
        public override string GetComponentName()
        {
            return "SSISDB2";
        }

        public override string GetComponentClassId()
        {
            return "{6A27C150-C78E-4ea2-B294-9397AF1C7167}";
        }

        public override string GetComponentGroupName()
        {
            return "Devart SSIS 2008 Data Flow Components";
        }

        public override string GetComponentVersion()
        {
            return "1.9.810.0";
        }

        public override string GetProductName()
        {
            return Db2ComponentHelper.ShortName;
        }
        #endregion

        public override System.Drawing.Icon GetLookupIcon()
        {
            // Each call creates a new Icon from an embedded resource. The resource name must match
            // the manifest name exactly, or the stream is null and Icon construction throws.
            return new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.DB2.Images.Lookup.ico"));
        }

        public override System.Drawing.Icon GetConnectionIcon()
        {
            return new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ConnectionIconName));
        }
    }
}
