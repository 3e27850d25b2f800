/*
 * Collects literal query text and the points where parameter values must be spliced in, then
 * renders the final string with each value converted by its DbType. AppendText only grows
 * queryText. Each placeholder is filed under the text length at the moment it is registered, so it
 * must be added right after the text that precedes it. Render walks those positions, copying the
 * text between them and formatting each placeholder from the parameter collection. Derived classes
 * can change the null, boolean and date texts through the virtual properties, or override the
 * format methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Devart.Data
{
	internal abstract class ValueFormatterBase : ExpressionBase, IParamFormatter
	{
		private string stringFormat;
		private string nullText;
		private string trueText;
		private string falseText;
		private string dateFormat;
		private string timeFormat;
		private string dateTimeFormat;

		protected string queryText = "";
		/// <summary>
		/// Key is an offset into queryText; several placeholders at one offset render in the order
		/// they were added.
		/// </summary>
		protected Dictionary<int, List<Placeholder>> segmentsByPosition;

		public ValueFormatterBase()
		{
			segmentsByPosition = new Dictionary<int, List<Placeholder>>();
			StringFormat = "{0}";
			NullText = "null";
			TrueText = "true";
			FalseText = "false";
			DateFormat = "yyyy-MM-dd";
			TimeFormat = "HH:mm:ss";
			DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
		}

		public virtual string StringFormat { get { return stringFormat; } set { stringFormat = value; } }
		public virtual string NullText { get { return nullText; } set { nullText = value; } }
		public virtual string TrueText { get { return trueText; } set { trueText = value; } }
		public virtual string FalseText { get { return falseText; } set { falseText = value; } }
		public virtual string DateFormat { get { return dateFormat; } set { dateFormat = value; } }
		public virtual string TimeFormat { get { return timeFormat; } set { timeFormat = value; } }
		public virtual string DateTimeFormat { get { return dateTimeFormat; } set { dateTimeFormat = value; } }

		public void AppendText(string arg)
		{
			queryText += arg;
		}

		public virtual Placeholder AddPlaceholder(int index, ColumnMetadata mdField = null, object value = null)
		{
			var placeholder = new Placeholder(index, mdField, value);
			RegisterPlaceholder(placeholder);
			return placeholder;
		}

		public virtual Placeholder AddArrayPlaceholder(int index, ColumnMetadata mdField, string propertyName)
		{
			var placeholder = new ArrayPlaceholder(index, mdField, propertyName);
			RegisterPlaceholder(placeholder);
			return placeholder;
		}

		public void RegisterPlaceholder(Placeholder placeholder)
		{
			if (!segmentsByPosition.ContainsKey(queryText.Length))
				segmentsByPosition.Add(queryText.Length, new List<Placeholder>());

			segmentsByPosition[queryText.Length].Add(placeholder);
		}

		/// <summary>
		/// Copies text up to each key, then that key's placeholders, then any tail. Keys are read
		/// in enumeration order and must ascend, or Substring gets a negative length. Example:
		/// queryText "a=&amp;b=" with keys 2 and 5 yields "a=", value one, "&amp;b=", value two,
		/// and no tail, since start equals the length.
		/// </summary>
		public virtual object Render(IParameterCollection parameters)
		{
			StringBuilder sqlText = new StringBuilder();
			int start = 0;

			foreach (var pair in segmentsByPosition)
			{
				sqlText.Append(queryText.Substring(start, pair.Key - start));

				foreach (Placeholder placeholder in pair.Value)
					sqlText.Append(FormatPlaceholder(placeholder, parameters));

				start = pair.Key;
			}

			if (start < queryText.Length)
				sqlText.Append(queryText.Substring(start, queryText.Length - start));

			return sqlText.ToString();
		}

		protected virtual string FormatPlaceholder(Placeholder placeholder, IParameterCollection parameters)
		{
			// Position indexes the parameter collection. Only a null value falls back to the
			// placeholder's value; a DBNull value renders as NullText.
			var value = parameters[placeholder.Position].Value;
			if (value == null)
				value = placeholder.Value;

			if (placeholder is ArrayPlaceholder)
				return FormatArrayPlaceholder((ArrayPlaceholder)placeholder, value);

			return FormatValue(value, parameters[placeholder.Position].DbType, placeholder.Descriptor);
		}

		protected virtual string FormatValue(object value, DbType paramType, ColumnMetadata pipeField)
		{
			if (value == null || value is DBNull)
				return NullText;

			// Enum fields map to the option's Value, matching first on Name and then on Value,
			// ignoring case; an unmatched value passes through unchanged.
			if (pipeField != null && value != null && !(value is DBNull) && pipeField.EnumValues != null && pipeField.EnumValues.Length > 0)
			{
				var pipeFieldOption = pipeField.EnumValues.FirstOrDefault(f => string.Equals(f.Name, value.ToString(), StringComparison.InvariantCultureIgnoreCase))
					?? pipeField.EnumValues.FirstOrDefault(f => string.Equals(f.Value, value.ToString(), StringComparison.InvariantCultureIgnoreCase));
				if (pipeFieldOption != null)
					value = pipeFieldOption.Value;
			}

			switch (paramType)
			{
				case DbType.AnsiString:
				case DbType.String:
				case DbType.AnsiStringFixedLength:
				case DbType.StringFixedLength:
					if (value is DateTime)
					{
						DateTime dt = (DateTime)value;
						// A DateTime whose time of day is zero ticks uses DateFormat; any other
						// time uses DateTimeFormat.
						if (dt.TimeOfDay.Ticks == 0)
							return string.Format(StringFormat, dt.ToString(DateFormat, CultureInfo.InvariantCulture));
						else
							return string.Format(StringFormat, dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
					}
					else
					{
						return string.Format(StringFormat, value);
					}
				case DbType.Date:
					// String input is parsed with DateTime.Parse under the current culture; any
					// other non-DateTime value fails the cast.
					return (value is string ? DateTime.Parse((string)value) : (DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
				case DbType.DateTime:
				case DbType.DateTime2:
					return (value is string ? DateTime.Parse((string)value) : (DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
				case DbType.Time:
					// A TimeSpan is added to DateTime.MinValue, so only its time-of-day part
					// shows: 25 hours renders as 01:00:00.
					return (value is string ? DateTime.Parse((string)value) : value is TimeSpan ? DateTime.MinValue.Add((TimeSpan)value) : (DateTime)value).ToString(TimeFormat, CultureInfo.InvariantCulture);
				case DbType.Binary:
					// Anything but a non-empty byte array yields an empty string.
					if (value is byte[] && ((byte[])value).Length > 0)
						return Convert.ToBase64String((byte[])value);

					return string.Empty;
				// Accepts a string, a 16-byte array or a Guid; other types fail the cast. Output
				// is the default hyphenated form.
				case DbType.Guid:
					Guid g;
					if (value is string)
						g = new Guid((string)value);
					else if (value is byte[])
						g = new Guid((byte[])value);
					else
						g = (Guid)value;

					return g.ToString();
				case DbType.Boolean:
					// "0" and "1" are mapped by hand, since Convert.ToBoolean parses only "True"
					// or "False" and throws FormatException on other strings.
					if (value is string && (string)value == "0")
						value = false;
					else if (value is string && (string)value == "1")
						value = true;

					if (!Convert.ToBoolean(value))
						return FalseText;

					return TrueText;
				case DbType.Double:
					// g15 keeps at most 15 significant digits, so 1.0/3 renders as
					// 0.333333333333333, always with a period as the decimal separator.
					return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);
				case DbType.Currency:
				case DbType.Decimal:
				case DbType.VarNumeric:
					return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("g29", CultureInfo.InvariantCulture.NumberFormat);
				case DbType.Single:
					return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);
				case DbType.SByte:
					return Convert.ToSByte(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Int16:
					return Convert.ToInt16(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Int32:
					return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Int64:
					return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Byte:
					return Convert.ToByte(value).ToString(CultureInfo.InvariantCulture);
				case DbType.UInt16:
					return Convert.ToUInt16(value).ToString(CultureInfo.InvariantCulture);
				case DbType.UInt32:
					return Convert.ToUInt32(value).ToString(CultureInfo.InvariantCulture);
				case DbType.UInt64:
					return Convert.ToUInt64(value).ToString(CultureInfo.InvariantCulture);
			}

			// DbTypes not listed, such as Object, fall back to the invariant-culture string.
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Derived classes that register an ArrayPlaceholder must override this.
		/// </summary>
		protected virtual string FormatArrayPlaceholder(ArrayPlaceholder arrayPlaceholder, object arrayValue)
		{
			throw new NotSupportedException("Array placeholder is not supported.");
		}

		#region Nested Classes

		/// <summary>
		/// Holds the parameter index to read, the column metadata used for enum mapping and type
		/// formatting, and a fallback value used when the parameter's value is null.
		/// </summary>
		public class Placeholder
		{
			private int position;
			private ColumnMetadata descriptor;
			private Object value;

			public Placeholder(int position)
			{
				this.Position = position;
			}

			public Placeholder(int position, ColumnMetadata descriptor, Object value = null)
				: this(position)
			{
				this.Descriptor = descriptor;
				this.Value = value;
			}

			public int Position
			{
				get { return position; }
				private set { position = value; }
			}

			public ColumnMetadata Descriptor
			{
				get { return this.descriptor; }
				private set { this.descriptor = value; }
			}

			public Object Value
			{
				get { return this.value; }
				private set { this.value = value; }
			}
		}

		public class ArrayPlaceholder : Placeholder
		{
			private string fieldName;

			/// <summary>
			/// Metadata is required, and the fallback value is always null, so array values come
			/// only from the parameter.
			/// </summary>
			public ArrayPlaceholder(int position, ColumnMetadata mdField, string fieldName)
				: base(position, mdField, null)
			{
				if (mdField == null)
					throw new ArgumentNullException("mdField");

				this.FieldName = fieldName;
			}

			public string FieldName
			{
				get { return fieldName; }
				private set { fieldName = value; }
			}
		}

		#endregion
	}
}
