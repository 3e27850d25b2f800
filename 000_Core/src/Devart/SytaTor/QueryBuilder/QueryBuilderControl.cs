using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The query builder's host of its statement (no file held it; written from what 004's diagram, transmitters, editors
  /// and the query builder dialog call): the connection's language service, name rules, statement analyzer and SQL
  /// generator, the statement being designed, the actions done on it with their undo, and the statement's SQL text.
  /// The diagram and the clause editors that 004 puts on it are not in yet.
  /// </summary>
  public class QueryBuilderControl : UserControl
  {
    private IDataConnectionSupport connectionSupport;
    private readonly UndoManager undoManager = new UndoManager();

    /// <summary>The builder of a document's view (none in the query builder dialog); the connection is set after.</summary>
    public QueryBuilderControl(IDocumentView documentView)
    {
      DocumentView = documentView;
    }

    public IDocumentView DocumentView { get; private set; }

    /// <summary>The connection whose tables the query names; setting it starts an empty SELECT of its provider.</summary>
    public IDataConnectionSupport ConnectionSupport
    {
      get { return connectionSupport; }
      set
      {
        connectionSupport = value;
        if (value == null)
          return;
        IDatabaseProviderObjectFactory factory = value.Factory;
        LanguageService = (IDbLanguageService)factory.CreateObject("LanguageService");
        SqlGenerator = factory.CreateObject("SqlGenerator") as SqlGenerator;
        Analyzer = new SelectStatementAnalyzer(value);
        SetStatement(new SelectStatement(LanguageService, null));
      }
    }

    private void SetStatement(SelectStatement statement)
    {
      IDatabaseProviderObjectFactory factory = connectionSupport.Factory;
      statement.NameConverter = (SchemaObjectNameConverter)factory.CreateObject("SchemaObjectNameConverter");
      statement.Operators = factory.CreateObject("Operators") as Operators;
      statement.Functions = new Functions();
      RootStatement = statement;
      undoManager.DiscardFrom(null);
      Modified = false;
      statement.OnChanged(null);
    }

    /// <summary>Loads a query's text into the builder, its names bound to the connection's tables; false where it is no SELECT the parser reads.</summary>
    public bool ParseText(string text)
    {
      SelectStatement statement;
      try
      {
        statement = LanguageService.GetExpression(text, CodeContext.Unknown) as SelectStatement;
      }
      catch (ParsingFailException)
      {
        return false;
      }
      if (statement == null)
        return false;
      Analyzer.ResolveReferences(statement);
      SetStatement(statement);
      return true;
    }

    public IDbLanguageService LanguageService { get; private set; }

    public SqlGenerator SqlGenerator { get; private set; }

    /// <summary>Reads the text of a clause that an action puts into the statement (names bound to the connection's tables).</summary>
    public ISelectStatementAnalyzer Analyzer { get; private set; }

    public SelectStatement RootStatement { get; private set; }

    public SelectStatement CurrentStatement
    {
      get { return RootStatement; }
    }

    public SelectStatement CurrentSelectStatement
    {
      get { return CurrentStatement; }
    }

    /// <summary>The kind of the root statement.</summary>
    public DesignStatementType StatementType
    {
      get { return RootStatement == null ? DesignStatementType.Select : RootStatement.StatementType; }
    }

    /// <summary>The kind of the statement shown now, by which the clause editors are picked.</summary>
    public DesignStatementType CurrentStatementType
    {
      get { return CurrentStatement == null ? DesignStatementType.Select : CurrentStatement.StatementType; }
    }

    /// <summary>Whether the root statement names nothing yet.</summary>
    public bool IsEmpty
    {
      get { return RootStatement == null || RootStatement.IsEmpty; }
    }

    public bool Modified { get; private set; }

    public UndoManager UndoManager
    {
      get { return undoManager; }
    }

    public UndoManager GetUndoManager()
    {
      return undoManager;
    }

    public void DoAction(ISelectStatementUndoUnit action)
    {
      if (action != null)
        action.Do(undoManager);
    }

    /// <summary>Does the actions in their order (the first that fails stops the rest with its exception).</summary>
    public void ExecuteActions(IList<ISelectStatementUndoUnit> actions)
    {
      foreach (ISelectStatementUndoUnit action in actions)
        DoAction(action);
    }

    /// <summary>The SQL text of the statement designed (the database is the one a script state would name; unused here).</summary>
    public string GetStatementText(string database)
    {
      return SqlGenerator.Generate(RootStatement, false);
    }

    /// <summary>An action (or its undo) changed the statement.</summary>
    internal void OnStatementChanged(SelectStatement statement, IOleUndoUnit action)
    {
      Modified = true;
      statement.OnChanged(action);
    }
  }
}
