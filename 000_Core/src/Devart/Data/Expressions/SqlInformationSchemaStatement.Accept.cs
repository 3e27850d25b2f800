using System;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Visitors do not walk an information-schema statement: the connection answers it from its
  /// catalog (ConnectionBase) before any visitor or rewriter would reach it, so both Accept methods
  /// refuse it, as 081's copy of this class does.
  /// </summary>
  internal sealed partial class SqlInformationSchemaStatement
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
