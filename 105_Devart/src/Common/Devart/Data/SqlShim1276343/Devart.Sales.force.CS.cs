using System;
using System.IO;
using System.Data;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Devart.Common;
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Sugar;

#if SUGAR_COPIES // another version of 080's SqlShim1294312 ValueConverter (ToBool/ToInt/ToText = ConvertToBoolean/ConvertToInt32/ConvertToString, built), which the Sugar builder calls
namespace Devart.Common.Devart.Data.SqlShim1276343
{
    internal sealed class ValueConverter
    {
        private ValueConverter() { }

        internal static bool ConvertToBoolean(object value)
        {
            ArgumentGuard.CheckArgumentNull(value, "value");

            string s = value as string;
            if (s != null)
            {
                // Exact words are tried before trimming to avoid allocating a trimmed copy in the
                // common case; anything else goes to bool.Parse, which throws FormatException for
                // other text.
                if (ArgumentGuard.CompareNoCase(s, "true") || ArgumentGuard.CompareNoCase(s, "yes"))
                    return true;
                else if (ArgumentGuard.CompareNoCase(s, "false") || ArgumentGuard.CompareNoCase(s, "no"))
                    return false;

                s = s.Trim();
                if (ArgumentGuard.CompareNoCase(s, "true") || ArgumentGuard.CompareNoCase(s, "yes"))
                    return true;
                else if (ArgumentGuard.CompareNoCase(s, "false") || ArgumentGuard.CompareNoCase(s, "no"))
                    return false;

                return bool.Parse(s);
            }
            else
            {
                // Non-string values use IConvertible rules, so any nonzero number becomes true; a
                // failure is rethrown as InvalidOperationException with the original as inner
                // exception.
                try { return Convert.ToBoolean(value); }
                catch (Exception e) { throw new InvalidOperationException(LocalizedStrings.GetString("ConvertFailed", value.GetType(), typeof(bool)), e); }
            }
        }

        internal static int ConvertToInt32(object value)
        {
            ArgumentGuard.CheckArgumentNull(value, "value");

            try { return Convert.ToInt32(value); }
            catch (Exception e) { throw new InvalidOperationException(LocalizedStrings.GetString("ConvertFailed", value.GetType(), typeof(int)), e); }
        }

        internal static string ConvertToString(object value)
        {
            ArgumentGuard.CheckArgumentNull(value, "value");

            // The null format provider means the current culture is used; a value that does not
            // implement IConvertible throws InvalidCastException, which is wrapped here.
            try { return ((IConvertible)value).ToString(null); }
            catch (Exception e) { throw new InvalidOperationException(LocalizedStrings.GetString("ConvertFailed", value.GetType(), typeof(string)), e); }
        }
    }
}
#endif

namespace Devart.Data.Sugar
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private static ResourceManager _resourceManager;
        private static bool _initialized = false;
        private bool _localized;

        public LocalizedDescriptionAttribute(string description)
            : base(description)
        {
            // The resource manager is looked up once for all instances; if the resource is
            // missing, it stays null and descriptions keep their original text.
            if (!_initialized)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                if (assembly.GetManifestResourceInfo("Devart.Data.Sugar.Strings.resources") != null)
                    _resourceManager = new ResourceManager("Devart.Data.Sugar.Strings", assembly);
                _initialized = true;
            }
        }

        public override string Description
        {
            get
            {
                // Localization happens at most once per attribute; the description text is used as
                // the resource key, and a missing key leaves the text unchanged.
                if (!_localized)
                {
                    _localized = true;
                    string text = null;
                    if (_resourceManager != null)
                        text = _resourceManager.GetString(base.Description);
                    if (text != null)
                        DescriptionValue = text;
                }
                return base.Description;
            }
        }
    }
}

#if SUGAR_COPIES // another version of the shim's DictionaryPropertyDescriptor; only the left-out 105 SqlShimConnectionStringBuilder calls it (080's builder is built)
namespace Devart.Common.Devart.Data.SqlShim1276343
{
    internal class DictionaryPropertyDescriptor : PropertyDescriptor
    {
        private Type _componentType;
        private Type _propertyType;
        private bool _readOnly;
        private bool _notifyChanges;
        private string _displayName;

        public DictionaryPropertyDescriptor(string propertyName, Type componentType, Type propertyType, bool readOnly, Attribute[] attrs)
            : base(propertyName, attrs)
        {
            _componentType = componentType;
            _propertyType = propertyType;
            _readOnly = readOnly;
            // The display name is also the key into the builder, so a DisplayNameAttribute changes
            // which entry is read and written.
            _displayName = base.DisplayName;

            for (int i = 0; i < attrs.Length; i++)
            {
                Attribute attr = attrs[i];
                if (attr is DisplayNameAttribute)
                {
                    _displayName = ((DisplayNameAttribute)attr).DisplayName;
                    break;
                }
            }
        }

        public override bool CanResetValue(object component)
        {
            ConnectionStringBuilderBase pList = component as ConnectionStringBuilderBase;
            if (pList != null)
                return pList.ShouldSerialize(DisplayName);

            return false;
        }

        public override object GetValue(object component)
        {
            ConnectionStringBuilderBase pList = component as ConnectionStringBuilderBase;
            object result = null;
            if (pList != null && pList.TryGetValue(DisplayName, out result))
                return result;

            return null;
        }

        public override void ResetValue(object component)
        {
            ConnectionStringBuilderBase pList = component as ConnectionStringBuilderBase;
            if (pList != null)
            {
                pList.Remove(DisplayName);

                if (GetNotifyChanges())
                    OnValueChanged(pList);
            }
        }

        public override void SetValue(object component, object value)
        {
            ConnectionStringBuilderBase pList = component as ConnectionStringBuilderBase;
            if (pList == null)
                return;

            // An empty string is stored as null for string properties, and null clears the value.
            if (PropertyType == typeof(String) && String.Empty.Equals(value))
                value = null;

            pList[DisplayName] = value;

            if (GetNotifyChanges())
                OnValueChanged(pList);
        }

        protected virtual void OnValueChanged(ConnectionStringBuilderBase host)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            ConnectionStringBuilderBase pList = component as ConnectionStringBuilderBase;
            if (pList != null)
                return pList.ShouldSerialize(DisplayName);

            return false;
        }

        public override Type ComponentType
        {
            get { return _componentType; }
        }

        public override bool IsReadOnly
        {
            get { return _readOnly; }
        }

        public override Type PropertyType
        {
            get { return _propertyType; }
        }

        internal bool GetNotifyChanges()
        {
            return _notifyChanges;
        }

        internal void SetNotifyChanges(bool value)
        {
            _notifyChanges = value;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }
    }
}
#endif

namespace Devart.Data.Sugar
{
    internal static class RestQueryBuilder
    {
        internal static string BuildQuery(ISchemaProvider table, SqlSelect sqlSelectQuery, SqlLiteralFormatter parameterFormatter)
        {
            QueryStringWriter context = new QueryStringWriter(parameterFormatter, table);
            context.WriteSelect(sqlSelectQuery);
            return context.GetQueryString();
        }

        private sealed class QueryStringWriter
        {
            private const int ChoiceFieldType = 13;
            private const int MultiChoiceFieldType = 15;

            StringBuilder sql;
            SqlLiteralFormatter parameterFormatter;
            ISchemaProvider table;
            bool IncludeDeletedFlag;
            
            internal QueryStringWriter(SqlLiteralFormatter parameterFormatter, ISchemaProvider table)
            {
                this.sql = new StringBuilder();
                this.parameterFormatter = parameterFormatter;
                this.table = table;
            }

            internal string GetQueryString()
            {
                return sql.ToString();
            }

            internal void WriteSelect(SqlSelect sqlSelectQuery)
            {
                this.sql = new StringBuilder();

                sql.Append("/" + table.Name);

                string mark = "?";

                StringBuilder sbFields = new StringBuilder();
                for (int i = 0; i < sqlSelectQuery.Columns.Count; i++)
                {
                    sbFields.Append(table.GetTable(sqlSelectQuery.Columns[i].Name).Name);
                    if (i < sqlSelectQuery.Columns.Count - 1)
                        sbFields.Append(",");
                }

                // The field list is dropped when it is long, so the service returns all fields:
                // under 300 characters it is always sent, and up to 800 only when there is no
                // filter, leaving room for the filter in the URL.
                if (sbFields.Length < 300 || (sbFields.Length < 800 && sqlSelectQuery.Where == null))
                {
                    sql.Append(mark + "fields=");
                    sql.Append(DataUtilities.EscapeDataStringChunked(sbFields.ToString()));
                    mark = "&";
                }

                if (sqlSelectQuery.Where != null)
                {
                    sql.Append(mark + "filter=");
                    // Parameter tokens are wrapped as {<= and =>} in GetValue; after URL encoding
                    // those markers become %7B%3C%3D and %3D%3E%7D, and this turns them back into
                    // plain braces so the formatter's token stays recognizable in the final
                    // string.
                    sql.Append(DataUtilities.EscapeDataStringChunked(GetFilter(sqlSelectQuery.Where)).Replace("%7B%3C%3D", "{").Replace("%3D%3E%7D", "}"));
                    // The deleted flag is set while the filter is translated, so it can only be
                    // read after GetFilter has run in the line above.
                    if (IncludeDeletedFlag)
                        sql.Append("&deleted=true");
                    mark = "&";
                }

                if (sqlSelectQuery.OrderBy != null && sqlSelectQuery.OrderBy.Count > 0)
                {
                    sql.Append(mark + "order_by=");
                    StringBuilder sbOrder = new StringBuilder();

                    for (int i = 0; i < sqlSelectQuery.OrderBy.Count; i++)
                    {
                        sbOrder.Append(table.GetTable(((SqlColumn)sqlSelectQuery.OrderBy[i].Argument).Name).Name + ":" + ((sqlSelectQuery.OrderBy[i].Ascending) ? "ASC" : "DESC"));
                        if (i < sqlSelectQuery.OrderBy.Count - 1)
                        sbOrder.Append(",");
                    }

                    sql.Append(DataUtilities.EscapeDataStringChunked(sbOrder.ToString()));
                    mark = "&";
                }
                else if (table.HasTable("id"))
                {
                    sql.Append(mark + "order_by=id");
                    mark = "&";
                }   
            }

            private string GetFilter(SqlNode where)
            {
                JArray root = new JArray();
                root.Add(Translate(where));
                return root.ToString();
            }

            private JToken Translate(SqlNode where)
            {
                // AND and OR nodes become {"$and": [left, right]} or {"$or": [...]}; nested logic
                // recurses, so a chain of three ANDs becomes nested two-item arrays.
                if (IsLogicalOperator(where))
                {
                    JObject node = new JObject();
                    JArray args = new JArray();

                    args.Add(Translate(((SqlBinary)where).Left));
                    args.Add(Translate(((SqlBinary)where).Right));

                    node.Add(BinaryOperator(((SqlBinary)where).Operation), args);
                    return node;
                }
                
                JObject filter = new JObject();

                if (where.Type == SqlNodeType.Binary)
                {
                    SqlBinary binary = (SqlBinary)where;
                    JObject jBinary = new JObject();
                    jBinary.Add(ConvertBinaryOperationToJson(binary.Operation), GetValue(binary.Right, (SqlColumn)binary.Left));
                    ColumnMetadata objectContext = table.GetTable(((SqlColumn)binary.Left).Name);
                    filter.Add(objectContext.Name, jBinary);

                    // A filter on a Boolean field named deleted with = or <> also adds
                    // deleted=true to the query string; once set, the flag stays on for the rest
                    // of this writer.
                    if (objectContext.Name == "deleted" && objectContext.DbType == DbType.Boolean && (binary.Operation == BinaryOperation.Equals || binary.Operation == BinaryOperation.NotEquals))
                        IncludeDeletedFlag = true;
                }

                if (where.Type == SqlNodeType.Unary)
                {
                    SqlUnary unary = (SqlUnary)where;

                    if (unary.Operation == UnaryOperation.IsNull)
                    {
                        JObject j = new JObject();
                        // $is_null and $not_null take an empty string as their operand value.
                        j.Add("$is_null", new JValue(""));
                        filter.Add(table.GetTable(((SqlColumn)unary.Argument).Name).Name, j);
                    }
                    else if (unary.Operation == UnaryOperation.IsNotNull)
                    {
                        JObject j = new JObject();
                        j.Add("$not_null", new JValue(""));
                        filter.Add(table.GetTable(((SqlColumn)unary.Argument).Name).Name, j);
                    }
                    else if (unary.Operation == UnaryOperation.Not)
                    {
                        // NOT is only handled when its argument is an IN node; it is emitted as
                        // $not_in.
                        SqlIn pNot = (SqlIn)unary.Argument;
                        filter.Add(table.GetTable(((SqlColumn)pNot.Argument).Name).Name, GetValueIn(pNot, true));
                    }
                }

                if (where.Type == SqlNodeType.Like)
                {
                    SqlLike pLike = (SqlLike)where;

                    JObject j = new JObject();

                    // The pattern must be a string constant. "abc%" becomes $starts "abc", "%abc"
                    // becomes $ends "abc", "%abc%" becomes $contains "abc", and anything else
                    // becomes $equals on the trimmed text. A % inside the text is passed through
                    // as is.
                    string str = ((string)((SqlConstant)pLike.Pattern).Value).Trim();
                    if (str.EndsWith(("%")) && !str.StartsWith("%"))
                    {
                        j.Add("$starts", new JValue(str.TrimEnd(new char[] { '%' })));
                    }
                    else if (str.StartsWith("%") && !str.EndsWith("%"))
                    {
                        j.Add("$ends", new JValue(str.TrimStart(new char[] { '%' })));
                    }
                    else if (str.StartsWith("%") && str.EndsWith("%"))
                    {
                        j.Add("$contains", new JValue(str.Trim(new char[] { '%' })));
                    }
                    else
                        j.Add("$equals", new JValue(str));

                    filter.Add(table.GetTable(((SqlColumn)pLike.Argument).Name).Name, j);
                }

                if (where.Type == SqlNodeType.In)
                {
                    SqlIn pIn = (SqlIn)where;
                    filter.Add(table.GetTable(((SqlColumn)pIn.Argument).Name).Name, GetValueIn(pIn));
                }
                
                return filter;
            }

            private JObject GetValueIn(SqlIn sysIn, bool isNot = false)
            {
                JArray node = new JArray();

                int i;
                for (i = 0; i < sysIn.Expressions.Count; i++)
                {
                    node.Add(GetValue(sysIn.Expressions[i], (SqlColumn)sysIn.Argument));
                }

                JObject jox = new JObject();
                jox.Add(isNot ? "$not_in" : "$in", node);
                return jox;
            }

            /// <summary>
            /// The column's metadata is looked up only when the table has the field, and may be
            /// null. GetConstantValue checks it for null before reading it.
            /// </summary>
            private JToken GetValue(SqlNode mask, SqlColumn column)
            {
                ColumnMetadata objectContext = table.HasTable(column.Name) ? table.GetTable(column.Name) : null;

                if (mask.Type == SqlNodeType.Parameter)
                {
                    string name = ((SqlParameter)mask).Name;
                    // The markers let WriteSelect find the token after URL encoding and restore
                    // the braces; the token itself comes from parameterFormatter and is not
                    // encoded separately.
                    string val = "{<=" + parameterFormatter.GetColumnIndex(name) + "=>}";
                    return new JValue(val);
                }
                else if (mask.Type == SqlNodeType.Null)
                {
                    // SQL NULL is sent as an empty string value.
                    return new JValue("");
                }
                else
                {
                    return JToken.FromObject(GetConstantValue((SqlConstant)mask, objectContext));
                }
            }

            private static object GetConstantValue(SqlConstant constant, ColumnMetadata objectContext)
            {
                // For choice and multi-choice fields, the display name in the constant is mapped
                // to its stored value; surrounding quotes and spaces are removed first. A name
                // with no match is sent as the trimmed text.
                if (objectContext != null && (objectContext.NativeType == ChoiceFieldType || objectContext.NativeType == MultiChoiceFieldType) && 
                    !string.IsNullOrEmpty(constant.Value as string) && objectContext.EnumValues != null)
                {
                    string value = ((string)constant.Value).Trim().TrimStart('"').TrimEnd('"');
                    for (int i = 0; i < objectContext.EnumValues.Length; i++)
                    {
                        if (objectContext.EnumValues[i].Name == value)
                        {
                            value = objectContext.EnumValues[i].Value;
                            break;
                        }
                    }
                    return value;
                }
                else
                    if (objectContext != null && objectContext.DbType == DbType.Date)
                        return ((DateTime)constant.Value).ToString("yyyy-MM-dd");
                    else if (objectContext != null && objectContext.DbType == DbType.Decimal)
                    {
                        // Decimal strings are parsed with the invariant culture, so "1.5" is read
                        // the same way on every machine locale.
                        if (constant.Value is string)
                            return Decimal.Parse((string)constant.Value, System.Globalization.CultureInfo.InvariantCulture);
                        else
                            return Convert.ToDecimal(constant.Value);
                    }
                    else
                        return constant.Value;
            }

            private static bool IsLogicalOperator(SqlNode where)
            {
                if (where.Type == SqlNodeType.Binary)
                    if (((SqlBinary)where).Operation == BinaryOperation.And || ((SqlBinary)where).Operation == BinaryOperation.Or)
                        return true;
                return false;
            }

            private static string BinaryOperator(BinaryOperation operation)
            {
                switch (operation)
                {
                    case BinaryOperation.And:
                        return "$and";
                    case BinaryOperation.Or:
                        return "$or";
                    default:
                        throw new NotSupportedException(operation.ToString());
                }
            }

            private static string ConvertBinaryOperationToJson(BinaryOperation operation)
            {
                switch (operation)
                {
                    case BinaryOperation.Equals:
                        return "$equals";
                    case BinaryOperation.NotEquals:
                        return "$not_equals";
                    case BinaryOperation.LessThan:
                        return "$lt";
                    case BinaryOperation.LessThanOrEquals:
                        return "$lte";
                    case BinaryOperation.GreaterThan:
                        return "$gt";
                    case BinaryOperation.GreaterThanOrEquals:
                        return "$gte";
                    default:
                        throw new NotSupportedException(operation.ToString());
                }
            }
        }
    }
}

#if SUGAR_COPIES // second copies of 080's OrderItem, SqlUnary and SqlLike (080_Devart/src/Devart/Data/Expressions is built)
namespace Devart.Data.Expressions
{
    internal sealed class OrderItem : SqlNode
    {
        internal SqlNode Argument;
        internal bool Ascending;

        internal OrderItem(SqlNode argument, bool asc)
            : base(SqlNodeType.OrderItem)
        {
            this.Argument = argument;
            this.Ascending = asc;
        }

        public override object Clone()
        {
            SqlNode argument = null;
            if (this.Argument != null)
                argument = (SqlNode)this.Argument.Clone();
            return new OrderItem(argument, this.Ascending);
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitOrderItem(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitOrderItem(this);
        }
    }

    internal sealed class SqlUnary : SqlNode
    {
        internal UnaryOperation Operation;
        internal SqlNode Argument;

        internal SqlUnary()
            : base(SqlNodeType.Unary)
        {
        }

        internal SqlUnary(UnaryOperation operation)
            : this()
        {
            this.Operation = operation;
        }

        internal SqlUnary(UnaryOperation operation, SqlNode argument)
            : this(operation)
        {
            this.Argument = argument;
        }

        /// <summary>
        /// Creates a deep copy of the current <b>SqlUnary</b>.
        /// </summary>
        /// <returns>The new object that is a copy of the current instance.</returns>
        public override object Clone()
        {
            SqlUnary result = new SqlUnary();
            result.Operation = this.Operation;
            if (this.Argument != null)
                result.Argument = (SqlNode)this.Argument.Clone();
            return result;
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitUnary(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitUnary(this);
        }
    }

    internal sealed class SqlLike : SqlNode
    {
        internal SqlNode Argument;
        internal SqlNode Pattern;
        internal SqlNode Escape;

        internal SqlLike()
            : base(SqlNodeType.Like)
        {
        }

        internal SqlLike(SqlNode argument, SqlNode pattern, SqlNode escape)
            : this()
        {
            this.Argument = argument;
            this.Pattern = pattern;
            this.Escape = escape;
        }

        /// <summary>
        /// Creates deep copy of the current <b>SqlLike</b> object.
        /// </summary>
        /// <returns>The new object that is a copy of the current instance.</returns>
        public override object Clone()
        {
            SqlLike result = new SqlLike();
            if (this.Argument != null)
                result.Argument = (SqlNode)this.Argument.Clone();
            if (this.Pattern != null)
                result.Pattern = (SqlNode)this.Pattern.Clone();
            if (this.Escape != null)
                result.Escape = (SqlNode)this.Escape.Clone();
            return result;
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitLike(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitLike(this);
        }
    }
}
#endif

#if SUGAR_COPIES // another version of 080's SchemaObjectCache and EntityDefinition (built): SugarSchemaBuilder stands on those
namespace Devart.Data
{
    internal abstract class SchemaObjectStore : DataContext
    {
        private const int VersionStreamObject = 2;

        private bool _isContentBuild;
        private readonly CommandContext _metaDataProvider;
        private readonly ReaderWriterLockSlim _contentLock;
        private readonly Dictionary<string, TableInfo> _content;

        protected abstract void PopulateAll();

        protected abstract void PopulateObject(SchemaTable obj);

        internal SchemaObjectStore(CommandContext metaDataProvider)
        {
            this._metaDataProvider = metaDataProvider;
            this._contentLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
            this._content = new Dictionary<string, TableInfo>();
        }

        public ICollection<TableInfo> GetObjects()
        {
            return GetContent().Values;
        }

        public TableInfo GetObject(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException("objectName");

            Dictionary<string, TableInfo> content = GetContent();
            TableInfo obj = null;
            // Keys are stored upper-cased unless IsCaseSensitive is true, and lookups use the same
            // rule; CreateObject and these lookups must agree on it.
            if (content.TryGetValue(IsCaseSensitive() ? objectName : objectName.ToUpper(), out obj))
                return obj;

            throw new InvalidOperationException(string.Format("Object '{0}' does not exist.", objectName));
        }

        public bool ContainsObject(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException("objectName");

            return GetContent().ContainsKey(IsCaseSensitive() ? objectName : objectName.ToUpper());
        }

        public void Reset()
        {
            // Only the table list is cleared; TableInfo objects that callers already hold keep
            // their loaded fields.
            if (_isContentBuild)
            {
                _content.Clear();
                _isContentBuild = false;
            }
        }

        internal ReaderWriterLockSlim GetLock()
        {
            return _contentLock;
        }

        protected virtual int GetSchemaVersion()
        {
            return 1;
        }

        internal SchemaTable CreateObject(string name)
        {
            SchemaTable obj = CreateObjectInstance();
            obj.SetName(name);
            // Dictionary.Add throws on a duplicate name, including two names that differ only in
            // case when the store is case-insensitive.
            _content.Add(IsCaseSensitive() ? name : name.ToUpper(), obj);
            return obj;
        }

        internal SchemaTable AddDefaultObject(string name)
        {
            SchemaTable obj = CreateObject(name);
            // Default objects are active but not readable, writable or system, overriding the
            // constructor defaults of SchemaTable.
            obj.SetIsActive(true);
            obj.SetIsReadable(false);
            obj.SetIsWritable(false);
            obj.SetIsSystem(false);

            return obj;
        }

        protected internal virtual bool IsCaseSensitive()
        {
            return false;
        }

        protected virtual SchemaTable CreateObjectInstance()
        {
            return new SchemaTable(this);
        }

        private Dictionary<string, TableInfo> GetContent()
        {
            if (!_isContentBuild)
            {
                // If the calling thread already holds the write lock once, it is inside
                // LoadContent or LoadObject. The partly built dictionary is returned instead of
                // locking again, which would throw under NoRecursion.
                if (_contentLock.RecursiveWriteCount == 1)
                    return _content;

                // The second check under the lock makes sure only one thread runs LoadContent;
                // others wait and then find the flag set.
                using (LockGuard.Write(_contentLock))
                {
                    if (!_isContentBuild)
                    {
                        LoadContent();
                        _isContentBuild = true;
                    }
                }
            }

            return _content;
        }

        private void LoadContent()
        {
            if (_metaDataProvider == null)
            {
                PopulateAll();
                return;
            }

            const string keyContent = "objects";
            string topCache = _metaDataProvider.GetContent(keyContent);

            // An empty, corrupt or outdated cache falls back to a full populate, and the fresh
            // result is written back under the key "objects".
            if (string.IsNullOrEmpty(topCache) || !(ParseContent(topCache, ReadContent)))
            {
                PopulateAll();
                topCache = SerializeContent(WriteContent);
                _metaDataProvider.SetContent(keyContent, topCache);
                return;
            }
        }

        internal void LoadObject(SchemaTable obj)
        {
            if (_metaDataProvider == null)
            {
                PopulateObject(obj);
                return;
            }

            // Each table's field metadata is cached separately under "objects." plus the table
            // name, so a table's fields are only loaded when something reads them.
            string keyObject = "objects." + obj.GetName();
            string metaDataCache = _metaDataProvider.GetContent(keyObject);

            if (string.IsNullOrEmpty(metaDataCache) || !(ParseContent(metaDataCache, obj.ReadFrom)))
            {
                PopulateObject(obj);
                metaDataCache = SerializeContent(obj.WriteTo);
                _metaDataProvider.SetContent(keyObject, metaDataCache);
                return;
            }
        }

        private void ReadContent(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string objName = reader.ReadString();
                SchemaTable obj = CreateObject(objName);
                obj.ReadFrom(reader);
            }
        }

        private void WriteContent(BinaryWriter writer)
        {
            writer.Write(_content.Count);
            foreach (TableInfo obj in _content.Values)
            {
                writer.Write(obj.Name);
                obj.WriteTo(writer);
            }
        }

        private string SerializeContent(Action<BinaryWriter> action)
        {
            using (MemoryStream stream1 = new MemoryStream())
            {
                using (BinaryWriter s = new BinaryWriter(stream1))
                {
                    s.Write(VersionStreamObject);
                    s.Write(this.GetSchemaVersion());

                    action(s);

                    // Five zero Int32 values reserve 20 bytes at the end of the stream, the size
                    // of a SHA-1 hash, so the checksum can be copied over them after the stream is
                    // complete.
                    s.Write(0);
                    s.Write(0);
                    s.Write(0);
                    s.Write(0);
                    s.Write(0);
                    s.Flush();

                    byte[] metaData = stream1.ToArray();

                    SHA1 sha = new SHA1Managed();
                    // The checksum covers every byte except the last 20, which are the five zero
                    // Int32 values written as a placeholder; SHA-1 output is exactly 20 bytes, so
                    // the hash overwrites that placeholder in place.
                    byte[] hash = sha.ComputeHash(metaData, 0, metaData.Length - 20);

                    Buffer.BlockCopy(hash, 0, metaData, metaData.Length - 20, 20);
                    
                    return Convert.ToBase64String(metaData);
                }
            }
        }

        private bool ParseContent(string content, Action<BinaryReader> action)
        {
            // A string that is not valid Base64 throws here instead of returning false, so the
            // caller's fallback to repopulating does not cover it.
            byte[] metaData = Convert.FromBase64String(content);

            // The checksum is only verified when the blob is longer than 28 bytes, the 8-byte
            // version header plus the 20-byte hash; shorter blobs skip the check and go straight
            // to the version test.
            if (metaData.Length > 28)
            {
                SHA1 sha = new SHA1Managed();
                byte[] hash = sha.ComputeHash(metaData, 0, metaData.Length - 20);

                // i walks the last 20 bytes of the blob while j walks the computed hash; any
                // mismatch rejects the cache so the caller repopulates from the service.
                for (int i = metaData.Length - 20, j = 0; i < metaData.Length; i++, j++)
                {
                    if (metaData[i] != hash[j])
                        return false;
                }
            }

            using (MemoryStream stream2 = new MemoryStream(metaData))
            {
                using (BinaryReader reader = new BinaryReader(stream2))
                {
                    // The layout version is compared first, then the subclass schema version; a
                    // mismatch on either rejects the cache, so changing either value invalidates
                    // all stored content.
                    int stream = reader.ReadInt32();
                    if (stream != VersionStreamObject)
                        return false;

                    if (reader.ReadInt32() != this.GetSchemaVersion())
                        return false;

                    action(reader);

                    return true;
                }
            }
        }
    }

    [DebuggerDisplay("{Name} ({fields.Count} fields)")]
    internal class SchemaTable : TableInfo, ISchemaTable
    {
        private bool _isContentBuild;
        private SchemaObjectStore _store;
        protected readonly Dictionary<string, ColumnInfo> fieldsByName;
        private readonly List<ISchemaKeyItem> _keyItems;
        private readonly List<ISchemaKeyItem> _relationItems;
        private string _name;
        private SchemaOptions _options;

        internal SchemaTable(SchemaObjectStore store)
        {
            this._store = store;
            this.fieldsByName = new Dictionary<string, ColumnInfo>();
            this._keyItems = new List<ISchemaKeyItem>();
            this._relationItems = new List<ISchemaKeyItem>();
            this.SetIsActive(true);
            this.SetIsWritable(true);
            this.SetIsReadable(true);
            this.SetIsSystem(true);
            this.SetIsSearchable(true);
            this.SetIsKey(false);
        }

        public string GetName()
        {
            return _name;
        }

        public void SetName(string value)
        {
            _name = value;
        }

        public SchemaOptions GetOptions()
        {
            return _options;
        }

        public void SetOptions(SchemaOptions value)
        {
            _options = value;
        }

        public bool IsActive()
        {
            return GetOption(SchemaOptions.Active);
        }

        public void SetIsActive(bool value)
        {
            SetOption(SchemaOptions.Active, value);
        }

        public bool IsReadable()
        {
            return GetOption(SchemaOptions.Readable);
        }

        public void SetIsReadable(bool value)
        {
            SetOption(SchemaOptions.Readable, value);
        }

        public bool IsWritable()
        {
            return GetOption(SchemaOptions.Writable);
        }

        public void SetIsWritable(bool value)
        {
            SetOption(SchemaOptions.Writable, value);
        }

        public bool IsSystem()
        {
            return GetOption(SchemaOptions.SystemObject);
        }

        public void SetIsSystem(bool value)
        {
            SetOption(SchemaOptions.SystemObject, value);
        }

        public bool IsSearchable()
        {
            return GetOption(SchemaOptions.Searchable);
        }

        public void SetIsSearchable(bool value)
        {
            SetOption(SchemaOptions.Searchable, value);
        }

        public bool IsHidden()
        {
            return GetOption(SchemaOptions.Hidden);
        }

        public void SetIsHidden(bool value)
        {
            SetOption(SchemaOptions.Hidden, value);
        }

        public bool IsKey()
        {
            return GetOption(SchemaOptions.Key);
        }

        public void SetIsKey(bool value)
        {
            SetOption(SchemaOptions.Key, value);
        }

        public DataContext GetOwner()
        {
            return _store;
        }

        public ICollection<ColumnInfo> GetFields()
        {
            EnsureLoaded();
            return fieldsByName.Values;
        }

        public ICollection<ISchemaKeyItem> GetKeyItems()
        {
            EnsureLoaded();
            return _keyItems;
        }

        public ICollection<ISchemaKeyItem> GetRelationItems()
        {
            EnsureLoaded();
            return _relationItems;
        }

        public bool HasField(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");

            EnsureLoaded();

            return fieldsByName.ContainsKey(fieldName.ToUpper());
        }

        public ColumnInfo GetField(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");

            EnsureLoaded();

            ColumnInfo field = null;
            if (fieldsByName.TryGetValue(fieldName.ToUpper(), out field))
                return field;

            throw new InvalidOperationException(string.Format("Object '{0}' does not have field '{1}'.",
                 this.GetName(), fieldName));
        }

        internal SchemaColumn AddField(string name)
        {
            SchemaColumn field = CreateField();
            field.SetName(name);
            field.SetTable(this);
            // A new field takes the table's current readable and writable flags, so setting them
            // on the table afterwards does not change fields already added.
            field.SetIsReadable(IsReadable());
            field.SetIsWritable(IsWritable());

            // Field keys are always upper-cased, whatever the store's case rule; HasField and
            // GetField look them up the same way, and a duplicate name throws.
            fieldsByName.Add(name.ToUpper(), field);

            return field;
        }

        public SchemaKeyItem AddKeyItem(string name)
        {
            SchemaKeyItem prm = new SchemaKeyItem();
            prm.SetTable(this);
            prm.SetName(name);

            _keyItems.Add(prm);

            return prm;
        }

        public SchemaKeyItem AddRelationItem(string name)
        {
            SchemaKeyItem prm = new SchemaKeyItem();
            prm.SetTable(this);
            prm.SetName(name);

            _relationItems.Add(prm);

            return prm;
        }

        protected virtual SchemaColumn CreateField()
        {
            return new SchemaColumn();
        }

        /// <summary>
        /// The read order must match WriteTo exactly: name, options, then fields, key items and
        /// relation items, each as a count followed by name-prefixed entries.
        /// </summary>
        public virtual void ReadFrom(BinaryReader reader)
        {
            this.SetName(reader.ReadString());
            this.SetOptions((SchemaOptions)reader.ReadInt32());

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string fieldName = reader.ReadString();
                SchemaColumn field = AddField(fieldName);
                field.ReadFrom(reader);
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string prmName = reader.ReadString();
                SchemaKeyItem prm = AddKeyItem(prmName);
                prm.ReadFrom(reader);
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string prmName = reader.ReadString();
                SchemaKeyItem prm = AddRelationItem(prmName);
                prm.ReadFrom(reader);
            }
        }

        public virtual void WriteTo(BinaryWriter writer)
        {
            writer.Write(this.GetName());
            writer.Write((int)GetOptions());

            writer.Write(fieldsByName.Count);
            foreach (KeyValuePair<string, ColumnInfo> pair in fieldsByName)
            {
                writer.Write(pair.Value.Name);
                pair.Value.WriteTo(writer);
            }

            writer.Write(_keyItems.Count);
            foreach (ISchemaKeyItem prm in _keyItems)
            {
                writer.Write(prm.Name);
                prm.WriteTo(writer);
            }

            writer.Write(_relationItems.Count);
            foreach (ISchemaKeyItem prm in _relationItems)
            {
                writer.Write(prm.Name);
                prm.WriteTo(writer);
            }
        }

        internal virtual void EnsureLoaded()
        {
            if (!_isContentBuild)
            {
                // Same re-entry guard as the store: the store's lock is already held while content
                // is loaded, so loading fields returns here rather than trying to take the lock
                // again.
                if (_store.GetLock().RecursiveWriteCount == 1)
                    return;

                using (LockGuard.Write(_store.GetLock()))
                {
                    if (!_isContentBuild)
                    {
                        _store.LoadObject(this);
                        _isContentBuild = true;
                    }
                }
            }
        }

        private bool GetOption(SchemaOptions flag)
        {
            return ((GetOptions() & flag) == flag);
        }

        private void SetOption(SchemaOptions flag, bool value)
        {
            if (value)
            {
                SetOptions(GetOptions() | flag);
            }
            else
            {
                SetOptions(GetOptions() & ~flag);
            }
        }
    }
}
#endif
