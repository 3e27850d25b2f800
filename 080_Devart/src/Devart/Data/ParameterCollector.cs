/*
 * Walks an SQL expression tree and builds a parameter collection with one entry per distinct
 * parameter name. Each entry has a null value and a DbType taken from the node's declared type.
 */
using Devart.Data.Expressions;
using System.Data;

namespace Devart.Data
{
  internal static class ParameterCollector
  {
    internal static IParameterCollection CollectParameters(SqlNode node)
    {
      using (ParameterCollector.ParameterCollectingVisitor visitor = new ParameterCollector.ParameterCollectingVisitor())
      {
        node.Accept((SqlVisitor) visitor);
        // Returns null when the tree holds no parameter nodes, because the collection is only
        // created on the first visit.
        return visitor.GetParameters();
      }
    }

    private sealed class ParameterCollectingVisitor : SqlVisitor
    {
      private ParameterCollection parameters;

      internal IParameterCollection GetParameters()
      {
        return this.parameters;
      }

      internal override void VisitParameter(SqlParameter expr)
      {
        if (this.parameters == null)
          this.parameters = new ParameterCollection();
        // Names compare case-insensitively, so for 'id' and 'ID' the first occurrence fixes the
        // DbType and the later one is skipped.
        if (this.parameters.Contains(expr.Name))
          return;
        if (expr.DataType != SqlDataType.Unknown)
          this.parameters.Add(expr.Name, TypeMapper.ToDbType(expr.DataType), (object) null);
        else
          this.parameters.Add(expr.Name, DbType.String, (object) null);
      }
    }
  }
}
