/*
 * Builds SQL text by appending formatted values. Each value passes through the base formatting and
 * then ValueConverter2.ReplaceUnicode. Placeholders that are ConditionNode objects render
 * themselves through FormatCondition instead of the base rendering.
 */
using System.Data;
using SqlShimLanguage = Devart.Data.ParameterCollection2;
using DotNetValue = Devart.Data.ParameterCollection2.ParameterPlaceholder;

namespace Devart.Data
{
	#region SqlLiteralWriter

	internal class SqlLiteralWriter : SqlShimLanguage
	{
		public SqlLiteralWriter()
		{
		}

		public void AddValue(object val, DbType type = DbType.String, ColumnMetadata column = null)
		{
			Add(FormatValue(val, type, column));
		}
		public void Add(string text) { AppendText(text); }
		protected override string FormatValue(object val, DbType type, ColumnMetadata column)
		{
			return ValueConverter2.ReplaceUnicode(base.FormatValue(val, type, column));
		}
		protected override string RenderPlaceholder(DotNetValue val, IParameterCollection command)
		{
			if (val is ConditionNode)
				return ((ConditionNode)val).FormatCondition(command);

			return base.RenderPlaceholder(val, command);
		}

		/// <summary>
		/// A placeholder whose text comes from FormatCondition. The parameterless constructor
		/// passes source index -1 and no column.
		/// </summary>
		internal abstract class ConditionNode : DotNetValue
		{
			public ConditionNode() : this(-1)
			{
			}
			public ConditionNode(int sourceIndex) : this(sourceIndex, null)
			{
			}
			public ConditionNode(int sourceIndex, ColumnMetadata column, object val = null) : base(sourceIndex, column, val)
			{
			}

			public abstract string FormatCondition(IParameterCollection command);
		}
	}

	#endregion

}
