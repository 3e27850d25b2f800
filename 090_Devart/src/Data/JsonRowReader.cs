/*
 * Base for readers that serve rows from a JSON array, fetching further pages through the abstract
 * FetchNextPage when the current one is used up. IsEditable advances rowIndex, pulls a page when
 * needed, and makes the row produced by CurrentRow and TransformRow the current row. Column
 * getters then read tokens through GetToken and convert them leniently to the requested CLR type.
 * GetString and IsDBNull share one rule for null: a missing, null, none or undefined token, an
 * empty string, or an empty array.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.Linq;
using System.Globalization;

namespace Devart.Data
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  internal abstract partial class JsonRowReader : DataRecord
  {
    protected int totalRows;
    /// <summary>
    /// Position in the current rows array, checked against totalRows before any row is read.
    /// </summary>
    protected int rowIndex;
    protected bool hasMorePages;
    protected abstract bool FetchNextPage();
  
    public JsonRowReader(ColumnList fields, int recordCount)
      : base(fields, recordCount)
    {
    }

    /// <summary>
    /// Drops the references to the current row and the page array before the base releases its own
    /// state.
    /// </summary>
    protected override void Release(bool disposing)
    {
      this.currentRow = (JObject) null;
      this.rows = (JArray) null;
      base.Release(disposing);
    }

    /// <summary>
    /// True only once the current page is exhausted and no further page is expected, for example
    /// rowIndex 10 with totalRows 10 and hasMorePages false.
    /// </summary>
    public override bool IsReadable()
    {
      if (this.rowIndex >= this.totalRows)
        return !this.hasMorePages;
      return false;
    }

    /// <summary>
    /// True when a page array is loaded and holds at least one row.
    /// </summary>
    public override bool IsUpdatable()
    {
      if (this.rows != null)
        return this.rows.Count > 0;
      return false;
    }

    /// <summary>
    /// Advances to the next row and fetches a new page when the current one is exhausted and more
    /// pages exist. The second increment moves on from the position FetchNextPage leaves, so a
    /// FetchNextPage that resets rowIndex to -1 lands on 0.
    /// </summary>
    public override bool IsEditable()
    {
      ++this.rowIndex;
      if (this.rowIndex >= this.totalRows && this.hasMorePages)
      {
        if (!this.FetchNextPage())
        {
          this.currentRow = (JObject) null;
          return false;
        }
        ++this.rowIndex;
      }
      // If the index is still out of range, even after a successful fetch, the current row is
      // cleared and false is returned.
      if (this.rowIndex < this.totalRows)
      {
        this.currentRow = this.TransformRow(this.CurrentRow());
        return true;
      }
      this.currentRow = (JObject) null;
      return false;
    }

    /// <summary>
    /// An empty JSON array in a row slot is read as an empty object; any other non-object token
    /// makes the cast throw InvalidCastException.
    /// </summary>
    protected virtual JObject CurrentRow()
    {
      if (this.rows[this.rowIndex] is JArray array && array.Count == 0)
        return new JObject();
      return (JObject) this.rows[this.rowIndex];
    }
    
    /// <summary>
    /// Hook for subclasses to rewrite each row before it becomes current; the base returns the row
    /// unchanged.
    /// </summary>
    protected virtual JObject TransformRow(JObject row)
    {
      return row;
    }

    public override bool GetBoolean(int i)
    {
      JToken token = this.GetToken(i);
      if (token.Type == JTokenType.Boolean)
        return (bool) token;

      bool result;
      // Non-boolean tokens go through their text: 'true' or 'false' in any case parse directly,
      // and integer text maps to true when above zero, e.g. '2' is true while '0' and '-1' are
      // false. Anything else falls to Json.NET's explicit bool conversion.
      if (!Boolean.TryParse(token.ToString(), out result))
      {
        int num;
        if (!Int32.TryParse(token.ToString(), out num))
          return (bool) token;
        if (num <= 0)
          return false;
        return true;
      }
      return result;
    }

    public override DateTime GetDateTime(int i)
    {
      var token = this.GetToken(i);
      if (token.Type == JTokenType.Date)
      {
        // A date token holding a DateTimeOffset is converted to UTC; a DateTime keeps its ticks
        // and is only relabelled as UTC, with no offset applied.
        if (((JValue) token).Value is DateTimeOffset)
          return ((DateTimeOffset) token).UtcDateTime;
        return new DateTime(((DateTime) token).Ticks, DateTimeKind.Utc);
      }
      DateTime result;
    
      // Text is parsed with the invariant culture; it is read as UTC when it has no offset and
      // converted to UTC when it has one. Unparseable text yields DateTime.MinValue because the
      // TryParse result is ignored.
      DateTime.TryParse(token.ToString(), (IFormatProvider)CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result);
      return result;
    }

    public override byte GetByte(int i)
    {
      return Convert.ToByte(this.GetToken(i));
    }

    public override decimal GetDecimal(int i)
    {
      return this.ToDecimal(this.GetToken(i));
    }

    public override double GetDouble(int i)
    {
      return Convert.ToDouble(this.GetToken(i));
    }

    public override float GetFloat(int i)
    {
      return Convert.ToSingle(this.GetToken(i));
    }

    public override Guid GetGuid(int i)
    {
      // The token must be a string in a format the Guid constructor accepts, otherwise the
      // constructor throws.
      return new Guid((string) this.GetToken(i));
    }

    public override short GetInt16(int i)
    {
      return Convert.ToInt16(this.GetToken(i));
    }

    public override int GetInt32(int i)
    {
      return Convert.ToInt32(this.GetToken(i));
    }

    public override long GetInt64(int i)
    {
      return Convert.ToInt64(this.GetToken(i));
    }

    public override string GetString(int i)
    {
      JToken jtoken = this.GetToken(i);
      // Null-like tokens return null, matching the rule IsDBNull applies.
      if (jtoken == null || jtoken.Type == JTokenType.Null || (jtoken.Type == JTokenType.None || jtoken.Type == JTokenType.Undefined) || (jtoken.Type == JTokenType.String && string.IsNullOrEmpty((string) jtoken)) || jtoken.Type == JTokenType.Array && ((JArray) jtoken).Count == 0)
        return (string) null;
      // Objects and non-empty arrays are returned as compact JSON text.
      if (jtoken.Type == JTokenType.Object || jtoken.Type == JTokenType.Array)
        return jtoken.ToString(Formatting.None);
      return System.Convert.ToString(jtoken);
    }

    public override object GetValue(int i)
    {
      ColumnDescriptor col = this.GetFields()[i];
      
      // Dispatch follows the column's declared DbType, not the token's JSON type, so a token of
      // another JSON type is converted rather than returned as is.
      switch (col.DbType)
      {
        case DbType.String:
          return (object) this.GetString(i);
        case DbType.Guid:
          return (object) this.GetGuid(i);
        case DbType.Boolean:
          return (object) this.GetBoolean(i);
        case DbType.Int16:
          return (object) this.GetInt16(i);
        case DbType.Int32:
          return (object) this.GetInt32(i);
        case DbType.Int64:
          return (object) this.GetInt64(i);
        case DbType.Double:
          return (object) this.GetDouble(i);
        case DbType.Decimal:
          return (object) this.GetDecimal(i);
        case DbType.Single:
          return (object) this.GetFloat(i);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.Time:
          return (object) this.GetDateTime(i);
        // Binary columns return the raw value of a scalar token and null for objects or arrays,
        // where the default branch would fail its JValue cast.
        case DbType.Binary:
          JToken jtoken = this.GetToken(i);
          if (jtoken is JValue)
            return ((JValue) jtoken).Value;
          return null;
        default:
          return ((JValue)this.GetToken(i)).Value;
      }
    }

    public override bool IsDBNull(int i)
    {
      JToken jtoken = this.GetToken(i);
      if (jtoken != null && jtoken.Type != JTokenType.Null && (jtoken.Type != JTokenType.None && jtoken.Type != JTokenType.Undefined) && (jtoken.Type != JTokenType.String || !string.IsNullOrEmpty((string) jtoken)))
      {
        if (jtoken.Type == JTokenType.Array)
          return ((JArray) jtoken).Count == 0;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Float tokens are unwrapped to their stored float, double or decimal. String tokens
    /// containing 'e' are parsed in exponent form with the invariant culture, e.g. '1.5E3' gives
    /// 1500. Strings containing a comma are parsed with the current culture, so '1,5' is 1.5 where
    /// the comma is the decimal separator.
    /// </summary>
    private decimal ToDecimal(JToken token)
    {
      if (token.Type == JTokenType.Float)
      {
        object obj = ((JValue) token).Value;
        if (obj is float)
          return Convert.ToDecimal((float) obj);
        if (obj is double)
          return Convert.ToDecimal((double) obj);
        if (obj is Decimal)
          return (decimal) obj;
        return Convert.ToDecimal(obj);
      }
      if (token.Type == JTokenType.String)
      {
        string str = (string) ((JValue) token).Value;
        if (str.IndexOf(@"e", StringComparison.InvariantCultureIgnoreCase) != -1)
          return Decimal.Parse((string) ((JValue) token).Value, NumberStyles.Any, (IFormatProvider)CultureInfo.InvariantCulture);
        if (str.IndexOf(@",", StringComparison.InvariantCultureIgnoreCase) != -1)
          return Decimal.Parse((string) ((JValue) token).Value, NumberStyles.Any, (IFormatProvider)CultureInfo.CurrentCulture);
        return Convert.ToDecimal(token);
      }
      return Convert.ToDecimal(token);
    }
  }
}
