/*
 * SQL Server versions of the completion code contexts, each built from a CodeContexts name passed
 * to its constructor. A constructor widens what its base context offers by adding declaration
 * types through AddType, and may switch on named properties with SetProperty. Some classes also
 * override DeclarationFilterPredicate, which receives a candidate declaration, the syntax context
 * and the caret position. These overrides either accept a special case outright or pass the
 * decision on to ColumnContext.FilterColumns or to the base predicate.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlSetContext : SetContext
  {
    /// <summary>
    /// Adds schema-level owners and table-shaped sources (CTEs, synonyms, table-valued and
    /// change-source functions) to the base set context. It also turns on parameter info, the ban
    /// on multi-part identifiers and grouping of columns by table.
    /// </summary>
    public SqlSetContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Server |
        DeclarationType.Synonym | DeclarationType.ChangeSourceFunction | DeclarationType.TableValuedFunction);

      this.SetProperty("ParameterInfoAllowed", true);
      this.SetProperty("MultiPartIdentifierProhibited", true);
      this.SetProperty("GroupColumnsByTables", true);
    }

    /// <summary>
    /// Every candidate, whatever its type, is judged by ColumnContext.FilterColumns, the same rule
    /// SqlSetValueContext uses.
    /// </summary>
    public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
    {
      return ColumnContext.FilterColumns(declaration, syntaxContext, position);
    }
  }

  internal class SqlSetValueContext : SetValueContext
  {
    public SqlSetValueContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.CteTable | DeclarationType.Schema |
        DeclarationType.Synonym | DeclarationType.LinkedServer | DeclarationType.Server);

      this.SetProperty("GroupColumnsByTables", true);
    }

    public override bool DeclarationFilterPredicate(
      IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
    {
      return ColumnContext.FilterColumns(declaration, syntaxContext, position);
    }
  }

  internal class SqlSetVariableValueContext : DefaultValueContext
  {
    /// <summary>
    /// Widens the default value context with columns, cursors, cursor variables and parameters,
    /// tables, views, table-valued functions and CLR data types.
    /// </summary>
    public SqlSetVariableValueContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.Column | DeclarationType.Cursor | DeclarationType.CursorVariable |
        DeclarationType.CursorParameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction |
        DeclarationType.ClrDataType);
    }
  }

  /// <summary>
  /// TopClauseContext derives from this class, so the schemas and system variables added here are
  /// offered there too.
  /// </summary>
  internal class SqlSingleValueExpression : ExpressionContext
  {
    public SqlSingleValueExpression(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.Schema | DeclarationType.SystemVariable);
    }
  }

  internal class SqlTableColumnContext : TableColumnContext
  {
    public SqlTableColumnContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.Column, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Schema,
        DeclarationType.Variable | DeclarationType.Parameter);
    }

    /// <summary>
    /// A variable or parameter passes only when IsTableSource is true for it, so it never reaches
    /// the base predicate; any other declaration type goes to the base.
    /// </summary>
    public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
    {
      if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
        return declaration.IsTableSource();

      return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
    }
  }

  internal class SqlTableContext : TableContext
  {
    public SqlTableContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.Schema);
    }
  }

  /// <summary>
  /// SqlTableParameterTypeContext adds the same UserTableType to the same base, so the two
  /// constructors add identical types.
  /// </summary>
  internal class SqlTableDataTypeContext : SqlDataTypeContext
  {
    public SqlTableDataTypeContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.UserTableType);
    }
  }

  internal class SqlTableParameterTypeContext : SqlDataTypeContext
  {
    public SqlTableParameterTypeContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.UserTableType);
    }
  }

  internal class SqlTableSourceContext : SqlCommonTableSourceContext
  {
    public SqlTableSourceContext(CodeContexts name)
      : base(name)
    {
      // Alongside the added declaration types, ExcludeFunction is handed over as the keyword
      // filter.
      this.AddType(
        DeclarationType.Variable |
        DeclarationType.Parameter |
        DeclarationType.TableValuedFunction |
        DeclarationType.BuiltInTableFunction |
        DeclarationType.Server,
        ExcludeFunction);

      this.SetProperty("ParameterInfoAllowed", true);
    }

    /// <summary>
    /// Returns true for every keyword flagged as a function except the one whose text is exactly
    /// UPDATE; the comparison is case-sensitive, so "update" would still return true.
    /// </summary>
    private bool ExcludeFunction(KeywordItem keyword)
    {
      return keyword.IsFunction && keyword.Text != "UPDATE"; // $identity etc.
    }


    public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
    {
      // An xml-typed variable or parameter is accepted before the base predicate runs, so it is
      // offered even where the base rule would reject it.
      if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
      {
        if (IsXmlVariable(declaration as ITypedDeclaration))
          return true;
      }
      return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
    }

    /// <summary>
    /// Builds the copy through this class's own constructor with the same Id, then passes it to
    /// CopyTo, so the returned object is a SqlTableSourceContext rather than a base-type instance.
    /// </summary>
    public override object Clone()
    {
      SqlTableSourceContext context = new SqlTableSourceContext(Id);
      CopyTo(context);
      return context;
    }

    /// <summary>
    /// False when the declaration is not an ITypedDeclaration (the caller's as-cast then yields
    /// null) or has no DataTypeInfo; the name match ignores case, so "XML" and "Xml" both count.
    /// </summary>
    private bool IsXmlVariable(ITypedDeclaration declaration)
    {
      return
        declaration != null &&
        declaration.DataTypeInfo != null &&
        string.Equals(declaration.DataTypeInfo.Name, "xml", StringComparison.InvariantCultureIgnoreCase);

    }
  }

  internal class SqlTableTypeCreateColumnContext : CodeContext
  {
    /// <summary>
    /// Passes its masks and KeywordFilter.ExcludeFunction straight to the CodeContext constructor
    /// instead of extending a specialised base, then enables parameter info.
    /// </summary>
    public SqlTableTypeCreateColumnContext(CodeContexts name)
      : base(name,
        DeclarationType.Column | DeclarationType.BuiltInFunction | DeclarationType.SystemVariable,
        DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table | DeclarationType.Variable | DeclarationType.Parameter,
        DeclarationType.Table | DeclarationType.Variable | DeclarationType.Parameter, KeywordFilter.ExcludeFunction)
    {
      SetProperty("ParameterInfoAllowed", true);
    }
  }

  internal class SqlTriggerOwnerContext : TriggerOwnerContext
  {
    public SqlTriggerOwnerContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.Schema);
    }
  }

  internal class SqlUpdateFunctionContext : CodeContext
  {
    public SqlUpdateFunctionContext(CodeContexts name)
      : base(name, DeclarationType.Column, DeclarationType.Table | DeclarationType.View | DeclarationType.Database | DeclarationType.Schema, DeclarationType.Table | DeclarationType.View)
        // triggers support UPDATE calls for views, too
    { }
  }

  internal class SqlValueContext : ExpressionContext
  {
    public SqlValueContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Server | DeclarationType.SystemVariable);
    }

    /// <summary>
    /// A column that is a ReferenceDeclaration, or whose parent is one, is decided only by
    /// GetRelativePos against the caret and never reaches the base predicate; all other
    /// declarations go to the base.
    /// </summary>
    public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
    {
      ReferenceDeclaration rd;
      if (declaration.Type == DeclarationType.Column && ((rd = declaration as ReferenceDeclaration) != null || (rd = declaration.Parent as ReferenceDeclaration) != null))
          return rd.GetRelativePos(position) < 0; // show columns as suggestion if they were added on this step
      return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
    }

    /// <summary>
    /// Accepts every variable, whatever the declaration.
    /// </summary>
    protected override bool IsVariableAllowed(IDeclaration declaration)
    {
      return true;
    }
  }

  /// <summary>
  /// Inherits schemas and system variables from SqlSingleValueExpression and adds table-valued
  /// functions on top.
  /// </summary>
  internal class TopClauseContext : SqlSingleValueExpression
  {
    public TopClauseContext(CodeContexts name)
      : base(name)
    {
      this.AddType(DeclarationType.TableValuedFunction);
    }
  }
}
