using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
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
  /// As the SQL document's Design view it is the document's IQueryBuilder and view control; its statement pages (the
  /// diagram and clause editors of each statement) are 004's, built with it (QueryBuilderControl.Pages.cs).
  /// </summary>
  public partial class QueryBuilderControl : UserControl, IQueryBuilder, IDocumentViewControl, IHelpContextProvider, ICommandTarget
  {
    private IDataConnectionSupport connectionSupport;
    private IDocument document;
    private IHelpContext helpContext;
    private StatementBase currentStatement;
    private ISqlScriptState scriptState;
    private readonly UndoManager undoManager = new UndoManager();

    /// <summary>The builder of a document's view (none in the query builder dialog); the connection is set after.</summary>
    public QueryBuilderControl(IDocumentView documentView)
    {
      DocumentView = documentView;
    }

    public IDocumentView DocumentView { get; private set; }

    /// <summary>The document whose view the builder is (the SQL document sets it once it made the builder).</summary>
    public IDocument Document
    {
      get { return document; }
      set
      {
        document = value;
        if (DocumentAssigned != null)
          DocumentAssigned(this, EventArgs.Empty);
      }
    }

    public event EventHandler DocumentAssigned;

    /// <summary>The builder's help context (F1), made when first asked for; the statement pages add theirs under it.</summary>
    public IHelpContext HelpContext
    {
      get
      {
        if (helpContext == null && ServiceManager.Help != null)
        {
          helpContext = ServiceManager.Help.CreateEmptyHelpContext();
          if (HelpContextCreated != null)
            HelpContextCreated(this, EventArgs.Empty);
        }
        return helpContext;
      }
    }

    public event EventHandler HelpContextCreated;

    /// <summary>The state of the script the query stands in (its database; the analyzer's); a connection starts one on its database.</summary>
    public ISqlScriptState ScriptState
    {
      get { return scriptState; }
      set
      {
        scriptState = value;
        if (Analyzer != null)
          Analyzer.ScriptState = value;
      }
    }

    /// <summary>The database the query's tables are in (the script state's).</summary>
    public string Database
    {
      get { return ScriptState == null ? null : ScriptState.Database; }
      set
      {
        if (ScriptState == null)
          ScriptState = new SqlScriptState();
        ScriptState.Database = value;
      }
    }

    /// <summary>Whether the builder stands in a modal dialog (the query builder dialog), not in a document.</summary>
    public bool IsModal
    {
      get
      {
        Form form = FindForm();
        return form != null && form.Modal;
      }
    }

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
        ScriptState = ScriptState ?? new SqlScriptState { Database = value.Database };
        SetStatement(new SelectStatement(LanguageService, null));
      }
    }

    private void SetStatement(SelectStatement statement)
    {
      IDatabaseProviderObjectFactory factory = connectionSupport.Factory;
      statement.NameConverter = (SchemaObjectNameConverter)factory.CreateObject("SchemaObjectNameConverter");
      statement.Operators = factory.CreateObject("Operators") as Operators;
      statement.Functions = new Functions();
      statement.Analyzer = Analyzer;
      statement.ConnectionSupport = connectionSupport;
      RootStatement = statement;
      currentStatement = null;
      undoManager.DiscardFrom(null);
      Modified = false;
      OnRootStatementSet();
      statement.OnChanged(null);
    }

    /// <summary>A new root statement is designed (004's pages open its page).</summary>
    partial void OnRootStatementSet();

    /// <summary>Empties the design: an empty SELECT of the connection's provider.</summary>
    public void Clear()
    {
      if (connectionSupport != null)
        SetStatement(new SelectStatement(LanguageService, null));
    }

    /// <summary>The Design view is shown (with the design of the text as it was, or of its text parsed anew).</summary>
    public void StartDesign(bool textUnchanged)
    {
      OnRootStatementSet();
    }

    /// <summary>The Design view is left (or its query run): the edit under way is ended; false where it can't be.</summary>
    public bool FinishDesign(bool forExecution)
    {
      return Validate();
    }

    /// <summary>Loads a query's text into the builder, its names bound to the connection's tables; false where it is no SELECT the parser reads.</summary>
    public bool ParseText(string text)
    {
      SelectStatement statement;
      if (LanguageService == null) // no connection yet: nothing reads the text
        return false;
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

    /// <summary>The statement designed (the root one).</summary>
    public SelectStatement GetQueryModel()
    {
      return RootStatement;
    }

    /// <summary>The statement shown now: the SELECT of the open page, else the root statement.</summary>
    public StatementBase CurrentStatement
    {
      get { return currentStatement ?? RootStatement; }
    }

    /// <summary>The SELECT shown now: the current statement, or the subquery an INSERT takes its rows from.</summary>
    public SelectStatement CurrentSelectStatement
    {
      get { InsertStatement insert = CurrentStatement as InsertStatement; return insert != null ? insert.SubQuery : CurrentStatement as SelectStatement; }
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

    public bool Modified { get; set; }

    /// <summary>A change of the design (an action done or undone).</summary>
    public event EventHandler Changed;

    /// <summary>Whether the document has a design to keep: a statement that names something.</summary>
    public bool HasDataToSerialize
    {
      get { return !IsEmpty; }
    }

    /// <summary>The design comes back from the document's text, which the document parses first; no layout of its own is read.</summary>
    public void LoadFromXml(XmlReader reader)
    {
    }

    /// <summary>The design is kept in the document's text; no layout of its own is written.</summary>
    public void SaveToXml(XmlWriter writer, bool isUndo = false)
    {
    }

    public UndoManager UndoManager
    {
      get { return undoManager; }
    }

    object IQueryBuilder.UndoManager
    {
      get { return undoManager; }
    }

    public UndoManager GetUndoManager()
    {
      return undoManager;
    }

    /// <summary>Does the action, unless actions are suspended (while the views are rebuilt from the statement).</summary>
    public void DoAction(ISelectStatementUndoUnit action)
    {
      if (action != null && suspendedActions == 0)
        action.Do(undoManager);
    }

    private int suspendedActions;

    /// <summary>From here to ResumeActionExecution the views' changes make no actions (they follow the statement).</summary>
    public void SuspendActionExecution()
    {
      suspendedActions++;
    }

    public void ResumeActionExecution()
    {
      if (suspendedActions > 0)
        suspendedActions--;
    }

    /// <summary>Whether the views are being brought in line with the statement (their changes make no actions).</summary>
    public bool IsUpdating()
    {
      return suspendedActions > 0;
    }

    /// <summary>Shows the selected object's properties again (the statement changed under them).</summary>
    public void UpdateProperties()
    {
      IPropertyBrowserService browser = ServiceManager.PropertyBrowser;
      if (browser != null)
        browser.UpdateSelectedObject(true);
    }

    private readonly Devart.Shell.Common.CommandTargetHelper commands = new Devart.Shell.Common.CommandTargetHelper();

    public string ShortcutContext
    {
      get { return string.Empty; }
    }

    /// <summary>The builder's own commands (the statement kind's), registered by its pages and views.</summary>
    public void RegisterCommandHandlers(string commandName, string commandGroup, Devart.Shell.CommandHandler invokeHandler, Devart.Shell.CommandHandler updateHandler)
    {
      commands.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return commands.UpdateCommand(command, instance);
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return commands.InvokeCommand(command, instance);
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
      SynchronizePage(action);
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }
  }
}
