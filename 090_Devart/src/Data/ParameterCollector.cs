/*
 * Walks a parsed SQL tree with a visitor and gathers its SqlParameter nodes into a
 * ParameterCollection, one entry per distinct name.
 */
using System.Data;

using Devart.Data.Expressions;

namespace Devart.Data
{
    internal static class ParameterCollector
    {
        internal static CommandContext CollectParameters(SqlNode node)
        {
            // The result is null when the tree has no parameter nodes, because the collection is
            // created only on the first visit.
            using (ParameterVisitor collector = new ParameterVisitor())
            {
                node.Accept(collector);
                return collector.GetParameters();
            }
        }

        private sealed class ParameterVisitor: SqlVisitor
        {
            private ParameterCollection parameters;

            internal CommandContext GetParameters()
            {
                return this.parameters;
            }

            internal override void VisitParameter(SqlParameter expr)
            {
                if (parameters == null)
                    parameters = new ParameterCollection();

                // The first occurrence of a name (compared ignoring case) fixes the parameter's
                // type, and later occurrences with another type are ignored. An Unknown type
                // becomes DbType.String, since ToDbType would throw on it.
                if (!parameters.Contains(expr.Name))
                {
                    if (expr.DataType != SqlDataType.Unknown)
                        parameters.Add(expr.Name, DataTypeMapper.ToDbType(expr.DataType));
                    else
                        parameters.Add(expr.Name, DbType.String);
                }
            }
        }
    }
}
