/*
 * Turns each profiler message from a profiled process into grid rows and two navigation trees, and
 * fills the detail panes when a row is selected. ProcessMessage resolves the message's ORM session
 * and appends one MessageRow to the message grid, plus the LINQ grid when it has LINQ text. It
 * then appends one AdoOperationRow per operation to the operation grid, plus the SQL grid when it
 * has SQL, and adds any missing nodes to the ORM session tree and the call-stack tree. Message
 * rows and operation rows are linked by position: each MessageRow records where its contiguous run
 * of operations starts in the operation grid. Selecting a row sets the LINQ, SQL, error and
 * description values, which raise change events, and refills the parameter tables and the stack
 * list; ResetDetails and ClearSession empty that state again. The grids describe their read-only
 * columns to a DevExpress grid and render detail text through cached tokenizers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Devart.LinqInsight;
using Devart.LinqInsight.Profiler.DTO;
using DataValidation;

namespace Profiling.ViewModels
{
  internal sealed partial class ProfilerViewModel
  {
    #region Fields

    /// <summary>
    /// Display names indexed by the integer value of a KnownOrms value; GetMessageDescription looks
    /// one up with (int)orm.Type. Like the two arrays below, it is sized from its enum's value
    /// count and filled once by the static constructor.
    /// </summary>
    private static string[] s_providers;
    /// <summary>
    /// Grid labels for ORM operations, indexed by (int)message.Type in ProcessMessage.
    /// </summary>
    private static string[] s_ormOperations;
    /// <summary>
    /// Grid labels for ADO operations, indexed by (int)operation.Type in ProcessMessage.
    /// </summary>
    private static string[] s_adoOperations;
    /// <summary>
    /// Assembly names that GetTopMethodInfo passes over when it picks the frame for a message row's
    /// location column; membership uses the default case-sensitive string comparer.
    /// </summary>
    private static HashSet<string> s_systemAssemblies;

    /// <summary>
    /// Set by LoadResources from the constructor's pro flag: ormImage marks ORM session nodes,
    /// frameImage marks stack frame nodes and processImage marks both process and app-domain nodes,
    /// in both trees.
    /// </summary>
    private ImageSource ormImage;
    private ImageSource frameImage;
    private ImageSource processImage;

    /// <summary>
    /// messageRows holds every accepted message in arrival order and linqRows the subset with LINQ
    /// text; adoRows holds every operation of every message and adoSqlRows those with SQL; adoCalls
    /// holds only the operations of the message selected last.
    /// </summary>
    private MessageGrid messageRows;
    private LinqTextGrid linqRows;
    private AdoOperationGrid adoRows;
    private AdoSqlGrid adoSqlRows;
    private AdoCallGrid adoCalls;

    /// <summary>
    /// Roots of the call-stack tree, roots of the ORM session tree, and the filtered stack of the
    /// selected row; ObservableCollection lets bound views see additions as they happen.
    /// </summary>
    private ObservableCollection<ProcessTreeNode> processTreeItems;
    private ObservableCollection<OrmTreeNode> ormTreeItems;
    private ObservableCollection<FrameItem> frameItems;

    /// <summary>
    /// Detail state for the selected row; the LINQ and SQL properties and the error and description
    /// setters raise their Changed event only when the value differs.
    /// </summary>
    private string linq;
    private string sql;
    private string errorText;
    private string description;
    /// <summary>
    /// Entity names of the selected message, copied into a new set; null before any message is
    /// selected, after ResetDetails, or when the message reports none.
    /// </summary>
    private HashSet<string> entities;

    /// <summary>
    /// parameterDetails holds every attribute of each parameter of the selected operation;
    /// linqParameters holds name and value pairs for the selected message or operation.
    /// </summary>
    private DataTable parameterDetails;
    private DataTable linqParameters;

    /// <summary>
    /// When true, ProcessMessage drops incoming messages, but only after GetOrmInfo has run, so
    /// sessions first seen while paused are still registered and numbered.
    /// </summary>
    private bool isPaused;
    private FilterSnapshot frameFilter;
    private ExceptionFormatter exceptionFormatter;

    /// <summary>
    /// Keyed by process id XOR app-domain id XOR the profilee's hash code XOR context id. Kept by
    /// ClearSession(false), so a session seen again after a clear keeps its display name and new
    /// sessions keep counting past the cleared ones.
    /// </summary>
    private Dictionary<int, OrmSession> ormSessions;
    /// <summary>
    /// Holds process, app-domain and session nodes in one key space: process id, then that XOR
    /// app-domain id, then that XOR context id, as built in MapProfilee.
    /// </summary>
    private Dictionary<int, OrmTreeNode> ormTreeNodes;
    private Dictionary<int, ProcessTreeNode> processTreeNodes;
    /// <summary>
    /// Maps each frame that got a node in UpdateFrameTree to that node, so RebuildTrees can find
    /// the new node for a previously selected frame; lookups follow whatever equality
    /// StackFrameInfo defines.
    /// </summary>
    private Dictionary<StackFrameInfo, ProcessTreeNode> frameTreeNodes;

    /// <summary>
    /// csharpTokens serves messageRows, sqlTokens serves adoRows and adoCalls; each memoizes
    /// tokenized detail text until ClearSession empties it.
    /// </summary>
    private TokenCache csharpTokens;
    private TokenCache sqlTokens;

    #endregion

    #region ctor
    /// <summary>
    /// Fills the lookup tables once from the string table. Slots are assigned by position, so each
    /// index must agree with the integer value of the enum member it labels.
    /// </summary>
    static ProfilerViewModel()
    {
      s_providers = new string[Enum.GetValues(typeof(KnownOrms)).Length];
      s_providers[0] = StringTable.StringResources.GetString(12266);
      s_providers[1] = StringTable.StringResources.GetString(12302);
      s_providers[2] = StringTable.StringResources.GetString(12326);
      s_providers[3] = StringTable.StringResources.GetString(12352);

      s_ormOperations = new string[Enum.GetValues(typeof(OrmOperationType)).Length];
      s_ormOperations[0] = StringTable.StringResources.GetString(12378);
      s_ormOperations[1] = StringTable.StringResources.GetString(12410);
      s_ormOperations[2] = StringTable.StringResources.GetString(12444);
      s_ormOperations[3] = StringTable.StringResources.GetString(12472);
      s_ormOperations[4] = StringTable.StringResources.GetString(12502);
      s_ormOperations[5] = StringTable.StringResources.GetString(12528);

      s_adoOperations = new string[Enum.GetValues(typeof(AdoOperationType)).Length];
      s_adoOperations[0] = StringTable.StringResources.GetString(12558);
      s_adoOperations[1] = StringTable.StringResources.GetString(12592);
      // Uses the same resource id as s_ormOperations[3], so both tables show one text for those
      // slots.
      s_adoOperations[2] = StringTable.StringResources.GetString(12472);
      s_adoOperations[3] = StringTable.StringResources.GetString(12628);
      s_adoOperations[4] = StringTable.StringResources.GetString(12666);
      s_adoOperations[5] = StringTable.StringResources.GetString(12706);

      s_systemAssemblies = new HashSet<string>() {
        StringTable.StringResources.GetString(12750),
        StringTable.StringResources.GetString(12784),
        StringTable.StringResources.GetString(12804),
        StringTable.StringResources.GetString(12820),
        StringTable.StringResources.GetString(12846),
        StringTable.StringResources.GetString(12872),
        StringTable.StringResources.GetString(12302),
        StringTable.StringResources.GetString(12912)
      };
    }

    /// <summary>
    /// Token caches are built first because the grids take them in their constructors; messageRows
    /// shares csharpTokens while adoRows and adoCalls share sqlTokens. InitDataTables then replaces
    /// the two empty tables made here with ones that carry columns, and LoadResources reads the
    /// three tree images from element's resources; a key whose value is not an ImageSource makes
    /// the cast throw.
    /// </summary>
    internal ProfilerViewModel(FrameworkElement element, bool pro)
    {
      this.csharpTokens = new TokenCache(ObjectFactory.CreateCSharpTokenizer());
      this.sqlTokens = new TokenCache(ObjectFactory.CreateSqlTokenizer());
      this.frameFilter = FrameFilterFactory.Create();
      this.exceptionFormatter = new ExceptionFormatter();

      this.messageRows = new MessageGrid(this.csharpTokens);
      this.linqRows = new LinqTextGrid();
      this.adoRows = new AdoOperationGrid(this.sqlTokens);
      this.adoSqlRows = new AdoSqlGrid();
      this.adoCalls = new AdoCallGrid(this.sqlTokens);

      this.parameterDetails = new DataTable();
      this.linqParameters = new DataTable();

      this.ormSessions = new Dictionary<int, OrmSession>();
      this.frameItems = new ObservableCollection<FrameItem>();
      this.ormTreeItems = new ObservableCollection<OrmTreeNode>();
      this.ormTreeNodes = new Dictionary<int, OrmTreeNode>();
      this.processTreeItems = new ObservableCollection<ProcessTreeNode>();
      this.processTreeNodes = new Dictionary<int, ProcessTreeNode>();
      this.frameTreeNodes = new Dictionary<StackFrameInfo, ProcessTreeNode>();

      InitDataTables();
      LoadResources(element, pro);
    }
    #endregion

    /// <summary>
    /// The four events carry no data; handlers read the new value back through LINQ, SQL,
    /// GetErrorText or GetDescription.
    /// </summary>
    internal event EventHandler SqlChanged;

    internal event EventHandler LinqChanged;

    internal event EventHandler ErrorChanged;

    internal event EventHandler DescriptionChanged;

    #region Properties

    internal bool GetIsPaused()
    {
      return this.isPaused;
    }

    /// <summary>
    /// Affects only messages that arrive later; rows already shown stay.
    /// </summary>
    internal void SetIsPaused(bool value)
    {
      this.isPaused = value;
    }

    /// <summary>
    /// Returns the shared filter instance that BuildStack, GetTopMethodInfo and UpdateFrameTree all
    /// use, not a copy; RebuildTrees recomputes locations and the process tree with it.
    /// </summary>
    internal FilterSnapshot GetFrameFilter()
    {
      return this.frameFilter;
    }

    internal string LINQ
    {
      get
      {
        return this.linq;
      }
      set
      {
        // String != compares values, so assigning an equal string raises nothing, and assigning
        // null over null is no change.
        if (this.linq != value)
        {
          this.linq = value;
          if (this.LinqChanged != null)
            this.LinqChanged(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Returns the field itself, which the next selection replaces, and null when nothing is
    /// selected.
    /// </summary>
    internal HashSet<string> GetEntities()
    {
      return this.entities;
    }

    internal string SQL
    {
      get
      {
        return this.sql;
      }
      set
      {
        if (this.sql != value)
        {
          this.sql = value;
          if (this.SqlChanged != null)
            this.SqlChanged(this, EventArgs.Empty);
        }
      }
    }

    internal string GetErrorText()
    {
      return this.errorText;
    }

    internal void SetErrorText(string value)
    {
      if (this.errorText != value)
      {
        this.errorText = value;
        if (this.ErrorChanged != null)
          this.ErrorChanged(this, EventArgs.Empty);
      }
    }

    internal string GetDescription()
    {
      return this.description;
    }

    internal void SetDescription(string value)
    {
      if (this.description != value)
      {
        this.description = value;
        if (this.DescriptionChanged != null)
          this.DescriptionChanged(this, EventArgs.Empty);
      }
    }
    #endregion

    #region Bindings
    /// <summary>
    /// Each getter returns the live collection, so a bound grid or tree follows later additions and
    /// clears; the grids raise ListChanged except while AddRangeSilently runs.
    /// </summary>
    internal IEnumerable GetMessageRows()
    {
      return this.messageRows;
    }

    internal IEnumerable GetLinqRows()
    {
      return this.linqRows;
    }

    internal IEnumerable GetAdoRows()
    {
      return this.adoRows;
    }

    internal IEnumerable GetAdoSqlRows()
    {
      return this.adoSqlRows;
    }

    internal IEnumerable GetOrmTreeItems()
    {
      return this.ormTreeItems;
    }

    internal IEnumerable GetProcessTreeItems()
    {
      return this.processTreeItems;
    }

    /// <summary>
    /// The two DataTables are handed out typed as object; after construction they are cleared and
    /// refilled in place, never replaced.
    /// </summary>
    internal object GetLinqParameters()
    {
      return this.linqParameters;
    }

    internal object GetParameterDetails()
    {
      return this.parameterDetails;
    }

    internal IEnumerable GetAdoCalls()
    {
      return this.adoCalls;
    }

    internal IEnumerable GetFrameItems()
    {
      return this.frameItems;
    }
    #endregion

    /// <summary>
    /// Entry point for each incoming message; all work, including the pause check, happens in
    /// ProcessMessage.
    /// </summary>
    internal void OnProfilerMessage(ProfileeInfo profilee, ProfilerMessage message)
    {
      ProcessMessage(profilee, message);
    }

    /// <summary>
    /// Empties every grid, both trees, both token caches and, through ResetDetails, the detail
    /// panes and adoCalls. Because adoRows and messageRows are emptied together, the rowIndex and
    /// operationIndex values of new rows stay consistent with the grids. With clearHistory false
    /// the session table survives, so a later message from a known session reuses its name.
    /// </summary>
    internal void ClearSession(bool clearHistory)
    {
      this.csharpTokens.ClearCache();
      this.sqlTokens.ClearCache();
      this.messageRows.Clear();
      this.linqRows.Clear();
      this.adoRows.Clear();
      this.adoSqlRows.Clear();
      this.ormTreeNodes.Clear();
      this.ormTreeItems.Clear();
      this.frameTreeNodes.Clear();
      this.processTreeNodes.Clear();
      this.processTreeItems.Clear();

      if (clearHistory)
      {
        this.ormSessions.Clear();
      }

      ResetDetails();
    }

    /// <summary>
    /// Goes through the property setters so listeners get a Changed event for each value that was
    /// non-null.
    /// </summary>
    internal void ResetDetails()
    {
      this.entities = null;

      this.LINQ = null;
      this.SQL = null;
      SetErrorText(null);
      SetDescription(null);

      this.adoCalls.Clear();
      this.parameterDetails.Clear();
      this.linqParameters.Clear();
      this.frameItems.Clear();
    }

    /// <summary>
    /// rows is the grid's own list passed back as object, and index is a position in it; anything
    /// that is not an IList&lt;MessageRow&gt; makes the cast throw InvalidCastException.
    /// </summary>
    internal void SelectMessageRow(object rows, int index)
    {
      IList<MessageRow> list = (IList<MessageRow>)rows;
      ShowMessageDetails(list[index]);
    }

    /// <summary>
    /// Same contract as SelectMessageRow, for lists of operation rows.
    /// </summary>
    internal void SelectAdoRow(object rows, int index)
    {
      IList<AdoOperationRow> list = (IList<AdoOperationRow>)rows;
      AdoOperationRow row = list[index];
      ShowOperationDetails(row);
    }

    /// <summary>
    /// Rebuilds the process tree from all message rows and keeps the selection. Old nodes are
    /// discarded, so the selected node is found again by its keys in the new dictionaries rather
    /// than reused.
    /// </summary>
    internal void RebuildTrees(object selected)
    {
      ProcessTreeNode node = selected as ProcessTreeNode;

      this.processTreeNodes.Clear();
      this.processTreeItems.Clear();
      this.frameTreeNodes.Clear();

      foreach (MessageRow row in this.messageRows)
      {
        // Recomputed with the current frameFilter, whose settings may differ from when the row was
        // first built.
        row.topFrame = GetTopMethodInfo(row.ormInfo, row.message.StackTrace.Frames);
        row.locationText = (row.topFrame == null) ? string.Empty : GetMethodDescription(row.topFrame);
        UpdateFrameTree(row.profileeInfo, row.message.StackTrace.Frames);
      }

      if (node != null)
      {
        // The previous node belongs to the discarded tree; TryGetValue overwrites node with its
        // replacement, or with null when no match exists, in which case nothing gets selected.
        if (node.isProcess)
          this.processTreeNodes.TryGetValue(node.profileeInfo.ProcessId, out node);
        else if (node.isAppDomain)
          this.processTreeNodes.TryGetValue(node.profileeInfo.ProcessId ^ node.profileeInfo.AppDomainId, out node);
        else
          this.frameTreeNodes.TryGetValue(node.frameInfo, out node);
      }

      // Setting IsSelected raises PropertyChanged, which lets a bound tree view move its selection
      // to the new node.
      if (node != null)
        node.IsSelected = true;
    }

    /// <summary>
    /// Gives the span of adoRows that belongs to one message. Example: rowIndex 5 with three
    /// operations gives first 5 and last 7. With no operations first and last both equal rowIndex,
    /// the index the next message's first operation will take.
    /// </summary>
    internal void GetRowLineRange(object rows, int index, out int first, out int last)
    {
      MessageRow row = ((IList<MessageRow>)rows)[index];
      last = first = row.rowIndex;
      if ((row.message.AdoOperations != null) && (row.message.AdoOperations.Length > 0))
        last = last + (row.message.AdoOperations.Length - 1);
    }

    /// <summary>
    /// operationIndex is the owning message's index in messageRows, so this maps an operation row
    /// back to its message row.
    /// </summary>
    internal int GetAdoOperationIndex(object rows, int index)
    {
      AdoOperationRow row = ((IList<AdoOperationRow>)rows)[index];
      return row.operationIndex;
    }

    /// <summary>
    /// Indexes messageRows directly, so index must be a source position, not a position in a
    /// filtered or sorted view.
    /// </summary>
    internal StackFrameInfo GetMessageFrame(int index)
    {
      return this.messageRows[index].topFrame;
    }

    /// <summary>
    /// Returns null for any item that is not a FrameItem, including null.
    /// </summary>
    internal StackFrameInfo GetItemFrame(object item)
    {
      FrameItem ind = item as FrameItem;
      if (ind != null)
        return ind.frame;
      return null;
    }

    /// <summary>
    /// Returns null for items that are not ProcessTreeNode.
    /// </summary>
    internal StackFrameInfo GetNodeFrame(object item)
    {
      ProcessTreeNode ind = item as ProcessTreeNode;
      if (ind != null)
        return ind.frameInfo;
      return null;
    }

    /// <summary>
    /// Translates a position in the selected message's adoCalls into a position in adoRows. The
    /// rows in adoCalls are the same instances taken from adoRows, and AdoOperationRow does not
    /// override Equals, so IndexOf finds them by reference; it gives -1 once adoRows no longer
    /// holds the row.
    /// </summary>
    internal int IndexOfAdoRow(int index)
    {
      AdoOperationRow row = this.adoCalls[index];
      return this.adoRows.IndexOf(row);
    }

    #region Filter
    /// <summary>
    /// The four Filter methods share one pattern: with no tree node or a negative index the row is
    /// shown, and node must be the tree type the method expects or the cast throws. This one
    /// filters message rows by an ORM tree node.
    /// </summary>
    internal bool FilterMessageRow(object rows, int index, object node)
    {
      IList<MessageRow> list = (IList<MessageRow>)rows;
      if (node != null && index >= 0)
      {
        MessageRow row = list[index];
        OrmTreeNode ormNode = (OrmTreeNode)node;
        return FilterByProfileeOrm(ormNode, row.profileeInfo, row.ormInfo);
      }
      return true;
    }

    /// <summary>
    /// Filters message rows by a node of the call-stack tree.
    /// </summary>
    internal bool FilterProcessRow(object rows, int index, object node)
    {
      IList<MessageRow> list = (IList<MessageRow>)rows;
      if (node != null && index >= 0)
      {
        ProcessTreeNode processNode = (ProcessTreeNode)node;
        MessageRow row = list[index];
        return FilterByProfilee(processNode, row.profileeInfo, row.message);
      }
      return true;
    }

    /// <summary>
    /// Filters operation rows by an ORM tree node.
    /// </summary>
    internal bool FilterOrmRow(object rows, int index, object node)
    {
      IList<AdoOperationRow> list = (IList<AdoOperationRow>)rows;
      if (node != null && index >= 0)
      {
        OrmTreeNode ormNode = (OrmTreeNode)node;
        AdoOperationRow row = list[index];
        return FilterByProfileeOrm(ormNode, row.profileeInfo, row.ormInfo);
      }
      return true;
    }

    /// <summary>
    /// Filters operation rows by a node of the call-stack tree.
    /// </summary>
    internal bool FilterAdoRow(object rows, int index, object node)
    {
      IList<AdoOperationRow> list = (IList<AdoOperationRow>)rows;
      if (node != null && index >= 0)
      {
        ProcessTreeNode processNode = (ProcessTreeNode)node;
        AdoOperationRow row = list[index];
        return FilterByProfilee(processNode, row.profileeInfo, row.message);
      }
      return true;
    }

    /// <summary>
    /// A process node matches every row from that process id, across app domains. An app-domain
    /// node matches only rows carrying the very same ProfileeInfo instance. A frame node also
    /// requires that instance and then accepts the message if any frame of its full, unfiltered
    /// stack matches the node's type full name, namespace and method name, so frames hidden by the
    /// filter still count.
    /// </summary>
    private bool FilterByProfilee(ProcessTreeNode ind, ProfileeInfo profilee, ProfilerMessage message)
    {
      if (ind.isProcess)
        return profilee.ProcessId == ind.profileeInfo.ProcessId;

      if (ind.isAppDomain)
        return object.ReferenceEquals(profilee, ind.profileeInfo);

      if (object.ReferenceEquals(profilee, ind.profileeInfo))
        return message.StackTrace.Frames.Any(x =>
                                             x.TypeFullName == ind.frameInfo.TypeFullName &&
                                             x.TypeNamespace == ind.frameInfo.TypeNamespace &&
                                             x.MethodName == ind.frameInfo.MethodName);

      return false;
    }

    /// <summary>
    /// Process and app-domain nodes match as in FilterByProfilee. A session node matches rows whose
    /// OrmInfo is the same instance it holds; GetOrmInfo hands out the session's stored instance
    /// for every message of that session, so all of its rows share it.
    /// </summary>
    private bool FilterByProfileeOrm(OrmTreeNode ind, ProfileeInfo profilee, OrmInfo orm)
    {
      if (ind.isProcess)
        return profilee.ProcessId == ind.profileeInfo.ProcessId;

      if (ind.isAppDomain)
        return object.ReferenceEquals(profilee, ind.profileeInfo);

      return object.ReferenceEquals(orm, ind.ormInfo);
    }

    /// <summary>
    /// Lazily yields source[skip] through source[skip + take - 1]; example: skip 4, take 2 yields
    /// items 4 and 5. It does no bounds check, so the caller must keep skip + take within the
    /// list's count or enumeration throws ArgumentOutOfRangeException.
    /// </summary>
    private static IEnumerable<T> Take<T>(IList<T> source, int skip, int take)
    {
      for (int i = skip; i < skip + take; i++)
        yield return source[i];
    }
    #endregion

    #region Implementation

    /// <summary>
    /// parameterDetails columns follow the order of the values ShowOperationDetails adds: name,
    /// DbType text, direction text, nullable flag, size, precision, scale and value; linqParameters
    /// has name and value. Changing a column means changing the matching object array in the same
    /// order.
    /// </summary>
    private void InitDataTables()
    {
      this.parameterDetails = new DataTable();
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(9226), typeof(string));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(7642), typeof(string));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(12948), typeof(string));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(12970), typeof(bool));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(12990), typeof(int));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(13002), typeof(int));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(13024), typeof(int));
      parameterDetails.Columns.Add(StringTable.StringResources.GetString(9258), typeof(string));

      this.linqParameters = new DataTable();
      linqParameters.Columns.Add(StringTable.StringResources.GetString(9226), typeof(string));
      linqParameters.Columns.Add(StringTable.StringResources.GetString(9258), typeof(string));
    }

    /// <summary>
    /// pro picks one of two sets of three resource keys; the same three image fields are filled
    /// either way.
    /// </summary>
    private void LoadResources(FrameworkElement element, bool pro)
    {
      if (pro)
      {
        this.ormImage = (ImageSource)element.Resources[StringTable.StringResources.GetString(13038)];
        this.frameImage = (ImageSource)element.Resources[StringTable.StringResources.GetString(13080)];
        this.processImage = (ImageSource)element.Resources[StringTable.StringResources.GetString(13102)];
      }
      else
      {
        this.ormImage = (ImageSource)element.Resources[StringTable.StringResources.GetString(13126)];
        this.frameImage = (ImageSource)element.Resources[StringTable.StringResources.GetString(13162)];
        this.processImage = (ImageSource)element.Resources[StringTable.StringResources.GetString(13178)];
      }
    }

    /// <summary>
    /// Fills the detail panes for a message row. adoCalls is refilled with the message's operations
    /// and linqParameters with the parameters of all of them in operation order, then the stack
    /// pane is rebuilt.
    /// </summary>
    private void ShowMessageDetails(MessageRow item)
    {
      ProfilerMessage message = item.message;

      // A new set is built, so GetEntities returns a copy independent of the message's own array.
      this.entities = (message.Entities != null) ? new HashSet<string>(message.Entities) : null;

      this.LINQ = message.LINQ;
      this.SQL = item.SQL;
      SetErrorText(item.errorMessage);
      SetDescription(item.descriptionText);

      this.adoCalls.Clear();
      this.linqParameters.Rows.Clear();
      if ((message.AdoOperations != null) && (message.AdoOperations.Length > 0))
      {
        // Relies on ProcessMessage having appended this message's operation rows to adoRows as one
        // contiguous run starting at rowIndex. The rows are added without a ListChanged event per
        // row.
        this.adoCalls.AddRangeSilently(Take<AdoOperationRow>(this.adoRows, item.rowIndex, message.AdoOperations.Length));

        // EndInit sits in finally so the table leaves initialization mode even if adding a row
        // throws.
        linqParameters.BeginInit();
        try
        {
          foreach (AdoOperation operation in message.AdoOperations)
          {
            if (operation.Parameters != null && operation.Parameters.Length > 0)
              foreach (ParameterInfo param in operation.Parameters)
                linqParameters.Rows.Add(new object[] { param.Name, param.Value });
          }
        }
        finally
        {
          linqParameters.EndInit();
        }
      }

      BuildStack(message);
    }

    /// <summary>
    /// Fills the detail panes for one operation: SQL is that operation's text alone, and both
    /// parameter tables are rebuilt from its parameters. LINQ and the entity set are not touched
    /// here. The stack shown is that of the owning message.
    /// </summary>
    private void ShowOperationDetails(AdoOperationRow item)
    {
      AdoOperation operation = item.operation;
      ProfilerMessage message = item.message;

      this.SQL = operation.SQL;
      SetErrorText(item.errorMessage);
      SetDescription(item.descriptionText);

      this.parameterDetails.Rows.Clear();
      this.linqParameters.Rows.Clear();
      if (operation.Parameters != null && operation.Parameters.Length > 0)
      {
        // BeginLoadData suspends notifications, index maintenance and constraints until
        // EndLoadData, which the finally block always reaches.
        linqParameters.BeginLoadData();
        parameterDetails.BeginLoadData();

        try
        {
          // Type and Direction arrive as integers and are cast to the System.Data enums to show
          // their member names; a value with no matching member prints as its number.
          foreach (ParameterInfo param in operation.Parameters)
          {
            linqParameters.Rows.Add(new object[] { param.Name, param.Value });

            parameterDetails.Rows.Add(new object[]
                                   {
                                     param.Name,
                                     ((System.Data.DbType) param.Type).ToString(),
                                     ((System.Data.ParameterDirection) param.Direction).ToString(),
                                     param.Nullable,
                                     param.Size,
                                     param.Precision,
                                     param.Scale,
                                     param.Value
                                   });
          }
        }
        finally
        {
          linqParameters.EndLoadData();
          parameterDetails.EndLoadData();
        }
      }

      BuildStack(message);
    }

    /// <summary>
    /// Replaces the stack pane with the frames the filter keeps; each Add raises CollectionChanged,
    /// so a bound list updates item by item.
    /// </summary>
    private void BuildStack(ProfilerMessage message)
    {
      this.frameItems.Clear();
      foreach (StackFrameInfo frame in this.frameFilter.FilterSystemFrames(message.StackTrace.Frames))
      {
        this.frameItems.Add(new FrameItem(frame));
      }
    }

    /// <summary>
    /// Order matters here. The session is resolved before the pause check, and a message from an
    /// unknown session with no ORM info is dropped at once. rowIndex is read before this message's
    /// operations are appended, and MapProfilee and UpdateFrameTree run last, after the rows exist.
    /// </summary>
    private void ProcessMessage(ProfileeInfo profilee, ProfilerMessage message)
    {
      bool hasNew;
      string ormName;
      OrmInfo orm = GetOrmInfo(profilee, message, out hasNew, out ormName);

      if (orm == null)
        return;

      if (isPaused)
        return;

      MessageRow row = new MessageRow();
      row.message = message;
      row.profileeInfo = profilee;
      row.ormInfo = orm;
      row.ormName = ormName;
      // Entity names joined into one cell with a resource separator; null when the message lists
      // no entities.
      row.entityList = (message.Entities == null) ? null : string.Join(StringTable.StringResources.GetString(9560), message.Entities);
      row.operationTypeName = s_ormOperations[(int)message.Type];

      // Computed here for the location column and recomputed by RebuildTrees.
      row.topFrame = GetTopMethodInfo(orm, message.StackTrace.Frames);
      row.locationText = (row.topFrame == null) ? string.Empty : GetMethodDescription(row.topFrame);

      row.threadLabel = GetThreadDescription(message.ThreadId, message.ThreadName);
      row.durationMs = message.Duration.TotalMilliseconds;
      // adoRows.Count before this message's operations are added, so they land at rowIndex through
      // rowIndex + n - 1. Example: after 4 earlier operations, a message with 2 gets rowIndex 4
      // and its operations sit at 4 and 5.
      row.rowIndex = this.adoRows.Count;
      row.descriptionText = GetMessageDescription(message, orm);

      // Formatted once per message; the failed operation rows below reuse this text.
      if (message.Error != null)
      {
        row.errorMessage = this.exceptionFormatter.Format(message.Error);
      }

      // Flattened for a one-line grid cell: one resource string is replaced by another, then each
      // CR and each LF becomes a space, so a CRLF pair turns into two spaces. The unflattened LINQ
      // stays on the message for the detail view.
      if (!string.IsNullOrEmpty(message.LINQ))
      {
        row.linqText = message.LINQ
          .Replace(StringTable.StringResources.GetString(13196), StringTable.StringResources.GetString(11966))
          .Replace('\r', ' ')
          .Replace('\n', ' ');
      }

      // Both grids hold the same MessageRow instance; linqRows gets it only when flattened text
      // exists.
      this.messageRows.Add(row);
      if (!string.IsNullOrEmpty(row.linqText))
        this.linqRows.Add(row);

      if ((message.AdoOperations != null) && (message.AdoOperations.Length > 0))
      {
        // Index of the row just added to messageRows, stored in each operation row as
        // operationIndex. Example: the third accepted message gives 2.
        int opCount = this.messageRows.Count - 1;

        StringBuilder sqlBuilder = new StringBuilder();

        foreach (AdoOperation operation in message.AdoOperations)
        {
          AdoOperationRow ind = new AdoOperationRow();
          ind.operationIndex = opCount;
          ind.ormInfo = orm;
          ind.message = message;
          ind.profileeInfo = profilee;
          ind.operation = operation;
          ind.ormName = row.ormName;
          ind.operationTypeName = s_adoOperations[(int)operation.Type];

          ind.threadLabel = row.threadLabel;
          ind.durationMs = operation.Duration.TotalMilliseconds;

          // Only failed operations get the message's error text; the rest keep null.
          if (operation.Failed)
            ind.errorMessage = row.errorMessage;

          ind.descriptionText = GetOperationDescription(operation);

          // Operations without SQL go to adoRows but not adoSqlRows, so the two grids can differ
          // in length.
          if (!string.IsNullOrEmpty(operation.SQL))
          {
            sqlBuilder.AppendLine(operation.SQL);
            ind.sqlText = operation.SQL
              .Replace(StringTable.StringResources.GetString(13196), StringTable.StringResources.GetString(11966))
              .Replace('\r', ' ')
              .Replace('\n', ' ');

            this.adoSqlRows.Add(ind);
          }

          this.adoRows.Add(ind);
        }

        // row.SQL lists each statement on its own line in operation order; it is an empty string
        // when no operation had SQL and stays null when the message had no operations.
        row.SQL = sqlBuilder.ToString();
      }

      // The ORM tree is keyed without the profilee's hash code, unlike the session table; both
      // tree updates create only nodes that are missing.
      MapProfilee(profilee, orm, ormName, message.ContextId);

      UpdateFrameTree(profilee, message.StackTrace.Frames);
    }

    /// <summary>
    /// Builds an operation's description by type: connection open and close show the object type
    /// and connection string, the three transaction kinds show the object type and isolation level,
    /// and command execution shows the object type, command type and timeout. Integer fields are
    /// cast to System.Data enums so they format by member name. Any other type yields null.
    /// </summary>
    private static string GetOperationDescription(AdoOperation operation)
    {
      if (operation.Type == AdoOperationType.ConnectionOpen || operation.Type == AdoOperationType.ConnectionClose)
        return string.Format(StringTable.StringResources.GetString(13204), operation.ObjectTypeName, operation.ConnectionString);

      if (operation.Type == AdoOperationType.TransactionBegin ||
          operation.Type == AdoOperationType.TransactionCommit ||
          operation.Type == AdoOperationType.TransactionRollback)
        return string.Format(StringTable.StringResources.GetString(13286), operation.ObjectTypeName, (System.Data.IsolationLevel)operation.IsoLevel);

      if (operation.Type == AdoOperationType.CommandExecute)
        return string.Format(StringTable.StringResources.GetString(13366), operation.ObjectTypeName, (System.Data.CommandType)operation.CommandType, operation.CommandTimeout);

      return null;
    }

    /// <summary>
    /// Query and Load messages show the provider name and the ORM's full type name. SubmitChanges
    /// with a change set gets one line per entity; TryGetValue leaves a count at 0 when the entity
    /// is absent, so an entity in Added with 2 and nowhere else prints 2, 0, 0. This branch walks
    /// message.Entities, which it expects to be non-null alongside Changes. Other messages get
    /// null.
    /// </summary>
    private static string GetMessageDescription(ProfilerMessage message, OrmInfo orm)
    {
      if (message.Type == OrmOperationType.Query || message.Type == OrmOperationType.Load)
        return string.Format(StringTable.StringResources.GetString(13476), s_providers[(int)orm.Type], orm.TypeFullName);

      if (message.Type == OrmOperationType.SubmitChanges && message.Changes != null)
      {
        StringBuilder builder = new StringBuilder();
        int added, modified, deleted;
        foreach (string entity in message.Entities)
        {
          message.Changes.Added.TryGetValue(entity, out added);
          message.Changes.Modified.TryGetValue(entity, out modified);
          message.Changes.Deleted.TryGetValue(entity, out deleted);
          builder.AppendLine(string.Format(StringTable.StringResources.GetString(13534), entity, added, modified, deleted));
        }
        return builder.ToString();
      }

      return null;
    }

    /// <summary>
    /// Type name and method name joined by a resource separator; a frame without a file name gets
    /// an extra resource suffix.
    /// </summary>
    private static string GetMethodDescription(StackFrameInfo frame)
    {
      string info = frame.TypeName + StringTable.StringResources.GetString(8564) + frame.MethodName;

      if (string.IsNullOrEmpty(frame.FileName))
        info += StringTable.StringResources.GetString(11966);

      return info;
    }

    /// <summary>
    /// Thread label: the id alone, or the id followed by the name enclosed between two resource
    /// strings.
    /// </summary>
    private static string GetThreadDescription(int threadId, string threadName)
    {
      if (!string.IsNullOrEmpty(threadName))
        return threadId.ToString() + StringTable.StringResources.GetString(9552) + threadName + StringTable.StringResources.GetString(9582);

      return threadId.ToString();
    }

    /// <summary>
    /// App-domain label: a resource prefix with the domain name, or with the numeric id when the
    /// name is null or empty, closed by the same suffix as the thread label.
    /// </summary>
    private static string GetDomainName(int domainId, string domainName)
    {
      if (string.IsNullOrEmpty(domainName))
        return StringTable.StringResources.GetString(13624) + domainId.ToString() + StringTable.StringResources.GetString(9582);

      return StringTable.StringResources.GetString(13624) + domainName + StringTable.StringResources.GetString(9582);
    }

    /// <summary>
    /// Same pattern as GetDomainName, for processes.
    /// </summary>
    private static string GetProcessName(int processId, string processName)
    {
      if (string.IsNullOrEmpty(processName))
        return StringTable.StringResources.GetString(13650) + processId.ToString() + StringTable.StringResources.GetString(9582);

      return StringTable.StringResources.GetString(13650) + processName + StringTable.StringResources.GetString(9582);
    }

    /// <summary>
    /// Resolves the session a message belongs to, creating it on first sight. A new session needs
    /// message.Orm; without it the method returns null with hasNew false and the message is
    /// dropped. Later messages with the same key get the stored OrmInfo and name, whatever their
    /// own Orm holds.
    /// </summary>
    private OrmInfo GetOrmInfo(ProfileeInfo profilee, ProfilerMessage message, out bool hasNew, out string ormName)
    {
      OrmSession session;
      int key = profilee.ProcessId ^ profilee.AppDomainId ^ profilee.GetHashCode() ^ message.ContextId;

      if (hasNew = !this.ormSessions.TryGetValue(key, out session))
      {
        OrmInfo orm = message.Orm;
        if (orm == null)
        {
          hasNew = false;
          ormName = null;
          return null;
        }

        // Numbers sessions per profilee instance and ORM type. Example: with two sessions of the
        // same ORM type already recorded for this profilee, the new one gets 3. Sessions kept
        // across ClearSession(false) still count.
        int number = this.ormSessions.Values.Count(s =>
          object.ReferenceEquals(s.profileeInfo, profilee) && s.Info.TypeFullName == orm.TypeFullName) + 1;

        session = new OrmSession();
        session.Info = orm;
        session.profileeInfo = profilee;
        session.displayName = orm.TypeName + StringTable.StringResources.GetString(13672) + number;

        this.ormSessions.Add(key, session);
      }

      ormName = session.displayName;

      return session.Info;
    }

    /// <summary>
    /// Walks the filtered frames in order and returns the first with non-empty type, method and
    /// assembly names that is neither the ORM's own type nor from an assembly in
    /// s_systemAssemblies. If none qualifies it falls back to the first filtered frame, and to null
    /// when the filter yields no frames.
    /// </summary>
    private StackFrameInfo GetTopMethodInfo(OrmInfo orm, StackFrameInfo[] frames)
    {
      StackFrameInfo topFrame = null;
      foreach (StackFrameInfo frame in this.frameFilter.FilterSystemFrames(frames))
      {
        if (topFrame == null)
          topFrame = frame;

        if ((!string.IsNullOrEmpty(frame.TypeName)) &&
            (!string.IsNullOrEmpty(frame.MethodName)) &&
            (!string.IsNullOrEmpty(frame.AssemblyName)) &&
            (orm.TypeFullName != frame.TypeFullName) &&
            (!s_systemAssemblies.Contains(frame.AssemblyName)))
        {
          return frame;
        }
      }
      return topFrame;
    }

    /// <summary>
    /// Adds the process, app-domain and session path to the ORM tree, creating only missing nodes.
    /// Example: with process 1200, domain 3 and context 5 the session key is 1203 ^ 5 = 1206. A
    /// session node keeps the ormName it was created with.
    /// </summary>
    private void MapProfilee(ProfileeInfo profilee, OrmInfo orm, string ormName, int contextId)
    {
      int key = profilee.ProcessId;
      OrmTreeNode processNode;
      if (!ormTreeNodes.TryGetValue(key, out processNode))
      {
        processNode = new OrmTreeNode(profilee, GetProcessName(profilee.ProcessId, profilee.ProcessName), processImage, null, true, false);

        this.ormTreeItems.Add(processNode);
        ormTreeNodes.Add(key, processNode);
      }

      key ^= profilee.AppDomainId;
      OrmTreeNode domainNode;
      if (!ormTreeNodes.TryGetValue(key, out domainNode))
      {
        domainNode = new OrmTreeNode(profilee, GetDomainName(profilee.AppDomainId, profilee.AppDomainName), processImage, null, false, true);

        processNode.Children.Add(domainNode);
        ormTreeNodes.Add(key, domainNode);
      }

      key ^= contextId;
      OrmTreeNode ormNode;
      if (!ormTreeNodes.TryGetValue(key, out ormNode))
      {
        ormNode = new OrmTreeNode(profilee, ormName, ormImage, orm, false, false);

        domainNode.Children.Add(ormNode);
        ormTreeNodes.Add(key, ormNode);
      }
    }

    /// <summary>
    /// Adds one message's stack to the call-stack tree as a path: process, app domain, then each
    /// frame in the order GetTreeFrames yields them, creating only missing nodes. Messages whose
    /// paths share a prefix share those nodes, so the tree merges common call paths.
    /// </summary>
    private void UpdateFrameTree(ProfileeInfo profilee, StackFrameInfo[] frames)
    {
      ProcessTreeNode processNode;
      // processTreeNodes holds process, app-domain and frame nodes in one dictionary, told apart
      // only by key. A process key is the process id. An app-domain key is the process id XOR the
      // domain id, for example 1200 ^ 3 = 1203. Each frame key multiplies its parent's key by 31
      // and XORs in the hashes of the type and method names. RebuildTrees finds nodes again with the same
      // formulas.
      int key = profilee.ProcessId;
      if (!this.processTreeNodes.TryGetValue(key, out processNode))
      {
        processNode = new ProcessTreeNode(profilee, GetProcessName(profilee.ProcessId, profilee.ProcessName), processImage, null, true, false);

        this.processTreeItems.Add(processNode);
        this.processTreeNodes.Add(key, processNode);
      }

      key ^= profilee.AppDomainId;
      ProcessTreeNode domainNode;
      if (!this.processTreeNodes.TryGetValue(key, out domainNode))
      {
        domainNode = new ProcessTreeNode(profilee, GetDomainName(profilee.AppDomainId, profilee.AppDomainName), processImage, null, false, true);

        processNode.Children.Add(domainNode);
        this.processTreeNodes.Add(key, domainNode);
      }

      ProcessTreeNode parent = domainNode;
      ProcessTreeNode treeItem;
      foreach (StackFrameInfo frame in this.frameFilter.GetTreeFrames(frames))
      {
        // unchecked lets the multiply wrap instead of throwing in a checked build. Because the key
        // folds in every earlier frame, the same method reached through different paths is keyed
        // separately for each path.
        key = unchecked(key * 31) ^ frame.TypeName.GetHashCode() ^ frame.MethodName.GetHashCode();
        if (!this.processTreeNodes.TryGetValue(key, out treeItem))
        {
          treeItem = new ProcessTreeNode(profilee, null, frameImage, frame, false, false);

          parent.Children.Add(treeItem);

          this.processTreeNodes.Add(key, treeItem);
          // Recorded for RebuildTrees only when the node is created; a found node is not
          // registered again.
          this.frameTreeNodes.Add(frame, treeItem);
        }
        // The next frame hangs under this node, whether it was just created or already present.
        parent = treeItem;
      }
    }
    #endregion

    #region Item classes

    /// <summary>
    /// Row for the stack pane. FileName shows the file's name with line and column joined by
    /// resource separators, or a resource placeholder when the frame has no file. CanOpen and
    /// NavigateTo are set only when the file exists on this machine at construction time.
    /// </summary>
    private sealed class FrameItem
    {
      internal readonly StackFrameInfo frame;

      internal FrameItem(StackFrameInfo frame)
      {
        this.frame = frame;
        this.MethodName = frame.MethodFullName;

        if (!string.IsNullOrEmpty(frame.FileName))
        {
          this.FileName = Path.GetFileName(frame.FileName) + StringTable.StringResources.GetString(13680) + frame.Line + StringTable.StringResources.GetString(13698) + frame.Column;
          if (this.CanOpen = File.Exists(frame.FileName))
            this.NavigateTo = BuildNavigationUri(frame);
        }
        else
        {
          this.FileName = StringTable.StringResources.GetString(13716);
        }
      }

      public string MethodName { get; private set; }
      public string FileName { get; private set; }
      public bool CanOpen { get; private set; }
      public Uri NavigateTo { get; private set; }

      /// <summary>
      /// Joins the full path, line and column with a resource separator and parses the result as a
      /// Uri; text that is not a valid URI makes the constructor throw UriFormatException.
      /// </summary>
      internal static Uri BuildNavigationUri(StackFrameInfo frame)
      {
        return new Uri(frame.FileName + StringTable.StringResources.GetString(13780) + frame.Line + StringTable.StringResources.GetString(13780) + frame.Column);
      }
    }

    /// <summary>
    /// Common node for both trees. Only IsSelected changes after construction and only it raises
    /// PropertyChanged; Children is an ObservableCollection, so children added later appear in a
    /// bound tree. Nodes that are neither process nor app domain have both flags false.
    /// </summary>
    private abstract class TreeNodeBase : INotifyPropertyChanged
    {
      #region Fields

      private bool isSelected;
      private ObservableCollection<TreeNodeBase> children;

      internal readonly bool isProcess;

      internal readonly bool isAppDomain;

      internal readonly ProfileeInfo profileeInfo;

      #endregion

      #region Constructors

      internal TreeNodeBase(ProfileeInfo profilee, string text, object toolTip, ImageSource image,
        bool isProcess = false, bool isAppDomain = false)
      {
        this.children = new ObservableCollection<TreeNodeBase>();

        this.Name = text;
        this.ToolTip = toolTip;
        this.ImageResource = image;

        this.profileeInfo = profilee;

        this.isProcess = isProcess;

        this.isAppDomain = isAppDomain;
      }

      #endregion

      #region Properties

      public string Name { get; private set; }
      public object ToolTip { get; private set; }
      public ImageSource ImageResource { get; private set; }

      public ObservableCollection<TreeNodeBase> Children
      {
        get { return this.children; }
      }

      /// <summary>
      /// Raises PropertyChanged only on an actual change; RebuildTrees sets it on the replacement
      /// of a previously selected node.
      /// </summary>
      public bool IsSelected
      {
        get { return isSelected; }
        set
        {
          if (isSelected != value)
          {
            isSelected = value;
            RaisePropertyChanged(StringTable.StringResources.GetString(13786));
          }
        }
      }

      #endregion

      #region Implementation - INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;

      protected void RaisePropertyChanged(string propertyName)
      {
        if (this.PropertyChanged != null)
          this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }

      #endregion
    }

    private sealed partial class ProcessTreeNode : TreeNodeBase
    {
      /// <summary>
      /// Stack frame of a frame node; UpdateFrameTree passes null for process and app-domain nodes,
      /// and RebuildTrees and FilterByProfilee read it.
      /// </summary>
      internal readonly StackFrameInfo frameInfo;

      public string MethodName { get; private set; }
      public Uri NavigateTo { get; private set; }
      public bool CanOpen { get; private set; }

      /// <summary>
      /// Returns null when the node has no frame.
      /// </summary>
      private static object GetMethodFullName(StackFrameInfo frame)
      {
        if (frame != null)
          return frame.MethodFullName;
        return null;
      }
    }

    /// <summary>
    /// Node of the ORM tree. ormInfo is null for process and app-domain nodes and holds the
    /// session's OrmInfo for session nodes; FilterByProfileeOrm compares it by reference. Its
    /// tooltip is always null.
    /// </summary>
    private sealed class OrmTreeNode : TreeNodeBase
    {
      internal readonly OrmInfo ormInfo;

      internal OrmTreeNode(ProfileeInfo profilee, string text, ImageSource image, OrmInfo orm,
        bool isProcess = false, bool isAppDomain = false)
        : base(profilee, text, null, image, isProcess, isAppDomain)
      {
        this.ormInfo = orm;
      }
    }

    /// <summary>
    /// Shared row fields, filled once by ProcessMessage and read by the column getters, filters and
    /// detail methods.
    /// </summary>
    private abstract class RowBase
    {
      internal OrmInfo ormInfo;
      internal ProfileeInfo profileeInfo;
      internal ProfilerMessage message;
      internal string ormName;
      internal string operationTypeName;
      internal string threadLabel;
      internal double durationMs;
      internal string errorMessage;
      internal string descriptionText;
    }

    /// <summary>
    /// Message row. SQL holds the joined statements, linqText the flattened LINQ and rowIndex the
    /// adoRows position of its first operation; topFrame and locationText are recomputed by
    /// RebuildTrees.
    /// </summary>
    private sealed class MessageRow : RowBase
    {
      internal string SQL;
      internal string linqText;
      internal string entityList;
      internal string locationText;
      internal StackFrameInfo topFrame;
      internal int rowIndex;
    }

    /// <summary>
    /// Operation row. operationIndex is the owning message's position in messageRows, and operation
    /// is the record that RowHasError and the detail methods read.
    /// </summary>
    private sealed class AdoOperationRow : RowBase
    {
      internal string sqlText;
      internal int operationIndex;
      internal AdoOperation operation;
    }

    /// <summary>
    /// Per-session record kept in ormSessions: the OrmInfo from the session's first message, its
    /// profilee and its numbered display name.
    /// </summary>
    private sealed class OrmSession
    {
      internal OrmInfo Info;
      internal ProfileeInfo profileeInfo;
      internal string displayName;
    }

    #endregion

    #region Model classes

    /// <summary>
    /// Read-only binding list that describes its columns itself through ITypedList and offers at
    /// most one master-detail relation through the DevExpress relation interfaces. Subclasses
    /// supply the columns, the error flag and the detail text; the detail is tokenized through the
    /// shared TokenCache.
    /// </summary>
    private abstract class RowGridBase<T> : BindingList<T>, ITypedList, IRowErrorSource, DevExpress.Data.IRelationListEx, DevExpress.Data.IRelationList
      where T : RowBase
    {
      #region Fields

      private PropertyDescriptorCollection properties;

      private int relationCount;

      private string relationName;

      private TokenCache tokens;

      #endregion

      #region Constructors

      /// <summary>
      /// A null or empty relationName means no relation. CreateColumns is abstract and called here,
      /// so a subclass override runs before the subclass constructor body and must not depend on
      /// its instance fields; the overrides shown use only static getters.
      /// </summary>
      internal RowGridBase(string relationName, TokenCache tokens)
      {
        this.tokens = tokens;
        this.relationName = relationName;
        this.relationCount = string.IsNullOrEmpty(relationName) ? 0 : 1;

        this.properties = new PropertyDescriptorCollection(CreateColumns(), true);

        AllowEdit = false;
        AllowNew = false;
        AllowRemove = false;
      }

      #endregion

      #region Methods

      /// <summary>
      /// ListChanged is off while adding and turned back on in finally even if enumeration throws.
      /// No event is raised for the added items when it is turned back on.
      /// </summary>
      internal void AddRangeSilently(IEnumerable<T> source)
      {
        RaiseListChangedEvents = false;
        try
        {
          foreach (T value in source)
            base.Add(value);
        }
        finally
        {
          RaiseListChangedEvents = true;
        }
      }

      /// <summary>
      /// HasDetail decides whether a row can expand; GetDetail gives the text tokenized for the
      /// detail view.
      /// </summary>
      protected abstract bool HasDetail(T value);

      protected abstract string GetDetail(T value);

      protected abstract PropertyDescriptor[] CreateColumns();

      /// <summary>
      /// The index is a position in this list; the grid uses the result to mark failed rows.
      /// </summary>
      public abstract bool RowHasError(int sourceRowIndex);

      /// <summary>
      /// Each column is a ColumnDescriptor that reads one value per row through getValue.
      /// </summary>
      protected PropertyDescriptor CreateColumn(string name, Type type, Func<T, object> getValue)
      {
        return new ColumnDescriptor(this, name, type, getValue);
      }

      /// <summary>
      /// Shared column getters typed on RowBase so every grid can use them.
      /// </summary>
      protected static object GetTimeStamp(RowBase item)
      {
        return item.message.TimeStamp;
      }

      protected static object GetOrmName(RowBase item)
      {
        return item.ormName;
      }

      protected static object GetOperationTypeName(RowBase item)
      {
        return item.operationTypeName;
      }

      protected static object GetThreadLabel(RowBase item)
      {
        return item.threadLabel;
      }

      protected static object GetDurationMs(RowBase item)
      {
        return item.durationMs;
      }

      #endregion

      #region Implementation - IRelationList

      /// <summary>
      /// The column set is fixed at construction, so listAccessors are ignored.
      /// </summary>
      public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
      {
        return this.properties;
      }

      public string GetListName(PropertyDescriptor[] listAccessors)
      {
        return string.Empty;
      }

      /// <summary>
      /// The same count for every row, 0 or 1.
      /// </summary>
      public int GetRelationCount(int rowIndex)
      {
        return this.relationCount;
      }

      public string GetRelationDisplayName(int rowIndex, int relationIndex)
      {
        return GetRelationName(rowIndex, relationIndex);
      }

      /// <summary>
      /// Only relation 0 has a detail: the row's detail text, tokenized and cached, returned as a
      /// one-element array. Empty or null text gives null. LinqTextGrid and AdoSqlGrid pass null
      /// tokens, but their GetDetail returns null, so the cache is never reached for them.
      /// </summary>
      public IList GetDetailList(int rowIndex, int relationIndex)
      {
        if (relationIndex == 0)
        {
          T item = this[rowIndex];
          string ctx = GetDetail(item);
          if (!string.IsNullOrEmpty(ctx))
            return tokens.GetDetailTokens(ctx);
        }

        return null;
      }

      public string GetRelationName(int rowIndex, int relationIndex)
      {
        return relationIndex == 0 ? this.relationName : string.Empty;
      }

      /// <summary>
      /// A row counts as empty for any relation but 0, and for relation 0 when it has no detail
      /// text.
      /// </summary>
      public bool IsMasterRowEmpty(int rowIndex, int relationIndex)
      {
        return relationIndex != 0 || !HasDetail(this[rowIndex]);
      }

      public int RelationCount
      {
        get { return this.relationCount; }
      }

      #endregion

      /// <summary>
      /// Read-only property descriptor backed by a getter; SetValue and ResetValue do nothing, and
      /// GetValue casts the component to T, so any other object throws InvalidCastException.
      /// </summary>
      private sealed class ColumnDescriptor : PropertyDescriptor
      {
        #region Fields

        private RowGridBase<T> parent;
        private string name;
        private Type type;
        private Func<T, object> getValue;

        #endregion

        #region Constructors

        internal ColumnDescriptor(RowGridBase<T> parent, string name, Type type, Func<T, object> getValue)
          : base(name, null)
        {
          this.parent = parent;
          this.name = name;
          this.type = type;
          this.getValue = getValue;
        }

        #endregion

        #region Methods

        public override bool CanResetValue(object component)
        {
          return false;
        }

        public override Type ComponentType
        {
          get { return this.parent.GetType(); }
        }

        public override object GetValue(object component)
        {
          return this.getValue((T) component);
        }

        public override bool IsReadOnly
        {
          get { return true; }
        }

        public override Type PropertyType
        {
          get { return this.type; }
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
          return true;
        }

        #endregion
      }
    }

    private sealed partial class MessageGrid : RowGridBase<MessageRow>
    {
      /// <summary>
      /// Detail is the raw LINQ from the message, not the flattened linqText, tokenized through the
      /// cache this grid was given.
      /// </summary>
      protected override bool HasDetail(MessageRow value)
      {
        return !string.IsNullOrEmpty(value.message.LINQ);
      }

      protected override string GetDetail(MessageRow value)
      {
        return value.message.LINQ;
      }

      /// <summary>
      /// Columns in display order: time stamp, duration, operation type, session name, entities,
      /// thread and location; headers come from the string table.
      /// </summary>
      protected override PropertyDescriptor[] CreateColumns()
      {
        return new System.Collections.Generic.List<PropertyDescriptor>()
             {
               CreateColumn(StringTable.StringResources.GetString(11710), typeof(DateTime), GetTimeStamp),
               CreateColumn(StringTable.StringResources.GetString(11804), typeof(double), GetDurationMs),
               CreateColumn(StringTable.StringResources.GetString(13810), typeof(string), GetOperationTypeName),
               CreateColumn(StringTable.StringResources.GetString(13824), typeof(string), GetOrmName),
               CreateColumn(StringTable.StringResources.GetString(13852), typeof(string), GetEntityList),
               CreateColumn(StringTable.StringResources.GetString(13872), typeof(string), GetThreadLabel),
               CreateColumn(StringTable.StringResources.GetString(11734), typeof(string), GetLocation)
             }.ToArray();
      }

      private static object GetEntityList(MessageRow item)
      {
        return item.entityList;
      }

      private static object GetLocation(MessageRow item)
      {
        return item.locationText;
      }

      /// <summary>
      /// Marks rows whose message carried an error.
      /// </summary>
      public override bool RowHasError(int sourceRowIndex)
      {
        return this[sourceRowIndex].message.Error != null;
      }
    }

    /// <summary>
    /// Flattened LINQ grid with no detail relation and no token cache.
    /// </summary>
    private sealed class LinqTextGrid : RowGridBase<MessageRow>
    {
      internal LinqTextGrid()
        : base(null, null)
      {
      }

      /// <summary>
      /// Columns: flattened LINQ, duration, session name and thread.
      /// </summary>
      protected override PropertyDescriptor[] CreateColumns()
      {
        return new System.Collections.Generic.List<PropertyDescriptor>()
             {
               CreateColumn(StringTable.StringResources.GetString(11766), typeof(string), GetLinqText),
               CreateColumn(StringTable.StringResources.GetString(11804), typeof(double), GetDurationMs),
               CreateColumn(StringTable.StringResources.GetString(13824), typeof(string), GetOrmName),
               CreateColumn(StringTable.StringResources.GetString(13872), typeof(string), GetThreadLabel)
             }.ToArray();
      }

      private static object GetLinqText(MessageRow item)
      {
        return item.linqText;
      }

      protected override bool HasDetail(MessageRow value)
      {
        return false;
      }

      protected override string GetDetail(MessageRow value)
      {
        return null;
      }

      public override bool RowHasError(int sourceRowIndex)
      {
        return this[sourceRowIndex].message.Error != null;
      }
    }

    private sealed partial class AdoOperationGrid : RowGridBase<AdoOperationRow>
    {
      /// <summary>
      /// Marks rows whose operation failed.
      /// </summary>
      public override bool RowHasError(int sourceRowIndex)
      {
        return this[sourceRowIndex].operation.Failed;
      }

      /// <summary>
      /// Detail is the operation's SQL, tokenized through the cache given to this grid.
      /// </summary>
      protected override bool HasDetail(AdoOperationRow value)
      {
        return !string.IsNullOrEmpty(value.operation.SQL);
      }

      protected override string GetDetail(AdoOperationRow value)
      {
        return value.operation.SQL;
      }

      /// <summary>
      /// Columns: time stamp, duration, operation type, session name and thread.
      /// </summary>
      protected override PropertyDescriptor[] CreateColumns()
      {
        return new System.Collections.Generic.List<PropertyDescriptor>()
             {
               CreateColumn(StringTable.StringResources.GetString(11710), typeof(DateTime), GetTimeStamp),
               CreateColumn(StringTable.StringResources.GetString(11804), typeof(double), GetDurationMs),
               CreateColumn(StringTable.StringResources.GetString(13810), typeof(string), GetOperationTypeName),
               CreateColumn(StringTable.StringResources.GetString(13824), typeof(string), GetOrmName),
               CreateColumn(StringTable.StringResources.GetString(13872), typeof(string), GetThreadLabel)
             }.ToArray();
      }
    }

    /// <summary>
    /// Grid of operations that had SQL, shown flattened; no detail relation and no token cache.
    /// </summary>
    private sealed class AdoSqlGrid : RowGridBase<AdoOperationRow>
    {
      internal AdoSqlGrid()
        : base(null, null)
      {
      }

      public override bool RowHasError(int sourceRowIndex)
      {
        return this[sourceRowIndex].operation.Failed;
      }

      protected override bool HasDetail(AdoOperationRow value)
      {
        return false;
      }

      protected override string GetDetail(AdoOperationRow value)
      {
        return null;
      }

      /// <summary>
      /// Columns: flattened SQL, duration, session name and thread.
      /// </summary>
      protected override PropertyDescriptor[] CreateColumns()
      {
        return new System.Collections.Generic.List<PropertyDescriptor>()
             {
               CreateColumn(StringTable.StringResources.GetString(11898), typeof(string), GetSqlText),
               CreateColumn(StringTable.StringResources.GetString(11804), typeof(double), GetDurationMs),
               CreateColumn(StringTable.StringResources.GetString(13824), typeof(string), GetOrmName),
               CreateColumn(StringTable.StringResources.GetString(13872), typeof(string), GetThreadLabel)
             }.ToArray();
      }

      private static object GetSqlText(AdoOperationRow item)
      {
        return item.sqlText;
      }
    }

    private sealed partial class AdoCallGrid : RowGridBase<AdoOperationRow>
    {
      /// <summary>
      /// Holds the operations of the selected message only; ShowMessageDetails refills it.
      /// </summary>
      public override bool RowHasError(int sourceRowIndex)
      {
        return this[sourceRowIndex].operation.Failed;
      }

      protected override bool HasDetail(AdoOperationRow value)
      {
        return !string.IsNullOrEmpty(value.operation.SQL);
      }

      protected override string GetDetail(AdoOperationRow value)
      {
        return value.operation.SQL;
      }

      /// <summary>
      /// Columns: time stamp, duration, operation type and a call column.
      /// </summary>
      protected override PropertyDescriptor[] CreateColumns()
      {
        return new System.Collections.Generic.List<PropertyDescriptor>()
             {
               CreateColumn(StringTable.StringResources.GetString(11710), typeof(DateTime), GetTimeStamp),
               CreateColumn(StringTable.StringResources.GetString(11804), typeof(double), GetDurationMs),
               CreateColumn(StringTable.StringResources.GetString(13810), typeof(string), GetOperationTypeName),
               CreateColumn(StringTable.StringResources.GetString(11908), typeof(string), GetCallText)
             }.ToArray();
      }

      /// <summary>
      /// Returns the same resource text for every row.
      /// </summary>
      private static object GetCallText(AdoOperationRow item)
      {
        return StringTable.StringResources.GetString(13894);
      }
    }

    #endregion

    #region Helper classes

    /// <summary>
    /// Memoizes tokenized text per distinct string, so repeated expansion of the same LINQ or SQL
    /// tokenizes once. The cache grows until ClearCache, and every caller receives the same array
    /// instance for equal text.
    /// </summary>
    private sealed class TokenCache
    {
      private ITokenizer tokenizer;
      private Dictionary<string, TokenizedText[]> cache;

      internal TokenCache(ITokenizer tokenizer)
      {
        this.tokenizer = tokenizer;
        this.cache = new Dictionary<string, TokenizedText[]>();
      }

      internal void ClearCache()
      {
        this.cache.Clear();
      }

      /// <summary>
      /// text must be non-null, as Dictionary keys cannot be null; GetDetailList checks for null or
      /// empty first.
      /// </summary>
      internal TokenizedText[] GetDetailTokens(string text)
      {
        TokenizedText[] tokens;
        if (!this.cache.TryGetValue(text, out tokens))
        {
          tokens = new TokenizedText[] { Tokenize(text) };
          this.cache[text] = tokens;
        }
        return tokens;
      }

      /// <summary>
      /// Runs the tokenizer over the whole text. Comment tokens spanning more than one line are
      /// recorded with their kind and the multi-line flag but no value; every other token also
      /// stores its text.
      /// </summary>
      private TokenizedText Tokenize(string text)
      {
        this.tokenizer.Reset(text);
        List<TokenEntry> entries = new List<TokenEntry>();
        while (this.tokenizer.Advance())
        {
          TokenEntry entry = new TokenEntry();
          entry.Token = this.tokenizer.CurrentToken;
          entry.IsMultiline = entry.Token == Token.Comment && this.tokenizer.StartLine != this.tokenizer.EndLine;
          if (!entry.IsMultiline)
            entry.Value = this.tokenizer.GetCurrentValue();
          entries.Add(entry);
        }
        return new TokenizedText(text, entries);
      }
    }

    /// <summary>
    /// Turns ExceptionInfo into indented text. It keeps the indent level and output in fields
    /// reused across calls, so each Format call must finish before the next starts.
    /// </summary>
    private sealed class ExceptionFormatter
    {
      private int indentLevel;
      private StringBuilder builder;

      internal ExceptionFormatter()
      {
        this.builder = new StringBuilder();
      }

      /// <summary>
      /// Resets the level and the builder so nothing carries over from a previous call.
      /// </summary>
      internal string Format(ExceptionInfo info)
      {
        indentLevel = 0;
        builder.Length = 0;
        FormatException(info);
        return builder.ToString();
      }

      private void IncrementIndent()
      {
        indentLevel++;
      }

      private void DecrementIndent()
      {
        indentLevel--;
      }

      private ExceptionFormatter append(string text)
      {
        builder.Append(text);
        return this;
      }

      /// <summary>
      /// A line's indentation is written at the end of the previous appendLine, so the level in
      /// force when the newline is written decides how far the next line starts.
      /// </summary>
      private ExceptionFormatter appendLine(string text = "")
      {
        builder.AppendLine(text);
        if (indentLevel > 0)
          builder.Append('\t', indentLevel);
        return this;
      }

      /// <summary>
      /// Splits on CR and LF and drops empty parts. One part is appended as is; with several, the
      /// later parts start one tab deeper. Example at level 0: "a\nb\nc" becomes "a", newline, tab
      /// "b", newline, tab "c". Empty input appends nothing.
      /// </summary>
      private ExceptionFormatter appendLines(string input)
      {
        string[] strs = input.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        if (strs.Length == 1)
          append(strs[0]);
        else if (strs.Length > 1)
        {
          IncrementIndent();
          int last = strs.Length - 1;
          for (int i = 0; i < last; i++)
            appendLine(strs[i]);
          DecrementIndent();
          append(strs[last]);
        }
        return this;
      }

      /// <summary>
      /// Trims leading whitespace, then, if a resource marker occurs after position 0, inserts
      /// another resource string four characters past the marker's start. A marker at position 0,
      /// or none, leaves the line as trimmed.
      /// </summary>
      private static string indentLines(string input)
      {
        input = input.TrimStart();
        int pos = input.IndexOf(StringTable.StringResources.GetString(11308));
        if (pos > 0)
          input = input.Insert(pos + 4, StringTable.StringResources.GetString(11320));

        return input;
      }

      /// <summary>
      /// Starts a new line one level deeper and writes every line of input at that level, each
      /// passed through indentLines. Example at level 0: "x\ny" gives newline, tab "x", newline,
      /// tab "y".
      /// </summary>
      private ExceptionFormatter indentLineAppendLines(string input)
      {
        IncrementIndent();
        appendLine("");

        string[] strs = input.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        if (strs.Length == 1)
          append(strs[0]);
        else if (strs.Length > 1)
        {
          int last = strs.Length - 1;
          for (int i = 0; i < last; i++)
            appendLine(indentLines(strs[i]));
          append(indentLines(strs[last]));
        }
        DecrementIndent();
        return this;
      }

      /// <summary>
      /// Writes the message, the type and the optional source, site and stack trace, each after a
      /// resource label on its own line. An inner exception follows after a heading line, one tab
      /// deeper and formatted by recursion, so each level of nesting adds a tab.
      /// </summary>
      private void FormatException(ExceptionInfo info)
      {
        append(StringTable.StringResources.GetString(8490)).appendLines(info.Message).appendLine("");

        append(StringTable.StringResources.GetString(8512)).append(info.Type);

        if (!string.IsNullOrEmpty(info.Source))
        {
          appendLine("").append(StringTable.StringResources.GetString(8528)).appendLines(info.Source);
        }

        if (!string.IsNullOrEmpty(info.Site))
        {
          appendLine("").append(StringTable.StringResources.GetString(8548)).appendLines(info.Site);
        }

        if (!string.IsNullOrEmpty(info.StackTrace))
        {
          appendLine("").append(StringTable.StringResources.GetString(8570)).indentLineAppendLines(info.StackTrace);
        }

        if (info.Inner != null)
        {
          appendLine("");
          IncrementIndent();
          appendLine(StringTable.StringResources.GetString(7800));
          FormatException(info.Inner);
          DecrementIndent();
        }
      }
    }

    #endregion
  }
}
