/*
 * Supplies the BigQuery-specific parts of an SSIS lookup transform whose lookup logic sits in the
 * LookupComponent base class: the connection manager name and type, a default batch size, command
 * parameter creation, identifier quoting, and conversion of pipeline values into BigQuery SQL
 * literals. ValueToString picks a literal format from the SSIS data type of the column.
 * FormatCaseInsensitiveCondition combines Quote and ValueToString into an UPPER comparison. Helper
 * exposes a shared connection manager instance.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Devart.Data.BigQuery;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using LookupComponent = Devart.SSIS.SqlShim.LookupComponent;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.BigQuery
{
    /// <summary>
    /// Registers the class with the SSIS designer as a transform, using the constants below for its
    /// name, description, editor UI and icon.
    /// </summary>
    [DtsPipelineComponent(ComponentType = ComponentType.Transform,
        DisplayName = BigQueryLookup.ComponentDisplayName,
        Description = BigQueryLookup.ComponentDescription,
        UITypeName = BigQueryLookup.UITypeName,
        IconResource = BigQueryLookup.IconResourceName,
        CurrentVersion = 1)]
    public class BigQueryLookup : LookupComponent
    {
        internal const string ComponentDisplayName = "Devart BigQuery Lookup";
        internal const string ComponentDescription = "Joins additional columns to the data flow by looking up values in a object of BigQuery services.";
        internal const string IconResourceName = "Devart.SSIS.BigQuery.Images.Lookup.ico";
        internal const string UITypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.BigQuery.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

        protected override string ConnectionName => "BigQueryConnectionManager";

        protected override string ConnectionType => "DevartBigQuery";

        protected override string ConnectionDescription => "Devart Connection Manager for BigQuery connections";

        /// <summary>
        /// Handed to the base class as the default batch size.
        /// </summary>
        protected override int DefaultBatchSize => 500;

        /// <summary>
        /// The cast means any command that is not a BigQueryCommand throws InvalidCastException.
        /// </summary>
        protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
        {
            ((BigQueryCommand)commnad).Parameters.AddParameter(pName, dbType);
        }

        protected override string Quote(string name)
        {
            // Each dot-separated part is wrapped separately, so "dataset.table" becomes
            // "`dataset`.`table`".
            var parts = name.Split('.').Select(n => "`" + n + "`").ToArray();
            return string.Join(".", parts);
        }

        protected override string ValueToString(object val, SqlShim.ColumnInfo info)
        {
            string result;

            switch (info.DataType)
            {
                case DataType.DT_STR: //129
                case DataType.DT_WSTR: // 130
                case DataType.DT_TEXT: //302
                case DataType.DT_NTEXT: //303
                    // Backslashes are doubled before quotes are escaped, so the backslashes added
                    // for quotes are not doubled again; O'Brien becomes 'O\'Brien'.
                    result = "'" + ((string)val).Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                    break;
                case DataType.DT_DBTIMESTAMP: // 135
                case DataType.DT_DBTIMESTAMP2: //304
                    // String input is parsed with the current culture; the output keeps
                    // microsecond precision in an invariant format.
                    DateTime dt = val is string ? DateTime.Parse((string)val) : (DateTime)val;
                    result = "'" + dt.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
                    break;
                case DataType.DT_DBTIMESTAMPOFFSET: // 146
                    DateTimeOffset dtOffset = val is string ? DateTimeOffset.Parse((string)val) : (DateTimeOffset)val;
                    // The zzz specifier appends the offset as, for example, +02:00.
                    result = "'" + dtOffset.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", CultureInfo.InvariantCulture) + "'";
                    break;
                case DataType.DT_DATE: //7
                case DataType.DT_DBDATE: //133
                    DateTime date = val is string ? DateTime.Parse((string)val) : (DateTime)val;
                    result = "'" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
                    break;
                case DataType.DT_DBTIME: //134
                case DataType.DT_DBTIME2: //145
                    // A TimeSpan is added to DateTime.MinValue to get a time of day, so 01:02:03.5
                    // becomes '01:02:03.500000'; whole days in a longer span do not appear in this
                    // format.
                    DateTime time = val is string ? DateTime.Parse((string)val) : val is TimeSpan ? new DateTime() + (TimeSpan)val : (DateTime)val;
                    result = "'" + time.ToString("HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
                    break;
                case DataType.DT_GUID: //72
                    // The byte[] constructor of Guid needs exactly 16 bytes.
                    object v = val is string ? new System.Guid((string)val) : val is byte[] ? new System.Guid((byte[])val) : (System.Guid)val;
                    result = "'" + v.ToString() + "'";
                    break;
                case DataType.DT_R8: // 5
                    // Numeric literals stay unquoted and use the invariant culture, so the decimal
                    // separator is always a dot.
                    result = System.Convert.ToDouble(val, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    break;
                case DataType.DT_CY: //6
                case DataType.DT_DECIMAL: //14
                case DataType.DT_NUMERIC: //131
                    result = System.Convert.ToDecimal(val, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    break;
                case DataType.DT_R4: // 4
                    result = System.Convert.ToSingle(val, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    break;
                // Other types, such as integers and booleans, are written unquoted using their
                // invariant string form.
                default:
                    result = val is System.IConvertible ?
                       ((System.IConvertible)val).ToString(CultureInfo.InvariantCulture)
                       : val.ToString();
                    break;
                case DataType.DT_BYTES: //128
                case DataType.DT_IMAGE: //301
                    // Binary data is sent as a quoted Base64 string.
                    result = "'" + System.Convert.ToBase64String((byte[])val) + "'";
                    break;
            }

            return result;
        }

        protected override string FormatCaseInsensitiveCondition(SqlShim.ColumnInfo cInfo, object value)
        {
            // The whole literal is upper-cased in C# with the current culture, escapes included; a
            // column name with value abc gives UPPER(`name`)='ABC'.
            return string.Format("UPPER({0})={1}", Quote(cInfo.ColumnName), ValueToString(value, cInfo).ToUpper());
        }

        internal override ComponentBase Helper
        {
            // Returns the shared instance on every call rather than creating a new helper.
            get { return BigQueryConnectionManager2.Instance; }
        }
    }
}
