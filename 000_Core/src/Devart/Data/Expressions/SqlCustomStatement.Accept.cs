using System;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Visitors do not walk a custom statement: the connection runs its raw text itself
  /// (ConnectionBase.ExecuteCustom) before any visitor or rewriter would reach it, so both Accept
  /// methods refuse it (the same rule 081's SqlInformationSchemaStatement states).
  /// </summary>
  internal sealed partial class SqlCustomStatement
  {
    internal override void Accept(SqlVisitor visitor)
    {
      throw new NotSupportedException();
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      throw new NotSupportedException();
    }
  }
}
