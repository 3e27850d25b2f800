/*
 * Turns a paged list of JSON rows into typed column values. Read walks rowIndex through the
 * current page and, when the page runs out while hasNextPage is set, asks the subclass's
 * FetchNextPage for more. Each row passes through CurrentRow and the Extract hook and is kept in
 * current. The typed getters all start from GetJToken for the column and convert that token, and
 * GetValue picks a getter from the column's DbType.
 */
using System;
using System.Data;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Devart.Data
{
  internal abstract class JsonReaderBase : DataReaderCore
  {
    /// <summary>
    /// Row count of the page now held in objectList; rowIndex is a position within that page, and
    /// Read and IsAtEnd compare the two.
    /// </summary>
    protected int rowCount;
    protected int rowIndex;
    protected bool hasNextPage;

    protected abstract bool FetchNextPage();

    public JsonReaderBase(ColumnCollection selectedColumns, int ping)
      : base(selectedColumns, ping)
    {
    }

    protected override void ReleaseResources(bool disposing)
    {
      current = null;
      objectList = null;
      base.ReleaseResources(disposing);
    }

    /// <summary>
    /// Reports the end only when the current page is used up and no further page is announced, so a
    /// finished page with hasNextPage still set is not the end.
    /// </summary>
    public override bool IsAtEnd
    {
      get
      {
        if (rowIndex >= rowCount)
          return !hasNextPage;
        return false;
      }
    }

    public override bool HasRows
    {
      get
      {
        if (objectList != null)
          return (objectList.Count > 0);
        return false;
      }
    }

    public override bool Read()
    {
      rowIndex++;
      if (rowIndex >= rowCount && hasNextPage)
      {
        // After a successful fetch, rowIndex is bumped once more, so FetchNextPage must leave it
        // one below the new page's first row, e.g. -1 for row 0.
        if (!FetchNextPage())
        {
          current = null;
          return false;
        }
        else
          rowIndex++;
      }
      if (rowIndex < rowCount)
      {
        current = Extract(CurrentRow());
        return true;
      }
      else
      {
        current = null;
        return false;
      }
    }

    /// <summary>
    /// An empty JSON array in the list stands for a row with no fields and becomes an empty object;
    /// every other entry is cast to JObject.
    /// </summary>
    protected virtual JObject CurrentRow()
    {
      if (!(objectList[rowIndex] is JArray) || ((JArray)objectList[rowIndex]).Count != 0)
        return (JObject)objectList[rowIndex];
      return new JObject();
    }

    protected virtual JObject Extract(JObject value)
    {
      return value;
    }

    /// <summary>
    /// Tries a native boolean first, then text that bool.TryParse knows, then an integer string
    /// where any value above zero is true: "2" gives true, while "0" and "-5" give false. Anything
    /// else falls to Newtonsoft's explicit bool conversion.
    /// </summary>
    public override bool GetBoolean(int i)
    {
      JToken value = GetJToken(i);
      if (value.Type == JTokenType.Boolean)
        return (bool)value;

      bool result;
      if (!bool.TryParse(value.ToString(), out result))
      {
        int intVal = 0;
        if (int.TryParse(value.ToString(), out intVal))
        {
          if (intVal <= 0)
            return false;
          return true;
        }
        return (bool)value;
      }

      return result;
    }

    public override DateTime GetDateTime(int i)
    {
      JToken value = GetJToken(i);
      if (value.Type == JTokenType.Date)
      {
        if (((JValue)value).Value is DateTimeOffset)
          return ((DateTimeOffset)value).UtcDateTime;
        else
          return new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
      }
      else
      {
        DateTime result;
        // Text is parsed with the invariant culture, taken as UTC when it carries no zone and
        // adjusted to UTC otherwise; if parsing fails, TryParse leaves result at
        // DateTime.MinValue, which is what comes back.
        DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result);
        return result;
      }
    }

    public override byte GetByte(int i)
    {
      return Convert.ToByte(GetJToken(i));
    }

    public override decimal GetDecimal(int i)
    {
      return Parse(GetJToken(i));
    }

    public override double GetDouble(int i)
    {
      return Convert.ToDouble(GetJToken(i));
    }

    public override float GetFloat(int i)
    {
      return Convert.ToSingle(GetJToken(i));
    }

    public override Guid GetGuid(int i)
    {
      return new Guid((string)GetJToken(i));
    }

    public override short GetInt16(int i)
    {
      return Convert.ToInt16(GetJToken(i));
    }
    public override int GetInt32(int i)
    {
      return Convert.ToInt32(GetJToken(i));
    }
    public override long GetInt64(int i)
    {
      return Convert.ToInt64(GetJToken(i));
    }
    public override string GetString(int i)
    {
      JToken value = GetJToken(i);
      // Null, missing, undefined, empty-string and empty-array tokens all read as null; IsDBNull
      // uses the same test, so the two must change together.
      if (value == null || value.Type == JTokenType.Null || value.Type == JTokenType.None || value.Type == JTokenType.Undefined
        || (value.Type == JTokenType.String && string.IsNullOrEmpty((string)value))
        || (value.Type == JTokenType.Array && ((JArray)value).Count == 0))
        return null;
      if (value.Type == JTokenType.Object || value.Type == JTokenType.Array)
        return value.ToString(Newtonsoft.Json.Formatting.None);
      return Convert.ToString(value);
    }

    public override object GetValue(int i)
    {
      SelectedColumn column = SelectedColumns[i];
      switch (column.DbType)
      {
        case DbType.String:
          return GetString(i);
        case DbType.Guid:
          return GetGuid(i);
        case DbType.Boolean:
          return GetBoolean(i);
        case DbType.Int16:
          return GetInt16(i);
        case DbType.Int32:
          return GetInt32(i);
        case DbType.Int64:
          return GetInt64(i);
        case DbType.Double:
          return GetDouble(i);
        case DbType.Decimal:
          return GetDecimal(i);
        case DbType.Single:
          return GetFloat(i);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.Time:
          return GetDateTime(i);
        case DbType.Binary:
          JToken value = GetJToken(i);
          if (value is JValue)
            return ((JValue)value).Value;
          return null;
        default:
          return ((JValue)GetJToken(i)).Value;
      }
    }

    public override bool IsDBNull(int i)
    {
      JToken value = GetJToken(i);
      if (value != null && value.Type != JTokenType.Null && value.Type != JTokenType.None && value.Type != JTokenType.Undefined
        && !(value.Type == JTokenType.String && string.IsNullOrEmpty((string)value))
        && !(value.Type == JTokenType.Array && ((JArray)value).Count == 0))
        return false;
      return true;
    }

    /// <summary>
    /// Float tokens keep their underlying CLR number. Strings are split by shape: "1.5E3" is parsed
    /// with the invariant culture to 1500, and a string with a comma is parsed with the current
    /// culture, so the comma acts as that culture's decimal or group separator. Any other string or
    /// token goes through Convert.ToDecimal.
    /// </summary>
    private decimal Parse(JToken value)
    {
      if (value.Type == JTokenType.Float)
      {
        object val = ((JValue)value).Value;
        if (val is float)
          return Convert.ToDecimal((float)val);
        if (val is Double)
          return Convert.ToDecimal((Double)val);
        if (val is decimal)
          return (decimal)val;
        return Convert.ToDecimal(val);
      }
      if (value.Type == JTokenType.String)
      {
        string p_val = (string)((JValue)value).Value;
        if (p_val.IndexOf("e", StringComparison.InvariantCultureIgnoreCase) != -1)
          return decimal.Parse((string)((JValue)value).Value, NumberStyles.Any, CultureInfo.InvariantCulture);
        else
          if (p_val.IndexOf(",", StringComparison.InvariantCultureIgnoreCase) != -1)
            return decimal.Parse((string)((JValue)value).Value, NumberStyles.Any, CultureInfo.CurrentCulture);
        return Convert.ToDecimal(value);
      }
      return Convert.ToDecimal(value);
    }
  }
}
