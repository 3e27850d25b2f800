/*
 * Builds JSON request text in two stages. First, the Write* and Add* methods append literal JSON
 * and register placeholders while tracking where the writer stands; later, the RenderPlaceholder
 * and RenderArray overrides fill those placeholders from a parameter collection. A stack of
 * ContainerFrame objects records the open objects and arrays, and the current frame's WriterState
 * decides which calls are allowed next and when a comma must be written. Placeholders in one
 * object are linked through Next and Previous, and their Prefix and Suffix carry the separating
 * commas, so a placeholder that renders empty can hand its comma on to the next one. Scalar values
 * go through CoerceValue and then ToJsonLiteral, which convert them to the target DbType before
 * JSON encoding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Devart.Data
{

	/// <summary>
	/// Represents a query builder object for the JSON API.
	/// </summary>
	internal class JsonPayloadWriter : ParameterCollection2
	{
		/// <summary>
		/// Comma used both when appending literal members and as the Prefix or Suffix copied into
		/// placeholders.
		/// </summary>
		private static string StringDelimiter = ",";
		/// <summary>
		/// Frames of the enclosing containers, innermost last; WriteStartObject and WriteStartArray
		/// push the current frame, and the matching End call pops it.
		/// </summary>
		List<ContainerFrame> statesStack;
		/// <summary>
		/// Frame of the innermost open container. It starts as Empty, so of the calls that check
		/// state, only WriteStartObject and WriteStartArray are accepted first.
		/// </summary>
		ContainerFrame currentState;

		/// <summary>
		/// Creates a new instance of the JsonPayloadWriter class.
		/// </summary>
		public JsonPayloadWriter()
			: base() 
		{
			currentState = new ContainerFrame(WriterState.Empty, false, null);
			statesStack = new List<ContainerFrame>();
		}
		/// <summary>
		/// Base-class value formatting uses the same JSON conversion as WriteValue.
		/// </summary>
		protected override string FormatValue(object value, DbType dbType, ColumnMetadata column)
		{
			return ToJsonLiteral(value, dbType, column);
		}

		/// <summary>
		/// Converts the value with CoerceValue, then JSON-encodes it. Null and DBNull become
		/// GetDefaultValue's result, which here is an empty string, so a missing value is written
		/// as "" rather than null. A JToken is written compact; anything else goes through
		/// JsonConvert.ToString, so "1" with DbType.Boolean becomes true and is written unquoted.
		/// </summary>
		protected virtual string ToJsonLiteral(object value, DbType dbType, ColumnMetadata column)
		{
			value = CoerceValue(value, dbType, column);
			if (value == null || value is DBNull)
				value = GetDefaultValue(column);
			return value is Newtonsoft.Json.Linq.JToken ? ((Newtonsoft.Json.Linq.JToken)value).ToString(Formatting.None) : JsonConvert.ToString(value);
		}
		/// <summary>
		/// Returns null for null or DBNull. Otherwise an enum column first maps the text to an
		/// EnumValueInfo.Value, matching names case-insensitively and then values, and keeps the
		/// input when neither matches. The value is then converted to the CLR type for dbType;
		/// types missing from the switch, such as String, pass through unchanged.
		/// </summary>
		protected object CoerceValue(object value, DbType dbType, ColumnMetadata column)
		{
			if (value != null && !(value is DBNull))
			{
				if (column != null && column.EnumValues != null && column.EnumValues.Length > 0)
				{
					EnumValueInfo enumValue = column.EnumValues.FirstOrDefault(v => String.Equals(v.Name, value.ToString(), StringComparison.InvariantCultureIgnoreCase));
					if (enumValue == null)
						enumValue = column.EnumValues.FirstOrDefault(v => String.Equals(v.Value, value.ToString(), StringComparison.InvariantCultureIgnoreCase));
					value = enumValue == null ? value : enumValue.Value;
				}
				try
				{
					switch (dbType)
					{
						// The strings "0" and "1" are handled before Convert.ToBoolean, which
						// accepts only True/False text and would throw on digits.
						case DbType.Boolean:
							{
								if ((value is String) && (String)value == "0")
									value = false;
								else if ((value is String) && (String)value == "1")
									value = true;
								else
									value = Convert.ToBoolean(value);
								break;
							}
						case DbType.Date:
							{
								// The string is parsed with the current culture; the format is
								// applied with the invariant culture.
								DateTime d = value is String ? DateTime.Parse((string)value) : (DateTime)value;
								value = d.ToString(this.GetDateFormat(), System.Globalization.CultureInfo.InvariantCulture);
								break;
							}
						// Date and time types become formatted strings, not DateTime values, so
						// JsonConvert later writes them as quoted text in the format returned by
						// GetDateTimeFormat.
						case DbType.DateTime2:
						case DbType.DateTime:
							{
								DateTime d = value is String ? DateTime.Parse((string)value) : (DateTime)value;
								value = d.ToString(this.GetDateTimeFormat(), System.Globalization.CultureInfo.InvariantCulture);
								break;
							}
						case DbType.Time:
							{
								DateTime d = value is String ? DateTime.Parse((string)value) : (DateTime)value;
								value = d.ToString(this.GetTimeFormat(), System.Globalization.CultureInfo.InvariantCulture);
								break;
							}
						// A byte[] must be exactly 16 bytes for the Guid constructor; any other
						// length throws and is reported through the catch below.
						case DbType.Guid:
							{
								if (value is String)
									value = Guid.Parse((string)value);
								else if (value is byte[])
									value = new Guid((byte[])value);
								else
									value = (Guid)value;
								break;
							}
						// Floating-point and decimal strings are parsed with the invariant
						// culture, so "1.5" is read as one and a half whatever the current culture
						// is.
						case DbType.Double:
							{
								value = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
								break;
							}
						case DbType.Decimal:
						case DbType.Currency:
						case DbType.VarNumeric:
							{
								value = Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
								break;
							}
						case DbType.Single:
							{
								value = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
								break;
							}
						// Integer conversions throw on out-of-range input; for example, 300 with
						// DbType.Byte raises an OverflowException, which the catch turns into a
						// conversion error.
						case DbType.SByte:
							{
								value = Convert.ToSByte(value);
								break;
							}
						case DbType.Int16:
							{
								value = Convert.ToInt16(value);
								break;
							}
						case DbType.Int32:
							{
								value = Convert.ToInt32(value);
								break;
							}
						case DbType.Int64:
							{
								value = Convert.ToInt64(value);
								break;
							}
						case DbType.Byte:
							{
								value = Convert.ToByte(value);
								break;
							}
						case DbType.UInt16:
							{
								value = Convert.ToUInt16(value);
								break;
							}
						case DbType.UInt32:
							{
								value = Convert.ToUInt32(value);
								break;
							}
						case DbType.UInt64:
							{
								value = Convert.ToUInt64(value);
								break;
							}
					}
				}
				catch (Exception)
				{
					// Every conversion failure is rethrown as a plain Exception without the
					// original as inner exception. Its message names the value (after any enum
					// mapping) and dbType, and is prefixed with the field and table names when the
					// column has a Parent.
					string errText = "";
					if (column != null && column.Parent != null)
						errText += String.Format("Invalid value for the field '{0}' of the table '{1}'. ", column.Name, column.Parent.Name);
					errText += String.Format("The value '{0}' can not be converted into the type '{1}'.", value.ToString(), dbType.ToString());
					throw new Exception(errText);
				}
			}
			else
				value = null;
			return value;
		}
		/// <summary>
		/// Value that ToJsonLiteral writes for null input; an override can supply a different
		/// default per column.
		/// </summary>
		protected virtual object GetDefaultValue(ColumnMetadata column)
		{
			return String.Empty;
		}
		/// <summary>
		/// Fills one registered placeholder from the parameter collection when the payload is
		/// rendered. A placeholder that produces text sets the next node's Prefix to a comma. One
		/// that produces nothing passes its own Prefix on, so a comma owed before a skipped node
		/// moves to the next one. Placeholders of other kinds go to the base class.
		/// </summary>
		protected override string RenderPlaceholder(ParameterCollection2.ParameterPlaceholder placeholder, IParameterCollection context)
		{
			// DependentFieldPlaceholder is tested first because it also derives from
			// PlaceholderNode and would otherwise take the general branch.
			if (placeholder is DependentFieldPlaceholder)
			{
				DependentFieldPlaceholder dep = (DependentFieldPlaceholder)placeholder;
				// Both sides are encoded with the dependent field's DbType and column before their
				// text is compared. With DbType.Int32, a stored "1" and a reference value 1 both
				// become 1 and match. Since null encodes as "", a null field matches a null or
				// empty reference value.
				string depVal = ToJsonLiteral(context[dep.Ordinal].Value, dep.DbType, dep.Column);
				string compVal = ToJsonLiteral(dep.ReferenceValue, dep.DbType, dep.Column);
				if (String.Equals(depVal, compVal))
				{
					if (dep.Next != null)
						dep.Next.Prefix = StringDelimiter;
					// On a match, the placeholder's own field is written as name:value, using the
					// metadata's DbType when GetMetadata() returns a column and the parameter's
					// DbType otherwise.
					return String.Format("{0}{1}:{2}{3}{4}{5}", dep.Prefix, dep.QuotedName, dep.BeforeValue, ToJsonLiteral(context[placeholder.GetPosition()].Value, placeholder.GetMetadata() != null ? placeholder.GetMetadata().DbType : context[placeholder.GetPosition()].DbType, placeholder.GetMetadata()), dep.AfterValue, dep.Suffix);
				}
				else
				{
					if (dep.Next != null)
						dep.Next.Prefix = dep.Prefix;
					return String.Empty;
				}
			}
			else if (placeholder is PlaceholderNode)
			{
				PlaceholderNode node = (PlaceholderNode)placeholder;
				object value;
				// Deferred placeholders yield ready JSON text and computed ones a whole fragment;
				// plain nodes take the parameter value at their position.
				if (node is DeferredPlaceholder)
					value = ((DeferredPlaceholder)node).ResolveDeferred(context);
				else if (node is ComputedPlaceholder)
					value = ((ComputedPlaceholder)node).ResolveJson(context);
				else
					value = context[placeholder.GetPosition()].Value;
				// A missing parameter falls back to the node's own GetValue(); the placeholder is
				// dropped only if that is null too.
				if ((value == null || Convert.IsDBNull(value)) && node.GetValue() != null)
					value = node.GetValue();
				if (value == null || Convert.IsDBNull(value))
				{
					if (node.Next != null)
						node.Next.Prefix = node.Prefix;
					return String.Empty;
				}
				if (node.Next != null)
					node.Next.Prefix = StringDelimiter;
				// A computed fragment is written without a property name, only wrapped in Prefix
				// and Suffix.
				if (placeholder is ComputedPlaceholder)
					return String.Format("{0}{1}{2}", node.Prefix, value, node.Suffix);
				// Deferred text is inserted unchanged because it is already JSON; other values are
				// encoded with ToJsonLiteral.
				string valueText = node is DeferredPlaceholder ? value.ToString() : ToJsonLiteral(value, placeholder.GetMetadata() != null ? placeholder.GetMetadata().DbType : context[placeholder.GetPosition()].DbType, placeholder.GetMetadata());
				return String.Format("{0}{1}:{2}{3}{4}{5}", node.Prefix, node.QuotedName, node.BeforeValue, valueText, node.AfterValue, node.Suffix);
			}
			else
				return base.RenderPlaceholder(placeholder, context);
		}
		/// <summary>
		/// Turns a column value holding JSON text into array output. DBNull, null, an empty string
		/// and any value that is not a string all give [], because the as-cast yields null for
		/// non-strings. Other text is parsed with Json.NET and written back through
		/// JToken.ToString(), which indents it. Text that does not parse raises a FormatException
		/// naming the column.
		/// </summary>
		protected override string RenderArray(ParameterCollection2.FieldReference fieldValue, object valueObj)
		{
			if (valueObj is DBNull || String.IsNullOrEmpty(valueObj as string))
				return "[]";
			else
			{
				try
				{
					return Newtonsoft.Json.Linq.JValue.Parse(valueObj.ToString()).ToString();
				}
				catch
				{
					throw new System.FormatException(String.Format("The value of the column {0} has incorrect JSON format.", fieldValue.GetMetadata().Name));
				}
			}
		}

		#region Public API

		/// <summary>
		/// Starts a new json-object.
		/// </summary>
		public void WriteStartObject()
		{
			// An object may start at the top level, as an array element or as a property value.
			// After an earlier array element a comma is written first, and a first element marks
			// its array as no longer empty. Nested starts push the current frame so WriteEndObject
			// can restore it; at the top level the existing frame is reused.
			if (currentState.State != WriterState.Empty && currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten && currentState.State != WriterState.PropertyNamed)
				throw new InvalidOperationException("Can not start object.");
			if (currentState.State == WriterState.ElementWritten)
				AppendText(StringDelimiter);
			if (currentState.State == WriterState.ArrayOpen)
				currentState.State = WriterState.ElementWritten;
			if (currentState.State == WriterState.PropertyNamed || currentState.State == WriterState.ElementWritten)
			{
				statesStack.Add(currentState);
				currentState = new ContainerFrame(WriterState.ObjectOpen, false, null);
			}
			currentState.State = WriterState.ObjectOpen;
			AppendText("{");
		}
		/// <summary>
		/// Starts a new json-array.
		/// </summary>
		public void WriteStartArray()
		{
			// Same rules as WriteStartObject, but the new frame is ArrayOpen.
			if (currentState.State != WriterState.Empty && currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten && currentState.State != WriterState.PropertyNamed)
				throw new InvalidOperationException("Can not start Array.");

			if (currentState.State == WriterState.ElementWritten)
				AppendText(StringDelimiter);
			if (currentState.State == WriterState.ArrayOpen)
				currentState.State = WriterState.ElementWritten;
			if (currentState.State == WriterState.PropertyNamed || currentState.State == WriterState.ElementWritten)
			{
				statesStack.Add(currentState);
				currentState = new ContainerFrame(WriterState.ArrayOpen, false, null);
			}
			currentState.State = WriterState.ArrayOpen;
			AppendText("[");
		}
		/// <summary>
		/// Closes the current json-object.
		/// </summary>
		public void WriteEndObject()
		{
			// Closing restores the enclosing frame. If that frame was waiting for a property
			// value, the nested object was that value, so the frame moves to EntryWritten. With no
			// enclosing frame, the writer returns to Empty.
			if (currentState.State != WriterState.ObjectOpen && currentState.State != WriterState.EntryWritten)
				throw new InvalidOperationException("Can not close object.");
			if (statesStack.Count > 0)
			{
				currentState = statesStack[statesStack.Count - 1];
				statesStack.RemoveAt(statesStack.Count - 1);
				if (currentState.State == WriterState.PropertyNamed)
					currentState.State = WriterState.EntryWritten;
			}
			else
				currentState.State = WriterState.Empty;
			AppendText("}");
		}
		/// <summary>
		/// Closes the current json-array.
		/// </summary>
		public void WriteEndArray()
		{
			// Mirrors WriteEndObject for an open array, whether it is empty or has elements.
			if (currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten)
				throw new InvalidOperationException("Can not close array.");
			if (statesStack.Count > 0)
			{
				currentState = statesStack[statesStack.Count - 1];
				statesStack.RemoveAt(statesStack.Count - 1);
				if (currentState.State == WriterState.PropertyNamed)
					currentState.State = WriterState.EntryWritten;
			}
			else
				currentState.State = WriterState.Empty;
			AppendText("]");
		}

		/// <summary>
		/// Adds the new property name.
		/// </summary>
		/// <param name="text">A name of the json property.</param>
		public void WritePropertyName(string text)
		{
			// The first literal property after a run of placeholders writes no comma itself.
			// Instead, every placeholder in the run gets a comma Suffix, so that separator appears
			// only if the placeholder is rendered. Later literal properties write the comma
			// directly, and the next call must supply the value.
			if (currentState.State != WriterState.ObjectOpen && currentState.State != WriterState.EntryWritten)
				throw new InvalidOperationException("Can not add property name.");
			if (currentState.HasProperties)
				AppendText(StringDelimiter);
			else
			{
				currentState.HasProperties = true;
				// For {"a":1, P, "b":2}, P gets Prefix "," because of the literal a, and writing b
				// sets P.Suffix to ",". A rendered P therefore yields ,"P":v, between the two
				// literals.
				for (; currentState.Tail != null; currentState.Tail = currentState.Tail.Previous)
					currentState.Tail.Suffix = StringDelimiter;
				// Clearing Tail starts a new run, so the next placeholder has no Previous and a
				// later walk stops there.
				currentState.Tail = null;
			}
			currentState.State = WriterState.PropertyNamed;
			AppendText(EscapeJsonString(text));
			AppendText(":");
		}
		/// <summary>
		/// Adds the new value to the current json-object or json-array.
		/// </summary>
		/// <param name="value">A value.</param>
		/// <param name="dbType">Target DbType.</param>
		/// <param name="column">A column.</param>
		public void WriteValue(object value, DbType dbType = DbType.String, ColumnMetadata column = null)
		{
			// Writes into a property or array slot. A comma is needed only after an earlier array
			// element, because WritePropertyName writes the commas between object members.
			if (currentState.State != WriterState.PropertyNamed && currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten)
				throw new InvalidOperationException("Can not add value name.");

			if (currentState.State == WriterState.ElementWritten)
				AppendText(StringDelimiter);
			else if (currentState.State == WriterState.ArrayOpen)
				currentState.State = WriterState.ElementWritten;
			else if (currentState.State == WriterState.PropertyNamed)
				currentState.State = WriterState.EntryWritten;
			AppendText(ToJsonLiteral(value, dbType, column));
		}

		/// <summary>
		/// Adds a new field/value placeholder to the current json-object or json-array.
		/// </summary>
		/// <param name="fieldKey">A placehlder field key.</param>
		/// <param name="column">A field column.</param>
		/// <param name="parameterName">An object that can provide a parameter name.</param>
		/// <returns></returns>
		public override ParameterCollection2.ParameterPlaceholder AddPlaceholder(int fieldKey, ColumnMetadata column = null, object parameterName = null)
		{
			// Same slot rules and state changes as WriteValue; creating the placeholder is then
			// left to the base class.
			if (currentState.State != WriterState.PropertyNamed && currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten)
				throw new InvalidOperationException("Can not add placeholder name.");

			if (currentState.State == WriterState.ElementWritten)
				AppendText(StringDelimiter);
			else if (currentState.State == WriterState.ArrayOpen)
				currentState.State = WriterState.ElementWritten;
			else if (currentState.State == WriterState.PropertyNamed)
				currentState.State = WriterState.EntryWritten;
			return base.AddPlaceholder(fieldKey, column, parameterName);
		}

		/// <summary>
		/// Adds a placehlder which returns a whole jsom object.
		/// </summary>
		/// <param name="fieldKey">A placehlder field key.</param>
		/// <param name="column">A field column.</param>
		/// <param name="parameterName">An object that can provide a parameter name.</param>
		/// <returns></returns>
		public override ParameterCollection2.ParameterPlaceholder AddArrayPlaceholder(int fieldKey, ColumnMetadata column, string parameterName)
		{
			// Same slot rules as AddPlaceholder, before the base class creates the array
			// placeholder.
			if (currentState.State != WriterState.PropertyNamed && currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten)
				throw new InvalidOperationException("Can not add placeholder name.");

			if (currentState.State == WriterState.ElementWritten)
				AppendText(StringDelimiter);
			else if (currentState.State == WriterState.ArrayOpen)
				currentState.State = WriterState.ElementWritten;
			else if (currentState.State == WriterState.PropertyNamed)
				currentState.State = WriterState.EntryWritten;
			return base.AddArrayPlaceholder(fieldKey, column, parameterName);
		}

		/// <summary>
		/// Adds a placehlder with an embedded value.
		/// </summary>
		/// <param name="value">An embedded value.</param>
		public void WriteDeferredPlaceholder(DeferredPlaceholder value)
		{
			// Unlike most writers, this checks no state. WriteRecordValue links the value like an
			// object entry and leaves the frame in EntryWritten.
			AppendText(" ");
			WriteRecordValue(value);
		}

		/// <summary>
		/// Adds a placehlder with an embedded value.
		/// </summary>
		/// <param name="value">An embedded value.</param>
		public void WriteComputedPlaceholder(ComputedPlaceholder value)
		{
			// Same as WriteDeferredPlaceholder, for a computed fragment.
			AppendText(" ");
			WriteRecordValue(value);
		}

		/// <summary>
		/// Adds a simple property within a nested object. The property represents a value from a nullable complex object.
		/// </summary>
		/// <param name="fieldKey">A placehlder field key.</param>
		/// <param name="column">A field column.</param>
		/// <param name="valuePath">A path to the object property</param>
		/// <param name="subObjectName">A name of the nullable complex object</param>
		/// <param name="subPropertyName">A name of the property in the complex object</param>
		public void WriteNullableCustomProperty(int fieldKey, ColumnMetadata column, string valuePath, string subObjectName, string subPropertyName)
		{
			// Allowed only inside an array. WriteRecordValue sets EntryWritten, so the state is
			// put back to ElementWritten afterwards; the comma between such elements comes from
			// the Prefix that a rendered node gives its Next.
			if (currentState.State != WriterState.ArrayOpen && currentState.State != WriterState.ElementWritten)
				throw new InvalidOperationException("Can not add SimpleNullableCustomPropertyPlaceholder.");
			var val = new NullableCustomPropertyPlaceholder(this, fieldKey, column, valuePath, subObjectName, subPropertyName);
			AppendText(" ");
			WriteRecordValue(val);
			currentState.State = WriterState.ElementWritten;
		}
		public void WriteNestedRecord(string name, JsonPayloadWriter builder, string emptyValue = null)
		{
			// Adds the nested writer's output as a property of the current object. When that
			// output is an empty object, emptyValue is written instead, and a null emptyValue
			// drops the property.
			if (currentState.State != WriterState.ObjectOpen && currentState.State != WriterState.EntryWritten)
				throw new InvalidOperationException("Can not add recordplaceholder.");
			AppendText(" ");
			NestedRecordPlaceholder ph = new NestedRecordPlaceholder(name, builder, emptyValue);
			WriteRecordValue(ph);
		}
		public void WriteFieldPlaceholder(int fieldKey, ColumnMetadata column, string propertyName = null, object parameterName = null)
		{
			if (currentState.State != WriterState.ObjectOpen && currentState.State != WriterState.EntryWritten)
				throw new InvalidOperationException("Can not add recordplaceholder.");
			AppendText(" ");
			var ph = new PlaceholderNode(fieldKey, column, parameterName);
			// Without a propertyName the column name is used, so column must not be null in that
			// case.
			ph.QuotedName = EscapeJsonString(String.IsNullOrEmpty(propertyName) ? column.Name : propertyName);
			WriteRecordValue(ph);
		}
		/// <summary>
		/// Links a placeholder into the current object's run. If a literal property precedes it, it
		/// needs a leading comma, given as Prefix. HasProperties is then cleared, so the next
		/// literal property knows it follows placeholders and hands them a Suffix instead of
		/// writing a comma.
		/// </summary>
		private void WriteRecordValue(PlaceholderNode value)
		{
			currentState.State = WriterState.EntryWritten;
			if (currentState.HasProperties)
				value.Prefix = StringDelimiter;
			currentState.HasProperties = false;
			
			// Appending at Tail keeps the run in written order, which is the order
			// RenderPlaceholder follows when it passes prefixes to Next.
			value.Previous = currentState.Tail;
			if (currentState.Tail != null)
				currentState.Tail.Next = value;
			currentState.Tail = value;
			
			Register(value);
		}

		/// <summary>
		/// Adds a placehlder that depends on the value of another field.
		/// </summary>
		/// <param name="fieldKey">A placehlder field key.</param>
		/// <param name="column">A field column.</param>
		/// <param name="valuePath">A path to the object property</param>
		/// <param name="dependentKey">A field key of the dependent placeholder.</param>
		/// <param name="dependentColumn">A dependent column.</param>
		/// <param name="dependentValue">A dependent value of the dependent placeholder.</param>
		/// <returns></returns>
		public DependentFieldPlaceholder AddDependentFieldPlaceholder(int fieldKey, ColumnMetadata column, string valuePath, int dependentKey, ColumnMetadata dependentColumn, object dependentValue)
		{
			// Registers a property that is written only when the field at dependentKey encodes to
			// the same JSON text as dependentValue; both are encoded with dependentColumn and its
			// DbType.
			if (currentState.State != WriterState.ObjectOpen && currentState.State != WriterState.EntryWritten)
				throw new InvalidOperationException("Can not add DependentFieldPlaceholder.");

			DependentFieldPlaceholder ph = new DependentFieldPlaceholder(fieldKey, column);
			ph.QuotedName = EscapeJsonString(valuePath);
			ph.Ordinal = dependentKey;
			ph.Column = dependentColumn;
			ph.DbType = dependentColumn.DbType;
			ph.ReferenceValue = dependentValue;
			WriteRecordValue(ph);
			
			return ph;
		}

		/// <summary>
		/// Adds a placehlder that depends on the value of another field.
		/// </summary>
		/// <param name="fieldKey">A placehlder field key.</param>
		/// <param name="column">A field column.</param>
		/// <param name="valuePath">A path to the object property</param>
		/// <param name="dependentKey">A field key of the dependent placeholder.</param>
		/// <param name="dependentType">A type of the dependent field.</param>
		/// <param name="dependentValue">A dependent value of the dependent placeholder.</param>
		/// <returns></returns>
		public DependentFieldPlaceholder AddDependentFieldPlaceholderTyped(int fieldKey, ColumnMetadata column, string valuePath, int dependentKey, DbType dependentType, object dependentValue)
		{
			// Variant that takes the comparison DbType directly. Column stays null, so the
			// comparison skips enum mapping, and conversion errors omit the field and table names.
			if (currentState.State != WriterState.ObjectOpen && currentState.State != WriterState.EntryWritten)
				throw new InvalidOperationException("Can not add DependentFieldPlaceholder.");

			DependentFieldPlaceholder ph = new DependentFieldPlaceholder(fieldKey, column);
			ph.QuotedName = EscapeJsonString(valuePath);
			ph.Ordinal = dependentKey;
			ph.DbType = dependentType;
			ph.ReferenceValue = dependentValue;
			WriteRecordValue(ph);
			
			return ph;
		}
		internal static string EscapeJsonString(string str)
		{
			var sb = new StringBuilder();
			sb.Append(@"""");
			foreach (var c in str)
			{
				switch (c)
				{
					case '"':
						sb.Append("\\\"");
						break;
					case '\\':
						sb.Append("\\\\");
						break;
					case '\b':
						sb.Append("\\b");
						break;
					case '\f':
						sb.Append("\\f");
						break;
					case '\n':
						sb.Append("\\n");
						break;
					case '\r':
						sb.Append("\\r");
						break;
					case '\t':
						sb.Append("\\t");
						break;
					default:
						int i = (int)c;
						if (i < 32 || i > 127)
							sb.AppendFormat("\\u{0:X04}", i);
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append(@"""");
			return sb.ToString();
		}
		#endregion
		/// <summary>
		/// Placeholder whose ResolveJson builds a whole JSON fragment from the parameters;
		/// RenderPlaceholder writes that fragment without a property name. The parameterless
		/// constructor uses field key -1.
		/// </summary>
		internal abstract class ComputedPlaceholder : PlaceholderNode
		{
			public abstract string ResolveJson(IParameterCollection context);
			public ComputedPlaceholder()
				: base(-1)
			{ }
			public ComputedPlaceholder(int fieldKey, ColumnMetadata column)
				: base(fieldKey, column)
			{

			}
		}
		
		/// <summary>
		/// Array element that becomes an object only when its field has a value, so a null field
		/// leaves no element at all.
		/// </summary>
		internal class NullableCustomPropertyPlaceholder : ComputedPlaceholder
		{
			private JsonPayloadWriter owner;
			string valuePath;
			string subObjectName;
			string subPropertyName;
			public NullableCustomPropertyPlaceholder(JsonPayloadWriter owner, int fieldKey, ColumnMetadata column, string valuePath, string subObjectName, string subPropertyName)
				: base(fieldKey, column)
			{
				this.valuePath = valuePath;
				this.subObjectName = subObjectName;
				this.subPropertyName = subPropertyName;
				this.owner = owner;
			}
			public override string ResolveJson(IParameterCollection context)
			{
				object value = context[GetPosition()].Value;
				// A null, DBNull or empty value makes the whole sub-object absent; RenderPlaceholder
				// then drops the placeholder and passes its prefix on.
				if (value == null || Convert.IsDBNull(value) || (value is String && String.IsNullOrEmpty((string)value)))
					return null;
				else
				{
					// With subObjectName kind, subPropertyName price, valuePath value and an Int32
					// value 5, the lines are {, "kind": "price",, "value": 5 and }, with each name
					// placed between quotes as given.
					StringBuilder val = new StringBuilder();
					val.AppendLine();
					val.AppendLine("{");
					val.AppendFormat("\"{0}\": \"{1}\",", subObjectName, subPropertyName);
					val.AppendLine();
					val.AppendFormat("\"{0}\": {1}", valuePath, owner.ToJsonLiteral(value, GetMetadata().DbType, GetMetadata()));
					val.AppendLine();
					val.AppendLine("}");
					return val.ToString();
				}
			}
		}
		/// <summary>
		/// Placeholder tied to another field. Ordinal is the position of the field to compare,
		/// DbType and Column set how both sides are encoded, and ReferenceValue is what that field
		/// must equal. The new Column hides the inherited one and refers to the compared field, not
		/// this placeholder's own column.
		/// </summary>
		internal class DependentFieldPlaceholder : PlaceholderNode
		{
			private int ordinal;
			private DbType dbType;
			private ColumnMetadata column;
			private object referenceValue;
			public DependentFieldPlaceholder(int fieldKey, ColumnMetadata column)
				: base(fieldKey, column)
			{

			}
			public int Ordinal
			{
				get { return ordinal; }
				set { ordinal = value; }
			}
			public DbType DbType
			{
				get { return dbType; }
				set { dbType = value; }
			}
			public new ColumnMetadata Column
			{
				get { return column; }
				set { column = value; }
			}
			public object ReferenceValue
			{
				get { return referenceValue; }
				set { referenceValue = value; }
			}
		}
		/// <summary>
		/// Placeholder with the pieces RenderPlaceholder joins: Prefix, QuotedName, a colon,
		/// BeforeValue, the value, AfterValue and Suffix. QuotedName is stored already escaped and
		/// quoted, and Next and Previous link the placeholders of one run in an object.
		/// </summary>
		internal class PlaceholderNode : ParameterCollection2.ParameterPlaceholder
		{
			private string quotedName, prefix, suffix, beforeValue, afterValue;
			private PlaceholderNode next, previous;

			public PlaceholderNode(int fieldKey)
				: base(fieldKey)
			{

			}
			public PlaceholderNode(int fieldKey, ColumnMetadata column)
				: base(fieldKey, column, null)
			{

			}
			public PlaceholderNode(int fieldKey, ColumnMetadata column, object parameterName)
				: base(fieldKey, column, parameterName)
			{

			}
			public virtual string QuotedName
			{
				get { return quotedName; }
				set { quotedName = value; } 
			}
			public string Prefix
			{
				get { return prefix; }
				set { prefix = value; }
			}
			public string Suffix
			{
				get { return suffix; }
				set { suffix = value; }
			}
			public string BeforeValue
			{
				get { return beforeValue; }
				set { beforeValue = value; }
			}
			public string AfterValue
			{
				get { return afterValue; }
				set { afterValue = value; }
			}
			public PlaceholderNode Next
			{
				get { return next; }
				set { next = value; }
			}
			public PlaceholderNode Previous
			{
				get { return previous; }
				set { previous = value; }
			}
		}
		/// <summary>
		/// Placeholder whose ResolveDeferred returns JSON text that is used as the property value
		/// without further encoding. Its QuotedName setter escapes and quotes the name, so callers
		/// assign the raw name.
		/// </summary>
		internal abstract class DeferredPlaceholder : PlaceholderNode
		{
			public abstract string ResolveDeferred(IParameterCollection context);
			public DeferredPlaceholder()
				: this(-1)
			{ }
			public DeferredPlaceholder(int fieldKey)
				: this(fieldKey, null)
			{ }
			public DeferredPlaceholder(int fieldKey, ColumnMetadata column)
				: base(fieldKey, column)
			{

			}
			public override string QuotedName
			{
				get { return base.QuotedName; }
				set { base.QuotedName = EscapeJsonString(value); }
			}
		}
		/// <summary>
		/// Deferred placeholder that renders another JsonPayloadWriter against the same parameters
		/// and inserts its output.
		/// </summary>
		internal class NestedRecordPlaceholder : DeferredPlaceholder
		{
			private JsonPayloadWriter nestedWriter;
			private string emptyValue;
			public NestedRecordPlaceholder(string name, JsonPayloadWriter builder, string emptyValue = null)
			{
				QuotedName = name;
				this.NestedWriter = builder;
				this.EmptyValue = emptyValue;
			}
			public JsonPayloadWriter NestedWriter
			{
				get { return nestedWriter; }
				set { nestedWriter = value; }
			}
			public string EmptyValue
			{
				get { return emptyValue; }
				set { emptyValue = value; }
			}
			public override string ResolveDeferred(IParameterCollection context)
			{
				string val = (string)nestedWriter.GetValue(context);
				// Braces and whitespace are stripped only for the emptiness test; the untrimmed
				// text is what gets returned. "{ }" yields EmptyValue, and because TrimStart
				// removes all leading braces, "{{}}" does too.
				string trimmedVal = val.TrimStart('{').TrimEnd('}').Trim();
				if (String.IsNullOrEmpty(trimmedVal))
					return this.EmptyValue;
				else
					return val;
			}
		}
		/// <summary>
		/// Mutable state of one open container. The stack holds references, so the frame pushed by
		/// a Start call is the same object the End call restores. Tail is the last placeholder of
		/// the current run.
		/// </summary>
		private class ContainerFrame 
		{
			public WriterState State;
			public bool HasProperties;
			public PlaceholderNode Tail;

			public ContainerFrame(WriterState state, bool hasProperties = false, PlaceholderNode tail = null)
			{
				this.State = state;
				this.HasProperties = hasProperties;
				this.Tail = tail;
			}
		}
		/// <summary>
		/// Empty means nothing is open; ObjectOpen and ArrayOpen mean just after { or [ with no
		/// content; EntryWritten and ElementWritten mean at least one member or element is written;
		/// PropertyNamed means a name and colon are written and a value is expected.
		/// </summary>
		private enum WriterState
		{
			Empty = 0,
			ObjectOpen = 1,
			EntryWritten = 2,
			ArrayOpen = 3,
			ElementWritten = 4,
			PropertyNamed = 5
		}
	}
}
