/*
 * Holds per-parameter settings (nullability, size, format, precision, default value, output flag)
 * on top of ApiRequest, and changes how values are formatted. Decimal values are written in
 * invariant culture. Other values fall back to the base formatting. A dash-separated string can be
 * split into two parts, either at once through SetSplitValue or later when a registered
 * SplitValueHandler renders a row. Both paths store the second part in DefaultValue, set IsEmpty
 * when either part is missing, and emit the first part unless submitOnly is set.
 */
using System;
using System.Data;
using System.Globalization;

using Devart.Data;

namespace Devart.Data.Bigcommerce
{
  internal class FieldParameter : ApiRequest
  {
    public bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public long Size
    {
      get { return size; }
      set { size = value; }
    }

    public string Format
    {
      get { return format; }
      set { format = value; }
    }

    public int Precision
    {
      get { return precision; }
      set { precision = value; }
    }

    public object DefaultValue
    {
      get { return defaultValue; }
      set { defaultValue = value; }
    }

    public bool IsOutput
    {
      get { return isOutput; }
      set { isOutput = value; }
    }

    /// <summary>
    /// Read-only from outside; it is set only by SetSplitValue or by the split handler's callback.
    /// </summary>
    public bool IsEmpty
    {
      get { return isEmpty; }
    }

    #region Constructors

    public FieldParameter()
    {
      Format = "yyyy-MM-ddTHH:mm:ssZ";
      Precision = -1;
    }

    #endregion

    #region  Overriden methods

    protected override string FormatValue(object objectValue, DbType dbType, ColumnMetadata fieldInfo)
    {
      if (objectValue != null && !(objectValue is DBNull))
      {
        // When the metadata's IncludeDeleted is set and its StoreHash equals Format, the value is
        // also stored in Size; Convert.ToInt64 throws if the value cannot be converted to a long.
        if (fieldInfo != null && (fieldInfo as BigcommerceRequestOptions).IncludeDeleted && (fieldInfo as BigcommerceRequestOptions).StoreHash == Format)
          Size = Convert.ToInt64(objectValue);
        if (dbType == DbType.Decimal)
        {
          decimal value = Convert.ToDecimal(objectValue, CultureInfo.InvariantCulture);
          // g29 drops trailing zeros, so 2.50m gives "2.5", and 5m gives "5", which the next step
          // turns into "5.0".
          string res = value.ToString("g29", CultureInfo.InvariantCulture.NumberFormat);
          if (res.IndexOf('.') == -1)
            res += ".0";
          return res;
        }
      }      

      return base.FormatValue(objectValue, dbType, fieldInfo);
    }

    public void AddSplitHandler(int index, bool submitOnly)
    {
      // The handler keeps a reference to this instance's SetSplitResult, so each row it renders
      // overwrites IsEmpty and DefaultValue here.
      SplitValueHandler vc = new SplitValueHandler(index, new SplitValueCallback(SetSplitResult), submitOnly);
      ((ParameterCollection2)this).Register(vc);
    }

    public void SetSplitValue(object var, bool submitOnly)
    {
      string url, eventStatus;
      SplitOnDash(var, out url, out eventStatus);
      // An input such as "abc" or "a-b-c" does not split into exactly two parts, so both parts are
      // empty and IsEmpty becomes true.
      isEmpty = (url == "" || eventStatus == "");
      DefaultValue = eventStatus;
      if (!submitOnly)
        AppendValue(url, DbType.String, null);
    }
    #endregion

    /// <summary>
    /// Callback used when rendering a row: it splits the value at the handler's position and
    /// reports the result back through the delegate.
    /// </summary>
    internal class SplitValueHandler : ParameterBase.ParameterCallbackBase
    {
      public SplitValueHandler(int index, SplitValueCallback callback, bool submitOnly)
          : base(index)
      {
        this.callback = callback;
        this.submitOnly = submitOnly;
      }

      public override string Render(IParameterCollection row)
      {
        string url, eventStatus;
        FieldParameter.SplitOnDash(row[GetPosition()].Value, out url, out eventStatus);
        // The first argument is true when either part is empty, matching what SetSplitValue stores
        // in isEmpty.
        callback(url == "" || eventStatus == "", eventStatus);
        if (!submitOnly)
          return url;
        // When submitOnly is set, the split still updates the owner through the callback, but
        // nothing is emitted.
        return "";
      }

      private bool submitOnly;
      private SplitValueCallback callback;
    }

    private void SetSplitResult(bool flag, object objectValue)
    {
      isEmpty = flag;
      DefaultValue = objectValue;
    }

    internal delegate void SplitValueCallback(bool hasId, object url);

    #region Variables

    protected bool isEmpty;
    private bool isNullable;
    private long size;
    private string format;
    private int precision;
    private object defaultValue;
    private bool isOutput;

    #endregion

    #region Static members

    /// <summary>
    /// Both outputs start as empty strings and stay empty unless the input is a string that splits
    /// into exactly two non-empty pieces. For example, "abc-123" gives url "abc" and eventStatus
    /// "123", and "a--b" gives "a" and "b" because empty entries are removed.
    /// </summary>
    public static void SplitOnDash(object var, out string url, out string eventStatus)
    {
      string text = (var as string);
      url = eventStatus = "";
      if (text != null)
      {
        string[] commonArrs = text.Split(new char[] { '-' },StringSplitOptions.RemoveEmptyEntries);
        if (commonArrs.Length == 2)
        {
          url = commonArrs[0];
          eventStatus = commonArrs[1];
        }
      }
    }
    #endregion
  }
}
