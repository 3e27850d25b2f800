/*
 * Builds a SQL text by appending literal fragments and recording parameter placeholders at the
 * text offset where each was registered. GetValue then produces the final string by splicing each
 * placeholder's rendering back in at its offset. A placeholder's value comes from the parameter
 * collection by position, or from the placeholder itself when that is null. FormatValue turns the
 * value into text using the parameter's DbType and the settable null, boolean and date/time
 * formats. ParameterBase escapes every formatted value and lets callback placeholders render
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
  internal class ParameterBase : ParameterCollection2
  {
    /// <summary>
    /// Formats the value at once and appends it as literal text, so it is fixed at append time and
    /// never read from a parameter collection; the virtual call lands on the escaping override
    /// below.
    /// </summary>
    public void AppendValue(object value, DbType dataType = DbType.String, ColumnMetadata meta = null) => AppendText(FormatValue(value, dataType, meta));
    /// <summary>
    /// Literal values and rendered placeholders both pass through here, so every base result,
    /// including the null text, is escaped before it joins the SQL text.
    /// </summary>
    protected override string FormatValue(object value, DbType dataType, ColumnMetadata meta) => DataUtilities.EscapeDataStringChunked(base.FormatValue(value, dataType, meta));

    protected override string RenderPlaceholder(ParameterPlaceholder placeholder, IParameterCollection parameters)
    {
      // Callbacks skip the parameter lookup and FormatValue; whatever Render returns is inserted
      // without escaping here.
      if (placeholder is ParameterCallbackBase callback)
        return callback.Render(parameters);

      return base.RenderPlaceholder(placeholder, parameters);
    }

    internal abstract class ParameterCallbackBase : ParameterPlaceholder
    {
      public abstract string Render(IParameterCollection parameters);

      /// <summary>
      /// A position of -1 is never used as an index, because RenderPlaceholder sends callbacks
      /// straight to Render.
      /// </summary>
      public ParameterCallbackBase() : this(-1) { }
      public ParameterCallbackBase(int position) : this(position, null, null) { }
      public ParameterCallbackBase(int position, ColumnMetadata meta, object value = null) : base(position, meta, value) { }
    }
  }

  internal abstract class ParameterCollection2 : ExpressionBase, IValueProvider
  {
    /// <summary>
    /// Keyed by the length of sqlText at registration; placeholders registered at the same offset
    /// share one list and render in the order they were added.
    /// </summary>
    protected Dictionary<int, List<ParameterPlaceholder>> placeholdersByOffset;
    private string stringFormat;
    private string nullText;
    private string trueText;
    private string falseText;
    private string dateFormat;
    private string timeFormat;
    private string dateTimeFormat;
    protected string sqlText = "";

    public ParameterCollection2()
    {
      placeholdersByOffset = new Dictionary<int, List<ParameterPlaceholder>>();
      SetStringFormat("{0}");
      SetNullText("null");
      SetTrueText("true");
      SetFalseText("false");
      SetDateFormat("yyyy-MM-dd");
      SetTimeFormat("HH:mm:ss");
      SetDateTimeFormat("yyyy-MM-ddTHH:mm:ssZ");
    }

    public virtual string GetStringFormat() => stringFormat;
    public virtual void SetStringFormat(string value) => stringFormat = value;
    public virtual string GetNullText() => nullText;
    public virtual void SetNullText(string value) => nullText = value;
    public virtual string GetTrueText() => trueText;
    public virtual void SetTrueText(string value) => trueText = value;
    public virtual string GetFalseText() => falseText;
    public virtual void SetFalseText(string value) => falseText = value;
    public virtual string GetDateFormat() => dateFormat;
    public virtual void SetDateFormat(string value) => dateFormat = value;
    public virtual string GetTimeFormat() => timeFormat;
    public virtual void SetTimeFormat(string value) => timeFormat = value;
    public virtual string GetDateTimeFormat() => dateTimeFormat;
    public virtual void SetDateTimeFormat(string value) => dateTimeFormat = value;

    public void AppendText(string value) => sqlText += value;

    public virtual ParameterPlaceholder AddPlaceholder(int position, ColumnMetadata meta = null, object value = null)
    {
      ParameterPlaceholder qp = new ParameterPlaceholder(position, meta, value);
      Register(qp);

      return qp;
    }

    public virtual ParameterPlaceholder AddArrayPlaceholder(int position, ColumnMetadata meta, string paramName)
    {
      FieldReference qp = new FieldReference(position, meta, paramName);
      Register(qp);

      return qp;
    }

    /// <summary>
    /// AppendText only appends, so offsets are recorded in ascending order. Example: after
    /// AppendText("a=") a placeholder is keyed at 2; after AppendText(" and b=") the next is keyed
    /// at 9.
    /// </summary>
    public void Register(ParameterPlaceholder queryPart)
    {
      if (!placeholdersByOffset.ContainsKey(sqlText.Length))
        placeholdersByOffset.Add(sqlText.Length, new List<ParameterPlaceholder>());

      placeholdersByOffset[sqlText.Length].Add(queryPart);
    }

    /// <summary>
    /// Copies the text between the previous offset and each key, then that key's renderings. For
    /// the example above: "a=", value 0, " and b=", value 1; endpos ends at 9, equal to the length,
    /// so no tail is copied. With no placeholders the tail step copies the whole text.
    /// </summary>
    public virtual object GetValue(IParameterCollection parameters)
    {
      var querySb = new System.Text.StringBuilder();
      int endpos = 0;

      foreach (KeyValuePair<int, List<ParameterPlaceholder>> kvp in placeholdersByOffset)
      {
        querySb.Append(sqlText.Substring(endpos, kvp.Key - endpos));
        foreach (ParameterPlaceholder qp in kvp.Value)
          querySb.Append(RenderPlaceholder(qp, parameters));

        endpos = kvp.Key;
      }

      if (endpos < sqlText.Length)
        querySb.Append(sqlText.Substring(endpos, sqlText.Length - endpos));

      return querySb.ToString();
    }

    protected virtual string RenderPlaceholder(ParameterPlaceholder queryPart, IParameterCollection parameters)
    {
      // DBNull is not null, so it does not fall back to the stored value and later renders as the
      // null text; the parameter's DbType, not the placeholder, picks the format.
      object paramValue = parameters[queryPart.GetPosition()].Value;
      if (paramValue == null)
        paramValue = queryPart.GetValue();

      // The base RenderArray throws NotSupportedException, so registering array placeholders needs
      // an override.
      if (queryPart is FieldReference ph)
        return RenderArray(ph, paramValue);

      return FormatValue(paramValue, parameters[queryPart.GetPosition()].DbType, queryPart.GetMetadata());
    }

    protected virtual string RenderArray(FieldReference placeholder, object value) => throw new NotSupportedException("Array placeholder is not supported.");

    protected virtual string FormatValue(object value, DbType dataType, ColumnMetadata meta)
    {
      if (value == null || value is DBNull)
        return GetNullText();

      // Enum columns map the value to the member's stored Value, matching first by name, then by
      // value, both ignoring case: for {Name "Active", Value "A"}, "active" and "a" both become
      // "A"; unmatched values pass through.
      if (meta != null &&
        value != null &&
        !(value is DBNull) &&
        meta.EnumValues != null &&
        meta.EnumValues.Length > 0)
      {
        EnumValueInfo enumValue = Array.Find(meta.EnumValues, melt => string.Equals(melt.Name, value.ToString(), StringComparison.InvariantCultureIgnoreCase));
        if (enumValue == null)
          enumValue = Array.Find(meta.EnumValues, melt => string.Equals(melt.Value, value.ToString(), StringComparison.InvariantCultureIgnoreCase));

        value = enumValue == null ? value : enumValue.Value;
      }

      switch (dataType)
      {
        case DbType.AnsiString:
        case DbType.String:
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          // Exactly midnight uses the date format, any other time the date-time format; every
          // result here is wrapped by the string format, "{0}" by default.
          if (value is DateTime)
          {
            var dt = (DateTime) value;
            if (dt.TimeOfDay.Ticks == 0)
              return string.Format(GetStringFormat(), dt.ToString(GetDateFormat(), CultureInfo.InvariantCulture));

            return string.Format(GetStringFormat(), dt.ToString(GetDateTimeFormat(), CultureInfo.InvariantCulture));
          }
          else
          {
            return string.Format(GetStringFormat(), value);
          }
        case DbType.Date:
          // Strings are parsed under the current culture; values that are neither string nor
          // DateTime fail the cast.
          object paramDateValue = (value is string ? DateTime.Parse((string)value) : (DateTime)value);
          return ((DateTime)paramDateValue).ToString(GetDateFormat(), CultureInfo.InvariantCulture);
        case DbType.DateTime:
        case DbType.DateTime2:
          object paramDateTimeValue = (value is string ? DateTime.Parse((string)value) : (DateTime)value);
          return ((DateTime)paramDateTimeValue).ToString(GetDateTimeFormat(), CultureInfo.InvariantCulture);
        case DbType.Time:
          // Adding a TimeSpan to DateTime.MinValue lets the time format print it: 1h30m gives
          // "01:30:00", and whole days are dropped.
          object paramTimeValue = (value is string ? DateTime.Parse((string)value) : value is TimeSpan ? DateTime.MinValue.Add((TimeSpan)value) : (DateTime)value);
          return ((DateTime)paramTimeValue).ToString(GetTimeFormat(), CultureInfo.InvariantCulture);
        case DbType.Binary:
          var paramByteValue = value as byte[];
          // Null, empty or non-byte-array values render as an empty string, not the null text.
          if (paramByteValue == null || paramByteValue.Length <= 0)
            return string.Empty;
          return Convert.ToBase64String(paramByteValue);
        case DbType.Guid:
          Guid guid;
          // A byte array must hold exactly 16 bytes or the Guid constructor throws.
          if (value is string)
            guid = new Guid(((string)value));
          else if (value is byte[])
            guid = new Guid(((byte[])value));
          else
            guid = (Guid)value;
          return guid.ToString();
        case DbType.Boolean:
          // "0" and "1" are mapped first because Convert.ToBoolean accepts only "True"/"False"
          // strings.
          if (value is string && (string)value == "0")
            value = false;
          else if (value is string && (string)value == "1")
            value = true;
          return Convert.ToBoolean(value) ? GetTrueText() : GetFalseText();
        case DbType.Double:
          // Invariant culture keeps the decimal separator a dot whatever the machine's culture.
          return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("g29", CultureInfo.InvariantCulture.NumberFormat);
        case DbType.Single:
          return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture.NumberFormat);
        case DbType.SByte:
          return Convert.ToSByte(value).ToString(CultureInfo.InvariantCulture);
        case DbType.Int16:
          return Convert.ToInt16(value).ToString(CultureInfo.InvariantCulture);
        case DbType.Int32:
          return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
        case DbType.Int64:
          return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
        // Out-of-range input such as 300 makes Convert.ToByte throw OverflowException; the other
        // integer cases behave alike for their ranges.
        case DbType.Byte:
          return Convert.ToByte(value).ToString(CultureInfo.InvariantCulture);
        case DbType.UInt16:
          return Convert.ToUInt16(value).ToString(CultureInfo.InvariantCulture);
        case DbType.UInt32:
          return Convert.ToUInt32(value).ToString(CultureInfo.InvariantCulture);
        case DbType.UInt64:
          return Convert.ToUInt64(value).ToString(CultureInfo.InvariantCulture);
        default:
          return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
      }

    /// <summary>
    /// RenderPlaceholder sends this to RenderArray instead of FormatValue; metadata is required.
    /// </summary>
    public class FieldReference : ParameterPlaceholder
    {
      private string parameterName;

      public FieldReference(int position, ColumnMetadata meta, string paramName) : base(position, meta, null)
      {
        if (meta == null)
          throw new ArgumentNullException("mdField");
        SetParameterName(paramName);
      }

      public string GetParameterName() => parameterName;
      private void SetParameterName(string value) => parameterName = value;
    }

    /// <summary>
    /// Position, metadata and fallback value are fixed at construction, since every setter is
    /// private.
    /// </summary>
    public class ParameterPlaceholder
    {
      private int position;
      private ColumnMetadata metadata;
      private object value;

      public ParameterPlaceholder(int position) => SetPosition(position);

      public ParameterPlaceholder(int position, ColumnMetadata meta, object value = null) : this(position)
      {
        SetMetadata(meta);
        SetValue(value);
      }

      public int GetPosition() => position;
      private void SetPosition(int value) => position = value;
      public ColumnMetadata GetMetadata() => metadata;
      private void SetMetadata(ColumnMetadata value) => metadata = value;
      public object GetValue() => value;
      private void SetValue(object value) => this.value = value;
    }
  }
}
