using System.Data;
using Devart.Common.Grammar;
using Devart.Data.Linq.Sql;

namespace Devart.Data
{
	#region SqlLiteralWriter

	/// <summary>
	/// Literal writer that rewrites Unicode in every formatted literal and lets condition nodes
	/// format themselves.
	/// </summary>
	internal class SqlLiteralWriter : SqlShimLanguage
	{
		public SqlLiteralWriter()
		{
		}

		public void AddValue(object val, DbType type = DbType.String, ColumnDefinition column = null)
		{
			Add(FormatLiteral(val, type, column));
		}
		protected override string FormatLiteral(object val, DbType type, ColumnDefinition column)
		{
			// Every literal, including those from AddValue, passes through ReplaceUnicode after
			// base formatting.
			return ValueConverter2.ReplaceUnicode(base.FormatLiteral(val, type, column));
		}
		protected override string FormatNode(DotNetValue val, IParameterCollection command)
		{
			// Condition nodes render their own text; all other values fall through to the base
			// formatting.
			if (val is ConditionNode)
				return ((ConditionNode)val).FormatCondition(command);

			return base.FormatNode(val, command);
		}

		internal abstract class ConditionNode : DotNetValue
		{
			/// <summary>
			/// A source index of -1 is used when the node has no source position.
			/// </summary>
			public ConditionNode() : this(-1)
			{
			}
			public ConditionNode(int sourceIndex) : this(sourceIndex, null)
			{
			}
			public ConditionNode(int sourceIndex, ColumnDefinition column, object val = null) : base(sourceIndex, column, val)
			{
			}

			public abstract string FormatCondition(IParameterCollection command);
		}
	}

	#endregion

}
