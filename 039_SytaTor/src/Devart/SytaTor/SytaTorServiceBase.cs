/*
 * Connects external SQL sources to the IDE's database tooling. Each public or protected entry
 * point resolves a connection string to a registered connection through FindOrCreateConnection and
 * opens it through OpenWithPassword; it then shows result data, opens an object editor, selects a
 * node in the explorer, or runs, compiles or debugs SQL. The provider-specific parts come from
 * derived classes. Notifiers for debug documents are kept in a shared list until
 * OnSqlSourceDeleted disposes them. ReportError shows a warning and throws
 * OperationAbortedException, so any check that calls it also stops the method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Debugger;
using Devart.SytaTor.DbObjects;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  public abstract class SytaTorServiceBase
  {
    /// <summary>
    /// Provider object factory, resolved once in the constructor; FindOrCreateConnection uses it to
    /// build connection-string builders and new DataConnectionSupport objects.
    /// </summary>
    private IDatabaseProviderObjectFactory factory;

    /// <summary>
    /// Notifiers for debug documents opened by ExecuteSqlCommon. One is added only after its
    /// document window was created, and it is removed by OnSqlSourceDeleted.
    /// </summary>
    protected List<SqlSourceNotifierBase> sourceNotifers;

    // abstract members, provider dependent
    protected abstract Guid DebuggerId { get; }
    /// <summary>
    /// Selects the provider factory in the constructor and filters registered connections by
    /// provider in FindOrCreateConnection and GetConnectionsBase.
    /// </summary>
    protected abstract Guid ProviderId { get; }
    /// <summary>
    /// Editor factory passed to every CreateDocument call in this class.
    /// </summary>
    protected abstract Guid EditorFactoryId { get; }
    public abstract void AssignCommandParameters(IDataParameterCollection parameters, ISqlSourceBase source);
    /// <summary>
    /// Returns the notifier already tracking the source, or null; FindDocument relies on null
    /// meaning there is no open document.
    /// </summary>
    protected abstract SqlSourceNotifierBase FindSource(ISqlSourceBase source);
    protected abstract SqlSourceNotifierBase CreateNotifier(ISqlDocument document, ISqlSourceBase source);
    /// <summary>
    /// Called by ExecuteProc for "compile:" specs; the debug flag is passed through unchanged.
    /// </summary>
    protected abstract void Compile(IDbObject dbObject, bool debug);
    protected abstract List<IDataParameter> GetParametersFromSource(ISqlSourceBase source);

    /// <summary>
    /// ProviderId is read here, in the base constructor, so a derived override must not depend on
    /// the derived constructor having run. Any failure, including a missing provider service, is
    /// rethrown wrapped in an exception carrying the installation message.
    /// </summary>
    public SytaTorServiceBase()
    {
      sourceNotifers = new List<SqlSourceNotifierBase>();
      factory = null;
      try
      {
        IDatabaseProviderService providerService = ServiceManager.GetService<IDatabaseProviderService>();
        if (providerService != null)
          factory = ((IFactory)providerService[ProviderId]).CreateObject("Factory") as IDatabaseProviderObjectFactory;
        else
          throw new Exception("no provider service");
      }
      catch (Exception ex)
        {
        throw new Exception("This COM object must be created either under Borland BDS or under MSVS IDE\r\n" +
                "with installed \"Devart sytaTor Fusion\" product only.", ex);
        }
      }

    /// <summary>
    /// Unlike EditDatabaseObject, this method does not catch exceptions, so the
    /// OperationAbortedException thrown by ReportError reaches the caller.
    /// </summary>
    public void RetrieveData(string sourceName, string connectionString, string sql,
                             IList<IDataParameter> parameters, bool asDocument)
    {
      IDataConnection connection = FindOrCreateConnection(connectionString, true);
      if (connection == null)
        ReportError(DbErrorsRes.NoConnection);
      OpenWithPassword(connectionString, connection);

      ISqlDocument document = null;
      IAsyncSqlOperation opr = null;
      // Document mode reuses a data document with the same moniker if one exists, else creates it;
      // otherwise results go to the default data view through a new SqlExecutor.
      if (asDocument)
      {
        string mk = DocumentUtils.GenerateSqlMoniker(sourceName, "Data");
        document = ServiceManager.Documents.FindDocument(mk) as ISqlDocument;
        if (document == null)
          document = ServiceManager.Documents.CreateDocument(mk, "Data", EditorFactoryId, true, null, null, null) as ISqlDocument;
        if (document == null)
          return;
        document.Sql = sql;
        document.ConnectionSupport = connection.ConnectionSupport;
        document.Virtual = true;

        opr = document.AsyncSqlOperation;
      }
      else
      {
        IDataView dataView = ServiceManager.GetService<IDataViewService>().
                             DefaultDataView; 
        dataView.ConnectionSupport = connection.ConnectionSupport;
     
        opr = (IAsyncSqlOperation)dataView.ConnectionSupport.Factory.CreateObject("SqlExecutor");
      }

      // The SQL and parameters are set only while the operation is idle; an operation that is
      // still running keeps its current command.
      if (opr.IsDone)
      { // prepare operation, but don't wait for command to be executed
        opr.Sql = sql;
        opr.TextMode = false;
        opr.IsFragmentaryExecute = false;
        AssignParameters(opr.Parameters, parameters);
      }
      // The moniker is cleared for the run. It is restored in the finally block, which exists only
      // on the data-view path.
      string initialMoniker = opr.Moniker;
      opr.Moniker = string.Empty;
      if (asDocument)
      {
        if (document.Window == null)
        {
          IWindow window = ServiceManager.Windows.CreateDocumentWindow(document);
          if (window == null)
            return;
        }
        else
          ((IWindow)document.Window).Activate();
        // Document execution starts only when the operation was idle, matching the setup above.
        if (opr.IsDone)
          document.StartExecution();
      }
      else
      {
        // ShowData is subscribed only for the duration of Invoke and removed in the finally block.
        // A DbException from the query is swallowed.
        opr.ShowData += new EventHandler<ShowDataEventArgs>(ShowData);
        ServiceManager.GetService<IDataViewService>().Window.Activate();

        try
        {
          opr.Invoke();
        }
        catch (DbException) {}
        finally
          {
          opr.Moniker = initialMoniker;
          if (!asDocument)
            opr.ShowData -= ShowData;
        }
      }
    }

    /// <summary>
    /// Sends the tables produced by the operation to the default data view.
    /// </summary>
    private void ShowData(object sender, ShowDataEventArgs e)
    {
      IDataView dataView = ServiceManager.GetService<IDataViewService>().DefaultDataView;
      dataView.ViewData(e.Tables);
    }

    public void EditDatabaseObject(string connectionString, string objectType, string fullName)
    {
      try
      {
        IDataConnection connection = FindOrCreateConnection(connectionString, true);
        if (connection == null)
          ReportError(DbErrorsRes.NoConnection);

        if (string.IsNullOrEmpty(fullName))
          ReportError(SR.ObjectNameIsNotSpecified);
        if (!connection.IsValid)
          ReportError(string.Format(SR.InvalidObjectLink, fullName));

        OpenWithPassword(connectionString, connection);

        // objectType is a comma list, so "Table,View" becomes { "Table", "View" } as candidate
        // types for the name.
        OpenDbObjectEditor(connection.ConnectionSupport, objectType.Split(','), fullName);
      }
      catch (Exception e)
      {
        // Errors, including the abort thrown by ReportError, go to the shared handler instead of
        // the caller.
        ServiceManager.HandleException(this, e);

      }
    }

    public void FindInDatabaseExplorer(string connectionString, string objectType, string fullName)
    {
      try
      {
        IDataConnection connection = FindOrCreateConnection(connectionString, true);
        if (connection == null)
          ReportError(DbErrorsRes.NoConnection);

        // With no type and no name, the connection node itself is selected and opened, and it is
        // expanded only if the open succeeded.
        if (string.IsNullOrEmpty(objectType) && string.IsNullOrEmpty(fullName))
        {
          IExplorerService esrv = ServiceManager.GetService<IExplorerService>();
          esrv.Window.Activate();
          esrv.HierarchyWindow.SelectNode((INode)connection, true);
          OpenWithPassword(connectionString, connection);

          if (connection.ConnectionSupport.IsOpen)
            esrv.HierarchyWindow.ExpandNode((INode)connection);
          return;
        }

        if (string.IsNullOrEmpty(fullName))
          ReportError(SR.ObjectNameIsNotSpecified);
        if (connection == null || !connection.IsValid)
          ReportError(string.Format(SR.InvalidObjectLink, fullName));

        // The wait indicator is always stopped in the finally block, even when a check below
        // aborts.
        ServiceManager.Wait.Start();
        try
        {
          IDataConnectionSupport connectionSupport = connection.ConnectionSupport;
          OpenWithPassword(connectionString, connection);
          IDbObject dbObject = connectionSupport.CreateObjectByType(
            fullName, true, true, true, null, objectType.Split(','));

          if (dbObject == null)
            ReportError(string.Format(DbErrorsRes.ObjectNotExists, fullName));

          dbObject.CheckObjectValid();

          // With a flat schema, only objects owned by the connection's current database can be
          // shown.
          if (connectionSupport.SchemaType == SchemaType.Flat &&
              dbObject.Owner != connectionSupport.Database)
            ReportError(string.Format(DbErrorsRes.ObjectCouldNotBeShown, fullName));

          INode node = ((HierarchyBase)connectionSupport.Hierarchy).ExpandPath(((DbObject)dbObject).GetPath(), false, true);
          if (node == null)
            ReportError(string.Format(DbErrorsRes.ObjectCouldNotBeShown, fullName));

          IExplorerService explorer = ServiceManager.GetService<IExplorerService>();
          explorer.HierarchyWindow.SelectNode(node, true);
          explorer.Window.Activate();
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
    }

    internal void OpenWithPassword(string connectionString, IDataConnection dataConnection)
    {
      // Nothing is done for an empty connection string, a missing connection or one that is
      // already open.
      if (string.IsNullOrEmpty(connectionString) || dataConnection == null || dataConnection.IsOpen)
        return;

      IDataConnectionSupport dataConnectionSupport = dataConnection.ConnectionSupport;
      DbConnectionStringBuilder passwordProvider = new DbConnectionStringBuilder();
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      passwordProvider.ConnectionString = dataConnectionSupport.ConnectionString;
      builder.ConnectionString = connectionString;
      string oldPassword = null;
      string realPassword = null;
      if (passwordProvider.ContainsKey("Password"))
        oldPassword = passwordProvider["Password"] as string;
      if (builder.ContainsKey("Password"))
        realPassword = builder["Password"] as string;
      string securityInfoPassword = null;
      dataConnection.SecurityInfo.TryGetValue("Password", out securityInfoPassword);
      // The connection opens unchanged when the caller gave no password, or when the caller's
      // password is the stored one and a password is already held in the security info; otherwise
      // the caller's password is written into the stored connection string before opening.
      if (realPassword == null || (realPassword == oldPassword && securityInfoPassword != null))
        dataConnection.Open();
      else
      {
        // The stored connection string keeps the caller's password after this method returns,
        // while the security info is put back to its previous value in the finally block. For
        // example, stored password "a" and caller password "b" leave "b" in the stored string.
        passwordProvider["Password"] = realPassword;
        try
        {
          dataConnection.SecurityInfo["Password"] = realPassword;
          dataConnectionSupport.ConnectionString = passwordProvider.ConnectionString;
          dataConnection.Open();
        }
        finally
        {
          dataConnection.SecurityInfo["Password"] = securityInfoPassword;
        }
      }
    }

    /// <summary>
    /// Returns the first registered connection of this provider whose login is equivalent to the
    /// string. If none matches and createIfMissing is set, a new one is added and saved only when
    /// the user agrees; otherwise null is returned.
    /// </summary>
    internal IDataConnection FindOrCreateConnection(string connectionString, bool createIfMissing)
    {
      if (string.IsNullOrEmpty(connectionString))
        return null;

      IDataConnection connection = null;
      DbConnectionStringBuilder builder = (DbConnectionStringBuilder)factory.CreateObject("ConnectionString");
      builder.ConnectionString = connectionString;
      // The password is read before the search so that a newly created connection can keep it in
      // its security info.
      string realPassword = connectionString.Contains("Password") || connectionString.Contains("Pwd") ? (string)builder["Password"] : null;

      IDataConnectionService connService = ServiceManager.GetService<IDataConnectionService>();
      foreach (IDataConnection i in connService)
      {
        if (i.Provider == ProviderId && i.ConnectionSupport.LoginEquivalentTo(connectionString))
        {
          connection = i;
          break;
        }
      }

      if (connection == null && createIfMissing
          && ServiceManager.Messages.AskQuestion(null, SR.NoSuitableConnection)
          )
      {
        IDataConnectionSupport connSupport = (IDataConnectionSupport)factory.CreateObject("DataConnectionSupport");
        connSupport.ConnectionString = connectionString;

        connection = connService.AddConnection(connSupport);
        connection.SecurityInfo["Password"] = realPassword;
        connService.SaveConnections();
      }

      return connection;
    }

    /// <summary>
    /// Empty SQL aborts with a message chosen by mode. Debug or "compile:" requests go through
    /// ExecuteSqlCommon, and plain execution runs an asynchronous SqlExecutor.
    /// </summary>
    protected void ExecuteSql(ISqlSourceBase source, bool debug)
    {
      string sql = source.Sql;
      if (string.IsNullOrEmpty(sql))
        ReportError(debug ? SR.NothingToDebug : SR.NothingToExecute);

      string connectionString = source.ConnectionString;
      IDataConnection connection = FindOrCreateConnection(connectionString, true);
      if (connection == null)
        ReportError(DbErrorsRes.NoConnection);
      OpenWithPassword(connectionString, connection);

      IDataConnectionSupport connectionSupport = connection.ConnectionSupport;

      // The prefix "compile:" is 8 characters, so "compile:Procedure:PKG.P1" becomes
      // "Procedure:PKG.P1".
      bool compile = sql.StartsWith("compile:");
      if (compile)
        sql = sql.Remove(0, 8);

      IList<IDataParameter> parameters = GetParametersFromSource(source);
      if (debug || compile)
      {
        ExecuteSqlCommon(source, sql, connectionSupport, compile, debug, source.Name, parameters);
      }
      else
      {
        IAsyncSqlOperation opr = connectionSupport.Factory.CreateObject("SqlExecutor") as IAsyncSqlOperation;
        if (opr != null)
        {
          opr.ConnectionSupport = connectionSupport;
          opr.Sql = sql;
          AssignParameters(opr.Parameters, parameters);
          // The parameter check is enabled only when at least one parameter was assigned.
          opr.ParameterCheck = opr.Parameters != null && opr.Parameters.Count > 0;
          // The observer receives the operation before Invoke; no reference to it is kept here.
          new SqlOperationObserver(opr);
          opr.Invoke();
        }
      }
    }

    /// <summary>
    /// A query (Design) document needs a connection and returns null with a warning without one; a
    /// code document may have none. A new document is always created, with no lookup of an existing
    /// one.
    /// </summary>
    protected ISqlDocument CreateSqlDocument(ISqlSourceBase source, bool asQuery)
    {
      IDataConnection conn = FindOrCreateConnection(source.ConnectionString, true);
      if (conn == null && asQuery)
      {
        ServiceManager.Messages.ShowWarning(null, DbErrorsRes.NoConnection);
        return null;
      }
      if (conn != null)
        OpenWithPassword(source.ConnectionString, conn);

      string ctx = asQuery ? "Design" : "Code";
      string mk = DocumentUtils.GenerateSqlMoniker(source.Name, ctx);
      ISqlDocument document = ServiceManager.Documents.CreateDocument(mk, ctx, EditorFactoryId, true, null, null, null) as ISqlDocument;
      if (document != null)
      {
        document.ConnectionSupport = conn != null ? conn.ConnectionSupport : null;
        SqlDocument doc = document as SqlDocument;
        // For a SqlDocument with a connection, its executor is pointed at the connection's current
        // database.
        if (doc != null && doc.ConnectionSupport != null)
          doc.SqlExecutor.Database = doc.ConnectionSupport.Database;
        document.Virtual = true;
        document.AllowChangeConnection = false;
      }
      return document;
    }

    /// <summary>
    /// Only valid connections of this provider are listed. The full connection string is exposed
    /// only when its password is saved, otherwise the display string is used. On any error the
    /// exception is handled and null is returned.
    /// </summary>
    protected ConnectionInfo[] GetConnectionsBase()
    {
      try
      {
        ArrayList connList = new ArrayList();
        IDataConnectionService connService = ServiceManager.GetService<IDataConnectionService>();
        foreach (IDataConnection conn in connService)
          if (conn.Provider == ProviderId && conn.IsValid)
            connList.Add(conn);

        ConnectionInfo[] connInfos = new ConnectionInfo[connList.Count];
        for (int i = 0; i < connList.Count; ++i)
        {
          IDataConnection conn = connList[i] as IDataConnection;
          connInfos[i].Name = conn.Name;
          if (conn.SavePassword)
            connInfos[i].ConnectionString = conn.ConnectionSupport.ConnectionString;
          else
            connInfos[i].ConnectionString = conn.DisplayConnectionString;
        }
        return connInfos;
      }
      catch (Exception ex)
      {
        ServiceManager.HandleException(this, ex);
        return null;
      }
    }

    protected virtual void OpenDbObjectEditor(IDataConnectionSupport connection, string[] objectTypes, string fullName)
    {
      IDbObject dbObject = connection.DescribeDatabaseObject(fullName, true, objectTypes);
      DocumentUtils.EditObject(null, dbObject, false);
    }

    /// <summary>
    /// Reuses the document of an existing notifier and brings its window to the front.
    /// </summary>
    private ISqlDocument FindDocument(ISqlSourceBase source)
    {
      ISqlDocument document = null;
      SqlSourceNotifierBase notifier = FindSource(source);
      if (notifier != null)
      {
        document = notifier.Document;
        ((IWindow)document.Window).Activate();
      }

      return document;
    }

    private void ReportError(string message)
    {
      ServiceManager.Messages.ShowWarning(null, message);
      throw new OperationAbortedException();
    }

    /// <summary>
    /// The spec is split at the first colon only. "Procedure,Function:PKG.P1" gives types {
    /// "Procedure", "Function" } and name "PKG.P1". A missing name aborts with the "nothing to
    /// debug" message.
    /// </summary>
    private void ExecuteProc(string spec, IDataConnectionSupport connectionSupport,
                                         bool compile, bool debug)
    {
      string[] pieces = spec.Split(new char[] { ':' }, 2);
      if (pieces.Length < 2 || pieces[1] == string.Empty)
      {
        ReportError(SR.NothingToDebug);
        return;
      }

      string[] objTypes = pieces[0].Split(new char[] { ',' });
      string fullName = pieces[1];
      if (string.IsNullOrEmpty(fullName))
        ReportError(SR.ObjectNameIsNotSpecified);

      // In compile mode the object is compiled with the debug flag, otherwise a debug session is
      // started on it.
      IDbObject dbObject = connectionSupport.CreateObjectByType(fullName, true,
                                                              true, false, null, objTypes);
      if (dbObject == null)
      {
        ReportError(string.Format(DbErrorsRes.ObjectNotExists, fullName));
        return;
      }

      if (compile)
        Compile(dbObject, debug);
      else
        ServiceManager.Debugger.StartDebugObject(dbObject);
    }

    private void ExecuteSqlCommon(ISqlSourceBase source, string sql,
                                  IDataConnectionSupport connectionSupport,
                                  bool compile, bool debug, string docName,
                                  IList<IDataParameter> parameters)
    {
      // Object specs beginning "Procedure" or "Function" bypass the document path entirely.
      if (sql.StartsWith("Procedure") || sql.StartsWith("Function"))
      {
        ExecuteProc(sql, connectionSupport, compile, debug);
        return;
      }

      ISqlDocument document = FindDocument(source);
      SqlSourceNotifierBase notifier = null;
      // A new code document is used only if it supports debugging. Its notifier is tracked only
      // once a window exists, and either failure returns silently.
      if (document == null)
      {
        string mk = DocumentUtils.GenerateSqlMoniker(docName, "Code");
        document = ServiceManager.Documents.CreateDocument(mk, "Code", EditorFactoryId, true, null, null, null) as ISqlDocument;
        if (!(document is IDebugDocument))
          return;
        document.ConnectionSupport = connectionSupport;
        notifier = CreateNotifier(document, source);
        AssignParameters(document.AsyncSqlOperation.Parameters, parameters);
        ((Document)document).IsNew = false;
        IWindow window = ServiceManager.Windows.CreateDocumentWindow(document);
        if (window == null)
          return;
        sourceNotifers.Add(notifier);
      }
       
      ((ICodeEditor)document.Views["Code"].Control).Source.Parse();
      // After the code is parsed, debugging starts through the StepInto command, but only when the
      // document reports it supported and enabled; otherwise the request aborts.
      ICommand command = ServiceManager.Commands.FindCommand("StepInto", "Debugger");
      ICommandTarget target = document as ICommandTarget;
      if (command != null && target != null && target.UpdateCommand(command, null) == CommandStatus.Supported
        && command.Enabled)
        target.InvokeCommand(command, null);
      else
        ReportError(SR.NothingToDebug);
    }

    /// <summary>
    /// A null or empty source list leaves the target's existing parameters untouched; otherwise the
    /// target is cleared and refilled with the same parameter objects.
    /// </summary>
    private void AssignParameters(IDataParameterCollection to, IList<IDataParameter> from)
    {
      if (to != null && from != null && from.Count > 0)
      {
        to.Clear();
        for (int i = 0; i < from.Count; i++)
          to.Add(from[i]);
      }
    }

    /// <summary>
    /// The notifier is always disposed, even when it is not in the list.
    /// </summary>
    public void OnSqlSourceDeleted(SqlSourceNotifierBase notifier)
    {
      notifier.Dispose();
      if (sourceNotifers.Contains(notifier))
        sourceNotifers.Remove(notifier);
    }
  }
}
