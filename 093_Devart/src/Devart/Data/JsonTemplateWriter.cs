/*
 * Builds a JSON text template step by step and fills in its variable parts for each parameter set
 * later. The structural calls (start, end, property name and value) check and advance the state of
 * the current scope. They push and pop enclosing scopes on m_stack and emit literal text through
 * AppendText. The placeholder calls instead register placeholders whose text FormatPlaceholder
 * produces at format time. Placeholders templated into one scope are linked into a chain, and when
 * formatted each one sets the leading separator of its PreviousPlaceholder, if it has one, so
 * commas follow whichever optional members actually produce text. Values are converted per DbType
 * in ConvertValue and serialized with JsonConvert.ToString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace Devart.Data
{
	internal class JsonTemplateWriter : ValueFormatterBase
	{
		/// <summary>
		/// The comma is used between literal members and is also the separator that placeholders
		/// hand to each other at format time.
		/// </summary>
		private static readonly string DefaultSeparator = ",";

		/// <summary>
		/// Per-container writing state. State tracks what may come next, and HasProperty records
		/// that a literal property name was written since the last templated placeholder.
		/// NextPlaceholder holds the most recently templated placeholder of this container, which
		/// is the head of its chain.
		/// </summary>
		private class WriterScope
		{
			public WriterState State;
			public bool HasProperty;
			public ValuePlaceholder NextPlaceholder;

			public WriterScope(WriterState a_state, bool a_hasproperty = false, ValuePlaceholder a_next_placeholder = null)
			{
				State = a_state;
				HasProperty = a_hasproperty;
				NextPlaceholder = a_next_placeholder;
			}
		}

		/// <summary>
		/// ObjectOpen and ArrayOpen hold right after the opening bracket, ArrayValue once an
		/// element exists (so the next element needs a comma), PropertyNameWritten while a value is
		/// still owed, and None at the root before or after a complete top-level container.
		/// </summary>
		private enum WriterState
		{
			None = 0,
			ObjectOpen = 1,
			ObjectValue = 2,
			ArrayOpen = 3,
			ArrayValue = 4,
			PropertyNameWritten = 5
		}

		/// <summary>
		/// Enclosing scopes, innermost last; the current scope is kept in m_curr and is not on this
		/// list.
		/// </summary>
		private List<WriterScope> m_stack;
		private WriterScope m_curr;

		public JsonTemplateWriter()
		{
			// The root scope is never pushed: a top-level container reuses it, and closing that
			// container returns it to None.
			m_curr = new WriterScope(WriterState.None);
			m_stack = new List<WriterScope>();
		}

		/// <summary>
		/// Gets the JSON literal for a value: it converts by type, replaces null with
		/// EmptyValueText and serializes with JsonConvert.ToString. For example, Int32 5 gives 5,
		/// true gives true, and a string is quoted and escaped. With the default EmptyValueText, a
		/// null becomes "" (an empty JSON string), not null.
		/// </summary>
		protected override string FormatValue(object a_value, DbType a_type, ColumnMetadata a_attr)
		{
			a_value = ConvertValue(a_value, a_type, a_attr);
			if ((a_value == null) || (a_value is DBNull))
				a_value = EmptyValueText(a_attr);
			return JsonConvert.ToString(a_value);
		}

		/// <summary>
		/// Text substituted for null or DBNull before serialization; a subclass can override it to
		/// emit something else.
		/// </summary>
		protected virtual object EmptyValueText(ColumnMetadata a_attr)
		{
			return String.Empty;
		}

		/// <summary>
		/// Normalizes a raw value to the CLR type that matches a_type, and null or DBNull becomes
		/// null. Types without a case, such as String, pass through after enum mapping. Dates and
		/// times come back as invariant-culture strings in DateFormat, DateTimeFormat or
		/// TimeFormat.
		/// </summary>
		protected object ConvertValue(object a_value, DbType a_type, ColumnMetadata a_attr)
		{
			if ((a_value != null) && !(a_value is DBNull))
			{
				// Enum mapping runs before type conversion. A match on Name wins over a match on
				// Value, both case-insensitive, and the value becomes the entry's Value. With an
				// entry Name "Active", Value "1", input "active" becomes "1"; input that matches
				// nothing is kept unchanged.
				if ((a_attr != null) && (a_attr.EnumValues != null) && (a_attr.EnumValues.Length > 0))
				{
					EnumValueInfo e = Array.Find(a_attr.EnumValues, e0 => String.Equals(e0.Name, a_value.ToString(), StringComparison.InvariantCultureIgnoreCase)) ??
						Array.Find(a_attr.EnumValues, e0 => String.Equals(e0.Value, a_value.ToString(), StringComparison.InvariantCultureIgnoreCase));
					a_value = (e == null) ? a_value : e.Value;
				}
				try
				{
					switch (a_type)
					{
						case DbType.Boolean:
							// The strings "0" and "1" are tested first because Convert.ToBoolean
							// on a string accepts only true/false text and would throw for them.
							if ((a_value is String) && (a_value.Equals("0")))
								a_value = false;
							else if ((a_value is String) && (a_value.Equals("1")))
								a_value = true;
							else
								a_value = System.Convert.ToBoolean(a_value);
							break;

						case DbType.Date:
							// DateTime.Parse uses the current culture here, while formatting uses
							// InvariantCulture as in the DateTime and Time branches.
							DateTime td = (a_value is String) ? DateTime.Parse((string)a_value) : (DateTime)a_value;
							a_value = td.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case DbType.DateTime:
						case DbType.DateTime2:
							DateTime tt = (a_value is String) ? DateTime.Parse((string)a_value) : (DateTime)a_value;
							a_value = tt.ToString(DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case DbType.Time:
							// A TimeSpan is added to DateTime.MinValue so it can be formatted like
							// a DateTime; 13:05:00 becomes 0001-01-01 13:05:00 before TimeFormat
							// is applied.
							DateTime tt0 = (a_value is String) ? DateTime.Parse((string)a_value) : (a_value is TimeSpan) ? DateTime.MinValue.Add((TimeSpan)a_value) : (DateTime)a_value;
							a_value = tt0.ToString(TimeFormat, System.Globalization.CultureInfo.InvariantCulture);
							break;

						// A byte array must hold exactly 16 bytes for the Guid constructor;
						// otherwise the exception is rewrapped by the catch below.
						case DbType.Guid:
							// строка-гвид
							if (a_value is String)
								a_value = new Guid((string)a_value);
							else if (a_value is byte[])
								a_value = new Guid((byte[])a_value);
							else
								a_value = (Guid)a_value;
							break;

						// Floating and decimal types read strings with the invariant culture, so
						// "1.5" is parsed with a dot whatever the current culture.
						case DbType.Double:
							a_value = System.Convert.ToDouble(a_value, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case DbType.Currency:
						case DbType.Decimal:
						case DbType.VarNumeric:
							a_value = System.Convert.ToDecimal(a_value, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case DbType.Single:
							a_value = System.Convert.ToSingle(a_value, System.Globalization.CultureInfo.InvariantCulture);
							break;

						// Integer conversions throw OverflowException when out of range (300 for
						// Byte), which the catch rewraps. A fractional number is rounded to even,
						// so 2.5 becomes 2 for Int32.
						case DbType.SByte:
							a_value = System.Convert.ToSByte(a_value);
							break;
						case DbType.Int16:
							a_value = System.Convert.ToInt16(a_value);
							break;
						case DbType.Int32:
							a_value = System.Convert.ToInt32(a_value);
							break;
						case DbType.Int64:
							a_value = System.Convert.ToInt64(a_value);
							break;
						case DbType.Byte:
							a_value = System.Convert.ToByte(a_value);
							break;
						case DbType.UInt16:
							a_value = System.Convert.ToUInt16(a_value);
							break;
						case DbType.UInt32:
							a_value = System.Convert.ToUInt32(a_value);
							break;
						case DbType.UInt64:
							a_value = System.Convert.ToUInt64(a_value);
							break;
					}
				}
				catch (Exception)
				{
					// Any conversion failure becomes a plain Exception. Its message names the
					// field and table when the metadata has a Parent, and in every case states the
					// value and the target type.
					string msg = "";
					if ((a_attr != null) && (a_attr.Parent != null))
						msg += String.Format("Invalid value for the field '{0}' of the table '{1}'. ", a_attr.Name, a_attr.Parent.Name);
					msg += String.Format("The value '{0}' can not be converted into the type '{1}'.", a_value.ToString(), a_type.ToString());
					throw new Exception(msg);
				}
			}
			else
				a_value = null;
			return a_value;
		}

		/// <summary>
		/// Produces the text of one placeholder for one parameter set: dependent placeholders
		/// first, then value placeholders, and the base class for anything else. A placeholder that
		/// yields text sets its PreviousPlaceholder's leading separator to a comma. One that yields
		/// nothing passes its own leading separator on instead and returns an empty string, so the
		/// separator moves past the dropped member. That handover only has an effect if the
		/// neighbor is formatted after this one.
		/// </summary>
		protected override string FormatPlaceholder(Placeholder a_placeholder, IParameterCollection a_params)
		{
			DependentFieldPlaceholder dependent = a_placeholder as DependentFieldPlaceholder;
			if (dependent != null)
			{
				string actual = FormatValue(a_params[dependent.FieldIndex()].Value, dependent.FieldDbType(), dependent.FieldMetadata());
				string expected = FormatValue(dependent.FieldValue(), dependent.FieldDbType(), dependent.FieldMetadata());
				// The comparison is made on formatted text, so the values only have to agree after
				// conversion. For Int32, a parameter "1" and an expected value 1 both format as 1.
				if (String.Equals(actual, expected))
				{
					if (dependent.PreviousPlaceholder() != null)
						dependent.PreviousPlaceholder().SetLeadingSeparator(DefaultSeparator);
					// The property is written even when its own value is null, because FormatValue
					// turns null into EmptyValueText.
					string text = FormatValue(
						a_params[a_placeholder.Position].Value,
						a_placeholder.Descriptor != null ? a_placeholder.Descriptor.DbType : a_params[a_placeholder.Position].DbType,
						a_placeholder.Descriptor);
					return String.Format("{0}{1}:{2}{3}{4}{5}", dependent.LeadingSeparator(), dependent.PropertyName(), dependent.ValuePrefix(), text, dependent.ValueSuffix(), dependent.TrailingSeparator());
				}
				if (dependent.PreviousPlaceholder() != null)
					dependent.PreviousPlaceholder().SetLeadingSeparator(dependent.LeadingSeparator());
				return String.Empty;
			}

			ValuePlaceholder placeholder = a_placeholder as ValuePlaceholder;
			if (placeholder != null)
			{
				object value;
				if (placeholder is RawJsonPlaceholder)
					value = ((RawJsonPlaceholder)placeholder).BuildText(a_params);
				else if (placeholder is ConditionalPlaceholder)
					value = ((ConditionalPlaceholder)placeholder).BuildConditionalText(a_params);
				else
					value = a_params[a_placeholder.Position].Value;

				// A null or DBNull result falls back to the placeholder's own Value, the constant
				// given when it was created (for example a_value of WriteRecordField).
				if ((value == null || System.Convert.IsDBNull(value)) && placeholder.Value != null)
					value = placeholder.Value;
				if (value == null || System.Convert.IsDBNull(value))
				{
					if (placeholder.PreviousPlaceholder() != null)
						placeholder.PreviousPlaceholder().SetLeadingSeparator(placeholder.LeadingSeparator());
					return String.Empty;
				}
				if (placeholder.PreviousPlaceholder() != null)
					placeholder.PreviousPlaceholder().SetLeadingSeparator(DefaultSeparator);

				// A conditional placeholder's text is a whole array element, so it is written
				// without a property name or value formatting.
				if (a_placeholder is ConditionalPlaceholder)
					return String.Format("{0}{1}{2}", placeholder.LeadingSeparator(), value, placeholder.TrailingSeparator());

				// Raw JSON text is inserted unquoted. Other values are formatted with the
				// descriptor's DbType, or with the parameter's own DbType when there is no
				// descriptor.
				string text = (placeholder is RawJsonPlaceholder)
					? value.ToString()
					: FormatValue(value, a_placeholder.Descriptor != null ? a_placeholder.Descriptor.DbType : a_params[a_placeholder.Position].DbType, a_placeholder.Descriptor);
				// The layout is leading separator, name, colon, prefix, value, suffix, trailing
				// separator, and null parts format as empty. A leading comma, the name "id" and
				// the value 5 give ,"id":5.
				return String.Format("{0}{1}:{2}{3}{4}{5}", placeholder.LeadingSeparator(), placeholder.PropertyName(), placeholder.ValuePrefix(), text, placeholder.ValueSuffix(), placeholder.TrailingSeparator());
			}

			return base.FormatPlaceholder(a_placeholder, a_params);
		}

		protected override string FormatArrayPlaceholder(ArrayPlaceholder a_placeholder, object a_value)
		{
			// For null, an empty string or DBNull the result is "[]". Any other value must parse
			// as a JSON object or array; other text produces the FormatException.
			if (a_value is DBNull || String.IsNullOrEmpty(a_value as string))
				return "[]";
			try
			{
				// Only an object or array is accepted, so a scalar such as 5 parses but is
				// rejected. JToken.ToString re-serializes the token indented. The catch also
				// rewraps the FormatException thrown here, so the message names the column.
				JToken token = JToken.Parse(a_value.ToString());
				if (!(token is JObject) && !(token is JArray))
					throw new FormatException();
				return token.ToString();
			}
			catch
			{
				throw new FormatException(String.Format("The value of the column {0} has incorrect JSON format.", a_placeholder.Descriptor.Name));
			}
		}

		/// <summary>
		/// Allowed at the root, as an array element or as a property value. An element after an
		/// existing one gets a comma, and the first element switches the array to ArrayValue so
		/// later elements do too. In nested positions the parent scope is pushed and a fresh one
		/// started; at the root the root scope is reused.
		/// </summary>
		public void WriteStartObject()
		{
			if ((m_curr.State != WriterState.None) && (m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue) && (m_curr.State != WriterState.PropertyNameWritten))
				throw new InvalidOperationException("Can not start object.");
			if (m_curr.State == WriterState.ArrayValue)
				AppendText(DefaultSeparator);
			if (m_curr.State == WriterState.ArrayOpen)
				m_curr.State = WriterState.ArrayValue;
			if ((m_curr.State == WriterState.PropertyNameWritten) || (m_curr.State == WriterState.ArrayValue))
			{
				m_stack.Add(m_curr);
				m_curr = new WriterScope(WriterState.ObjectOpen);
			}
			m_curr.State = WriterState.ObjectOpen;
			AppendText("{");
		}

		/// <summary>
		/// Follows the same position and comma rules as WriteStartObject, but opens an array scope.
		/// </summary>
		public void WriteStartArray()
		{
			if ((m_curr.State != WriterState.None) && (m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue) && (m_curr.State != WriterState.PropertyNameWritten))
				throw new InvalidOperationException("Can not start Array.");
			if (m_curr.State == WriterState.ArrayValue)
				AppendText(DefaultSeparator);
			if (m_curr.State == WriterState.ArrayOpen)
				m_curr.State = WriterState.ArrayValue;
			if ((m_curr.State == WriterState.PropertyNameWritten) || (m_curr.State == WriterState.ArrayValue))
			{
				m_stack.Add(m_curr);
				m_curr = new WriterScope(WriterState.ArrayOpen);
			}
			m_curr.State = WriterState.ArrayOpen;
			AppendText("[");
		}

		/// <summary>
		/// Restores the parent scope, and a parent that was waiting for a property value now holds
		/// one (ObjectValue). At the root the state returns to None, so another top-level container
		/// can be started.
		/// </summary>
		public void WriteEndObject()
		{
			if ((m_curr.State != WriterState.ObjectOpen) && (m_curr.State != WriterState.ObjectValue))
				throw new InvalidOperationException("Can not close object.");
			if (m_stack.Count > 0)
			{
				m_curr = m_stack[m_stack.Count - 1];
				m_stack.RemoveAt(m_stack.Count - 1);
				if (m_curr.State == WriterState.PropertyNameWritten)
					m_curr.State = WriterState.ObjectValue;
			}
			else
				m_curr.State = WriterState.None;
			AppendText("}");
		}

		/// <summary>
		/// Closes an array in the same way that WriteEndObject closes an object.
		/// </summary>
		public void WriteEndArray()
		{
			if ((m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue))
				throw new InvalidOperationException("Can not close array.");
			if (m_stack.Count > 0)
			{
				m_curr = m_stack[m_stack.Count - 1];
				m_stack.RemoveAt(m_stack.Count - 1);
				if (m_curr.State == WriterState.PropertyNameWritten)
					m_curr.State = WriterState.ObjectValue;
			}
			else
				m_curr.State = WriterState.None;
			AppendText("]");
		}

		/// <summary>
		/// The first literal property after templated placeholders writes no comma itself. Instead
		/// it gives each placeholder still linked from the scope's chain head a trailing comma,
		/// then clears the head. Later properties get a leading comma. The name is quoted and
		/// escaped with QuoteJsonString.
		/// </summary>
		public void WritePropertyName(string a_name)
		{
			if ((m_curr.State != WriterState.ObjectOpen) && (m_curr.State != WriterState.ObjectValue))
				throw new InvalidOperationException("Can not add property name.");
			if (m_curr.HasProperty)
				AppendText(DefaultSeparator);
			else
			{
				m_curr.HasProperty = true;
				for (; m_curr.NextPlaceholder != null; m_curr.NextPlaceholder = m_curr.NextPlaceholder.NextPlaceholder())
					m_curr.NextPlaceholder.SetTrailingSeparator(DefaultSeparator);
				m_curr.NextPlaceholder = null;
			}
			m_curr.State = WriterState.PropertyNameWritten;
			AppendText(QuoteJsonString(a_name));
			AppendText(":");
		}

		/// <summary>
		/// A value may follow a property name or sit in an array, and each array element after the
		/// first is preceded by a comma. The value is converted and serialized immediately rather
		/// than per parameter set.
		/// </summary>
		public void WriteValue(object a_value, DbType a_type = DbType.String, ColumnMetadata a_attr = null)
		{
			if ((m_curr.State != WriterState.PropertyNameWritten) && (m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue))
				throw new InvalidOperationException("Can not add value name.");
			if (m_curr.State == WriterState.ArrayValue)
				AppendText(DefaultSeparator);
			else if (m_curr.State == WriterState.ArrayOpen)
				m_curr.State = WriterState.ArrayValue;
			else if (m_curr.State == WriterState.PropertyNameWritten)
				m_curr.State = WriterState.ObjectValue;
			AppendText(FormatValue(a_value, a_type, a_attr));
		}

		/// <summary>
		/// Uses the same position rules and state changes as WriteValue, but the value is
		/// registered through the base class instead of written.
		/// </summary>
		public override Placeholder AddPlaceholder(int a_index, ColumnMetadata a_attr = null, object a_value = null)
		{
			if ((m_curr.State != WriterState.PropertyNameWritten) && (m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue))
				throw new InvalidOperationException("Can not add placeholder name.");
			if (m_curr.State == WriterState.ArrayValue)
				AppendText(DefaultSeparator);
			else if (m_curr.State == WriterState.ArrayOpen)
				m_curr.State = WriterState.ArrayValue;
			else if (m_curr.State == WriterState.PropertyNameWritten)
				m_curr.State = WriterState.ObjectValue;
			return base.AddPlaceholder(a_index, a_attr, a_value);
		}

		public override Placeholder AddArrayPlaceholder(int a_index, ColumnMetadata a_attr, string a_columnname)
		{
			if ((m_curr.State != WriterState.PropertyNameWritten) && (m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue))
				throw new InvalidOperationException("Can not add placeholder name.");
			if (m_curr.State == WriterState.ArrayValue)
				AppendText(DefaultSeparator);
			else if (m_curr.State == WriterState.ArrayOpen)
				m_curr.State = WriterState.ArrayValue;
			else if (m_curr.State == WriterState.PropertyNameWritten)
				m_curr.State = WriterState.ObjectValue;
			return base.AddArrayPlaceholder(a_index, a_attr, a_columnname);
		}

		/// <summary>
		/// No state check is made: a space is written and the placeholder joins the current scope's
		/// chain.
		/// </summary>
		public void WriteRawPlaceholder(RawJsonPlaceholder a_placeholder)
		{
			AppendText(" ");
			PlaceholderTemplated(a_placeholder);
		}

		public void WriteConditionalPlaceholder(ConditionalPlaceholder a_placeholder)
		{
			AppendText(" ");
			PlaceholderTemplated(a_placeholder);
		}

		/// <summary>
		/// Valid only inside an array. PlaceholderTemplated sets the state to ObjectValue, so it is
		/// reset to ArrayValue afterwards to keep later array calls legal and comma-separated.
		/// </summary>
		public void WriteNullableCustomProperty(int a_word, ColumnMetadata a_offset, string a_tag, string a_tagKey, string a_valueKey)
		{
			if ((m_curr.State != WriterState.ArrayOpen) && (m_curr.State != WriterState.ArrayValue))
				throw new InvalidOperationException("Can not add SimpleNullableCustomPropertyPlaceholder.");

			NullableCustomPropertyPlaceholder placeholder = new NullableCustomPropertyPlaceholder(this, a_word, a_offset, a_tag, a_tagKey, a_valueKey);

			AppendText(" ");
			PlaceholderTemplated(placeholder);

			m_curr.State = WriterState.ArrayValue;
		}

		/// <summary>
		/// Links a placeholder into the current scope's chain and registers it. If a literal
		/// property was written since the last placeholder, the new one gets a leading comma now.
		/// The new placeholder becomes the chain head: it points back to the old head via
		/// SetNextPlaceholder, and the old head's PreviousPlaceholder points to it, which is the
		/// link FormatPlaceholder uses to pass separators. Clearing HasProperty makes the next
		/// WritePropertyName give the chained placeholders a trailing comma instead of writing one
		/// itself.
		/// </summary>
		private void PlaceholderTemplated(ValuePlaceholder a_placeholder)
		{
			m_curr.State = WriterState.ObjectValue;
			if (m_curr.HasProperty)
				a_placeholder.SetLeadingSeparator(DefaultSeparator);
			m_curr.HasProperty = false;
			a_placeholder.SetNextPlaceholder(m_curr.NextPlaceholder);
			if (m_curr.NextPlaceholder != null)
				m_curr.NextPlaceholder.SetPreviousPlaceholder(a_placeholder);
			m_curr.NextPlaceholder = a_placeholder;
			RegisterPlaceholder(a_placeholder);
		}

		/// <summary>
		/// Embeds another writer's output as a raw JSON property of this object;
		/// RawJsonPlaceholder.SetPropertyName quotes a_rootname.
		/// </summary>
		public void WriteNestedRecord(string a_rootname, JsonTemplateWriter a_builder, string a_default = null)
		{
			if ((m_curr.State != WriterState.ObjectOpen) && (m_curr.State != WriterState.ObjectValue))
				throw new InvalidOperationException("Can not add recordplaceholder.");
			AppendText(" ");
			NestedRecordPlaceholder rowitem = new NestedRecordPlaceholder(a_rootname, a_builder, a_default);
			PlaceholderTemplated(rowitem);
		}

		public void WriteRecordField(int a_word, ColumnMetadata a_offset, string a_field = null, object a_value = null)
		{
			if ((m_curr.State != WriterState.ObjectOpen) && (m_curr.State != WriterState.ObjectValue))
				throw new InvalidOperationException("Can not add recordplaceholder.");
			AppendText(" ");
			ValuePlaceholder rowitem = new ValuePlaceholder(a_word, a_offset, a_value);
			// The name is quoted here because ValuePlaceholder stores names exactly as set; an
			// empty a_field falls back to the column name.
			rowitem.SetPropertyName(QuoteJsonString(string.IsNullOrEmpty(a_field) ? a_offset.Name : a_field));
			PlaceholderTemplated(rowitem);
		}

		/// <summary>
		/// Adds a placeholder that is written only if the value of the dependent field is equal to a_value.
		/// </summary>
		public DependentFieldPlaceholder AddDependentField(
			int a_word,
			ColumnMetadata a_offset,
			string a_field,
			int a_value_word,
			ColumnMetadata a_value_attr,
			object a_value)
		{
			// The placeholder's own value comes from a_word, while the condition reads parameter
			// a_value_word, converted with a_value_attr's DbType and enum list.
			if ((m_curr.State != WriterState.ObjectOpen) && (m_curr.State != WriterState.ObjectValue))
				throw new InvalidOperationException("Can not add DependentFieldPlaceholder.");
			DependentFieldPlaceholder rowitem = new DependentFieldPlaceholder(a_word, a_offset);
			rowitem.SetPropertyName(QuoteJsonString(a_field));
			rowitem.SetFieldIndex(a_value_word);
			rowitem.SetFieldMetadata(a_value_attr);
			rowitem.SetFieldDbType(a_value_attr.DbType);
			rowitem.SetFieldValue(a_value);
			PlaceholderTemplated(rowitem);
			return rowitem;
		}

		public DependentFieldPlaceholder AddDependentFieldOfType(
			int a_word,
			ColumnMetadata a_offset,
			string a_field,
			int a_value_word,
			DbType a_value_type,
			object a_value)
		{
			// This variant takes the condition's DbType directly and sets no metadata, so
			// ConvertValue applies no enum mapping during the comparison.
			if ((m_curr.State != WriterState.ObjectOpen) && (m_curr.State != WriterState.ObjectValue))
				throw new InvalidOperationException("Can not add DependentFieldPlaceholder.");
			DependentFieldPlaceholder rowitem = new DependentFieldPlaceholder(a_word, a_offset);
			rowitem.SetPropertyName(QuoteJsonString(a_field));
			rowitem.SetFieldIndex(a_value_word);
			rowitem.SetFieldDbType(a_value_type);
			rowitem.SetFieldValue(a_value);
			PlaceholderTemplated(rowitem);
			return rowitem;
		}

		internal static string QuoteJsonString(string a_value)
		{
			StringBuilder res = new StringBuilder();
			res.Append("\"");
			foreach (char c in a_value)
			{
				switch (c)
				{
					case '\"':
						res.Append("\\\"");
						break;
					case '\\':
						res.Append("\\\\");
						break;
					case '\b':
						res.Append("\\b");
						break;
					case '\f':
						res.Append("\\f");
						break;
					case '\n':
						res.Append("\\n");
						break;
					case '\r':
						res.Append("\\r");
						break;
					case '\t':
						res.Append("\\t");
						break;
					default:
						int i = (int)c;
						if (i < 32 || i > 127)
							res.AppendFormat("\\u{0:X04}", i);
						else
							res.Append(c);
						break;
				}
			}
			res.Append("\"");
			return res.ToString();
		}

		/// <summary>
		/// Holds the pieces that FormatPlaceholder joins around a value, plus the links to
		/// neighbors in the scope's chain. Names are stored exactly as set, so callers pass them
		/// already quoted.
		/// </summary>
		internal class ValuePlaceholder : Placeholder
		{
			private string m_propertyName;
			private string m_leadingSeparator;
			private string m_trailingSeparator;
			private string m_valuePrefix;
			private string m_valueSuffix;
			private ValuePlaceholder m_previous;
			private ValuePlaceholder m_next;

			public ValuePlaceholder(int a_word)
				: base(a_word)
			{
			}

			public ValuePlaceholder(int a_word, ColumnMetadata a_offset)
				: base(a_word, a_offset, null)
			{
			}

			public ValuePlaceholder(int a_word, ColumnMetadata a_offset, object a_value)
				: base(a_word, a_offset, a_value)
			{
			}

			public virtual string PropertyName()
			{
				return m_propertyName;
			}

			public virtual void SetPropertyName(string a_value)
			{
				m_propertyName = a_value;
			}

			public string LeadingSeparator()
			{
				return m_leadingSeparator;
			}

			public void SetLeadingSeparator(string a_value)
			{
				m_leadingSeparator = a_value;
			}

			public string TrailingSeparator()
			{
				return m_trailingSeparator;
			}

			public void SetTrailingSeparator(string a_value)
			{
				m_trailingSeparator = a_value;
			}

			public string ValuePrefix()
			{
				return m_valuePrefix;
			}

			public void SetValuePrefix(string a_value)
			{
				m_valuePrefix = a_value;
			}

			public string ValueSuffix()
			{
				return m_valueSuffix;
			}

			public void SetValueSuffix(string a_value)
			{
				m_valueSuffix = a_value;
			}

			public ValuePlaceholder PreviousPlaceholder()
			{
				return m_previous;
			}

			public void SetPreviousPlaceholder(ValuePlaceholder a_value)
			{
				m_previous = a_value;
			}

			public ValuePlaceholder NextPlaceholder()
			{
				return m_next;
			}

			public void SetNextPlaceholder(ValuePlaceholder a_value)
			{
				m_next = a_value;
			}
		}

		/// <summary>
		/// The text comes from BuildText and is inserted without quoting. Unlike the base class,
		/// SetPropertyName quotes its argument, so an already quoted name would be quoted twice.
		/// The parameterless constructor uses position -1.
		/// </summary>
		internal abstract class RawJsonPlaceholder : ValuePlaceholder
		{
			public abstract string BuildText(IParameterCollection a_params);

			public RawJsonPlaceholder()
				: this(-1)
			{
			}

			public RawJsonPlaceholder(int a_word)
				: this(a_word, null)
			{
			}

			public RawJsonPlaceholder(int a_word, ColumnMetadata a_offset)
				: base(a_word, a_offset)
			{
			}

			public override string PropertyName()
			{
				return base.PropertyName();
			}

			public override void SetPropertyName(string a_value)
			{
				base.SetPropertyName(QuoteJsonString(a_value));
			}
		}

		/// <summary>
		/// BuildConditionalText returns a complete array element, or null to drop the element.
		/// </summary>
		internal abstract class ConditionalPlaceholder : ValuePlaceholder
		{
			public abstract string BuildConditionalText(IParameterCollection a_params);

			public ConditionalPlaceholder()
				: base(-1)
			{
			}

			public ConditionalPlaceholder(int a_word, ColumnMetadata a_offset)
				: base(a_word, a_offset)
			{
			}
		}

		/// <summary>
		/// When its parameter has a value, this array element becomes an object with two members:
		/// m_tagKey set to the string m_tag, and m_valueKey set to the formatted parameter value.
		/// The keys and tag are inserted between quotes as given, without QuoteJsonString.
		/// </summary>
		internal class NullableCustomPropertyPlaceholder : ConditionalPlaceholder
		{
			private JsonTemplateWriter m_writer;
			private string m_tag;
			private string m_tagKey;
			private string m_valueKey;

			public NullableCustomPropertyPlaceholder(JsonTemplateWriter a_writer, int a_word, ColumnMetadata a_offset, string a_tag, string a_tagKey, string a_valueKey)
				: base(a_word, a_offset)
			{
				m_tag = a_tag;
				m_tagKey = a_tagKey;
				m_valueKey = a_valueKey;
				m_writer = a_writer;
			}

			public override string BuildConditionalText(IParameterCollection a_params)
			{
				object value = a_params[Position].Value;
				// Null, DBNull or empty input returns null, and FormatPlaceholder then drops this
				// array element together with its separator.
				if (value == null || value is DBNull || (value is string && String.IsNullOrEmpty((string)value)))
					return null;
				StringBuilder res = new StringBuilder();
				res.AppendLine();
				res.AppendLine("{");
				res.AppendFormat("\"{0}\": \"{1}\",", m_tagKey, m_tag);
				res.AppendLine();
				// Formatted with the descriptor's DbType, so a string is quoted by JsonConvert and
				// a number such as 7 is not.
				res.AppendFormat("\"{0}\": {1}", m_valueKey, m_writer.FormatValue(value, Descriptor.DbType, Descriptor));
				res.AppendLine();
				res.AppendLine("}");
				return res.ToString();
			}
		}

		/// <summary>
		/// Holds the condition for a property: the index, DbType, optional metadata and expected
		/// value of the controlling parameter, all compared in FormatPlaceholder.
		/// </summary>
		internal class DependentFieldPlaceholder : ValuePlaceholder
		{
			private int m_fieldIndex;
			private DbType m_fieldDbType;
			private ColumnMetadata m_fieldMetadata;
			private object m_fieldValue;

			public DependentFieldPlaceholder(int a_word, ColumnMetadata a_offset)
				: base(a_word, a_offset)
			{
			}

			public int FieldIndex()
			{
				return m_fieldIndex;
			}

			public void SetFieldIndex(int a_value)
			{
				m_fieldIndex = a_value;
			}

			public DbType FieldDbType()
			{
				return m_fieldDbType;
			}

			public void SetFieldDbType(DbType a_value)
			{
				m_fieldDbType = a_value;
			}

			public ColumnMetadata FieldMetadata()
			{
				return m_fieldMetadata;
			}

			public void SetFieldMetadata(ColumnMetadata a_value)
			{
				m_fieldMetadata = a_value;
			}

			public object FieldValue()
			{
				return m_fieldValue;
			}

			public void SetFieldValue(object a_value)
			{
				m_fieldValue = a_value;
			}
		}

		/// <summary>
		/// A raw JSON property whose value is another writer rendered with the same parameters.
		/// </summary>
		internal class NestedRecordPlaceholder : RawJsonPlaceholder
		{
			private JsonTemplateWriter m_writer;
			private string m_defaultText;

			public NestedRecordPlaceholder(string a_rootname, JsonTemplateWriter a_builder, string a_default = null)
			{
				SetPropertyName(a_rootname);
				SetWriter(a_builder);
				SetDefaultText(a_default);
			}

			public JsonTemplateWriter Writer()
			{
				return m_writer;
			}

			public void SetWriter(JsonTemplateWriter a_value)
			{
				m_writer = a_value;
			}

			public string DefaultText()
			{
				return m_defaultText;
			}

			public void SetDefaultText(string a_value)
			{
				m_defaultText = a_value;
			}

			public override string BuildText(IParameterCollection a_params)
			{
				string text = (string)Writer().Render(a_params);
				// Strips the outer braces and whitespace to detect an empty object: "{ }" becomes
				// " }", then " ", then "", so DefaultText is returned. A null DefaultText makes
				// FormatPlaceholder drop the property.
				string inner = text.TrimStart('{');
				if (String.IsNullOrEmpty(inner.TrimEnd('}').Trim()))
					return DefaultText();
				return text;
			}
		}
	}
}
