/*
 * Base for turning a command's parameters into a JSON request body. The constructor indexes the
 * table's fields by dotted path. GetValue builds a record and its lines through CreateRecord and
 * CreateLines, puts the lines under "lines", and keys that object by an endpoint name.
 * FilterJsonFields uses the same path index to keep only properties whose columns allow them. The
 * ID column index starts at -1, and SetIdColumnIndex must run before GetId or ParseId, which both
 * throw while it is unset.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
    internal abstract partial class RecordJsonExporter : DataObjectBase, IValueProvider, ItemSchemaPair
    {
        TableDefinition table;

        /// <summary>
        /// Keys are ColumnName, or the ParentPath parts and ColumnName joined with dots. Lookups
        /// use the dictionary's default case-sensitive comparer.
        /// </summary>
        Dictionary<string, ColumnDefinition> columnsByPath;

        protected RequestContext definition;

        protected bool isEnabled;

        DateFormatSettings formatSettings;

        public DateFormatSettings FormatSettings
        {
            get { return formatSettings; }
            set { formatSettings = value; }
        }

        BooleanAdapter adapter;

        public BooleanAdapter Adapter
        {
            get { return adapter; }
            set { adapter = value; }
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }

        public void SetIdColumnIndex(int index)
        {
            idColumnIndex = index;
        }

        public virtual T GetId<T>(IParameterCollection command)
        {
            if (idColumnIndex == -1)
            {
                throw new InvalidOperationException("Invalid parameter index for ID column.");
            }
            return (T)Convert.ChangeType(command[idColumnIndex].Value, typeof(T));
        }

        /// <summary>
        /// Takes the text after the first hyphen as the id: "INV-1234" gives 1234. An empty value,
        /// a missing hyphen, or a hyphen that is first or last gives 0. "A-1-2" also gives 0,
        /// because "1-2" does not parse. A non-string parameter makes the cast throw.
        /// </summary>
        protected int ParseId(IParameterCollection command)
        {
            if (idColumnIndex == -1)
            {
                throw new InvalidOperationException("Invalid parameter index for ID column.");
            }
            int id = 0;
            var value = (string)command[idColumnIndex].Value;
            if (!string.IsNullOrEmpty(value))
            {
                var separator = value.IndexOf('-');
                // separator > 0 needs at least one character before the hyphen; separator < Length
                // - 1 needs at least one after it.
                if (separator > 0 && separator < value.Length - 1)
                {
                    int.TryParse(value.Substring(value.IndexOf('-') + 1), out id);
                }
            }
            return id;
        }

        protected int idColumnIndex = -1;

        protected RecordJsonExporter(TableDefinition table, RequestContext definition)
        {
            this.definition = definition;
            this.table = table;
            FormatSettings = new DateFormatSettings();
            Adapter = new BooleanAdapter();
            columnsByPath = new Dictionary<string, ColumnDefinition>();
            // Fields() loads the table's schema if needed. Two fields with the same dotted key
            // make Dictionary.Add throw, so construction fails.
            foreach (ColumnDefinition column in table.Fields())
            {
                if (column.HasParentPath)
                {
                    columnsByPath.Add(string.Join(".", column.ParentPath) + "." + column.ColumnName, column);
                }
                else
                {
                    columnsByPath.Add(column.ColumnName, column);
                }
            }
        }

        public object GetValue(IParameterCollection command)
        {
            var record = CreateRecord(command);
            var lines = CreateLines(record, command);

            var body = new JObject();
            body.Add("lines", lines);

            var result = new JObject();
            // The endpoint comes from the object that the database returns for this table's
            // IdField, not from this table's own Endpoint.
            var endpoint = ((TableDefinition)table.Database().GetColumn(table.IdField)).Endpoint;
            result.Add(endpoint, body);

            // Returns the serialized JSON text rather than the JObject.
            return result.ToString();
        }

        /// <summary>
        /// Handles one level of nesting. For a nested object, a property is kept when its
        /// "parent.child" path matches an updatable column. For a non-object property, including an
        /// array, it is kept when its column is updatable or filterable, or is named "lineid".
        /// Properties with no matching column are always dropped.
        /// </summary>
        protected JObject FilterJsonFields(JObject source)
        {
            var result = new JObject();
            foreach (var property in source)
            {
                if (property.Value.Type == JTokenType.Object)
                {
                    var nested = (JObject)property.Value;
                    var filtered = new JObject();
                    foreach (var nestedProperty in nested)
                    {
                        var path = property.Key + "." + nestedProperty.Key;
                        if (columnsByPath.ContainsKey(path) && columnsByPath[path].IsUpdatable)
                        {
                            filtered.Add(nestedProperty.Key, nestedProperty.Value);
                        }
                    }
                    // A nested object left with no properties after filtering is left out
                    // entirely, rather than written as {}.
                    if (filtered.Count > 0)
                    {
                        result.Add(property.Key, filtered);
                    }
                }
                else
                {
                    if (columnsByPath.ContainsKey(property.Key))
                    {
                        var column = columnsByPath[property.Key];
                        if (column.IsUpdatable || column.IsFilterable || column.ColumnName == "lineid")
                        {
                            result.Add(property.Key, property.Value);
                        }
                    }
                }
            }
            return result;
        }
    }
}
