/*
 * Root of the SQL expression tree: each node carries a node type fixed at construction and
 * supports cloning and double-dispatch visiting.
 */
using System;

namespace Devart.Data.Expressions
{
  internal abstract class SqlNode : ICloneable
  {
    private SqlNodeType _type;

    public abstract object Clone();

    internal abstract void Accept(SqlVisitor visitor);

    internal abstract SqlNode Accept(SqlRewriter visitor);

    internal SqlNode(SqlNodeType type) => this._type = type;

    internal SqlNodeType Type => this._type;
  }
}
