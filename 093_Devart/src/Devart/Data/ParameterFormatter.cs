/*
 * Formats values as percent-encoded query-string text. The base formatter's result for each value
 * goes through Uri.EscapeDataString, with a null result becoming empty, and FormatValue2 appends
 * the encoded text. Placeholders that are ExpressionRule render themselves from the parameter
 * collection, and all other placeholders go to the base formatter.
 */
using System;
using System.Data;

namespace Devart.Data
{
	internal class ParameterFormatter : ValueFormatterBase
	{
		public void FormatValue2(object value, DbType dbType = DbType.String, ColumnMetadata field = null)
		{
			this.AppendText(FormatValue(value, dbType, field));
		}

		protected override string FormatValue(object value, DbType dbType, ColumnMetadata field)
		{
			// For example, a base result of a b&c becomes a%20b%26c.
			return Uri.EscapeDataString(base.FormatValue(value, dbType, field) ?? string.Empty); // a query string value, percent-encoded
		}

		protected override string FormatPlaceholder(Placeholder placeholder, IParameterCollection parameters)
		{
			if (placeholder is ExpressionRule)
				return ((ExpressionRule)placeholder).Render(parameters);

			return base.FormatPlaceholder(placeholder, parameters);
		}

		internal abstract class ExpressionRule : ValueFormatterBase.Placeholder
		{
			public abstract string Render(IParameterCollection parameters);

			/// <summary>
			/// Without an index argument, the rule gets an index of -1 and a null field and value.
			/// </summary>
			public ExpressionRule()
				: this(-1)
			{
			}

			public ExpressionRule(int index)
				: this(index, null, null)
			{
			}

			public ExpressionRule(int index, ColumnMetadata field, object value = null)
				: base(index, field, value)
			{
			}
		}
	}
}
