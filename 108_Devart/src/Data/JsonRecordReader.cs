/*
 * Reads rows from a JSON array page by page and converts each field's token to the CLR type that
 * the column's DbType calls for. RowIndex walks the current page of RowCount rows. When it runs
 * past the end and HasMorePages is set, the subclass's FetchNextPage loads more rows, and each row
 * reached passes through ProcessRow and is kept as the current record. The typed getters read the
 * current row's token through GetValueFromCache and coerce it: Convert for most numbers, lenient
 * text parsing for booleans and dates, and culture-aware parsing for decimal strings. GetValue
 * dispatches on DbType to these getters, and GetString and IsDBNull share one rule for what counts
 * as empty.
 */
using System;
using System.Data;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data
{
  abstract internal class JsonRecordReader : DataRecordBase
  {
    /// <summary>
    /// IsExhausted is true only when RowIndex has reached RowCount and HasMorePages is false.
    /// </summary>
    protected int RowCount      = 0;
    protected int RowIndex      = 0;
    protected bool HasMorePages = false;

    /// <summary>
    /// Subclasses load the next page here and reset the counters. Returning false ends iteration
    /// with no current record.
    /// </summary>
    protected abstract bool FetchNextPage();

    public JsonRecordReader(ConnectionInfo fields, int depth) : base(fields, depth) { }

    /// <summary>
    /// Clears this reader's row state before the base drops the column list and index.
    /// </summary>
    protected override void ReleaseResources(bool disposing)
    {
      this.records = null;
      this.json    = null;
      base.ReleaseResources(disposing);
    }

    public override bool IsExhausted
    {
      get
      {
        return (this.RowIndex >= this.RowCount) && !this.HasMorePages;
      }
    }

    public override bool HasRows
    {
      get
      {
        // Reports whether the loaded JSON holds any element, not whether a current row is
        // selected.
        return this.json != null && this.json.Count > 0;
      }
    }

    /// <summary>
    /// Moves forward one row. If that passes RowCount and more pages exist, it fetches the next
    /// page, and a failed fetch clears the record and returns false. A row in range is passed
    /// through ProcessRow and stored in records. Otherwise records is nulled and it returns false.
    /// For example, with RowCount 3 and RowIndex 1, the index becomes 2 and row 2 is read.
    /// </summary>
    public override bool AdvanceToNextRow()
    {
      this.RowIndex++;

      if (this.RowIndex >= this.RowCount && this.HasMorePages)
      {
        if (!FetchNextPage())
        {
          this.records = null;
          return false;
        }

        this.RowIndex++;
      }

      if (this.RowIndex < this.RowCount)
      {
        this.records = ProcessRow(GetCurrentRow());
        return true;
      }

      this.records = null;
      return false;
    }

    protected virtual JObject GetCurrentRow()
    {
      // An empty JSON array in a row slot counts as a row with no properties. Any other element
      // that is not an object makes the cast throw InvalidCastException.
      if ((this.json[this.RowIndex] is JArray) && ((JArray)this.json[this.RowIndex]).Count == 0)
        return new JObject();
      else
        return (JObject)this.json[this.RowIndex];
    }

    /// <summary>
    /// Hook that lets a subclass reshape a row before it becomes the current record.
    /// </summary>
    protected virtual JObject ProcessRow(JObject ob)
    {
      return ob;
    }

    /// <summary>
    /// Takes a JSON boolean as is, then true or false text in any case, then an integer where
    /// anything above zero is true, so "2" gives true and "0" or "-1" give false. Anything else
    /// falls back to Json.NET's explicit bool conversion of the token.
    /// </summary>
    public override bool GetBoolean(int i)
    {
      var tok = GetValueFromCache(i);
      if (tok.Type == JTokenType.Boolean)
        return (bool)tok;

      bool val;
      if (!Boolean.TryParse(tok.ToString(), out val))
      {
        int val2 = 0;
        if (!int.TryParse(tok.ToString(), out val2))
          return (bool)tok;
        else
          return val2 > 0 ? true : false;
      }
      return val;
    }

    /// <summary>
    /// A Date token becomes UTC: a DateTimeOffset through UtcDateTime, and a DateTime by relabeling
    /// its ticks as Utc without shifting them. Other tokens are parsed as invariant-culture text.
    /// Text without an offset is taken as UTC, and text with an offset is converted, so 10:00+02:00
    /// gives 08:00 UTC. If parsing fails, the result is default(DateTime).
    /// </summary>
    public override DateTime GetDateTime(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      if (tok.Type == JTokenType.Date)
      {
        if (((JValue)tok).Value is DateTimeOffset)
          return ((DateTimeOffset)tok).UtcDateTime;
        else
          return new DateTime(((DateTime)tok).Ticks, DateTimeKind.Utc);
      }

      DateTime dateTime; 
      DateTime.TryParse(tok.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dateTime);

      return dateTime;
    }

    public override byte GetByte(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      // This and the other numeric getters hand the token to Convert, so conversion errors come
      // from Convert.
      return Convert.ToByte(tok);
    }

    /// <summary>
    /// Chunked binary and character reads are not offered for JSON data.
    /// </summary>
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
      JsonValue tok = GetValueFromCache(i);
      return ToDecimal(tok);
    }

    public override double GetDouble(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      return Convert.ToDouble(tok);
    }

    public override float GetFloat(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      return Convert.ToSingle(tok);
    }

    public override Guid GetGuid(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      // The token is read as a string, so the text must be in a format the Guid constructor
      // accepts.
      return new Guid((string)tok);
    }

    public override short GetInt16(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      return Convert.ToInt16(tok); 
    }

    public override int GetInt32(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      return Convert.ToInt32(tok); 
    }

    public override long GetInt64(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      return Convert.ToInt64(tok);
    }

    public override string GetString(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      // Null, missing, undefined, empty-string and empty-array tokens all become null, the same
      // set that IsDBNull treats as null. Objects and non-empty arrays come back as compact JSON
      // text.
      if (tok == null || tok.Type == JTokenType.Null || tok.Type == JTokenType.None || tok.Type == JTokenType.Undefined 
        || (tok.Type == JTokenType.String && String.IsNullOrEmpty((string)tok))
        || (tok.Type == JTokenType.Array && ((JArray)tok).Count == 0))
      {
        return null;
      }
      else if (tok.Type == JTokenType.Object || tok.Type == JTokenType.Array)
      {
        return tok.ToString(Formatting.None);
      }

      return Convert.ToString(tok);
    }

    /// <summary>
    /// Picks the getter from the column's DbType, so Date, Time and DateTime all return a UTC
    /// DateTime. Binary returns the raw JValue payload, or null for an object or array. Unlisted
    /// types unwrap the JValue, which throws InvalidCastException for an object or array.
    /// </summary>
    public override object GetValue(int i)
    {
      FieldDefinition fl = GetFields()[i];
      switch (fl.DbType)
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

        case DbType.DateTime:
        case DbType.Date:
        case DbType.Time:
          return GetDateTime(i);

        case DbType.Binary:
          JsonValue tok = GetValueFromCache(i);
          if (tok is JValue)
            return ((JValue)tok).Value;
          else
            return null;

        default:
          return ((JValue)GetValueFromCache(i)).Value;
      }
    }

    public override bool IsDBNull(int i)
    {
      JsonValue tok = GetValueFromCache(i);
      // Counts an empty string or empty array as a database null as well as a JSON null, so
      // GetValues stores DBNull.Value for them.
      if(tok == null || tok.Type == JTokenType.Null || tok.Type == JTokenType.None || tok.Type == JTokenType.Undefined ||
        (tok.Type == JTokenType.String && String.IsNullOrEmpty((string)tok)) ||
        (tok.Type == JTokenType.Array && ((JArray)tok).Count == 0))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// For Float tokens, converts whatever CLR value Json.NET stored. Strings with an e are parsed
    /// as exponent notation in the invariant culture, so "1.5e3" gives 1500. Strings with a comma
    /// use the current culture, so "1,5" gives 1.5 where the comma is the decimal mark but 15 where
    /// it groups thousands.
    /// </summary>
    private decimal ToDecimal(JsonValue tok)
    {
      if(tok.Type == JTokenType.Float)
      {
        object val = ((JValue)tok).Value;
        if (val is float)
          return Convert.ToDecimal((float)val);
        else if (val is double)
          return Convert.ToDecimal((double)val);
        else if (val is decimal)
          return (decimal)val;
        else
          return Convert.ToDecimal(val);
      }
      else if(tok.Type == JTokenType.String)
      {
        string value = (string)((JValue)tok).Value;
        if(value.IndexOf("e", StringComparison.InvariantCultureIgnoreCase) != -1)
          return decimal.Parse((string)((JValue)tok).Value, NumberStyles.Any, CultureInfo.InvariantCulture);
        else if(value.IndexOf(",", StringComparison.InvariantCultureIgnoreCase) != -1)
          return decimal.Parse((string)((JValue)tok).Value, NumberStyles.Any, CultureInfo.CurrentCulture);
        else
          return Convert.ToDecimal(tok);
      }
      return Convert.ToDecimal(tok);
    }
  }
} 
