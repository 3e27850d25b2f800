using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The members of DbObjectFindProvider (001) that the registered SQL Server provider (034's
  /// SqlObjectFindProvider) overrides or calls and 001's copy lacks.
  /// </summary>
  public abstract partial class DbObjectFindProvider
  {
    /// <summary>
    /// Starts the search of the given mode on the connection (FindObjectControl's Find): a FindObjectOperation runs
    /// SearchOperation in the background; the results go to the AddResultItem handlers on their own thread (the
    /// results window), and OperationStop tells its end. With onlyPreview each match is a result of its own.
    /// </summary>
    public void StartSearch(ObjectSearchMode mode, bool onlyPreview)
    {
      showOnlyPreview = onlyPreview;
      synchronizer = addItemHandler != null ? addItemHandler.Target as ISynchronizeInvoke : null;
      if (exceptionEventHandler == null)
        exceptionEventHandler = OperationExceptionHandler;
      operation = new FindObjectOperation(SearchOperation, mode);
      operation.ConnectionSupport = ConnectionSupport;
      operation.Failed += exceptionEventHandler;
      operation.Done += Operation_Stopped;
      CallOperationStart();
      operation.Start();
    }

    /// <summary>When it holds entries, only these objects (by type, "database.schema.name") are searched.</summary>
    public IDictionary<string, ICollection<string>> FindObjects { get; set; }

    /// <summary>The tables and views of a database whose data a data search scans; false when there are none.</summary>
    public virtual bool GetObjectsForDataSearch(string owner, IAsyncOperation asyncCallback, out IEnumerable<string> tables, out IEnumerable<string> views)
    {
      tables = GetAllObjects(owner, "Table", asyncCallback);
      views = GetAllObjects(owner, "View", asyncCallback);
      return tables.Any() || views.Any();
    }

    /// <summary>The caption of a group of object types (see GetTypeGroupName).</summary>
    public virtual string GetDisplayGroupNameByType(string groupType)
    {
      return groupType;
    }

    protected virtual string GetObjectType(IDbObject dbObject)
    {
      return dbObject.ObjectType;
    }

    /// <summary>Scripts the given objects and searches their text (FullTextSearch).</summary>
    protected void FullTextSearch(IEnumerable<DbObjectInfo> objects)
    {
      foreach (DbObjectInfo info in objects)
        ddlGenerator.AddObjectInfo(info.Database, info.DbType, info.Schema, info.Name);
      FullTextSearch();
    }

    protected void AddResult(DbObjectInfo info, string matchData)
    {
      AddResult(info, 0, matchData);
    }
  }
}
