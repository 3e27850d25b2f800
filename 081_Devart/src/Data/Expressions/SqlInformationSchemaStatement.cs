/*
 * Wraps a single statement node in a node tagged InformationSchema. Clone builds a new wrapper
 * around the same Statement reference rather than a copy of it. Both Accept overloads throw
 * NotSupportedException, so this node cannot be handed to a rewriter or visitor.
 */
namespace Devart.Data.Expressions
{
  using System;

  internal sealed class SqlInformationSchemaStatement : SqlNode
  {
    private SqlNode stmt;

    internal SqlInformationSchemaStatement(SqlNode statement)
      : base(SqlNodeType.InformationSchema)
    {
      this.Statement = statement;
    }

    internal SqlNode Statement
    {
      get { return stmt; }
      private set { stmt = value; }
    }

    public override object Clone()
    {
      return new SqlInformationSchemaStatement(this.Statement);
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      throw new NotSupportedException();
    }

    internal override void Accept(SqlVisitor visitor)
    {
      throw new NotSupportedException();
    }
  }
}
