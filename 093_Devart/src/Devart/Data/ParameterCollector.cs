/*
 * Gathers the distinct parameters referenced anywhere in a SQL tree into a new collection. It
 * returns null when the tree references none, because the collection is created only at the first
 * parameter met.
 */
using System;
using System.Data;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data
{
	internal static class ParameterCollector
	{
		internal static ParameterSet Collect(SqlNode node)
		{
			using (ParameterCollector.ParameterVisitor visitor = new ParameterCollector.ParameterVisitor())
			{
				node.Accept(visitor);
				return visitor.Result();
			}
		}

		private sealed class ParameterVisitor : SqlVisitor
		{
			internal ParameterSet Result()
			{
				return this.parameters;
			}
			internal override void VisitParameter(SqlParameter expr)
			{
				if (this.parameters == null)
					this.parameters = new ParameterCollection();
				if (!this.parameters.Contains(expr.Name))
				{
					// A name seen twice keeps the first occurrence's type, and an untyped
					// parameter (DataType 0) defaults to String.
					if (expr.DataType != 0)
					{
						this.parameters.AddParameter(expr.Name, SqlTypeMapper.ToDbType(expr.DataType), null);
						return;
					}
					this.parameters.AddParameter(expr.Name, System.Data.DbType.String, null);
				}
			}
			private ParameterCollection parameters;
		}
	}
}
