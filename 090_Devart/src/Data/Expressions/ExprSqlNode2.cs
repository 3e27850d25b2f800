/*
 * Declares nodes of a SQL expression tree: joins, CASE, EXISTS, NULL, BETWEEN, CAST, sort items,
 * core function calls, and DDL nodes that declare, drop or refresh tables. Every class passes its
 * SqlNodeType to the base constructor. Clone deep-copies child nodes and copies plain values
 * directly. Each class has two Accept overloads: one hands the node to a SqlVisitor, and the other
 * hands it to a SqlRewriter and returns whatever node the rewriter gives back. SqlJoin is itself a
 * SqlInput, so a join can be the Left or Right of another join.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions {
  // JOIN clause
  internal sealed class SqlJoin : SqlInput {
    /// <summary>
    /// The constructor sets none of these fields. A join built without a Condition keeps it null,
    /// and Clone carries the null over.
    /// </summary>
    internal SqlJoinType JoinType;
    internal SqlInput Left;
    internal SqlInput Right;
    internal SqlNode Condition;

    internal SqlJoin()
      : base(SqlNodeType.Join)
    {
    }

    public override object Clone()
    {
      SqlJoin jc = new SqlJoin();
      // Alias and Scoped come from SqlInput. Copying them lets the clone keep the same alias and
      // scope setting.
      jc.Alias = Alias;
      jc.Scoped = Scoped;
      jc.JoinType = JoinType;
      if (Left != null)
        jc.Left = (SqlInput)Left.Clone();
      if (Right != null)
        jc.Right = (SqlInput)Right.Clone();
      if (Condition != null)
        jc.Condition = (SqlNode)Condition.Clone();
      return jc;
    }

    /// <summary>
    /// The result is whatever the rewriter's VisitJoin returns.
    /// </summary>
    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitJoin(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitJoin(this);
    }

  } // SqlJoin

  // CASE statement
  internal sealed class SqlCase : SqlNode {
    internal SqlNode Input;
    internal List<SqlNode> When;
    internal List<SqlNode> Then;
    internal SqlNode Else;

    internal SqlCase() : base(SqlNodeType.Case)
    {
      // Both lists start empty, so a CASE with no branches has When and Then counts of zero rather
      // than null.
      When = new List<SqlNode>();
      Then = new List<SqlNode>();
    }

    internal bool IsSimpleFormat
    {
      // True exactly when Input is set. Clone preserves the answer because it copies Input
      // whenever Input is present.
      get { return Input != null; }
    }

    public override object Clone()
    {
      SqlCase c = new SqlCase();
      if (Input != null)
        c.Input = (SqlNode)Input.Clone();
      if (Else != null)
        c.Else = (SqlNode)Else.Clone();
      // If When has been set to null, the clone keeps the empty list from its constructor rather
      // than null.
      if (When != null)
      {
        c.When = new List<SqlNode>(When.Count);
        // Items are cloned in order, so the n-th When still sits at the same index as the n-th
        // Then in the clone.
        foreach (var item in When)
          c.When.Add((SqlNode)item.Clone());
      }
      if (Then != null)
      {
        c.Then = new List<SqlNode>(Then.Count);
        foreach (var item in Then)
          c.Then.Add((SqlNode)item.Clone());
      }
      return c;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitCase(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitCase(this);
    }

  } // SqlCase

  // EXISTS statement
  internal sealed class SqlExists : SqlNode {
    internal SqlInput Argument;

    internal SqlExists()
      : base(SqlNodeType.Exists)
    {
    }

    public override object Clone()
    {
      SqlExists e = new SqlExists();
      // Argument is a SqlInput, and its whole subtree is copied.
      if (Argument != null)
        e.Argument = (SqlInput)Argument.Clone();
      return e;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitExists(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitExists(this);
    }
  } // SqlExists

  // NULL statement
  internal sealed class SqlNull : SqlNode {
    internal SqlNull()
      : base(SqlNodeType.Null)
    {
    }

    public override object Clone()
    {
      // The node has no fields, so a fresh instance is an exact copy.
      return new SqlNull();
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitNull(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitNull(this);
    }
  }

  // BETWEEN statement
  internal sealed class SqlBetween : SqlNode {
    internal SqlNode Argument;
    internal SqlNode Begin;
    internal SqlNode End;

    internal SqlBetween() : base(SqlNodeType.Between)
    {
    }
    /// <summary>
    /// Sets all three operands at once. The parameterless constructor leaves them null.
    /// </summary>
    internal SqlBetween(SqlNode argument, SqlNode begin, SqlNode end)
      : this()
    {
      Argument = argument;
      Begin = begin;
      End = end;
    }

    public override object Clone()
    {
      SqlBetween b = new SqlBetween();
      if (Argument != null)
        b.Argument = (SqlNode)Argument.Clone();
      if (Begin != null)
        b.Begin = (SqlNode)Begin.Clone();
      if (End != null)
        b.End = (SqlNode)End.Clone();
      return b;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitBetween(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitBetween(this);
    }

  } // SqlBetween

  // CAST statement
  internal sealed class SqlCast : SqlNode {
    internal SqlNode Input;
    internal string TypeName;

    internal SqlCast() : base(SqlNodeType.Cast)
    {
    }

    public override object Clone()
    {
      SqlCast c = new SqlCast();
      if (Input != null)
        c.Input = (SqlNode)Input.Clone();
      // TypeName is a string, so it is shared rather than cloned, which is enough because strings
      // cannot change.
      c.TypeName = TypeName;
      return c;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitCast(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitCast(this);
    }

  } // SqlCast

  // Specifies sorting argument
  internal sealed class OrderItem : SqlNode {
    internal SqlNode Argument;
    internal bool Ascending;

    internal OrderItem(SqlNode argument, bool asc)
      : base(SqlNodeType.OrderItem)
    {
      Argument = argument;
      Ascending = asc;
    }

    public override object Clone()
    {
      SqlNode newArg = null;
      if (Argument != null) newArg = (SqlNode)Argument.Clone();
      // Goes through the constructor, so the clone keeps Ascending and a null Argument stays null.
      return new OrderItem(newArg, Ascending);
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitOrderItem(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitOrderItem(this);
    }
  }

  internal sealed class SqlCoreFunction : SqlNode {
    internal string Name;
    internal List<SqlNode> Arguments;

    /// <summary>
    /// This form leaves Arguments null, which is how a function built without an argument list is
    /// represented.
    /// </summary>
    internal SqlCoreFunction(string name)
      : base(SqlNodeType.CoreFunction)
    {
      Name = name;
    }

    internal SqlCoreFunction(string name, List<SqlNode> args)
      : base(SqlNodeType.CoreFunction)
    {
      Name = name;
      // The list is stored as passed, so later changes the caller makes to it show in this node.
      // Clone builds a fresh list.
      Arguments = args;
    }

    public override object Clone()
    {
      SqlCoreFunction func = new SqlCoreFunction(Name);
      // A null Arguments stays null in the clone, and an empty list gives an empty list.
      if (Arguments != null)
      {
        func.Arguments = new List<SqlNode>(Arguments.Count);
        foreach (var item in Arguments)
          func.Arguments.Add((SqlNode)item.Clone());
      }
      return func;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitCoreFunction(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitCoreFunction(this);
    }
  }

  #region DDL
  // Creates table
  internal sealed class SqlTableDeclaration : SqlNode {
    internal string Name;
    internal bool IsTemp;
    /// <summary>
    /// Created empty with each declaration, so Clone can append straight to the new node's list.
    /// </summary>
    internal List<SqlColumnDeclaration> ColumnDeclarations = new List<SqlColumnDeclaration>();

    internal SqlTableDeclaration(string name)
      : base(SqlNodeType.TableDeclaration)
    {
      Name = name;
    }

    /// <summary>
    /// IsTemp is copied, so a clone keeps the temporary flag of the source.
    /// </summary>
    public override object Clone()
    {
      SqlTableDeclaration td = new SqlTableDeclaration(Name);
      td.IsTemp = IsTemp;
      foreach (var cd in ColumnDeclarations)
        td.ColumnDeclarations.Add((SqlColumnDeclaration)cd.Clone());
      return td;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitTableDeclaration(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitTableDeclaration(this);
    }

  } // SqlTableDeclaration

  internal sealed class SqlColumnDeclaration : SqlNode {
    internal string Name;
    internal SqlDataType DataType;
    internal bool NotNull;
    internal bool Key;
    internal bool Unique;
    internal int Precision;
    internal int Scale;
    internal int Length;

    internal SqlColumnDeclaration(string name, SqlDataType dataType, bool key, bool notNull)
      : base(SqlNodeType.ColumnDeclaration)
    {
      Name = name;
      DataType = dataType;
      NotNull = notNull;
      // A key column is always marked Unique, but NotNull comes only from notNull. For example,
      // key true and notNull false give Key true, Unique true and NotNull false.
      if (key)
      {
        Key = true;
        Unique = true;
      }
    }

    public override object Clone()
    {
      // Passing Key to the constructor brings back Unique only for key columns; Unique is then
      // copied explicitly so a non-key column keeps it too.
      SqlColumnDeclaration cd = new SqlColumnDeclaration(Name, DataType, Key, NotNull);
      cd.Unique = Unique;
      cd.Precision = Precision;
      cd.Scale = Scale;
      cd.Length = Length;
      return cd;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitColumnDeclaration(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitColumnDeclaration(this);
    }
  } // SqlColumnDeclaration

  internal sealed class SqlDropTable : SqlNode {
    internal string TableName;
    internal bool IfExists;

    internal SqlDropTable(string tableName)
      : base(SqlNodeType.DropTable)
    {
      TableName = tableName;
      // Defaults to true. Only a later assignment can make it false, and Clone copies that value.
      IfExists = true;
    }

    public override object Clone()
    {
      SqlDropTable dt = new SqlDropTable(TableName);
      dt.IfExists = IfExists;
      return dt;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitDropTable(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitDropTable(this);
    }
  } // SqlDropTable

  internal sealed class SqlRefreshTable : SqlNode {
    internal string TableName;
    internal bool FullRefresh;
    internal bool Force;

    /// <summary>
    /// force defaults to true when omitted, and FullRefresh starts false.
    /// </summary>
    internal SqlRefreshTable(string tableName, bool force = true)
      : base(SqlNodeType.RefreshTable)
    {
      TableName = tableName;
      Force = force;
    }

    public override object Clone()
    {
      SqlRefreshTable rt = new SqlRefreshTable(TableName);
      // FullRefresh is not a constructor argument, so it is copied by hand.
      rt.FullRefresh = FullRefresh;
      // The clone gets the Force value of the source.
      rt.Force = Force;
      return rt;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitRefreshTable(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitRefreshTable(this);
    }
  } // SqlRefreshTable
  #endregion
}
