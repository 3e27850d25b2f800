using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Devart.Data.MySql;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.MySql
{
    /// <summary>
    /// Supplies the MySQL names, icons, type mapping and transient-error rules that the shared
    /// component base asks for through its overrides.
    /// </summary>
    class MySqlHelper : ComponentHelperBase
    {
        public const string ProductName = "MySql";
        public const string SourceDescription = "Extracts data from the MySql database.";
        public const string SourceIconPath = "Devart.SSIS.MySql.Images.mysqlsource.ico";
        public const string DestinationDescription = "Loads or modifies data into an object of the MySql database.";
        public const string DestinationIconPath = "Devart.SSIS.MySql.Images.mysqldest.ico";

        public const string ConnectionEditorTitle = @"Devart MySql Connection Manager Editor";
        public const string ConnectionManagerName = @"MySqlConnectionManager";
        public const string ConnectionCreationName = @"DevartMySql";
        public const string ConnectionManagerTitle = @"Devart MySql Connection Manager";
        public const string ConnectionIconPath = @"Devart.SSIS.MySql.Images.mysqlconnmgr.ico";
        public const string DisplayName = @"Devart MySql";
        public const string ConnectionCaption = @"Devart MySql Connection Manager";

        public const string BufferSizeProperty = @"BufferSize";
        public const string BufferSizeDescription = @"The size of data packet loaded to the server.";
        public const string BulkInsertDelayedProperty = @"BulkInsertDelayed";
        public const string BulkInsertDelayedDescription = @"Determines whether to use INSERT DELAYED statement syntax.";
        public const string BulkInsertLockProperty = @"BulkInsertLock";
        public const string BulkInsertLockDescription = @"Determines whether to add LOCK TABLE clause before data loading.";

        // MySQL error codes
        public const int ConnectionLostErrorCode = 2013;
        public const int PacketOutOfOrderErrorCode = 1156;
        public const int NetworkErrorCode = 1157;
        public const int ConnectionFailedErrorCode = 2003;

        /// <summary>
        /// Hides the base class Instance, so code reaching the helper through the base type gets
        /// the base field, not this one.
        /// </summary>
        new public static MySqlHelper Instance = new MySqlHelper();

        #region ComponentHelperBase Members
        public override string GetProductName()
        {
            return MySqlHelper.ProductName;
        }

        public override string GetConnectionName()
        {
            return MySqlHelper.DisplayName;
        }

        public override string GetCreationName()
        {
            return ConnectionCreationName;
        }

        public override string GetConnectionCaption()
        {
            return MySqlHelper.ConnectionCaption;
        }

        public override int GetCommandTimeout()
        {
            return 30;
        }

#if SSIS_DESIGNER
        public override DesignerBase CreateDesigner(System.IServiceProvider ServiceProvider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 MetaData, Microsoft.SqlServer.Dts.Runtime.Variables Variables, Microsoft.SqlServer.Dts.Runtime.Connections Connections, bool DestSupportsPreparation)
        {
            return new Devart.SSIS.MySql.Design.MySqlDesigner(ServiceProvider, MetaData,
                                                          Variables, Connections, DestSupportsPreparation);
        }
#endif

        /// <summary>
        /// Runs the command with SchemaOnly and KeyInfo, so the column metadata comes back without
        /// reading any rows. TableDirect treats the command text as a table name.
        /// </summary>
        public override DataTable GetQuerySchema(string command, IDbConnection connection, bool isTable)
        {
            DataTable schemaTable = null;
            using MySqlCommand cmd = new MySqlCommand(command, (MySqlConnection)(connection));
            cmd.CommandType = isTable ? CommandType.TableDirect : CommandType.Text;
            using (MySqlDataReader reader = cmd.ExecuteReaderBehavior(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                schemaTable = reader.GetSchemaTable();
            }
            return schemaTable;
        }

        /// <summary>
        /// All size outputs start at zero and stay zero for types that carry no length, precision
        /// or scale.
        /// </summary>
        public override void MapColumnMetadata(out string externalColumnName, out DataType SSISType, out int length, out int scale, out int precision, out int codepage, DataRow columnRecord)
        {
            // read common columnRecord properties
            externalColumnName = (string)columnRecord[SchemaTableColumn.ColumnName];
            length = 0;
            scale = 0;
            precision = 0;
            codepage = 0;

            // Any provider type without a case below throws, naming the type and the column, so an
            // unmapped column fails at metadata time and not at run time.
            MySqlType mySQLType = (MySqlType)columnRecord[SchemaTableColumn.ProviderType];

            switch (mySQLType)
            {
                case MySqlType.Binary:
                case MySqlType.VarBinary:
                    {
                        bool isLong = (bool)(columnRecord[SchemaTableColumn.IsLong]);
                        length = (int)(columnRecord[SchemaTableColumn.ColumnSize]);
                        // Long columns, columns over 8000 bytes, and columns with no usable size
                        // (zero or negative) become DT_IMAGE with length 0. A VARBINARY(255) stays
                        // DT_BYTES with length 255.
                        if (isLong || (length > 8000) || (length <= 0))
                        {
                            SSISType = DataType.DT_IMAGE;
                            length = 0;
                        }
                        else
                        {
                            SSISType = DataType.DT_BYTES;
                        }
                    }
                    break;

                case MySqlType.Blob:
                    SSISType = DataType.DT_IMAGE;
                    break;

                case MySqlType.Char:
                case MySqlType.VarChar:
                    {
                        bool isLong = (bool)(columnRecord[SchemaTableColumn.IsLong]);
                        length = (int)(columnRecord[SchemaTableColumn.ColumnSize]);
                        // The limit here is 4000 characters, not 8000, because the data maps to
                        // the Unicode DT_WSTR. VARCHAR(5000) becomes DT_NTEXT with length 0, and
                        // VARCHAR(100) becomes DT_WSTR of 100.
                        if (isLong || (length > 4000) || (length <= 0))
                        {
                            SSISType = DataType.DT_NTEXT;
                            length = 0;
                        }
                        else
                        {
                            SSISType = DataType.DT_WSTR;
                        }
                    }
                    break;

                case MySqlType.Text:
                    SSISType = DataType.DT_NTEXT;
                    break;

                case MySqlType.TinyInt:
                    SSISType = DataType.DT_I1;
                    break;

                case MySqlType.Year:
                case MySqlType.SmallInt:
                    SSISType = DataType.DT_I2;
                    break;

                case MySqlType.Int:
                    SSISType = DataType.DT_I4;
                    break;

                // BIT goes to an eight-byte integer, not a boolean, so a bit field of any width
                // fits.
                case MySqlType.Bit:
                case MySqlType.BigInt:
                    SSISType = DataType.DT_I8;
                    break;

                case MySqlType.Double:
                    SSISType = DataType.DT_R8;
                    break;

                case MySqlType.Float:
                    SSISType = DataType.DT_R4;
                    break;

                case MySqlType.Decimal:
                    {
                        precision = Convert.ToInt16(columnRecord[SchemaTableColumn.NumericPrecision]);
                        scale = Convert.ToInt16(columnRecord[SchemaTableColumn.NumericScale]);

                        // Precision is held to 1..29 and scale to 0..28. Out-of-range precision
                        // falls back to 29; for example DECIMAL(65,30) becomes precision 29 and
                        // scale 28.
                        if (precision < 1 || precision > 29)
                        {
                            precision = 29;
                        }
                        if (scale < 0)
                        {
                            scale = 0;
                        }
                        else if (scale > 28)
                        {
                            scale = 28;
                        }
                        // After clamping, a scale larger than the precision widens the precision
                        // to 29, so the pair stays valid.
                        if (scale > precision)
                            precision = 29;
                        SSISType = DataType.DT_NUMERIC;
                    }
                    break;

                case MySqlType.Time:
                    SSISType = DataType.DT_DBTIME;
                    break;

                case MySqlType.Date:
                case MySqlType.DateTime:
                case MySqlType.TimeStamp:
                    SSISType = DataType.DT_DBTIMESTAMP;
                    break;

                case MySqlType.Guid:
                    SSISType = DataType.DT_GUID;
                    break;

                // Geometry comes through as a Unicode string with length 0.
                case MySqlType.Geometry:
                    SSISType = DataType.DT_WSTR;
                    break;

                default:
                    throw new Exception(FormatMessage(UnsupportedTypeMessage, mySQLType.ToString(), externalColumnName));
            }
        }

        public override string QuoteIdentifier(string nonQuotedName)
        {
            return MySqlUtils.QuoteIfNeed(nonQuotedName);
        }

        public override string UnquoteIdentifier(string quotedName)
        {
            return MySqlUtils.UnQuoteName(quotedName);
        }

        /// <summary>
        /// Any failure while listing gives an empty array, not an exception, so callers cannot tell
        /// an error from a database with no tables. Names are quoted only where needed.
        /// </summary>
        public override string[] GetTableNames(IDbConnection conn)
        {
            List<string> tables = new List<string>();
            try
            {
                MySqlCommand cmd = new MySqlCommand("SHOW TABLES", (MySqlConnection)conn);
                using (MySqlDataReader reader = cmd.ExecuteReaderDefault())
                {
                    while (reader.Read())
                    {
                        tables.Add(MySqlUtils.QuoteIfNeed(reader.GetString(0)));
                    }
                }
            }
            catch
            {
                tables = new List<string>();
            }
            return tables.ToArray();
        }

        /// <summary>
        /// Only these four error numbers count as transient. Every other MySQL error fails at once
        /// and is not retried.
        /// </summary>
        public static bool IsTransientError(MySqlError error)
        {
            int eNum = error.Number;
            return eNum == ConnectionLostErrorCode || eNum == PacketOutOfOrderErrorCode || eNum == NetworkErrorCode || eNum == ConnectionFailedErrorCode;
        }

        /// <summary>
        /// The base rules are checked first, and the MySQL codes only add to them.
        /// </summary>
        public override bool IsRetryableException(Exception e)
        {
            if (base.IsRetryableException(e))
            {
                return true;
            }

            MySqlException mySqlException = e as MySqlException;
            if (mySqlException == null)
            {
                return false;
            }
            int eNum = mySqlException.Number;
            return eNum == ConnectionLostErrorCode || eNum == PacketOutOfOrderErrorCode || eNum == NetworkErrorCode || eNum == ConnectionFailedErrorCode;
        }

        public override string GetDtsTag()
        {
            return "SSISMySQL";
        }

        public override string GetComponentClassId()
        {
            return "{2550F6F6-B8E9-40b4-A2D4-B391BBAFD4CA}";
        }

        public override string GetComponentCategory()
        {
            return "Devart SSIS 2008 Data Flow Components";
        }

        public override string GetComponentVersion()
        {
            return "1.9.810.0";
        }

        public override string GetDatabaseName()
        {
            return "MySQL";
        }

        public override Icon GetLookupIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Devart.SSIS.MySql.Images.Lookup.ico"));
        }

        public override Icon GetConnectionManagerIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(ConnectionIconPath));
        }
        #endregion
    }
}
