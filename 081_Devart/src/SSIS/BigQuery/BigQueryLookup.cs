/*
 * Adapts the generic lookup transform to BigQuery by overriding the hooks of LookupComponent:
 * connection manager identity, batch size, command parameter creation, identifier quoting and SQL
 * literal formatting. Quote and ValueToString are the building blocks, and
 * FormatCaseInsensitiveCondition combines them into a comparison clause. Provider-specific
 * services come from the shared BigQueryProvider instance exposed through Helper.
 */
namespace Devart.SSIS.BigQuery
{
    using System;
    using System.Linq;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Versioning;

    using Devart.Data.BigQuery;

    using Microsoft.SqlServer.Dts.Pipeline;
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;
    using Devart.SSIS.SqlShim;
    using Devart.SSIS.Common;
    using Devart.SSIS.Common.Design;

    using DataTable = System.Data.DataTable;
    using System.Globalization;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Registers the class with the SSIS designer as a transform; UITypeName is an
    /// assembly-qualified type name, so the editor type is resolved from that exact assembly
    /// identity.
    /// </summary>
    [DtsPipelineComponent(DisplayName = DisplayName
        , Description = Description
        , UITypeName = UiTypeName
        , IconResource = IconResourceName
        , ComponentType = ComponentType.Transform
        , CurrentVersion = 1)]
    public class BigQueryLookup : LookupComponent
    {
        internal const string DisplayName = "Devart BigQuery Lookup";
        internal const string Description = "Joins additional columns to the data flow by looking up values in a object of BigQuery services.";
        internal const string IconResourceName = "Devart.SSIS.BigQuery.Images.Lookup.ico";
        internal const string UiTypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.BigQuery.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

        #region Overrided methods
        #region ConnectionAttributes
        /// <summary>
        /// These three strings give the base class the connection manager's name, type and
        /// description for this component.
        /// </summary>
        protected override string ConnectionName { get { return "BigQueryConnectionManager"; } }

        protected override string ConnectionType { get { return "DevartBigQuery"; } }

        protected override string ConnectionDescription { get { return "Devart Connection Manager for BigQuery connections"; } }
        #endregion

        #region Peformance
        /// <summary>
        /// The base class receives 500 as its default batch size.
        /// </summary>
        protected override int DefaultBatchSize
        {
            get
            {
                return 500;
            }
        }
        #endregion

        /// <summary>
        /// Adds a parameter with only a name and type, and no value. A command that is not a
        /// BigQueryCommand makes the cast throw InvalidCastException.
        /// </summary>
        protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
        {
            ((BigQueryCommand)(object)commnad).Parameters.Add(pName, dbType);
        }

        /// <summary>
        /// Each dot-separated part is wrapped in backticks separately, so "dataset.table" becomes
        /// "`dataset`.`table`".
        /// </summary>
        protected override string Quote(string name)
        {
            return string.Join("."
                , name.Split(new char[] { '.' }).Select(delegate (string part)
                {
                    return "`" + part + "`";
                }).ToArray<string>());
        }

        /// <summary>
        /// Turns a pipeline value into BigQuery literal text. Numbers are written bare with
        /// invariant culture, so 1.5 stays "1.5" and never "1,5". Dates, times, GUIDs, strings and
        /// bytes are written inside single quotes.
        /// </summary>
        protected override string ValueToString(object val, ColumnInfo info)
        {
            switch (info.DataType)
            {
                case DataType.DT_R4:
                    return Convert.ToSingle(val, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DataType.DT_R8:
                    return Convert.ToDouble(val, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DataType.DT_CY:
                case DataType.DT_DECIMAL: // decimal
                case DataType.DT_NUMERIC: // decimal
                    return Convert.ToDecimal(val, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DataType.DT_DATE: // DateTime
                case DataType.DT_DBDATE:
                    {
                        // A string is parsed with the current culture. Only the date part is
                        // written, so any time of day is dropped.
                        DateTime dVal = (val is string) ? DateTime.Parse((string)val) : (DateTime)val;
                        return $"'{dVal.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}'";
                    }
                case DataType.DT_GUID:
                    {
                        object gVal = val;
                        // Accepts a GUID string, a byte array or a boxed Guid. The default Guid
                        // formatting writes hyphenated hex.
                        if (gVal is string) gVal = new Guid((string)gVal);
                        else if (gVal is byte[]) gVal = new Guid((byte[])gVal);
                        else gVal = (Guid)gVal;

                        return $"'{gVal.ToString()}'";
                    }
                case DataType.DT_DBTIME: // hh:mm:ss
                case DataType.DT_DBTIME2:
                    {
                        DateTime dVal;
                        // A TimeSpan is added to DateTime.MinValue so it can be formatted as a
                        // time of day. Whole days fall into the date part and are not printed, so
                        // 25 hours prints as 01:00:00.000000.
                        if (val is string) dVal = DateTime.Parse((string)val);
                        else if (val is TimeSpan) dVal = (DateTime.MinValue + (TimeSpan)val);
                        else dVal = (DateTime)val;

                        return $"'{dVal.ToString("HH:mm:ss.ffffff", CultureInfo.InvariantCulture)}'";
                    }
                case DataType.DT_DBTIMESTAMP:
                case DataType.DT_DBTIMESTAMP2: // "yyyy-MM-dd HH:mm:ss.ffffff"
                    {
                        DateTime dVal = (val is string) ? DateTime.Parse((string)val) : (DateTime)val;
                        return $"'{dVal.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture)}'";
                    }
                case DataType.DT_DBTIMESTAMPOFFSET:
                    {
                        // The zzz specifier keeps the offset, for example +02:00, after the six
                        // fractional digits.
                        DateTimeOffset dVal = (val is string) ? DateTimeOffset.Parse((string)val) : (DateTimeOffset)val;
                        return $"'{dVal.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", CultureInfo.InvariantCulture)}'";
                    }
                case DataType.DT_STR:
                case DataType.DT_WSTR:
                case DataType.DT_NTEXT:
                case DataType.DT_TEXT:
                    // Backslashes are doubled before quotes are escaped. In the other order, the
                    // backslash added before each quote would be doubled as well. O'Neil becomes
                    // 'O\'Neil'.
                    return $"'{((string)val).Replace("\\", "\\\\").Replace("'", "\\'")}'";
                case DataType.DT_IMAGE:
                case DataType.DT_BYTES: // byte[]
                    // Binary values are written as a quoted Base64 string.
                    return $"'{Convert.ToBase64String((byte[])val)}'";
                default:
                    // Any other type uses invariant-culture conversion when it is IConvertible,
                    // and plain ToString otherwise.
                    return val is IConvertible ? ((IConvertible)val).ToString(CultureInfo.InvariantCulture) : val.ToString();
            };
        }
     
        protected override string FormatCaseInsensitiveCondition(ColumnInfo cInfo, object value)
        {
            // Both sides are upper-cased. The column side uses SQL UPPER and the literal side uses
            // .NET ToUpper, so column Name with value "ab" gives UPPER(`Name`)='AB'.
            return string.Format("UPPER({0})={1}", 
                Quote(cInfo.ColumnForPreload),
                ValueToString(value, cInfo).ToUpper());
        }
        #endregion

        #region Helper
        internal override ComponentProviderBase Helper
        {
            // Every call returns the same shared provider instance.
            get { return BigQueryProvider.Instance; }
        }
        #endregion
    }
}
