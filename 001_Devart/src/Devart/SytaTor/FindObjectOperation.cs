/*
 * Runs a database object search as a cancellable background operation and wraps each hit in a
 * result that can be navigated to, edited, dropped or scripted. FindObjectOperation opens the
 * connection, locks a raw connection onto its command, runs the supplied search delegate and
 * unlocks the connection in a finally block. The delegate reports progress through StatusBarText,
 * which also counts matches. FindObjectResult keeps a DbObjectInfo and rebuilds the live object by
 * full name and type whenever it is needed; when that fails, it returns null. Generated DDL is
 * cached per object in an optional ITextCache, and data hits open a filtered data document whose
 * WHERE clause is built from every result on the same owner table.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor
{
  /// <summary>
  /// Performs the actual search; DoWork calls it while _command holds a locked connection, so the
  /// search should run its queries through Command.
  /// </summary>
  public delegate void FindObjectsDelegate();
  public class FindObjectOperation : AsyncUIOperation
  {
    /// <summary>
    /// Used by the search delegate; its Connection is set only for the duration of DoWork and is
    /// null otherwise.
    /// </summary>
    private IDbCommandExtension _command;
    private readonly FindObjectsDelegate _findObject;
    private ObjectSearchMode _mode;
    private IDataConnectionSupport _connection;
    /// <summary>
    /// Incremented by StatusBarText and never reset in this class, so a reused instance keeps
    /// counting from its previous total.
    /// </summary>
    private int _count;

    public FindObjectOperation(FindObjectsDelegate findObject, ObjectSearchMode searchMode)
    {
      // Sets the name field inherited from AsyncUIOperation.
      name = "FindObject";
      _mode = searchMode;
      _findObject = findObject;
    }

    public IDbCommandExtension Command
    {
      get { return _command; }
      set { _command = value; }
    }

    public int MatchCount
    {
      get { return _count; }
    }

    public IDataConnectionSupport ConnectionSupport
    {
      get { return _connection; }
      set
      {
        // Assigning the same instance keeps the current command; a different one must be non-null,
        // because CreateCommand is called on it at once.
        if (_connection != value)
        {
          _connection = value;
          _command = _connection.CreateCommand(string.Empty);
        }
      }
    }

    public ObjectSearchMode SearchMode
    {
      get { return _mode; }
      set { _mode = value; }
    }

    #region AsyncUIOperation Members
    /// <summary>
    /// The search delegate calls this for each object it checks, and isFound adds one to the match
    /// count before the text is rebuilt. Only Data mode appends the schema and name of the object
    /// being scanned, and a mode other than the three listed leaves StatusText unchanged.
    /// </summary>
    public void StatusBarText(string schema, string name, bool isFound)
    {
      if (isFound)
        _count++;

      if (_mode == ObjectSearchMode.Name)
        StatusText = string.Format(SR.FindObjectForm_SearchStatusName, _count);
      else if (_mode == ObjectSearchMode.Source)
        StatusText = string.Format(SR.FindObjectForm_SearchStatusSource, _count);
      else if (_mode == ObjectSearchMode.Data)
        StatusText = string.Format(SR.FindObjectForm_SearchStatusData, _count) + ": " + schema + "." + name;
    }

    /// <summary>
    /// The connection must be open before a raw connection can be locked for the command. The
    /// finally block releases the lock and clears Connection even if the delegate throws, so a
    /// later DoCancel finds no connection and does not cancel a finished command.
    /// </summary>
    protected override void DoWork()
    {
      ConnectionSupport.OpenFromAsyncOperation(this);

      _command.Connection = ConnectionSupport.LockIDbConnection(null);
      try
      {
        _findObject();
      }
      finally
      {
        ConnectionSupport.UnlockIDbConnection(_command.Connection, false);
        _command.Connection = null;
      }
    }

    /// <summary>
    /// Cancels the database command only while one is attached with an open connection;
    /// base.DoCancel runs in every case.
    /// </summary>
    protected override void DoCancel()
    {
      if (Command != null && _command.Connection != null && _command.Connection.State == System.Data.ConnectionState.Open)
        Command.Cancel();

      base.DoCancel();
    }
    #endregion
  }

  public class FindObjectResult: IFindObjectResult
  {
    private IDataConnectionSupport connection;
    /// <summary>
    /// The meaning depends on the constructor: the match count for name hits, a 1-based line for
    /// source hits, a row index for data hits, and 0 for DDL matches.
    /// </summary>
    private int location;
    /// <summary>
    /// Holds the matched line or value text; when it is empty or null, MatchData falls back to the
    /// cached object text.
    /// </summary>
    private string matchData;
    private int imageIndex;
    /// <summary>
    /// A ready-made WHERE condition; when it is an empty string, GenerateWhereClauseFromFound
    /// builds the condition from the data mask instead.
    /// </summary>
    private string sqlPattern;
    private IEnumerable<Tuple<int, string>> ddlMatches;
    private DbObjectInfo info;
    private ITextCache _resultCache;

    /// <summary>
    /// Used for name hits: the count is stored in location, and sqlPattern and matchData stay null.
    /// </summary>
    public FindObjectResult(IDataConnectionSupport connectionSupport, DbObjectInfo info, int matchesCount, ITextCache cache)
    {
      this.location = matchesCount;
      _resultCache = cache;
      this.connection = connectionSupport;
      this.info = info;
      this.ddlMatches = new List<Tuple<int, string>>();
      imageIndex = connectionSupport.DbObjectNodeFactory.GetNodeImageIndex(info.DbType);
    }

    public FindObjectResult(IDataConnectionSupport connectionSupport, DbObjectInfo info, int location, string sqlPattern, string matchData, ITextCache cache)
    {
      _resultCache = cache;
      this.connection = connectionSupport;
      this.info = info;
      this.location = location;
      this.sqlPattern = sqlPattern;
      this.matchData = matchData;
      this.ddlMatches = new List<Tuple<int, string>>();
      imageIndex = connectionSupport.DbObjectNodeFactory.GetNodeImageIndex(info.DbType);
    }

    /// <summary>
    /// Used for DDL hits: the positions and texts live in ddlMatches, and the scalar match fields
    /// are cleared.
    /// </summary>
    public FindObjectResult(IDataConnectionSupport connectionSupport, DbObjectInfo info, IEnumerable<Tuple<int, String>> ddlMatches, ITextCache cache)
    {
      _resultCache = cache;
      this.connection = connectionSupport;
      this.info = info;
      this.location = 0;
      this.sqlPattern = string.Empty;
      this.matchData = string.Empty;
      this.ddlMatches = ddlMatches;
      imageIndex = connectionSupport.DbObjectNodeFactory.GetNodeImageIndex(info.DbType);
    }
  
    #region IFindObjectResult Members
    public string Name
    {
      get { return info.Name; }
    }

    public string Schema
    {
      get { return info.Schema; }
    }

    /// <summary>
    /// Maps to the database name of the object, not to a user.
    /// </summary>
    public string Owner
    {
      get { return info.Database; }
    }

    public string OwnerObject
    {
      get { return info.OwnerObjectName; }
    }

    public string OwnerObjectType
    {
      get { return info.OwnerObjectType; }
    }

    public string ObjectType
    {
      get { return info.DbType; }
    }

    public string FullName
    {
      get { return info.FullName; }
    }

    public int Location
    {
      get { return location; }
    }

    public string SqlPattern
    {
      get { return sqlPattern; }
      set { sqlPattern = value; }
    }

    public string MatchData
    {
      // Falls back to the whole object text from the cache when no match text was stored; with no
      // cache, or no object that can be recreated, it returns an empty string.
      get
      {
        if (!string.IsNullOrEmpty(matchData))
          return matchData;

        if (_resultCache == null)
          return string.Empty;

        var dbObject = GetDbObject();
        if (dbObject == null)
          return string.Empty;

        return _resultCache.GetObjectText(dbObject);
      }
    }

    public IEnumerable<Tuple<int, string>> DDLMatches
    {
      get { return ddlMatches; }
    }

    public int ImageIndex
    {
      get { return imageIndex; }
    }

    /// <summary>
    /// Objects owned by a table, such as a column or an index, are scripted as the whole table. The
    /// cache is consulted first, and an empty cached text is treated as a miss.
    /// </summary>
    public string GenerateDDL()
    {
      IDbObject dbObject = GetDbObject();
      if (dbObject == null)
        return string.Empty;

      if (dbObject.OwnerObject != null && (dbObject.OwnerObject is IDbTable))
        dbObject = dbObject.OwnerObject;

      if (_resultCache != null)
      {
        string ddlCodeText = _resultCache.GetObjectText(dbObject);
        if (!string.IsNullOrEmpty(ddlCodeText))
          return ddlCodeText;
      }

      var container = ServiceManager.GetContainer(dbObject.ConnectionSupport.Provider);
      var objectDescriber = container.Resolve<IDbObjectDescriber>();
      objectDescriber.DescribeSingleObject(dbObject);

      var findProvider = container.Resolve<IDbObjectFindProvider>();

      string result;
      // Types that the provider searches by source use their own DDL text. For objects that are
      // not DbSourceObject, leading control characters are stripped before formatting, so
      // "\r\n\r\nCREATE VIEW v" is formatted starting at "CREATE".
      if (findProvider.GetSearchObjectTypes(ObjectSearchMode.Source).Contains(dbObject.ObjectType))
      {
        result = dbObject.GetDdlText(null);

        ICodeFormatter formatter = IocContainerExtensions.ResolveDbLanguage(container).CreateFormatter();
        if (!(dbObject is DbSourceObject))
        {
          int startComment;
          for (startComment = 0; startComment < result.Length && char.IsControl(result[startComment]); ++startComment);
          result = formatter.FormatText(result.Substring(startComment));
        }

        if (_resultCache != null)
          _resultCache.AddObject(dbObject, result);

        return result;
      }

      // Other types are scripted through the schema comparison service with synchronization
      // options tuned for the provider. If the comparison throws NotSupportedException, the plain
      // DDL text is used, and that text is cached as well.
      var comparisonService = container.Resolve<IComparisonService>();
      IOptionGroup options = (IOptionGroup)comparisonService.Container.Resolve<ISchemaComparisonOptions>();
      var scriptGenerationHelper = container.Resolve<IDbObjectScriptGenerationHelper>();
      scriptGenerationHelper.TuneSynchronizationOptions(options);
      options.SetValue("UseSubSchemaNamePrefix", true);
      options.SetValue("ExcludeComments", true);
      try
      {
        result = comparisonService.GetAlterScript(dbObject, null, (ISchemaComparisonOptions)options, true, false);
      }
      catch (NotSupportedException)
      {
        result = dbObject.GetDdlText(null);
      }

      if (_resultCache != null)
        _resultCache.AddObject(dbObject, result);

      return result;
    }

    public bool IsInvalidObject { get; set; }

    /// <summary>
    /// Returns false when the object cannot be recreated; otherwise it returns the result of the
    /// hierarchy's DeleteObject.
    /// </summary>
    public Boolean Drop()
    {
      var dbObject = GetDbObject();
      if (dbObject == null)
        return false;

      var hierarchy = dbObject.ConnectionSupport.Hierarchy;
      return hierarchy.DeleteObject(dbObject, true);
    }

    public void Navigate()
    {
      // Returns quietly when the connection still fails to open after one attempt.
      if (!EnsureConnectionOpen())
        return;
      var dbObject = GetDbObject();
      if (dbObject == null)
        ServiceManager.Messages.ShowWarning(null, string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ObjectNotExists, FullName));
      else
      {
        INode node = null;
        ServiceManager.Wait.Start();
        try
        {
          var container = ServiceManager.GetContainer(dbObject.ConnectionSupport.Provider);
          // Providers that register both services use path-based navigation, and a canceled
          // navigation that carries a message shows that message as a warning.
          if (container.IsRegistered<INavigable>() && container.IsRegistered<IDbObjectPathBuilder>())
          {
            var tracer = container.Resolve<IDbObjectPathBuilder>();
            var path = tracer.BuildPath(dbObject);
            if (path != null)
            {
              var navigationService = container.Resolve<INavigable>();
              NavigationResult result = navigationService.Navigate(path, null);
              if (result.Status == NavigationStatus.Canceled && !string.IsNullOrEmpty(result.Message))
                ServiceManager.Messages.ShowWarning(null, result.Message);
            }
          }
          else
          {
            // Otherwise the explorer tree is expanded along the object path, and the resulting
            // node is selected and the Explorer window activated.
            if (!PopupProviderUtils.CanNavigateToObject(dbObject))
            {
              ServiceManager.Messages.ShowWarning(null, string.Format(CultureInfo.CurrentCulture, SR.FindObjectForm_CannotFindObject, FullName));
              // This return is inside the try block, so the finally block still stops the wait
              // indicator.
              return;
            }
            IHierarchy hierarchy = dbObject.ConnectionSupport.Hierarchy;
            if (hierarchy != null)
            {
              node = hierarchy.ExpandPath(dbObject.GetPath(), false, true, true);

              if (node != null)
              {
                node.ParentHierarchy.HierarchyWindow.SelectNode(node, true);
                ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer).Activate();
              }
              else
              {
                ServiceManager.Messages.ShowWarning(null, string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ObjectNotExists, FullName));
              }
            }
          }
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }
      }
    }

    /// <summary>
    /// Navigating to source is the same action as Edit with the given mode.
    /// </summary>
    public void NavigateToSource(ObjectSearchMode searchMode)
    {
      Edit(searchMode);
    }

    public void Edit(ObjectSearchMode searchMode)
    {
      if (!EnsureConnectionOpen())
        return;

      IDbObject dbObject = GetDbObject();
      if (dbObject == null)
      {
        ServiceManager.Messages.ShowWarning(null, string.Format(DbErrorsRes.ObjectNotExists, FullName));
        return;
      }

      if (searchMode == ObjectSearchMode.Data)
      {
        IFindObjectResultsControl control = ServiceManager.Windows.FindToolWindow(ToolWindows.FindObjectResults).HostedControl as IFindObjectResultsControl;
        string documentName = FileUtils.ValidateDocumentName(dbObject.OwnerObject.FullName + "(found data)");

        // Rounds the row down to the start of its page. With a PageLength of 100 and a location of
        // 250, granularity is 2 and offsetShift is 200, so the fetch starts at the page that holds
        // the row. A PageLength of zero throws DivideByZeroException.
        int granularity = location / Convert.ToInt32(ServiceManager.Options.GetValue("DataEditor", "PageLength"));
        int offsetShift = granularity * Convert.ToInt32(ServiceManager.Options.GetValue("DataEditor", "PageLength"));

        // The query selects every column of the owner table and appends the generated WHERE
        // clause, or nothing when no sibling result matched.
        ISqlDocument doc = DocumentUtils.RetrieveData(dbObject.OwnerObject, null, documentName, string.Format("SELECT * FROM {0}", dbObject.OwnerObject.FullName) + " " + GenerateWhereClauseFromFound(control, matchData), offsetShift, false, ref documentName, false, true);

        if (doc != null)
        {
          IDataView tableDataView = doc.Views["Data"].Control as IDataView;
          // While the view is still fetching, the jump to the row is deferred to OnFetchFinished;
          // otherwise it happens at once.
          if (tableDataView.IsRefreshing)
            doc.AsyncSqlOperation.Completed += OnFetchFinished;
          else
            tableDataView.NavigateTo(Name, location);

          if (doc.Window == null)
            ServiceManager.Windows.CreateDocumentWindow((IDocument)doc);
          doc.Window.ActiveView = doc.Views["Data"];
        }
      }
      else if (searchMode == ObjectSearchMode.Source)
      {
        IFindObjectResultsControl control = ServiceManager.Windows.FindToolWindow(ToolWindows.FindObjectResults).HostedControl as IFindObjectResultsControl;
        string moniker = DocumentUtils.GenerateObjectMoniker(dbObject);
        
        // An empty moniker means the object has no editable source, so nothing is opened.
        if (moniker != string.Empty)
        {
          IDocumentWindow wnd = ServiceManager.UIShell.OpenEditor(moniker, "Code", dbObject.ConnectionSupport.Factory.EditorFactoryId, null, null, null, true);
          if (wnd != null)
          {
            IDocumentView view = wnd.Document.Views["Code"];
            if (view != null)
            {
              if (wnd.ActiveView != view)
                wnd.ActiveView = view;
              wnd.Activate();

              var textEditor = (ITextEditor) view.Control;

              // The provider's current find options rebuild the same pattern the search used, so
              // the match can be located again inside matchData to get its column.
              var findProvider = (IDbObjectFindProvider) ((IFactory)ServiceManager.GetService<IDatabaseProviderService>()[connection.Provider]).CreateObject("ObjectFindProvider");
              RegexOptions regExOptions = RegexOptions.None;
              if (!findProvider.FindOptions.MatchCase)
                regExOptions |= RegexOptions.IgnoreCase;

              bool IsMask = findProvider.FindOptions.UseWildCards;

              var search = System.Text.RegularExpressions.Regex.Match(matchData, MiscUtils.GetRegexpPattern(control.DataMask, IsMask, findProvider.FindOptions.MatchWholeWord, false), regExOptions);

              if (search.Success)
              {
                textEditor.CaretPosition = new Point(search.Index, location - 1);
                textEditor.Selection = new Rectangle(search.Index, location - 1, search.Length, 0);
              }
            }
          }
        }
      }
      else
      {
        // Name hits open the owning object when there is one, such as the table of a column,
        // rather than the object itself.
        if (dbObject.OwnerObject != null)
          DocumentUtils.EditObject(null, dbObject.OwnerObject, false);
        else
          DocumentUtils.EditObject(null, dbObject, false);
      }
    }

    /// <summary>
    /// Tries to open the connection once and reports whether it is open afterwards.
    /// </summary>
    private bool EnsureConnectionOpen()
    {
      if (!connection.IsOpen)
        connection.Open();
      return connection.IsOpen;
    }

    /// <summary>
    /// A one-shot handler: it unsubscribes itself, then finds the document by the same validated
    /// name that Edit used and does nothing if that document is closed.
    /// </summary>
    private void OnFetchFinished(object sender, EventArgs e)
    {
      IAsyncSqlOperation op = (IAsyncSqlOperation)sender;
      op.Completed -= OnFetchFinished;
      string documentName = GetDbObject().OwnerObject.FullName + "(found data)";
      documentName = FileUtils.ValidateDocumentName(documentName);
      IDocument doc = ServiceManager.Documents.FindDocument(documentName);
      if (doc == null)
        return;
      IDataView tableDataView = doc.Views["Data"].Control as IDataView;
      tableDataView.NavigateTo(Name, location);
    }

    public IDbObject CreateDbObject()
    {
      return GetDbObject();
    }

    #endregion IFindObjectResult Members

    /// <summary>
    /// A UniqueKey is looked up as an Index. Any exception, including a connection that is not a
    /// DataConnectionSupport, yields null, so callers test for null instead of catching.
    /// </summary>
    private DbObject GetDbObject()
    {
      try
      {
        return (connection as DataConnectionSupport).CreateObjectByType(FullName, true, false, true, null, new string[] { ObjectType == "UniqueKey" ? "Index" : ObjectType }) as DbObject;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// ORs together one condition per distinct column found in the same database, schema and owner table.
    /// Returns an empty string when nothing matches, so no WHERE is appended.
    /// </summary>
    private string GenerateWhereClauseFromFound(IFindObjectResultsControl resultControl, string matchValue)
    {
      var sb = new StringBuilder();
      sb.Append(Environment.NewLine);
      sb.Append("WHERE ");

      // Stays null until the first matching column is found, so the first condition gets no OR.
      // Later results with an already added column name are skipped: results A, B, A give "WHERE a
      // OR b".
      StringDictionary addedObjects = null;
      string tmpName;
      ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(connection.Provider).Resolve<ISchemaObjectNameConverter>();
      for (int i = 0; i < resultControl.ResultCount; i++)
      {
        IFindObjectResult found = resultControl[i];
        if (found != null && found.Owner == Owner && found.Schema == Schema && found.OwnerObject == OwnerObject)
        {
          tmpName = found.Name;
          if (addedObjects != null)
          {
            if (addedObjects[tmpName] != null)
              continue;
            else
            {
              sb.Append(Environment.NewLine);
              sb.Append("OR ");
            }
          }
          else
            addedObjects = new StringDictionary();

          addedObjects.Add(tmpName, tmpName);
          // Results without a pattern use DataMaskConverted as a format string with the quoted
          // column name as {0}. The cast assumes that every matching result in the control is a
          // FindObjectResult.
          if (((FindObjectResult)found).SqlPattern == string.Empty)
            sb.Append(string.Format(resultControl.DataMaskConverted, nameConverter.Validate(tmpName, ValidateOptions.Quote | ValidateOptions.SingleName)));
          else
            sb.Append(((FindObjectResult)found).SqlPattern);
        }
      }

      return addedObjects == null ? "" : sb.ToString();
    }
  }
}
