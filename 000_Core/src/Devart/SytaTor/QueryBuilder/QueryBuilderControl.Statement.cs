using System;
using Devart.Ole.UndoManager;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The builder's rules for its statement (written from 004's diagram, transmitters and statement pages): undo tasks,
  /// the object kinds a query takes, the language support, running a statement, and the statement's kind.
  /// </summary>
  public partial class QueryBuilderControl
  {
    private ParentUndoUnit undoTask;
    private int undoTaskDepth;

    /// <summary>From here to EndUndoTask the actions done are one undo step.</summary>
    public void BeginUndoTask()
    {
      if (undoTaskDepth++ == 0)
        undoManager.Open(undoTask = new ParentUndoUnit(string.Empty));
    }

    public void EndUndoTask()
    {
      if (undoTaskDepth == 0 || --undoTaskDepth > 0)
        return;
      undoManager.Close(undoTask, undoTask.IsEmpty ? 0 : 1);
      undoTask = null;
    }

    /// <summary>Whether a query may hold that many tables: an edition with the object limit feature takes CommonConstants' number.</summary>
    public bool CanAddTablesToQuery(int tablesCount)
    {
      return Devart.Shell.ServiceManager.Features == null || !Devart.Shell.ServiceManager.Features.IsAvailable("QueryBuilderObjectNumbersLimit")
        || tablesCount <= CommonConstants.QueryBuilderObjectNumbersLimit;
    }

    /// <summary>Whether the builder designs a UNION of selects (this one designs one select a page).</summary>
    public bool UnionModeOn()
    {
      return false;
    }

    /// <summary>The kinds of database objects a query's FROM list takes (the diagram's drop and the object list).</summary>
    public string[] SupportedObjectTypes
    {
      get { return new[] { "Table", "View" }; }
    }

    /// <summary>What the object list of the query builder dialog lists: the kinds a query takes.</summary>
    public object GetHierarchyContext()
    {
      return SupportedObjectTypes;
    }

    /// <summary>The language support of the connection's provider (its syntax schema).</summary>
    public LanguageServiceBase GetActiveSqlSupport()
    {
      return LanguageService as LanguageServiceBase;
    }

    /// <summary>Whether the SELECT may become another kind of statement: only where the provider's parser reads DML.</summary>
    public bool IsChangeStatementTypeAllowed
    {
      get { LanguageServiceBase language = GetActiveSqlSupport(); return language != null && language.SupportsDmlExpressions; }
    }

    public void ChangeStatementType(DesignStatementType statementType)
    {
      if (statementType != StatementType && !IsChangeStatementTypeAllowed)
        throw new NotSupportedException("The provider's language service reads no " + statementType + " statement");
    }

    /// <summary>Runs a statement of the design (a subquery, a page's statement): its SQL in a new SQL document on the connection.</summary>
    public void ExecuteStatement(StatementBase statement, string title)
    {
      SelectStatement select = statement as SelectStatement;
      if (select != null && connectionSupport != null)
        DocumentUtils.OpenNewSqlDocument(SqlGenerator.Generate(select, false), connectionSupport);
    }
  }
}
