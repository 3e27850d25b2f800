/*
 * Collects command text and value placeholders, then renders them into one string with each
 * parameter value formatted as a literal. Text is appended to sqlText, and each placeholder is
 * stored under the current length of that text, marking the offset where its value belongs. Render
 * walks these offsets, copying the plain text between them and formatting each placeholder through
 * RenderPlaceholder and FormatValue. The output of FormatValue depends on the configurable literal
 * and format properties. A placeholder therefore has to be added at the moment the text reaches
 * its position.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;

namespace Devart.Data
{
  /// <summary>
  /// Builds command text with value placeholders and renders it with formatted parameter values.
  /// </summary>
  internal abstract class SqlFormatter : SqlCommandBase, IQueryFormatter
  {
    /// <summary>
    /// The key is the length of sqlText when the placeholder was registered; the list keeps every
    /// placeholder added at that offset, in the order they were added.
    /// </summary>
    protected Dictionary<int, List<FormatPlaceholder>> placeholdersByPosition;
    private string _outNumberFormat;
    private string _nullStr;
    private string _trueStr;
    private string _falseStr;
    private string _dateFormat;
    private string _timeFormat;
    private string _dateTimeFormat;

    /// <summary>
    /// Defaults write values as they are, use lowercase null, true and false, and use ISO-style
    /// date, time and date-time patterns; subclasses can override the virtual properties.
    /// </summary>
    public SqlFormatter()
    {
      placeholdersByPosition = new Dictionary<int, List<FormatPlaceholder>>();

      this.ValueFormat = "{0}";
      this.NullLiteral = "null";
      this.TrueLiteral = "true";
      this.FalseLiteral = "false";
      this.DateFormat = "yyyy-MM-dd";
      this.TimeFormat = "HH:mm:ss";
      this.DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
    }

    /// <summary>
    /// A composite format that FormatValue applies only to string-typed values, with the value as
    /// argument {0}.
    /// </summary>
    public virtual string ValueFormat { get { return _outNumberFormat; } set { _outNumberFormat = value; } }

    public virtual string NullLiteral { get { return _nullStr; } set { _nullStr = value; } }

    public virtual string TrueLiteral { get { return _trueStr; } set { _trueStr = value; } }

    public virtual string FalseLiteral { get { return _falseStr; } set { _falseStr = value; } }

    public virtual string DateFormat { get { return _dateFormat; } set { _dateFormat = value; } }

    public virtual string TimeFormat { get { return _timeFormat; } set { _timeFormat = value; } }

    public virtual string DateTimeFormat { get { return _dateTimeFormat; } set { _dateTimeFormat = value; } }

    protected string sqlText = "";

    public void AppendText(string cmdPart)
    {
      // Text only grows, so offsets recorded earlier stay valid because nothing is inserted or
      // removed.
      sqlText += cmdPart;
    }

    public virtual FormatPlaceholder AddPlaceholder(int parameterIndex, ColumnMetadata mdField = null, object value = null)
    {
      FormatPlaceholder placeholder = new FormatPlaceholder(parameterIndex, mdField, value);

      this.RegisterPlaceholder(placeholder);
      return placeholder;
    }

    public virtual FormatPlaceholder AddArrayPlaceholder(int parameterIndex, ColumnMetadata mdField, string table)
    {
      ArrayPlaceholder placeholder = new ArrayPlaceholder(parameterIndex, mdField, table);

      this.RegisterPlaceholder(placeholder);
      return placeholder;
    }

    /// <summary>
    /// Example: after AppendText("Id = ") the length is 5, so the placeholder is filed under 5. Two
    /// placeholders added before more text both go into the list at 5 and render back to back.
    /// </summary>
    public void RegisterPlaceholder(FormatPlaceholder placeholder)
    {
      if (!this.placeholdersByPosition.ContainsKey(sqlText.Length))
        this.placeholdersByPosition.Add(sqlText.Length, new List<FormatPlaceholder>());

      this.placeholdersByPosition[sqlText.Length].Add(placeholder);
    }

    /// <summary>
    /// Example: text "A =  OR B" with a placeholder at 4 renders "A = ", then the formatted value,
    /// then " OR B". Offsets must come in ascending order for the Substring lengths to stay
    /// non-negative.
    /// </summary>
    public virtual object Render(IParameterCollection parameters)
    {
      var cmd = new StringBuilder();

      int plainBegin = 0;

      foreach (var items in this.placeholdersByPosition)
      {
        cmd.Append(sqlText.Substring(plainBegin, items.Key - plainBegin));

        foreach (var item in items.Value)
          cmd.Append(RenderPlaceholder(item, parameters));

        plainBegin = items.Key;
      }

      // Text after the last placeholder, or all the text when there are no placeholders, is copied
      // at the end.
      if (plainBegin < sqlText.Length)
        cmd.Append(sqlText.Substring(plainBegin, sqlText.Length - plainBegin));

      return cmd.ToString();
    }

    protected virtual string RenderPlaceholder(FormatPlaceholder item, IParameterCollection parameters)
    {
      // The parameter's GlobalValue takes precedence, and the placeholder's own Value is used only
      // when that is null. The DbType always comes from the parameter.
      object val = parameters.GetParameter(item.Index).GlobalValue;
      if (val == null )
        val = item.Value;

      if (item is ArrayPlaceholder)
        return RenderArrayPlaceholder((ArrayPlaceholder)item, val);
      else
        return FormatValue(val, parameters.GetParameter(item.Index).DbType, item.Field);
    }

    /// <summary>
    /// The base formatter rejects array placeholders; a subclass must override this method to
    /// render them.
    /// </summary>
    protected virtual string RenderArrayPlaceholder(ArrayPlaceholder item, object val)
    {
      throw new NotSupportedException("Array placeholder is not supported.");
    }

    protected virtual string FormatValue(object value, DbType valueType, ColumnMetadata metaField)
    {
      object val = value;

      // Null and DBNull become NullLiteral before any type conversion.
      if (val == null || (val is DBNull))
        return this.NullLiteral;

      // With enum metadata, the value's text is matched case-insensitively, first against entry
      // names and then against entry values, and is replaced by the entry's Value. Unmatched
      // values pass through. Example: with an entry Name High and Value 3, "high" becomes "3".
      if ((metaField != null) && (val != null) && !(val is DBNull) && (metaField.EnumValues!=null && metaField.EnumValues.Length >0))
      {
        EnumValueInfo ev = metaField.EnumValues.FirstOrDefault(i => string.Equals(i.Name, val.ToString(), StringComparison.InvariantCultureIgnoreCase));
        if (ev== null)
          ev = metaField.EnumValues.FirstOrDefault(i => string.Equals(i.Value, val.ToString(), StringComparison.InvariantCultureIgnoreCase));

        val = ev != null ? ev.Value : val;
      }

      switch (valueType)
      {
        case DbType.AnsiString:
        case DbType.String:
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          {
            // In string columns, a DateTime whose time of day is exactly zero ticks renders
            // date-only, and any other uses DateTimeFormat. Either way the result is wrapped by
            // ValueFormat.
            if (val is DateTime)
            {
              DateTime dtv = (DateTime)val;
              if (dtv.TimeOfDay.Ticks == 0)
                return string.Format(this.ValueFormat, dtv.ToString(this.DateFormat, CultureInfo.InvariantCulture));
              return string.Format(this.ValueFormat, dtv.ToString(this.DateTimeFormat, CultureInfo.InvariantCulture));
            }
            return string.Format(this.ValueFormat, val);
          }
        case DbType.Date:
          // Strings are parsed with DateTime.Parse under the current culture; any other value must
          // be a DateTime, or the cast throws.
          return (val is string ? DateTime.Parse((string)val) : ((DateTime)val)).ToString(this.DateFormat, CultureInfo.InvariantCulture);
        case DbType.DateTime:
        case DbType.DateTime2:
          return (val is string ? DateTime.Parse((string)val) : ((DateTime)val)).ToString(this.DateTimeFormat, CultureInfo.InvariantCulture);
        case DbType.Time:
          // A TimeSpan is added to DateTime.MinValue so it can be formatted; for example, 90
          // minutes renders as 01:30:00 with the default TimeFormat.
          return (val is string ? DateTime.Parse((string)val) : val is TimeSpan ? DateTime.MinValue.Add((TimeSpan)val) : ((DateTime)val)).ToString(this.TimeFormat, CultureInfo.InvariantCulture);
        case DbType.Binary:
          {
            var vb = val as byte[];
            // Empty arrays and values that are not byte arrays render as an empty string rather
            // than as NullLiteral.
            if (vb != null && vb.Length > 0)
              return Convert.ToBase64String(vb);
            return string.Empty;
          }
        case DbType.Guid:
          {
            Guid vg;
            if (val is string)
              vg = new Guid((string)val);
            else if (val is byte[])
              vg = new Guid((byte[])val);
            else
              vg = (Guid)val;
            return vg.ToString();
          }
        case DbType.Boolean:
          {
            // The string flags "0" and "1" are mapped first because Convert.ToBoolean accepts only
            // the text True or False.
            if (val is string && ((string)val) == "0")
              val = false;
            else if (val is string && ((string)val) == "1")
              val = true;

            if (Convert.ToBoolean(val))
              return this.TrueLiteral;
            else
              return this.FalseLiteral;
          }
        case DbType.Double:
          // Uses g15 for double, g29 for decimal and R for single, all with the invariant culture,
          // so the decimal separator is always a dot.
          return Convert.ToDouble(val, CultureInfo.InvariantCulture).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return Convert.ToDecimal(val, CultureInfo.InvariantCulture).ToString("g29", CultureInfo.InvariantCulture.NumberFormat);
        case DbType.Single:
          return Convert.ToSingle(val, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture.NumberFormat);
        case DbType.SByte:
          return Convert.ToSByte(val).ToString(CultureInfo.InvariantCulture);
        case DbType.Int16:
          return Convert.ToInt16(val).ToString(CultureInfo.InvariantCulture);
        case DbType.Int32:
          return Convert.ToInt32(val).ToString(CultureInfo.InvariantCulture);
        case DbType.Int64:
          return Convert.ToInt64(val).ToString(CultureInfo.InvariantCulture);
        case DbType.Byte:
          return Convert.ToByte(val).ToString(CultureInfo.InvariantCulture);
        case DbType.UInt16:
          return Convert.ToUInt16(val).ToString(CultureInfo.InvariantCulture);
        case DbType.UInt32:
          return Convert.ToUInt32(val).ToString(CultureInfo.InvariantCulture);
        case DbType.UInt64:
          return Convert.ToUInt64(val).ToString(CultureInfo.InvariantCulture);
        default:
          return Convert.ToString(val, CultureInfo.InvariantCulture);
      }
    }

    /// <summary>
    /// Records which parameter supplies the value, optional column metadata used for enum mapping,
    /// and a fallback value used when the parameter's GlobalValue is null.
    /// </summary>
    public class FormatPlaceholder
    {
      private int _parameterIndex;
      ColumnMetadata _mdField;
      object _value;

      public FormatPlaceholder(int parameterIndex)
      {
        this.Index = parameterIndex;
      }

      public FormatPlaceholder(int parameterIndex, ColumnMetadata mdField, object value = null)  :this(parameterIndex)
      {
        this.Field = mdField;
        this.Value = value;
      }

      public int Index { get { return _parameterIndex; } private set { _parameterIndex = value; } }

      public ColumnMetadata Field { get { return _mdField; } private set { _mdField = value; } }

      public object Value { get { return _value; } private set { _value = value; } }
    }

    public class ArrayPlaceholder : FormatPlaceholder
    {
      private string _table;

      /// <summary>
      /// Array placeholders require column metadata, so a null field throws ArgumentNullException;
      /// the table name is kept as ArrayName.
      /// </summary>
      public ArrayPlaceholder(int parameterIndex, ColumnMetadata mdField, string table) : base(parameterIndex, mdField, null)
      {
        if (mdField == null)
          throw new ArgumentNullException("mdField");

        this.ArrayName = table;
      }

      public string ArrayName { get { return _table; } private set { _table = value; } }
    }
  }
}
