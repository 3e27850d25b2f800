/*
 * Reads rows held as JSON objects, page by page, and converts their fields to the typed values a
 * data reader returns. NextResult walks position through the current page and calls LoadNextPage
 * when the page runs out while hasMorePages is set. The row it reaches goes through TransformToken
 * into _result, which the getters read through GetToken. Getters accept text for numbers, booleans
 * and dates, and GetString and IsDBNull share one test for an empty field.
 */
namespace Devart.Data
{
  using System;
  using Newtonsoft.Json.Linq;
  using System.Data;
  using System.Globalization;
  using Newtonsoft.Json;

  internal abstract partial class JsonDataReader : RecordReaderBase
  {
    /// <summary>
    /// Number of rows in the current page; position indexes into it, and hasMorePages tells whether
    /// LoadNextPage may fetch another.
    /// </summary>
    protected int rowCount;
    protected int position;
    protected bool hasMorePages;

    public JsonDataReader(ColumnInfoCollection restHelper, int markerIndex)
      : base(restHelper, markerIndex)
    {
    }

    protected override void DisposeCore(bool disposing)
    {
      _result = null;
      _rows = null;
      base.DisposeCore(disposing);
    }

    public override bool HasRows
    {
      get
      {
        // Reports true only once position has passed the last row and no further page can be
        // loaded; while rows remain it reports false.
        if (position >= rowCount)
          return !hasMorePages;
        return false;
      }
    }

    public override bool IsClosed
    {
      // True when _rows holds at least one row, false when it is null or empty.
      get { return _rows != null ? _rows.Count > 0 : false; }
    }

    protected abstract bool LoadNextPage();

    public override bool NextResult()
    {
      // Position moves first; when that passes the page end and another page exists, LoadNextPage
      // runs and position advances once more before the bounds check. A failed load ends reading
      // with _result cleared.
      position++;
      if (position >= rowCount && hasMorePages)
      {
        if (!LoadNextPage())
        {
          _result = null;
          return false;
        }
        else
          position++;
      }
      if (position < rowCount)
      {
        _result = TransformToken(GetCurrentToken());
        return true;
      }
      else
      {
        _result = null;
        return false;
      }
    }

    protected virtual JObject GetCurrentToken()
    {
      // A row stored as an empty JSON array is replaced by an empty JObject.
      if (!(_rows[position] is JArray) || ((JArray)_rows[position]).Count != 0)
        return (JObject)_rows[position];
      return new JObject();
    }

    protected virtual JObject TransformToken(JObject row)
    {
      return row;
    }

    public override bool GetBoolean(int i)
    {
      JToken v = GetToken(i);
      // Accepts a JSON boolean, text bool.TryParse reads such as "True", or integer text where 0
      // and below give false: "0" and "-2" give false, "7" gives true. Anything else falls to
      // Json.NET's explicit conversion.
      if (v.Type == JTokenType.Boolean)
        return (bool)v;
      bool result;
      if (!bool.TryParse(v.ToString(), out result))
      {
        int i1 = 0;
        if (!int.TryParse(v.ToString(), out i1))
          return (bool)v;
        if (i1 <= 0)
          return false;
        return true;
      }
      return result;
    }

    public override DateTime GetDateTime(int i)
    {
      JToken v = GetToken(i);
      if (v.Type == JTokenType.Date)
      {
        // Date tokens are always returned as UTC. A local DateTime is converted to UTC; any other
        // plain DateTime is relabelled as UTC with the same ticks.
        if (((JValue)v).Value is DateTimeOffset)
          return ((DateTimeOffset)v).UtcDateTime;
        else if (((DateTime)v).Kind == DateTimeKind.Local)
          return ((DateTime)v).ToUniversalTime();
        else
          return new DateTime(((DateTime)v).Ticks, DateTimeKind.Utc);
      }
      DateTime result;
      // Text is parsed with the invariant culture and taken as UTC when it carries no offset;
      // unparsable text yields DateTime.MinValue, since the result is returned whether TryParse
      // succeeds or not.
      DateTime.TryParse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result);
      return result;
    }
    
    public override byte GetByte(int i)
    {
      return Convert.ToByte(GetToken(i));
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override char GetChar(int i)
    {
      throw new NotSupportedException();
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override decimal GetDecimal(int i)
    {
      return GetDecimal(GetToken(i));
    }

    /// <summary>
    /// Converts by token type: a Float token by its stored CLR type; a String with an exponent mark
    /// parsed invariantly, so "1.5E3" gives 1500; a String with a comma parsed under the current
    /// culture, so the comma's meaning follows that culture; anything else by Convert.ToDecimal.
    /// </summary>
    private decimal GetDecimal(JToken val)
    {
      if (val.Type == JTokenType.Float)
      {
        object v = ((JValue)val).Value;
        if (v is float)
          return Convert.ToDecimal((float)v);
        else if (v is double)
          return Convert.ToDecimal((double)v);
        else if (v is decimal)
          return (decimal)v;
        else
          return Convert.ToDecimal(v);
      }
      else if (val.Type == JTokenType.String)
      {
        string s = (string)((JValue)val).Value;
        if (s.IndexOf("e", StringComparison.InvariantCultureIgnoreCase) != -1)
          return decimal.Parse((string)((JValue)val).Value, NumberStyles.Any, CultureInfo.InvariantCulture);
        else if (s.IndexOf(",", StringComparison.InvariantCultureIgnoreCase) != -1)
          return decimal.Parse((string)((JValue)val).Value, NumberStyles.Any, CultureInfo.CurrentCulture);
        else
          return Convert.ToDecimal(val);
      }
      else
        return Convert.ToDecimal(val);
    }

    public override double GetDouble(int i)
    {
      return Convert.ToDouble(GetToken(i));
    }

    public override float GetFloat(int i)
    {
      return Convert.ToSingle(GetToken(i));
    }

    public override Guid GetGuid(int i)
    {
      return new Guid((string)GetToken(i));
    }

    public override short GetInt16(int i)
    {
      return Convert.ToInt16(GetToken(i));
    }

    public override int GetInt32(int i)
    {
      return Convert.ToInt32(GetToken(i));
    }

    public override long GetInt64(int i)
    {
      return Convert.ToInt64(GetToken(i));
    }

    public override string GetString(int i)
    {
      JToken val = GetToken(i);
      // Null, missing and undefined tokens, empty strings and empty arrays read as null; objects
      // and non-empty arrays come back as compact JSON text.
      if (val == null || val.Type == JTokenType.Null || val.Type == JTokenType.None || val.Type == JTokenType.Undefined ||
        (val.Type == JTokenType.String && string.IsNullOrEmpty((string)val)) ||
        (val.Type == JTokenType.Array && ((JArray)val).Count == 0))
        return null;
      else
        if (val.Type == JTokenType.Object || val.Type == JTokenType.Array)
          return val.ToString(Newtonsoft.Json.Formatting.None);
        else return Convert.ToString(val);
    }

    public override object GetValue(int i)
    {
      // The column's DbType in the schema picks the getter, so the CLR type returned follows the
      // schema rather than the token's own type.
      ColumnInfo p = Schema[i];
      switch (p.DbType)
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
          return GetDecimal(GetToken(i));
        case DbType.Single:
          return GetFloat(i);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.Time:
          return GetDateTime(i);
        case DbType.Binary:
          // Binary fields return the JValue's stored value as is; an object or array token gives
          // null.
          JToken token = GetToken(i);
          if (token is JValue)
            return ((JValue)token).Value;
          else
            return null;
        default:
          return ((JValue)GetToken(i)).Value;
      }
    }

    public override bool IsDBNull(int i)
    {
      JToken val = GetToken(i);
      // Must stay in step with GetString, so a field never reads as non-null here yet null from
      // GetString.
      if (val == null || val.Type == JTokenType.Null || val.Type == JTokenType.None || val.Type == JTokenType.Undefined ||
        (val.Type == JTokenType.String && string.IsNullOrEmpty((string)val)) ||
        (val.Type == JTokenType.Array && ((JArray)val).Count == 0))
        return true;
      return false;
    }
  }
}
