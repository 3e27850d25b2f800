/*
 * Node for an aggregate call in the SQL expression tree, holding the aggregation kind, a distinct
 * flag and one argument; Accept routes it to the aggregate handler of the visitor or rewriter.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlAggregateFunction : SqlNode
  {
    internal SqlAggregationType AggregationType;
    internal SqlNode Argument;
    internal bool IsDistinct;

    internal SqlAggregateFunction()
      : base(SqlNodeType.AggregateFunction)
    {
    }

    public override object Clone()
    {
      return (object) new SqlAggregateFunction()
      {
        AggregationType = this.AggregationType,
        IsDistinct = this.IsDistinct,
        Argument = this.Argument != null ? (SqlNode) this.Argument.Clone() : (SqlNode) null
      };
    }

    internal override SqlNode Accept(SqlRewriter visitor) => visitor.VisitAggregateFunction(this);

    internal override void Accept(SqlVisitor visitor) => visitor.VisitAggregateFunction(this);
  }
}
