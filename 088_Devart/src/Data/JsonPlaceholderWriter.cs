/*
 * Builds a JSON command template for the base SQL generator and fills it per record. The
 * structural calls (StartObject, StartArray, WritePropertyName, WriteValue and the End methods)
 * append literal text. Meanwhile a state machine checks the order of calls, holding the current
 * scope in _ObjectStart and the enclosing scopes on _Stack. The placeholder methods register field
 * placeholders that RenderPlaceholder later fills from an IParameterCollection. A placeholder
 * whose value is null renders as nothing, and its comma is passed to neighbouring placeholders
 * through their Prefix, Suffix, Parent and Next links.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Devart.Data {
  /// <summary>
  /// For internal use only.
  /// </summary>
  internal class JsonPlaceholderWriter : BaseSqlGenerator {
    /// <summary>
    /// Separator for array items, for literal properties, and for the Prefix or Suffix of
    /// placeholders.
    /// </summary>
    private static string Coma = ",";

    /// <summary>
    /// Enclosing scopes: one is pushed when an object or array opens inside a property or an array,
    /// and popped when that value closes.
    /// </summary>
    private List<JsonScope> _Stack;
    /// <summary>
    /// The scope being written now; a top-level object or array reuses it instead of pushing a new
    /// one.
    /// </summary>
    private JsonScope _ObjectStart;

    /// <summary>
    /// For internal use only.
    /// </summary>
    private enum JsonWriterState {
      Start = 0,
      Object = 1,
      /// <summary>
      /// Object means an object has been opened; ObjectValue means a value or a placeholder has
      /// been written into it since the last property name.
      /// </summary>
      ObjectValue = 2,
      Array = 3,
      ArrayValue = 4,
      /// <summary>
      /// A property name and colon have been written, and the value is still due.
      /// </summary>
      PropertyName = 5
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    private class JsonScope {
      public JsonWriterState State;
      /// <summary>
      /// True when the latest item in this object was a literal property from WritePropertyName;
      /// AddFieldPlaceholder clears it again.
      /// </summary>
      public bool HasItems;
      /// <summary>
      /// Head of the chain of placeholders added since the last literal property, newest first,
      /// linked through Next.
      /// </summary>
      public FieldPlaceholder LastPlaceholder;

      public JsonScope(JsonWriterState InState, bool InHasItems = false, FieldPlaceholder InLastPlaceholder = null) {
        State = InState;
        HasItems = InHasItems;
        LastPlaceholder = InLastPlaceholder;
      }
    }

    public JsonPlaceholderWriter() {
      // The root scope starts in Start, where the only state-checked calls accepted are
      // StartObject and StartArray.
      _ObjectStart = new JsonScope(JsonWriterState.Start, false, null);
      _Stack = new List<JsonScope>();
    }

    /// <summary>
    /// For internal use only.
    /// Making full value Json string container Value param and in quotes if param Type is string.
    /// </summary>
    protected override string FormatValue(object Value, DbType Type, ColumnDefinition Enum) {
      // Example: an Int32 value "42" converts to 42 and is written as 42; a Boolean "1" becomes
      // true.
      Value = ConvertValue(Value, Type, Enum);

      // A null value falls back to GetDefaultValue, which by default is an empty string, so an
      // empty JSON string is written rather than null.
      if(Value == null || Value is DBNull)
        Value = GetDefaultValue(Enum);

      return JsonConvert.ToString(Value);
    }

    protected object ConvertValue(object Value, DbType Type, ColumnDefinition enumValue) {
      // Null and DBNull skip all conversion and come back as null.
      if (Value != null && !(Value is DBNull)) {
        // For enumerated columns, the input is matched case-insensitively first against each
        // entry's Name and then against its Value, and is replaced by that entry's Value. An input
        // that matches nothing is kept as it is.
        if (enumValue != null && enumValue.EnumValues != null && enumValue.EnumValues.Length > 0) {
          var value = enumValue.EnumValues.FirstOrDefault(y => string.Equals(y.Name, Value.ToString(), StringComparison.InvariantCultureIgnoreCase));
          if (value == null)
            value = enumValue.EnumValues.FirstOrDefault(y => string.Equals(y.Value, Value.ToString(), StringComparison.InvariantCultureIgnoreCase));
          Value = value == null ? Value : value.Value;
        }

        // Only the DbType values listed below are converted; any other type, such as String,
        // passes through unchanged.
        try {
          switch(Type) {
            case DbType.Boolean: {
                // Besides what Convert.ToBoolean accepts, the strings "0" and "1" are also taken
                // as false and true.
                if(Value is string && (string)Value == "0")
                  Value = false;
                else if(Value is string && (string)Value == "1")
                  Value = true;
                else
                  Value = Convert.ToBoolean(Value);
                break;
              }
            case DbType.Date: {
                // Strings are parsed in the current culture and written with the DateFormat
                // pattern in the invariant culture. Any value that is neither a string nor a
                // DateTime fails the cast and reaches the catch.
                DateTime dt = Value is string ? DateTime.Parse((string)Value) : (DateTime)Value;
                Value = dt.ToString(DateFormat(), CultureInfo.InvariantCulture);
                break;
              }
            case DbType.DateTime:
            case DbType.DateTime2: {
                DateTime dt = Value is string ? DateTime.Parse((string)Value) : (DateTime)Value;
                Value = dt.ToString(DateTimeFormat(), CultureInfo.InvariantCulture);
                break;
              }
            case DbType.Time: {
                DateTime dt = Value is string ? DateTime.Parse((string)Value) : (DateTime)Value;
                Value = dt.ToString(TimeFormat(), CultureInfo.InvariantCulture);
                break;
              }
            // The Guid constructor requires a byte array of exactly 16 bytes; any other length
            // throws and is reported by the catch.
            case DbType.Guid: {
                if(Value is string)
                  Value = new Guid((string)Value);
                else if(Value is byte[])
                  Value = new Guid((byte[])Value);
                else
                  Value = (Guid)Value;
                break;
              }
            case DbType.Double: {
                // Floating and decimal conversions parse strings in the invariant culture, so
                // "1.5" reads the same in any locale; the integer cases below use the current
                // culture.
                Value = Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                break;
              }
            case DbType.Currency:
            case DbType.VarNumeric:
            case DbType.Decimal: {
                Value = Convert.ToDecimal(Value, CultureInfo.InvariantCulture);
                break;
              }
            case DbType.Single: {
                Value = Convert.ToSingle(Value, CultureInfo.InvariantCulture);
                break;
              }
            case DbType.SByte: {
                Value = Convert.ToSByte(Value);
                break;
              }
            case DbType.Int16: {
                Value = Convert.ToInt16(Value);
                break;
              }
            case DbType.Int32: {
                Value = Convert.ToInt32(Value);
                break;
              }
            case DbType.Int64: {
                Value = Convert.ToInt64(Value);
                break;
              }
            // Out-of-range input, such as 300 for Byte, throws OverflowException and is reported
            // through the catch below.
            case DbType.Byte: {
                Value = Convert.ToByte(Value);
                break;
              }
            case DbType.UInt16: {
                Value = Convert.ToUInt16(Value);
                break;
              }
            case DbType.UInt32: {
                Value = Convert.ToUInt32(Value);
                break;
              }
            case DbType.UInt64: {
                Value = Convert.ToUInt64(Value);
                break;
              }
          }
        } catch(Exception) {
          // Every conversion failure is rethrown as a plain Exception. The field and table are
          // named only when the column and its Parent are known, and Value may already hold the
          // mapped enum value by this point.
          string msg = "";
          if(enumValue != null && enumValue.Parent != null)
            msg += string.Format("Invalid value for the field '{0}' of the table '{1}'. ", enumValue.Name, enumValue.Parent.Name);

          msg += string.Format("The value '{0}' can not be converted into the type '{1}'.", Value.ToString(), Type.ToString());
          throw new Exception(msg);
        }
      } else
        Value = null;

      return Value;
    }

    /// <summary>
    /// For internal use only.
    /// Default empty string can be overriden in inherited classes
    /// </summary>
    protected virtual object GetDefaultValue(ColumnDefinition TableColumnInfo) {
      // Subclasses may return another default, which still passes through JsonConvert.ToString.
      return string.Empty;
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    protected override string RenderPlaceholder(CommandBuilderPlaceholder Placeholder, IParameterCollection RecordInfo) {
      // DependentFieldPlaceholder derives from FieldPlaceholder, so it must be tested first;
      // otherwise it would be rendered as a plain field.
      if(Placeholder is DependentFieldPlaceholder) {
        var depend = (DependentFieldPlaceholder)Placeholder;

        // The condition field (depend.Index, not the base Index()) and the expected value are
        // formatted the same way, so two JSON texts are compared. Example: a field value card and
        // an expected value card both format to a quoted card and so match.
        var destinedValue = FormatValue(RecordInfo.GetField(depend.Index).GetValue(), depend.ValueDbType, depend.Column);
        var dependAmoung = FormatValue(depend.Value, depend.ValueDbType, depend.Column);

        if(string.Equals(destinedValue, dependAmoung)) {
          // This placeholder emits text, so the placeholder added after it (Parent) needs a
          // leading comma.
          if(depend.Parent != null) { depend.Parent.Prefix = Coma; }

          // The emitted value comes from the base Index() field, typed by its column when one is
          // set and otherwise by the record's own DbType.
          var endValue = string.Format("{0}{1}:{2}{3}{4}{5}",
              depend.Prefix,
              depend.QuotedName,
              depend.ValuePrefix,
              FormatValue(RecordInfo.GetField(Placeholder.Index()).GetValue(), Placeholder.ColumnInfo() != null ? Placeholder.ColumnInfo().DbType : RecordInfo.GetField(Placeholder.Index()).GetDbType(), Placeholder.ColumnInfo()),
              depend.ValueSuffix,
              depend.Suffix);

          return endValue;
        }

        // When the condition fails nothing is written, and Parent takes over this placeholder's
        // Prefix so that a comma already owed is not lost.
        if(depend.Parent != null) { depend.Parent.Prefix = depend.Prefix; }

        return string.Empty;
      } else if(Placeholder as FieldPlaceholder != null) {
        var property = (FieldPlaceholder)Placeholder;

        object value;
        // A ValuePlaceholder supplies its own text and a NullablePlaceholder builds a custom
        // fragment; any other placeholder reads its field from the record.
        if(property as ValuePlaceholder == null)
          value = property as NullablePlaceholder != null ? ((NullablePlaceholder)property).RenderCustomValue(RecordInfo) : RecordInfo.GetField(Placeholder.Index()).GetValue();
        else
          value = ((ValuePlaceholder)property).RenderValue(RecordInfo);

        // A null value may be replaced by the placeholder's DefaultJsonValue() before it is
        // dropped.
        if(value == null || Convert.IsDBNull(value)) {
          if(property.DefaultJsonValue() != null)
            value = property.DefaultJsonValue();
        }

        // If the value is still null, nothing is emitted and the comma owed by this placeholder
        // passes to its Parent, as for a failed dependency.
        if(value == null || Convert.IsDBNull(value)) {
          if(property.Parent != null) { property.Parent.Prefix = property.Prefix; }
          return string.Empty;
        }

        if(property.Parent != null) { property.Parent.Prefix = Coma; }

        // Nullable fragments are written without a property name and without formatting, since
        // they stand as array items.
        if(Placeholder as NullablePlaceholder != null)
          return string.Format("{0}{1}{2}", property.Prefix, value, property.Suffix);

        // Text from a ValuePlaceholder, such as a nested record's JSON, is inserted raw; any other
        // value goes through FormatValue. Example: Prefix ",", name "qty", value 3 and empty
        // ValuePrefix, ValueSuffix and Suffix give ,"qty":3.
        var valueString = property as ValuePlaceholder != null ? value.ToString() : FormatValue(value, Placeholder.ColumnInfo() != null ? Placeholder.ColumnInfo().DbType : RecordInfo.GetField(Placeholder.Index()).GetDbType(), Placeholder.ColumnInfo());
        return string.Format("{0}{1}:{2}{3}{4}{5}", property.Prefix, property.QuotedName, property.ValuePrefix, valueString, property.ValueSuffix, property.Suffix);

      } else

        return base.RenderPlaceholder(Placeholder, RecordInfo);
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    protected override string FormatJsonColumn(StatementField Field, object Value) {
      // DBNull, null and empty strings yield an empty JSON array.
      if(Value is DBNull || string.IsNullOrEmpty(Value as string))
        return "[]";

      try {
        // Parsing and re-serialising through JToken checks the text and rewrites it in JToken's
        // indented layout.
        return JToken.Parse(Value.ToString()).ToString();
      } catch {
        // Any parse error is turned into a FormatException that names the column.
        throw new FormatException(string.Format("The value of the column {0} has incorrect JSON format.", Field.ColumnInfo().Name));
      }
    }

    public void StartObject() {
      // An object may open at the top level, as an array item, or as a property value; it is
      // refused directly inside an object, where a property name must come first.
      if(_ObjectStart.State != JsonWriterState.Start && _ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue && _ObjectStart.State != JsonWriterState.PropertyName)
        throw new InvalidOperationException("Can not start object.");

      // An array item after the first needs a comma before it.
      if(_ObjectStart.State == JsonWriterState.ArrayValue)
        Append(Coma);

      // The enclosing array now has an item. Because ArrayValue is then caught by the next test,
      // the first item of an array also gets its own scope.
      if(_ObjectStart.State == JsonWriterState.Array)
        _ObjectStart.State = JsonWriterState.ArrayValue;

      // A nested opening saves the enclosing scope and starts a fresh one; a top-level opening
      // reuses the root scope.
      if(_ObjectStart.State == JsonWriterState.PropertyName || _ObjectStart.State == JsonWriterState.ArrayValue) {
        _Stack.Add(_ObjectStart);
        _ObjectStart = new JsonScope(JsonWriterState.Object, false, null);
      }

      _ObjectStart.State = JsonWriterState.Object;
      Append("{");
    }

    /// <summary>
    /// Same rules and stack handling as StartObject, except that the new scope starts in Array, so
    /// its first item writes no comma.
    /// </summary>
    public void StartArray() {
      if(_ObjectStart.State != JsonWriterState.Start && _ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue && _ObjectStart.State != JsonWriterState.PropertyName)
        throw new InvalidOperationException("Can not start Array.");

      if(_ObjectStart.State == JsonWriterState.ArrayValue)
        Append(Coma);

      if(_ObjectStart.State == JsonWriterState.Array)
        _ObjectStart.State = JsonWriterState.ArrayValue;

      if(_ObjectStart.State == JsonWriterState.PropertyName || _ObjectStart.State == JsonWriterState.ArrayValue) {
        _Stack.Add(_ObjectStart);
        _ObjectStart = new JsonScope(JsonWriterState.Array, false, null);
      }

      _ObjectStart.State = JsonWriterState.Array;
      Append("[");
    }

    public void EndObject() {
      if(_ObjectStart.State != JsonWriterState.Object && _ObjectStart.State != JsonWriterState.ObjectValue)
        throw new InvalidOperationException("Can not close object.");

      // Closing restores the enclosing scope, and if that scope was waiting for a property value,
      // the value is now complete. With nothing to pop, the root goes back to Start so another
      // top-level value may follow.
      if(_Stack.Count > 0) {
        _ObjectStart = _Stack[_Stack.Count - 1];
        _Stack.RemoveAt(_Stack.Count - 1);
        if(_ObjectStart.State == JsonWriterState.PropertyName)
          _ObjectStart.State = JsonWriterState.ObjectValue;
      } else
        _ObjectStart.State = JsonWriterState.Start;

      Append("}");
    }

    /// <summary>
    /// Mirrors EndObject, but for arrays.
    /// </summary>
    public void EndArray() {
      if(_ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue)
        throw new InvalidOperationException("Can not close array.");

      if(_Stack.Count > 0) {
        _ObjectStart = _Stack[_Stack.Count - 1];
        _Stack.RemoveAt(_Stack.Count - 1);
        if(_ObjectStart.State == JsonWriterState.PropertyName)
          _ObjectStart.State = JsonWriterState.ObjectValue;
      } else
        _ObjectStart.State = JsonWriterState.Start;

      Append("]");
    }

    public void WritePropertyName(string Name) {
      if(_ObjectStart.State != JsonWriterState.Object && _ObjectStart.State != JsonWriterState.ObjectValue)
        throw new InvalidOperationException("Can not add property name.");

      // After a literal property, the comma is written at once. Otherwise it is deferred: each
      // placeholder in the chain gets a comma in its Suffix, which appears only if that
      // placeholder renders, and then the chain is cleared.
      if(_ObjectStart.HasItems)
        Append(Coma);
      else {
        _ObjectStart.HasItems = true;
        for(; _ObjectStart.LastPlaceholder != null; _ObjectStart.LastPlaceholder = _ObjectStart.LastPlaceholder.Next)
          _ObjectStart.LastPlaceholder.Suffix = Coma;
        _ObjectStart.LastPlaceholder = null;
      }

      _ObjectStart.State = JsonWriterState.PropertyName;
      // EscapeJson quotes and escapes the name.
      Append(EscapeJson(Name));
      Append(":");
    }

    public void WriteValue(object Value, DbType Type = DbType.String, ColumnDefinition Column = null) {
      if(_ObjectStart.State != JsonWriterState.PropertyName && _ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue)
        throw new InvalidOperationException("Can not add value name.");

      // The first array item writes no comma; after a property name, the object now holds a value.
      if(_ObjectStart.State == JsonWriterState.ArrayValue)
        Append(Coma);
      else if(_ObjectStart.State == JsonWriterState.Array)
        _ObjectStart.State = JsonWriterState.ArrayValue;
      else if(_ObjectStart.State == JsonWriterState.PropertyName)
        _ObjectStart.State = JsonWriterState.ObjectValue;

      Append(FormatValue(Value, Type, Column));
    }

    /// <summary>
    /// Does the same state bookkeeping as WriteValue, and then the base class writes the
    /// placeholder itself.
    /// </summary>
    public override CommandBuilderPlaceholder WriteParameterPlaceholder(int Index, ColumnDefinition Column = null, object Value = null) {
      if(_ObjectStart.State != JsonWriterState.PropertyName && _ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue)
        throw new InvalidOperationException("Can not add placeholder name.");

      if(_ObjectStart.State == JsonWriterState.ArrayValue)
        Append(Coma);
      else if(_ObjectStart.State == JsonWriterState.Array)
        _ObjectStart.State = JsonWriterState.ArrayValue;
      else if(_ObjectStart.State == JsonWriterState.PropertyName)
        _ObjectStart.State = JsonWriterState.ObjectValue;

      return base.WriteParameterPlaceholder(Index, Column, Value);
    }

    public override CommandBuilderPlaceholder WriteNamedPlaceholder(int Index, ColumnDefinition Column, string Name) {
      if(_ObjectStart.State != JsonWriterState.PropertyName && _ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue)
        throw new InvalidOperationException("Can not add placeholder name.");

      if(_ObjectStart.State == JsonWriterState.ArrayValue)
        Append(Coma);
      else if(_ObjectStart.State == JsonWriterState.Array)
        _ObjectStart.State = JsonWriterState.ArrayValue;
      else if(_ObjectStart.State == JsonWriterState.PropertyName)
        _ObjectStart.State = JsonWriterState.ObjectValue;

      return base.WriteNamedPlaceholder(Index, Column, Name);
    }

    /// <summary>
    /// This method has no state check; AddFieldPlaceholder still moves the scope to ObjectValue.
    /// </summary>
    public void AppendRawPlaceholder(ValuePlaceholder Placeholder) {
      Append(" ");
      AddFieldPlaceholder(Placeholder);
    }

    public void AppendNullablePlaceholder(NullablePlaceholder Placeholder) {
      Append(" ");
      AddFieldPlaceholder(Placeholder);
    }

    /// <summary>
    /// Allowed only inside an array. The placeholder renders as a whole object, or as nothing when
    /// the field is null, DBNull or empty.
    /// </summary>
    public void AppendSimpleNullablePlaceholder(int Index, ColumnDefinition Column, string TypeValue, string TypeName, string ValueName) {
      if(_ObjectStart.State != JsonWriterState.Array && _ObjectStart.State != JsonWriterState.ArrayValue)
        throw new InvalidOperationException("Can not add SimpleNullableCustomPropertyPlaceholder.");

      var placeholder = new SimpleNullablePlaceholder(this, Index, Column, TypeValue, TypeName, ValueName);
      Append(" ");
      AddFieldPlaceholder(placeholder);
      // AddFieldPlaceholder left the scope in ObjectValue, so the array state is restored here.
      _ObjectStart.State = JsonWriterState.ArrayValue;
    }

    /// <summary>
    /// NestedRecordPlaceholder renders the nested writer for each record. EmptyValue replaces an
    /// empty object, and when EmptyValue is null the property is left out.
    /// </summary>
    public void AppendRecord(string Name, JsonPlaceholderWriter Writer, string EmptyValue = null) {
      if(_ObjectStart.State != JsonWriterState.Object && _ObjectStart.State != JsonWriterState.ObjectValue)
        throw new InvalidOperationException("Can not add recordplaceholder.");

      Append(" ");
      var placeholder = new NestedRecordPlaceholder(Name, Writer, EmptyValue);
      AddFieldPlaceholder(placeholder);
    }

    public void AppendPlaceholder(int Index, ColumnDefinition Column, string Name = null, object Value = null) {
      if(_ObjectStart.State != JsonWriterState.Object && _ObjectStart.State != JsonWriterState.ObjectValue)
        throw new InvalidOperationException("Can not add recordplaceholder.");

      Append(" ");
      var placeholder = new FieldPlaceholder(Index, Column, Value);
      // The name falls back to Column.Name when none is given, so Column must not be null in that
      // case. FieldPlaceholder's setter does not escape, so the name is escaped here.
      placeholder.QuotedName = EscapeJson(string.IsNullOrEmpty(Name) ? Column.Name : Name);
      AddFieldPlaceholder(placeholder);
    }

    private void AddFieldPlaceholder(FieldPlaceholder Placeholder) {
      _ObjectStart.State = JsonWriterState.ObjectValue;
      // A placeholder that follows a literal property owns the separating comma through its
      // Prefix. HasItems is then cleared, so the next literal property defers its comma instead of
      // writing it.
      if(_ObjectStart.HasItems)
        Placeholder.Prefix = Coma;
      _ObjectStart.HasItems = false;

      // The new placeholder becomes the head of the chain: Next points to the one added before it,
      // and that one's Parent becomes this placeholder. Rendering uses Parent to pass the comma
      // forward, while WritePropertyName walks Next to set the suffixes.
      Placeholder.Next = _ObjectStart.LastPlaceholder;
      if(_ObjectStart.LastPlaceholder != null)
        _ObjectStart.LastPlaceholder.Parent = Placeholder;
      _ObjectStart.LastPlaceholder = Placeholder;

      base.AddPlaceholder(Placeholder);
    }

    /// <summary>
    /// The base Index and Column give the value to emit. DependentIndex and DependentValue give the
    /// condition, which holds when the record's DependentIndex field formats to the same JSON as
    /// DependentValue.
    /// </summary>
    public DependentFieldPlaceholder AppendDependentFieldPlaceholder(int Index, ColumnDefinition Column, string Name, int DependentIndex, ColumnDefinition DependentColumn, object DependentValue) {
      if(_ObjectStart.State != JsonWriterState.Object && _ObjectStart.State != JsonWriterState.ObjectValue)
        throw new InvalidOperationException("Can not add DependentFieldPlaceholder.");

      var placeholder = new DependentFieldPlaceholder(Index, Column);
      placeholder.QuotedName = EscapeJson(Name);
      placeholder.Index = DependentIndex;
      placeholder.Column = DependentColumn;
      // The condition is compared using the dependent column's DbType and its enum mapping.
      placeholder.ValueDbType = DependentColumn.DbType;
      placeholder.Value = DependentValue;
      AddFieldPlaceholder(placeholder);
      return placeholder;
    }

    /// <summary>
    /// Same as the overload above, except that no dependent column is set, so no enum mapping is
    /// applied to the condition values.
    /// </summary>
    public DependentFieldPlaceholder AppendDependentFieldPlaceholder(int Index, ColumnDefinition Column, string Name, int DependentIndex, DbType DependentDbType, object DependentValue) {
      if(_ObjectStart.State != JsonWriterState.Object && _ObjectStart.State != JsonWriterState.ObjectValue)
        throw new InvalidOperationException("Can not add DependentFieldPlaceholder.");

      var placeholder = new DependentFieldPlaceholder(Index, Column);
      placeholder.QuotedName = EscapeJson(Name);
      placeholder.Index = DependentIndex;
      placeholder.ValueDbType = DependentDbType;
      placeholder.Value = DependentValue;
      AddFieldPlaceholder(placeholder);
      return placeholder;
    }

    internal static string EscapeJson(string Value) {
      var builder = new StringBuilder();
      builder.Append("\"");

      foreach(char ch in Value) {
        switch(ch) {
          case '"':
            builder.Append("\\\"");
            continue;
          case '\\':
            builder.Append("\\\\");
            continue;
          case '\b':
            builder.Append("\\b");
            continue;
          case '\f':
            builder.Append("\\f");
            continue;
          case '\n':
            builder.Append("\\n");
            continue;
          case '\r':
            builder.Append("\\r");
            continue;
          case '\t':
            builder.Append("\\t");
            continue;
        }

        int code = ch;
        if(code < 32 || code > 127)
          builder.AppendFormat("\\u{0:X04}", code);
        else
          builder.Append(ch);
      }

      builder.Append("\"");
      return builder.ToString();
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal class FieldPlaceholder : CommandBuilderPlaceholder {
      private string _QuotedName;
      /// <summary>
      /// Prefix carries a leading comma, and Suffix a trailing one set when a literal property
      /// follows; ValuePrefix and ValueSuffix wrap the value text.
      /// </summary>
      private string _Prefix;
      private string _Suffix;
      private string _ValuePrefix;
      private string _ValueSuffix;
      /// <summary>
      /// Parent is the placeholder added right after this one in the same scope, and Next is the
      /// one added right before it. At render time Parent receives this placeholder's comma
      /// decision.
      /// </summary>
      private FieldPlaceholder _Parent;
      private FieldPlaceholder _Next;

      public FieldPlaceholder(int Index)
        : base(Index) {
      }

      public FieldPlaceholder(int Index, ColumnDefinition Column)
        : base(Index, Column, null) {
      }

      public FieldPlaceholder(int Index, ColumnDefinition Column, object Value)
        : base(Index, Column, Value) {
      }

      /// <summary>
      /// Virtual so that ValuePlaceholder can escape the name on assignment; here the name is
      /// stored exactly as given.
      /// </summary>
      public virtual string QuotedName {
        get { return _QuotedName; }
        set { _QuotedName = value; }
      }

      public string Prefix {
        get { return _Prefix; }
        set { _Prefix = value; }
      }

      public string Suffix {
        get { return _Suffix; }
        set { _Suffix = value; }
      }

      public string ValuePrefix {
        get { return _ValuePrefix; }
        set { _ValuePrefix = value; }
      }

      public string ValueSuffix {
        get { return _ValueSuffix; }
        set { _ValueSuffix = value; }
      }

      public FieldPlaceholder Parent {
        get { return _Parent; }
        set { _Parent = value; }
      }

      public FieldPlaceholder Next {
        get { return _Next; }
        set { _Next = value; }
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal abstract class ValuePlaceholder : FieldPlaceholder {
      /// <summary>
      /// Returns raw JSON text that RenderPlaceholder inserts without formatting; a null result
      /// leaves the property out unless a default applies.
      /// </summary>
      public abstract string RenderValue(IParameterCollection RecordInfo);

      public ValuePlaceholder()
        : this(-1) {
      }

      public ValuePlaceholder(int Index)
        : this(Index, null) {
      }

      public ValuePlaceholder(int Index, ColumnDefinition Column)
        : base(Index, Column) {
      }

      /// <summary>
      /// Setting the name quotes and escapes it, so callers pass the bare name.
      /// </summary>
      public override string QuotedName {
        get { return base.QuotedName; }
        set { base.QuotedName = EscapeJson(value); }
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal abstract class NullablePlaceholder : FieldPlaceholder {
      /// <summary>
      /// Returns a complete fragment that is written without a property name; a null result drops
      /// it.
      /// </summary>
      public abstract string RenderCustomValue(IParameterCollection RecordInfo);

      public NullablePlaceholder()
        : base(-1) {
      }

      public NullablePlaceholder(int Index, ColumnDefinition Column)
        : base(Index, Column) {
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal class SimpleNullablePlaceholder : NullablePlaceholder {
      private JsonPlaceholderWriter _Writer;
      private string _TypeValue;
      private string _TypeName;
      private string _ValueName;

      public SimpleNullablePlaceholder(JsonPlaceholderWriter Writer, int Index, ColumnDefinition Column, string TypeValue, string TypeName, string ValueName)
        : base(Index, Column) {
        _TypeValue = TypeValue;
        _TypeName = TypeName;
        _ValueName = ValueName;
        _Writer = Writer;
      }

      public override string RenderCustomValue(IParameterCollection RecordInfo) {
        object value = RecordInfo.GetField(Index()).GetValue();
        // Null, DBNull and empty strings give null, so nothing is written into the array.
        if(value == null || Convert.IsDBNull(value) || value is string && string.IsNullOrEmpty((string)value))
          return null;

        var builder = new StringBuilder();
        builder.AppendLine();
        builder.AppendLine("{");
        // Produces an object in the form { "TypeName": "TypeValue", "ValueName": value } spread
        // over several lines. The names and TypeValue are written unescaped; only the value goes
        // through FormatValue.
        builder.AppendFormat("\"{0}\": \"{1}\",", _TypeName, _TypeValue);
        builder.AppendLine();
        builder.AppendFormat("\"{0}\": {1}", _ValueName, _Writer.FormatValue(value, ColumnInfo().DbType, ColumnInfo()));
        builder.AppendLine();
        builder.AppendLine("}");
        return builder.ToString();
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal class DependentFieldPlaceholder : FieldPlaceholder {
      private int _Index;
      private DbType _ValueDbType;
      private ColumnDefinition _Column;
      private object _Value;

      public DependentFieldPlaceholder(int Index, ColumnDefinition Column)
        : base(Index, Column) {
      }

      /// <summary>
      /// Holds the condition field's index, which is separate from the base Index() used for the
      /// emitted value.
      /// </summary>
      public int Index {
        get { return _Index; }
        set { _Index = value; }
      }

      public DbType ValueDbType {
        get { return _ValueDbType; }
        set { _ValueDbType = value; }
      }

      public ColumnDefinition Column {
        get { return _Column; }
        set { _Column = value; }
      }

      public object Value {
        get { return _Value; }
        set { _Value = value; }
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal class NestedRecordPlaceholder : ValuePlaceholder {
      private JsonPlaceholderWriter _Writer;
      private string _EmptyValue;

      public NestedRecordPlaceholder(string Name, JsonPlaceholderWriter Writer, string EmptyValue = null) {
        QuotedName = Name;
        this.Writer = Writer;
        this.EmptyValue = EmptyValue;
      }

      public JsonPlaceholderWriter Writer {
        get { return _Writer; }
        set { _Writer = value; }
      }

      public string EmptyValue {
        get { return _EmptyValue; }
        set { _EmptyValue = value; }
      }

      public override string RenderValue(IParameterCollection RecordInfo) {
        // ToJson renders the nested writer for the same record. Example: "{}" or "{ }" leaves
        // nothing once the braces and spaces are trimmed, so EmptyValue is returned, and a null
        // EmptyValue leaves the property out.
        string json = (string)Writer.ToJson(RecordInfo);
        string body = json.TrimStart('{');

        if(string.IsNullOrEmpty(body.TrimEnd('}').Trim()))
          return EmptyValue;

        return json;
      }
    }
  }
}
