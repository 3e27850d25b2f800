/*
 * Holds one hit of an object search and the actions a user can take on it. Each result keeps the
 * connection support and the object info. GetDbObject recreates the database object from the full
 * name and type on every call, so GenerateDDL, Drop, Navigate and Edit each work on a fresh
 * lookup. Name and data hits are built with a location and matched value, while definition hits
 * carry a list of int/string DDL matches. For table data, Edit queries the owning table with a
 * WHERE clause that joins, with OR, the conditions of the related results in the results window.
 */
using Devart.SytaTor.Compare;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace Devart.SytaTor
{
  public class FindObjectResult : IFindObjectResult
  {
    private IDataConnectionSupport connectionSupport;
    /// <summary>
    /// Row position used by Edit to pick the data page and to navigate to the hit. It is zero for
    /// definition results.
    /// </summary>
    private int location;
    private string matchData;
    private int imageIndex;
    /// <summary>
    /// WHERE condition for this hit. When empty, GenerateWhereClauseFromFound builds one from the
    /// results control's data mask instead.
    /// </summary>
    private string sqlPattern;
    private IEnumerable<Tuple<int, string>> ddlMatches;
    private DbObjectInfo info;
    private bool isInvalidObject;

    public string Name
    {
      get
      {
        return this.info.Name;
      }
    }

    public string Schema
    {
      get
      {
        return this.info.Schema;
      }
    }

    public string Owner
    {
      get
      {
        // Owner is the database name, which GenerateWhereClauseFromFound compares together with
        // Schema and OwnerObject to group results of the same table.
        return this.info.Database;
      }
    }

    public string OwnerObject
    {
      get
      {
        return this.info.OwnerObjectName;
      }
    }

    public string OwnerObjectType
    {
      get
      {
        return this.info.OwnerObjectType;
      }
    }

    public string ObjectType
    {
      get
      {
        return this.info.DbType;
      }
    }

    public string FullName
    {
      get
      {
        return this.info.FullName;
      }
    }

    public int Location
    {
      get
      {
        return this.location;
      }
    }

    public string SqlPattern
    {
      get
      {
        return this.sqlPattern;
      }
      set
      {
        this.sqlPattern = value;
      }
    }

    public string MatchData
    {
      get
      {
        return this.matchData;
      }
    }

    public IEnumerable<Tuple<int, string>> DDLMatches
    {
      get
      {
        return this.ddlMatches;
      }
    }

    public int ImageIndex
    {
      get
      {
        return this.imageIndex;
      }
    }

    /// <summary>
    /// Builds a name or data hit. The DDL match list starts empty, and the image index is looked up
    /// once from the object type.
    /// </summary>
    public FindObjectResult(IDataConnectionSupport connectionSupport, DbObjectInfo info, int location, string sqlPattern, string matchData)
    {
      this.connectionSupport = connectionSupport;
      this.info = info;
      this.location = location;
      this.sqlPattern = sqlPattern;
      this.matchData = matchData;
      this.ddlMatches = new List<Tuple<int, string>>();
      this.imageIndex = connectionSupport.DbObjectNodeFactory.GetNodeImageIndex(info.DbType);
    }

    /// <summary>
    /// Builds a definition hit, with location zero and an empty pattern and matched value.
    /// </summary>
    public FindObjectResult(IDataConnectionSupport connectionSupport, DbObjectInfo info, IEnumerable<Tuple<int, string>> ddlMatches)
    {
      this.connectionSupport = connectionSupport;
      this.info = info;
      this.location = 0;
      this.sqlPattern = string.Empty;
      this.matchData = string.Empty;
      this.ddlMatches = ddlMatches;
      this.imageIndex = connectionSupport.DbObjectNodeFactory.GetNodeImageIndex(info.DbType);
    }

    public string GenerateDDL()
    {
      IDbObject dbObject = this.GetDbObject();
      if (dbObject == null)
        return string.Empty;
      // A member of a table is scripted through its owning table, so the text shows the whole
      // table.
      if (dbObject.OwnerObject != null && dbObject.OwnerObject is IDbTable)
        dbObject = dbObject.OwnerObject;
      IIocContainer container = ServiceManager.GetContainer(dbObject.ConnectionSupport.Provider);
      // Done before any DDL is read, on both the definition path and the comparison path below.
      container.Resolve<IDbObjectDescriber>().DescribeSingleObject(dbObject);
      // Types searchable by definition return their DDL text directly. Other types go through the
      // schema comparison service.
      if (container.Resolve<IDbObjectFindProvider>().GetSearchObjectTypes(ObjectSearchMode.ObjectDefinition).Contains(dbObject.ObjectType))
      {
        string ddlText = dbObject.GetDdlText((IOptionGroup) null);
        ICodeFormatter codeFormatter = container.Resolve<IDbLanguageService>().CreateFormatter();
        if (!(dbObject is DbSourceObject))
        {
          int index = 0;
          // Skips leading control characters, so "\r\n\tCREATE ..." reaches the formatter as
          // "CREATE ...". Empty DDL leaves index at 0.
          while (index < ddlText.Length && char.IsControl(ddlText[index]))
            ++index;
          ddlText = codeFormatter.FormatText(ddlText.Substring(index));
        }
        return ddlText;
      }
      IComparisonService comparisonService = container.Resolve<IComparisonService>();
      ISchemaComparisonOptions comparisonOptions = comparisonService.Container.Resolve<ISchemaComparisonOptions>();
      IDbObjectScriptGenerationHelper generationHelper = container.Resolve<IDbObjectScriptGenerationHelper>();
      // The generation helper tunes the options first, then two flags are forced on so later
      // tuning cannot undo them.
      generationHelper.TuneSynchronizationOptions((IOptionGroup) comparisonOptions);
      comparisonOptions.SetValue("UseSubSchemaNamePrefix", (object) true);
      comparisonOptions.SetValue("ExcludeComments", (object) true);

      try
      {
        return comparisonService.GetAlterScript(dbObject, (IDbObject) null, (IOptionGroup) comparisonOptions, true, false);
      }
      catch (NotSupportedException)
      {
        // Providers that cannot produce this script fall back to the raw DDL text.
        return dbObject.GetDdlText((IOptionGroup) null);
      }
    }

    public bool IsInvalidObject
    {
      get
      {
        return this.isInvalidObject;
      }
      set
      {
        this.isInvalidObject = value;
      }
    }

    /// <summary>
    /// Returns false when the object cannot be recreated. Otherwise it returns the hierarchy's
    /// delete result.
    /// </summary>
    public bool Drop()
    {
      DbObject dbObject = this.GetDbObject();
      if (dbObject == null)
        return false;
      return dbObject.ConnectionSupport.Hierarchy.DeleteObject(dbObject, true);
    }

    /// <summary>
    /// Uses the provider's path-based navigation when both INavigable and IDbObjectPathBuilder are
    /// registered. Otherwise it expands the object's path in the hierarchy tree and selects the
    /// node.
    /// </summary>
    public void Navigate()
    {
      if (!this.EnsureConnectionOpen())
        return;
      DbObject dbObject = this.GetDbObject();
      if (dbObject == null)
      {
        ServiceManager.Messages.ShowWarning((IWin32Window) null, string.Format((IFormatProvider) CultureInfo.CurrentCulture, DbErrorsRes.ObjectNotExists, new object[1]
        {
          this.FullName
        }));
      }
      else
      {
        INode node = null;
        ServiceManager.Wait.Start();
        try
        {
          IIocContainer container = ServiceManager.GetContainer(dbObject.ConnectionSupport.Provider);
          if (container.IsRegistered<INavigable>() && container.IsRegistered<IDbObjectPathBuilder>())
          {
            NavigationPath path = container.Resolve<IDbObjectPathBuilder>().BuildPath((IDbObject) dbObject);
            if (path != null)
            {
              NavigationResult navigationResult = container.Resolve<INavigable>().Navigate(path, (EventHandler<NavigationResultEventArgs>) null);
              if (navigationResult.Status == NavigationStatus.Failed && !string.IsNullOrEmpty(navigationResult.Message))
                ServiceManager.Messages.ShowWarning((IWin32Window) null, navigationResult.Message);
            }
          }
          else
          {
            if (!PopupProviderUtils.CanNavigateToObject((IDbObject) dbObject))
            {
              ServiceManager.Messages.ShowWarning((IWin32Window) null, string.Format((IFormatProvider) CultureInfo.CurrentCulture, SR.FindObjectForm_CannotFindObject, new object[1]
              {
                this.FullName
              }));
              // The finally block below still runs on this return, so the wait indicator is
              // stopped.
              return;
            }
            IHierarchy treeList = dbObject.ConnectionSupport.Hierarchy;
            if (treeList != null)
            {
              node = treeList.ExpandPath(dbObject.GetPath(), false, true, true);
              if (node != null)
              {
                // After the node is selected, the Find Objects tool window is activated again.
                node.ParentHierarchy.HierarchyWindow.SelectNode(node, true);
                ((IWindow) ServiceManager.Windows.FindToolWindow(WindowIds.ToolWindowIds.FindObjectsToolWindow)).Activate();
              }
              else
                ServiceManager.Messages.ShowWarning((IWin32Window) null, string.Format((IFormatProvider) CultureInfo.CurrentCulture, DbErrorsRes.ObjectNotExists, new object[1]
                {
                  this.FullName
                }));
            }
          }
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }
      }
    }

    public void NavigateToSource(ObjectSearchMode searchMode)
    {
      this.Edit(searchMode);
    }

    /// <summary>
    /// The search mode picks the target. TableData opens a data document, ObjectDefinition opens a
    /// code editor, and other modes edit the object's owner if it has one, else the object itself.
    /// </summary>
    public void Edit(ObjectSearchMode searchMode)
    {
      if (!this.EnsureConnectionOpen())
        return;
      IDbObject dbObject = this.GetDbObject();
      if (dbObject == null)
      {
        ServiceManager.Messages.ShowWarning((IWin32Window) null, string.Format(DbErrorsRes.ObjectNotExists, new object[1]
        {
          this.FullName
        }));
      }
      else
      {
        if (searchMode == ObjectSearchMode.TableData)
        {
          IFindObjectResultsControl hostedControl = ServiceManager.Windows.FindToolWindow(WindowIds.ToolWindowIds.FindObjectResults).HostedControl as IFindObjectResultsControl;
          // For data hits the owner object is the table whose rows are queried, so it must be
          // present here.
          string documentName = dbObject.OwnerObject.FullName + "(found data)";
          string validFileName = FileUtils.ValidateDocumentName(documentName);
          // Integer division finds the page holding the hit, and count is that page's first row.
          // For example, location 1234 with page length 500 gives page 2 and count 1000.
          int pageIndex = this.location / Convert.ToInt32(ServiceManager.Options.GetValue("DataEditor", "PageLength"));
          int count = pageIndex * Convert.ToInt32(ServiceManager.Options.GetValue("DataEditor", "PageLength"));
          // When no related results qualify, the WHERE part is empty and the whole table is
          // selected.
          string query = string.Format("SELECT * FROM {0}", dbObject.OwnerObject.FullName) + " " + this.GenerateWhereClauseFromFound(hostedControl, this.matchData);
          ISqlDocument document = DocumentUtils.RetrieveData(dbObject.OwnerObject, (INode) null, validFileName, query, count, false, ref validFileName, false, true);
          if (document != null)
          {
            IDataView control = document.Views["Data"].Control as IDataView;
            // A view that is still fetching cannot navigate yet, so NavigateTo is deferred to
            // OnFetchFinished, which runs when the fetch completes.
            if (control.IsRefreshing)
            {
              ((IAsyncOperation) document.AsyncSqlOperation).Completed += new EventHandler<AsyncOperationEventArgs>(this.OnFetchFinished);
            }
            else
            {
              control.NavigateTo(this.Name, this.location);
            }
            // A document not yet shown gets a window, and then the Data view is made active.
            if (document.Window == null)
              ServiceManager.Windows.CreateDocumentWindow(document);
            document.Window.ActiveView = document.Views["Data"];
          }
        }
        else if (searchMode == ObjectSearchMode.ObjectDefinition)
        {
          string monikerForEditor = DocumentUtils.GenerateObjectMoniker(dbObject);
          // An empty moniker opens nothing. When the editor opens with a Code view, that view is
          // activated and the method returns.
          if (monikerForEditor != string.Empty)
          {
            IDocumentWindow documentWindow = ServiceManager.UIShell.OpenEditor(monikerForEditor, "Code", dbObject.ConnectionSupport.Factory.EditorFactoryId, (Encoding) null, (IHierarchy) null, (INode) null, true);
            if (documentWindow != null)
            {
              IDocumentView view = documentWindow.Document.Views["Code"];
              if (view != null)
              {
                if (documentWindow.ActiveView != view)
                  documentWindow.ActiveView = view;
                documentWindow.Activate();
                return;
              }
            }
          }
        }
        else if (dbObject.OwnerObject != null)
          DocumentUtils.EditObject((IDbObjectNode) null, dbObject.OwnerObject, false);
        else
          DocumentUtils.EditObject((IDbObjectNode) null, (IDbObject) dbObject, false);
      }
    }

    /// <summary>
    /// Opens a closed connection and reports whether it is open afterwards. Callers silently stop
    /// when this is false.
    /// </summary>
    private bool EnsureConnectionOpen()
    {
      if (!this.connectionSupport.IsOpen)
        this.connectionSupport.Open();
      return this.connectionSupport.IsOpen;
    }

    /// <summary>
    /// Unsubscribes first, so each subscription handles one completion. It finds the document by
    /// the same validated name that Edit used and stops if that document is no longer open.
    /// </summary>
    private void OnFetchFinished(object sender, EventArgs e)
    {
      IAsyncSqlOperation op = (IAsyncSqlOperation) sender;
      ((IAsyncOperation) op).Completed -= new EventHandler<AsyncOperationEventArgs>(this.OnFetchFinished);
      string documentName = this.GetDbObject().OwnerObject.FullName + "(found data)";
      string validFileName = FileUtils.ValidateDocumentName(documentName);
      IDocument document = ServiceManager.Documents.FindDocument(validFileName);
      if (document == null)
        return;
      IDataView control = document.Views["Data"].Control as IDataView;
      control.NavigateTo(this.Name, this.location);
    }

    public IDbObject CreateDbObject()
    {
      return this.GetDbObject();
    }

    /// <summary>
    /// UniqueKey objects are looked up as Index. Any exception, including the one raised when
    /// connectionSupport is not a DataConnectionSupport, yields null, and callers treat null as a
    /// missing object.
    /// </summary>
    private DbObject GetDbObject()
    {
      try
      {
        return (this.connectionSupport as DataConnectionSupport).CreateObjectByType(this.FullName, true, false, true, (string) null, new string[1]
        {
          this.ObjectType == "UniqueKey" ? "Index" : this.ObjectType
        }) as DbObject;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Walks every result in the control and keeps those in the same database, schema and owner
    /// object. Each distinct name adds one condition, and every condition after the first is
    /// prefixed by a new line and OR. For example, results for columns A, B, A give "WHERE condA OR
    /// condB". With no qualifying results it returns an empty string.
    /// </summary>
    private string GenerateWhereClauseFromFound(IFindObjectResultsControl resultControl, string matchValue)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append(Environment.NewLine);
      stringBuilder.Append("WHERE ");
      System.Collections.Specialized.StringDictionary stringDictionary = null;
      ISchemaObjectNameConverter schemaObjectNameConverter = ServiceManager.GetContainer(this.connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
      for (int index = 0; index < resultControl.ResultCount; ++index)
      {
        IFindObjectResult findObjectResult = resultControl[index];
        if (findObjectResult != null && findObjectResult.Owner == this.Owner && ((FindObjectResult) findObjectResult).Schema == this.Schema && findObjectResult.OwnerObject == this.OwnerObject)
        {
          string name = findObjectResult.Name;
          // A null dictionary marks the first term, which gets no OR. StringDictionary keys are
          // case-insensitive, so names differing only in case count as duplicates.
          if (stringDictionary != null)
          {
            if (stringDictionary[name] == null)
            {
              stringBuilder.Append(Environment.NewLine);
              stringBuilder.Append("OR ");
            }
            else
              continue;
          }
          else
            stringDictionary = new System.Collections.Specialized.StringDictionary();
          stringDictionary.Add(name, name);
          // An empty pattern means the data mask is formatted with the bracket-validated column
          // name.
          if (((FindObjectResult) findObjectResult).SqlPattern == string.Empty)
            stringBuilder.Append(string.Format(resultControl.DataMaskConverted, schemaObjectNameConverter.Validate(name, ValidateOptions.Brackets)));
          else
            stringBuilder.Append(((FindObjectResult) findObjectResult).SqlPattern);
        }
      }
      if (stringDictionary != null)
        return stringBuilder.ToString();
      return "";
    }
  }
}
