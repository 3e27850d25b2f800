using System;
using Devart.Data.Expressions;

namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The statement builder's steps that SqlParserActions calls on the current builder and that the
  /// select, DML and stored-procedure builders override: a clause node made from the grammar's
  /// arguments, the clause applied to the statement, and the finished statement.
  /// </summary>
  internal partial class SqlNodeBuilderBase
  {
    /// <summary>
    /// A builder that knows no statement has nothing to build.
    /// </summary>
    public virtual SqlNode BuildNode()
    {
      return null;
    }

    /// <summary>
    /// Like the builders' own defaults, a clause the builder does not know is not implemented.
    /// </summary>
    public virtual SqlNode BuildNodeFromArgs(object[] args)
    {
      throw new NotImplementedException(ParserHelper.GetArgument<StmtClauseType>(args, 0).ToString());
    }

    /// <summary>
    /// Clauses the builder does not know are ignored, as the DML builder ignores them.
    /// </summary>
    public virtual void ApplyClause(StmtClauseType clauseType, SqlNode node)
    {
    }
  }
}
