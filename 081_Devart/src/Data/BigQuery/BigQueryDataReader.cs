/*
 * Reads BigQuery query results held as JSON rows, where each row is an object whose "f" array
 * holds cells that each carry a "v" value. A cell is found by following the column's FieldOrdinals
 * path down through nested "f"/"v" levels, so record fields are reached inside their parent cells.
 * Repeated columns are turned into compact JSON text. Their elements are fed through a second,
 * in-memory reader built over a one-field or sub-column schema, which gives nested values the same
 * conversions as top-level ones. Binary columns, time columns and columns with ordinal 5 get extra
 * conversion on top of the base JSON reader.
 */
using System;
using System.Linq;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Newtonsoft.Json;

namespace Devart.Data.BigQuery
{
    partial class BigQueryDataReader : JsonDataReader
    {
        protected CommandExecutor owner;
        protected ISchemaProvider rowSource;
        protected BigQueryRequest request;
        protected IParameterCollection parameters;
        protected string projectName = string.Empty;
        protected string datasetName = string.Empty;

        /// <summary>
        /// Assigns owner, request and an empty parameter collection before calling Execute, so
        /// those fields are set when it runs. The base starts with an empty column set and zero
        /// rows.
        /// </summary>
        internal BigQueryDataReader(CommandExecutor owner, BigQueryRequest request)
            : base(new ColumnInfoCollection(), 0)
        {
            this.owner = owner;
            this.request = request;
            parameters = new ParameterCollection();
            Execute();
        }

        /// <summary>
        /// Wraps rows that are already in memory, with no request. rowSource resolves each column
        /// name to its nested path, and ConvertToJson uses this constructor with a null owner.
        /// Position -1 sits before the first row, and hasMorePages is false because the array is
        /// the whole result.
        /// </summary>
        internal BigQueryDataReader(CommandExecutor owner, ISchemaProvider rowSource, ColumnInfoCollection crystal, JArray response)
            : base(crystal, response.Count())
        {
            this.owner = owner;
            this.rowSource = rowSource;
            _rows = response;
            rowCount = response.Count;
            position = -1;
            hasMorePages = false;
        }

        /// <summary>
        /// Returns the "rows" member of a response when it is a JSON array, and null when it is
        /// absent or of another kind.
        /// </summary>
        protected JArray GetRowsArray(JToken response)
        {
            if (response["rows"] is JArray)
                return (JArray)response["rows"];

            return null;
        }

        protected override void DisposeCore(bool disposing)
        {            
            this.owner = null;
            base.DisposeCore(disposing);
        }

        /// <summary>
        /// Starts at the current row (_result) and descends once for each entry in FieldOrdinals,
        /// taking fields[i]["v"] each time. For example, the path {2,0} on
        /// {"f":[a,b,{"v":{"f":[{"v":"x"}]}}]} yields "x". A level with no values, or with an empty
        /// "f" array, ends the walk with null.
        /// </summary>
        protected override JToken GetToken(int ordinal)
        {
            ColumnInfo field = Schema[ordinal];
            NestedColumnSchema column = (NestedColumnSchema)rowSource.GetTable(field.Name);
            JToken value = _result;

            foreach (int i in column.FieldOrdinals)
            {
                if (!value.HasValues)
                    return null;

                JArray fields = value["f"] as JArray;

                if (fields.Count() == 0)
                    return null;

                value = fields[i]["v"];
            }

            // A repeated column whose value is an array is converted to JSON text and parsed back,
            // so callers get converted element values rather than raw cells.
            if (column.IsRepeated && value is JArray)
                return JToken.Parse(ConvertToJson(column, (JArray)value));

            return value;
        }

        /// <summary>
        /// Binary cells arrive as base64 text and are decoded to a byte array. Time columns come
        /// back from the base as a DateTime, and only its time of day is returned, which matches
        /// what GetFieldType reports.
        /// </summary>
        public override object GetValue(int i)
        {
            object value = base.GetValue(i);

            if (value is string && Schema[i].DbType == DbType.Binary)
            {
                return System.Convert.FromBase64String((string)value);
            }

            if (Schema[i].DbType == DbType.Time)
                return ((DateTime)value).TimeOfDay;

            return value;
        }

        /// <summary>
        /// For columns with ordinal 5, the cell holds seconds since the Unix epoch as float text,
        /// read with the invariant culture. "90.5" gives the epoch plus 1 minute 30.5 seconds, with
        /// kind UTC. Other columns use the base conversion.
        /// </summary>
        public override DateTime GetDateTime(int i)
        {
            ColumnInfo field = Schema[i];
            NestedColumnSchema column = (NestedColumnSchema)rowSource.GetTable(field.Name);

            if (column.Ordinal == 5)
            {
                JToken value = GetToken(i);
                double sec = double.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);

                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(sec);
            }
            else
                return base.GetDateTime(i);
        }

        /// <summary>
        /// Reports TimeSpan for time columns because GetValue returns a TimeOfDay for them.
        /// </summary>
        public override Type GetFieldType(int i)
        {
            if (Schema[i].DbType == DbType.Time)
                return typeof(TimeSpan);

            return base.GetFieldType(i);
        }

        /// <summary>
        /// Turns the elements of a repeated cell into a compact JSON array string by reading them
        /// back through an inner BigQueryDataReader. Column ordinal 9 is read as records; any other
        /// ordinal is read as scalar elements.
        /// </summary>
        private string ConvertToJson(NestedColumnSchema column, JArray recordArray)
        {
            JArray jsonArray = new JArray();

            if (column.Ordinal != 9)
            {
                // Each element is wrapped as a one-cell row {"f":[element]}. The inner reader's
                // single field has path {0}, the same ordinal and the DbType mapped from it, so
                // GetToken takes each element's "v". Null elements stay as JSON null.
                JArray respArray = new JArray();
                
                foreach (JToken value in recordArray)
                {
                    JObject response = new JObject();
                    JArray cells = new JArray();
                    cells.Add(value);
                    response.Add("f", cells);
                    respArray.Add(response);
                }

                DefaultColumnGroup group = new DefaultColumnGroup();
                NestedColumnSchema arrColumn = (NestedColumnSchema)group.AddField(column.Name);
                arrColumn.FieldOrdinals = new int[1];
                arrColumn.Ordinal = column.Ordinal;
                arrColumn.DbType = BigQueryTypeNames.ToDbType((BigQueryType)column.Ordinal);

                BigQueryDataReader innerReader = new BigQueryDataReader(null, group, DataUtilities.BuildColumnDefinitions(group.Fields), respArray);
                // Each pass for which NextResult returns true reads column 0 of the current
                // wrapped element.
                while (innerReader.NextResult())
                    if (!innerReader.IsDBNull(0))
                        jsonArray.Add(innerReader.GetValue(0));
                    else
                        jsonArray.Add(null);

                return jsonArray.ToString(Formatting.None);
            }
            else
            {
                // Each element's "v" record is read with the column's sub-column schema. Each row
                // becomes an object holding its non-null fields by name.
                JArray respArray = new JArray();

                foreach (JToken value in recordArray)
                    if (value["v"] != null)
                        respArray.Add(value["v"]);
                
                BigQueryDataReader innerReader = new BigQueryDataReader(null, column.SubColumns, DataUtilities.BuildColumnDefinitions(column.SubColumns.Fields), respArray);

                while (innerReader.NextResult())
                {
                    JObject innerObject = new JObject();
                    bool isNotNull = false;
                    for (int i = 0; i < innerReader.FieldCount; i++)
                        if (!innerReader.IsDBNull(i))
                        {
                            innerObject.Add(innerReader.GetName(i), new JValue(innerReader.GetValue(i)));
                            isNotNull = true;
                        }
                    // A record whose fields are all null adds nothing, so the output can be
                    // shorter than the input array.
                    if (isNotNull)
                        jsonArray.Add(innerObject);
                }
                return jsonArray.ToString(Formatting.None);
            }
        }
        
        private static string GetErrorMessage(JToken response)
        {
            return (string)response["message"];
        }
    }
}
