using System;
using System.Linq;
using System.Text;
using Devart.Data;
using System.Data;
#if !STANDARD
using System.Data.SqlTypes;
#endif
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Globalization;

namespace Devart.Data
{
    internal abstract class RecordSetReader: DataRecordBase
    {
        protected int rowCount;
        protected int rowIndex;
        protected bool hasNextPage;
        
        public RecordSetReader(ColumnBindingList list, int bufferSize)
            : base(list, bufferSize)
        {
        }

        protected override void Dispose3(bool disposing)
        {
            _currentRow = null;
            _pageData = null;
            base.Dispose3(disposing);
        }

        public override bool IsReadable
        {
            get
            {
                if (rowIndex >= rowCount)
                    return !hasNextPage;
                return false;
            }
        }

        public override bool IsExhausted
        {
            get
            {
                if (_pageData != null)
                    return _pageData.Count > 0;
                return false;
            }
        }

        public override bool CanAdvance()
        {
            rowIndex++;
            if (rowIndex >= rowCount && hasNextPage == true)
            {
                if (!TryLoadNextPage())
                {
                    _currentRow = null;
                    return false;
                }
                rowIndex++;
            }
            if (rowIndex < rowCount)
            {
                _currentRow = TransformItem(GetCurrentItem());
                return true;
            }
            else
            {
                _currentRow = null;
                return false;
            }
        }

        protected abstract bool TryLoadNextPage();
        protected virtual JsonObjectNode GetCurrentItem()
        {
            if (_pageData[rowIndex] is JsonArray && ((JsonArray)_pageData[rowIndex]).Count == 0)
                return new JsonObjectNode();
            return (JsonObjectNode)_pageData[rowIndex];
        }
        
        protected virtual JsonObjectNode TransformItem(JsonObjectNode data)
        {
            return data;
        }
        public override bool GetBoolean(int i)
        {
            JsonNode value = GetJsonToken(i);
            if (value.Type == JTokenType.Boolean)
                return JsonNode.ToBoolean(value);
            bool strBoolVal;
            if (!bool.TryParse(value.ToString(), out strBoolVal))
            {
                int strIntVal = 0;
                if (!Int32.TryParse(value.ToString(), out strIntVal))
                    return JsonNode.ToBoolean(value);
                if (strIntVal > 0)
                    return true;
                return false;
            }
            return strBoolVal;
        }

        public override DateTime GetDateTime(int i)
        {
            JsonNode data = GetJsonToken(i);
            if (data.Type == JTokenType.Date)
            {
                if (((JsonValue)data).Value is DateTimeOffset)
                    return JsonNode.ToDateTimeOffset(data).UtcDateTime;
                else
                    return new DateTime(JsonNode.ToDateTime(data).Ticks, DateTimeKind.Utc);
            }
            DateTime value;
            DateTime.TryParse(data.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out value);
            return value;
        }
        public override byte GetByte(int i)
        {
            JsonNode value = GetJsonToken(i);
            return Convert.ToByte(value);
        }

        public override decimal GetDecimal(int i)
        {
            JsonNode value = GetJsonToken(i);
            return GetDecimalValue(value);
        }

        private decimal GetDecimalValue(JsonNode value)
        {
            if (value.Type == JTokenType.Float)
            {
                object v = ((JsonValue)value).Value;
                if (v is float)
                    return Convert.ToDecimal((float)v);
                if (v is double)
                    return Convert.ToDecimal((double)v);
                if (v is decimal)
                    return (decimal)v;
                return Convert.ToDecimal(v);
            }
            if (value.Type == JTokenType.String)
            {
                string str = (string)((JsonValue)value).Value;
                if (str.IndexOf("e", StringComparison.InvariantCultureIgnoreCase) != -1)
                    return decimal.Parse((string)((JsonValue)value).Value, NumberStyles.Any, CultureInfo.InvariantCulture);
                if (str.IndexOf(",", StringComparison.InvariantCultureIgnoreCase) != -1)
                    return decimal.Parse((string)((JsonValue)value).Value, NumberStyles.Any, CultureInfo.CurrentCulture);
                return Convert.ToDecimal(value);
            }
            return Convert.ToDecimal(value);
        }

        public override double GetDouble(int i)
        {
            JsonNode value = GetJsonToken(i);
            return Convert.ToDouble(value);
        }

        public override float GetFloat(int i)
        {
            JsonNode value = GetJsonToken(i);
            return Convert.ToSingle(value);
        }

        public override Guid GetGuid(int i)
        {
            JsonNode value = GetJsonToken(i);
            return new Guid(JsonNode.ToStringValue(value));
        }

        public override short GetInt16(int i)
        {
            JsonNode value = GetJsonToken(i);
            return Convert.ToInt16(value);
        }

        public override int GetInt32(int i)
        {
            JsonNode value = GetJsonToken(i);
            return Convert.ToInt32(value);
        }

        public override long GetInt64(int i)
        {
            JsonNode value = GetJsonToken(i);
            return Convert.ToInt64(value);
        }

        public override string GetString(int i)
        {
            JsonNode value = GetJsonToken(i);
            if (value == null || value.Type == JTokenType.Null || value.Type == JTokenType.None || value.Type == JTokenType.Undefined ||
                (value.Type == JTokenType.String && string.IsNullOrEmpty(JsonNode.ToStringValue(value))) ||
                (value.Type == JTokenType.Array && ((JsonArray)value).Count == 0))
                return null;
            if (value.Type == JTokenType.Object || value.Type == JTokenType.Array)
                return value.ToString(SerializerFactory.None);
            return Convert.ToString(value);
        }

        public override object GetValue(int i)
        {
            ColumnBinding pColumn = Fields[i];
            switch (pColumn.DbType)
            {
                case DbType.String:
                    return this.GetString(i);
                case DbType.Guid:
                    return (object)this.GetGuid(i);
                case DbType.Boolean:
                    return (object)this.GetBoolean(i);
                case DbType.Int16:
                    return (object)this.GetInt16(i);
                case DbType.Int32:
                    return (object)this.GetInt32(i);
                case DbType.Int64:
                    return (object)this.GetInt64(i);
                case DbType.Double:
                    return (object)this.GetDouble(i);
                case DbType.Decimal:
                    return (object)this.GetDecimal(i);
                case DbType.Single:
                    return (object)this.GetFloat(i);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                    return (object)this.GetDateTime(i);
                case DbType.Binary:
                    JsonNode pField1 = this.GetJsonToken(i);
                    if (pField1 is JsonValue)
                        return ((JsonValue)pField1).Value;
                    else
                        return (object)null;
                default:
                    return ((JsonValue)this.GetJsonToken(i)).Value;
            }
        }

        public override bool IsDBNull(int i)
        {
            JsonNode value = GetJsonToken(i);
            if (value != null && (value.Type != JTokenType.Null && value.Type != JTokenType.None && value.Type != JTokenType.Undefined) && 
                ((value.Type != JTokenType.String || !string.IsNullOrEmpty(JsonNode.ToStringValue(value))) &&
                    (value.Type != JTokenType.Array || ((JsonArray)value).Count != 0)))
                return false;
            return true;
        }        
    }
}
