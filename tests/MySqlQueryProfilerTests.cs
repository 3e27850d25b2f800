using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Devart.Data.MySql;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.MySql;
using Moq;
using Xunit;
using ProfilerElement = Devart.SytaTor.QueryProfiler.ProfilerElement;
using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement;

namespace Tests
{
  // Part 006: a query of my own profiled on the local MariaDB through the MySQL profiler (status
  // before and after, SHOW PROFILES states, EXPLAIN and the ANALYZE JSON plan read into the plan model and its
  // diagram box),
  // kept in the profiler's history and two results compared. The studio holds no MySQL connection
  // support or executor yet, so the test gives those: its executor runs the statement on the profiler's
  // connection and tells when its reader is closed.
  public class MySqlQueryProfilerTests : IDisposable
  {
    const string ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
    static readonly Type StudioType = typeof(IOptionGroup);
    static readonly Guid MySqlId = (Guid)StudioType.Assembly.GetType("Devart.Shell.Constants", true).GetField("MySqlProviderId",
      System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
    readonly string table = "prof_" + Guid.NewGuid().ToString("N").Substring(0, 8);
    readonly IDbConnection connection;
    readonly object previousRoot = ServiceManager.TryGetService(typeof(IIocContainer).GUID);

    public class Executor : Devart.SytaTor.SqlExecutor, IMySqlExecutor
    {
      public event MySqlDataReaderClosedEventHandler ReaderClosed;
      public override IDataConnectionSupport ConnectionSupport { get; set; }
      public override IDataParameterCollection Parameters => new System.Data.SqlClient.SqlCommand().Parameters;
      protected override void OnStart(CancelEventArgs e) { }
      protected override void OnDone(AsyncOperationEventArgs e) { }
      protected override void OnCompleted(AsyncOperationEventArgs e) { }
      protected override void DoWork()
      {
        using (IDbCommand command = ExternalConnection.CreateCommand())
        {
          command.CommandText = Sql;
          using (IDataReader reader = command.ExecuteReader())
            while (reader.Read()) { }
        }
        ReaderClosed?.Invoke(this);
      }
    }

    public MySqlQueryProfilerTests()
    {
      connection = (IDbConnection)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.Data.MySql.MySqlConnection", true), ConnectionString);
      connection.Open();
      Run("CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(20))");
      Run("INSERT INTO " + table + " VALUES (1, 'a'), (2, 'b'), (3, 'c')");
      var root = new IocContainer();
      new IocContainer(MySqlId, root).Register(typeof(Executor), typeof(ISqlExecutor));
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      ServiceManager.HandleExceptionDelegate = (sender, error) => failure = error;
    }

    Exception failure;

    ProfilerHistoryElement Profile(string query, SqlStatementType type = SqlStatementType.Select)
    {
      var result = (ProfilerHistoryElement)Profiler(query, type).Profile(query, false).Result;
      if (failure != null)
        throw new Xunit.Sdk.XunitException(failure.ToString());
      return result;
    }

    public void Dispose()
    {
      Run("DROP TABLE IF EXISTS " + table);
      connection.Dispose();
      if (previousRoot != null)
        ServiceManager.AddService(typeof(IIocContainer).GUID, previousRoot);
      ServiceManager.HandleExceptionDelegate = null;
    }

    void Run(string text)
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = text;
        command.ExecuteNonQuery();
      }
    }

    IQueryProfiler Profiler(string query, SqlStatementType type = SqlStatementType.Select)
    {
      var statement = Mock.Of<ISqlStatement>(s => s.Text == query && s.StatementType == type);
      var server = new Mock<IServerInformation>();
      server.Setup(s => s.IsPropertySupported(It.IsIn("SupportsProfiling", "SupportsSeparateShowStatus", "SupportsAnalyze"))).Returns(true);
      server.Setup(s => s.GetProperty("ServerType")).Returns(MySqlServerType.MariaDb);
      server.SetupGet(s => s.ServerVersionNumber).Returns(101100);
      var support = new Mock<IDataConnectionSupport> { DefaultValue = DefaultValue.Mock };
      support.SetupGet(s => s.IsOpen).Returns(true);
      support.SetupGet(s => s.ServerInformation).Returns(server.Object);
      support.Setup(s => s.GetProperty("Encoding")).Returns(System.Text.Encoding.UTF8);
      support.Setup(s => s.CreateScript(It.IsAny<string>())).Returns(() => Mock.Of<IDbScript>(x => x.Statements == new List<ISqlStatement> { statement }));
      support.Setup(s => s.CreateCommand(It.IsAny<string>())).Returns(() => (IDbCommandExtension)Activator.CreateInstance(
        StudioType.Assembly.GetType("Devart.Data.MySql.MySqlExtendedCommand", true), true));
      var profiler = (IQueryProfiler)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.MySqlQueryProfiler", true), true);
      profiler.ConnectionSupport = support.Object;
      profiler.ConnectionSource = Mock.Of<IDbConnectionSource>(c => c.AcquireConnection() == (IDbConnectionExtension)connection);
      profiler.ErrorOccurred += (sender, error) => throw new Xunit.Sdk.XunitException(error.ToString());
      return profiler;
    }

    static IEnumerable<IPlanViewModel> Nodes(IPlanViewModel node) => new[] { node }.Concat(node.GetChildNodes().SelectMany(Nodes));

    [Fact]
    public void AQueryProfiledOnMariaDb_GivesItsStatusChangesStatesAndAnalyzedPlan_KeptInTheHistoryAndCompared()
    {
      string query = "SELECT name FROM " + table + " WHERE name > 'a'";
      ProfilerHistoryElement first = Profile(query), second = Profile(query);

      Assert.Equal(query, first.SqlText);
      DataTable status = (DataTable)first.FindElement(ProfilerElementType.ServerProperties).Data;
      Assert.Equal("1", status.Select("Variable_name = 'Com_select'").Single()["Value"]);
      DataTable states = (DataTable)first.FindElement(ProfilerElementType.QueryStats).Data;
      Assert.Contains(states.Rows.Cast<DataRow>(), row => (string)row["state"] == "Sending data" || (string)row["state"] == "Executing");
      Assert.Equal(table, ((DataTable)first.FindElement(ProfilerElementType.QueryPlanOld).Data).Rows[0]["table"]);
      var plan = (IPlanViewModel)first.FindElement(ProfilerElementType.QueryPlan).Data;
      IPlanViewModel scan = Nodes(plan).Single(n => n.GetProperty<string>("table_name") == table);
      Assert.Equal(PlanOperations.TABLE_SCAN, scan.GetProperty<PlanOperations>("NodeType"));
      Assert.Equal(3.0, scan.GetProperty<double>("actual_rows"));
      Assert.Equal(66.67, scan.GetProperty<double>("r_filtered"), 2); // ANALYZE's figure: 2 of the 3 rows read pass
      Assert.Equal(3.0, scan.GetProperty<double>("estimated_rows"));
      var box = (PlanOperationModel)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.Diagram.MySqlPlanOperationModel", true), scan, false);
      Assert.Equal(new[] { table, "(Full)" }, new[] { box.GetComment(CommentType.ObjectInfoText).Text, box.GetComment(CommentType.Additional).Text });

      var history = new Devart.SytaTor.QueryProfiler.SqlProfilerHistory(null) { Capacity = 2 };
      history.Add(first);
      history.Add(second);
      Assert.Equal(2, history.Count);
      DataTable merged = Devart.SytaTor.QueryProfiler.SqlProfiler.MergeTablesForComparison(
        history.Cast<ProfilerHistoryElement>().Select(r => (DataTable)r.FindElement(ProfilerElementType.ServerProperties).Data).ToList(),
        new[] { "value" }, 0, (key, a, b) => Equals(a, b) ? ProfilerDifference.Nonsignificant : ProfilerDifference.Greater);
      DataRow selects = merged.Select("variable_name = 'Com_select'").Single();
      Assert.Equal(new object[] { "1", "1" }, new[] { selects["value1"], selects["value2"] });
      Assert.Equal(ProfilerDifference.Nonsignificant, ((IDictionary<int, ProfilerDifference>)selects["IsDifferent"])[2]);
    }

    // A statement that EXPLAIN does not take, such as CREATE, is run by the profiler itself.
    [Fact]
    public void AStatementWithNoPlan_ProfiledOnMariaDb_IsRun()
    {
      string created = table + "_c";
      try
      {
        ProfilerHistoryElement run = Profile("CREATE TABLE " + created + " (id INT)", SqlStatementType.Create);
        Assert.Null(run.FindElement(ProfilerElementType.QueryPlan));
        Run("SELECT id FROM " + created); // fails where the table was not made
      }
      finally
      {
        Run("DROP TABLE IF EXISTS " + created);
      }
    }

    // Query Profiling mode of a MySQL SQL document, as the start joins it: the MySQL container's SqlProfiler (what
    // SqlDocument.Profiler resolves) runs the statement of the document's executor through 006's IQueryProfiler (the
    // root's, by 006's registration) on MariaDB and hands the run on with Completed, which the document adds to its
    // Profiler view (003's host of 006's control).
    [Fact]
    public void TheMySqlDocumentsProfilingMode_GivesTheQueryProfilersRunOfItsQuery()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var options = new Devart.SytaTor.MySqlProfilerOptionGroup(); // no query cache while profiling
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("MySqlProfiler", It.IsAny<string>())).Returns((string g, string name) => options.GetValue(name));
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("Document", It.IsIn("RedirectToDataWindow", "StopOnError"))).Returns(false); // the executor's
      var root = (IocContainer)ServiceManager.Container;
      IIocContainer mySql = root[MySqlId];
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.MySql.MySqlIocModuleRegistration", true))).Register((IIocContainerBuilder)mySql);
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.IocModuleRegistration", true), true)).Register(root);
      var factory = mySql.Resolve<IDatabaseProviderObjectFactory>();
      Guid[] replaced = { typeof(IErrorListService).GUID, typeof(IDatabaseProviderService).GUID, typeof(IOutputService).GUID }; // the error list, the provider list, the Output the executor writes to
      object[] previous = replaced.Select(id => ServiceManager.TryGetService(id)).ToArray();
      ServiceManager.AddService(replaced[0], new Mock<IErrorListService> { DefaultValue = DefaultValue.Mock }.Object);
      ServiceManager.AddService(replaced[1], Mock.Of<IDatabaseProviderService>(p => p[MySqlId] == Mock.Of<IDatabaseProvider>(d => d.CreateObject("Factory") == factory)));
      ServiceManager.AddService(replaced[2], new Mock<IOutputService>().Object);
      var support = (IDataConnectionSupport)((IFactory)factory).CreateObject("DataConnectionSupport");
      ISynchronizeInvokeEx sync = ServiceManager.SyncInvoke;
      ServiceManager.SyncInvoke = new SynchronizeInvokeEx(); // this thread is the UI thread
      try
      {
        support.ConnectionString = ConnectionString;
        support.Open();
        var executor = (Devart.SytaTor.SqlExecutor)mySql.Resolve<ISqlExecutor>();
        executor.ConnectionSupport = support;
        executor.Sql = "SELECT name FROM " + table + " WHERE name > 'a'";
        Devart.SytaTor.SqlProfiler profiler = mySql.Resolve<Devart.SytaTor.SqlProfiler>();
        profiler.SqlExecutor = executor;
        object run = null;
        profiler.Completed += (sender, e) => run = e.Parameter;
        profiler.Start(false); // as the document starts it; the executor and the run's events come to this thread
        while (!profiler.IsDone)
          System.Windows.Forms.Application.DoEvents();
        if (failure != null)
          throw new Xunit.Sdk.XunitException(failure.ToString());

        var result = Assert.IsType<ProfilerHistoryElement>(run);
        Assert.Equal(executor.Sql, result.SqlText);
        Assert.Equal("1", ((DataTable)result.FindElement(ProfilerElementType.ServerProperties).Data).Select("Variable_name = 'Com_select'").Single()["Value"]);
        Assert.NotEmpty(((DataTable)result.FindElement(ProfilerElementType.QueryStats).Data).Rows);
        Assert.Equal(table, ((DataTable)result.FindElement(ProfilerElementType.QueryPlanOld).Data).Rows[0]["table"]);
      }
      finally
      {
        support.Dispose();
        ServiceManager.SyncInvoke = sync;
        for (int i = 0; i < replaced.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(replaced[i], previous[i]);
          else
            ServiceManager.RegisterService(replaced[i], id => null);
      }
    }

    // The MySQL profiler's control (as its registration gives it) shows a run's SHOW PROFILE states in its profile grid,
    // the states' durations summed in the footer; with two results to compare, the latest two runs' durations stand
    // side by side under the duration band, each column named by its run, and the grid can be printed.
    // Tools > Options as the start finds the MySQL profiler's group and page: their module in the installer's registry data.
    [Fact]
    public void TheMySqlProfilerOptions_FromTheRegistrysModule_AreEditedOnTheirPage()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      string root = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(StudioType.Assembly.Location), "registry", "LocalMachine", "software", "devart", "sytator studio");
      Func<string, string, string> value = (path, name) => System.Xml.Linq.XElement.Load(System.IO.Path.Combine(root, path, "values.xml"))
        .Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
      string module = value(System.IO.Path.Combine("options", "groups", "mysqlprofiler"), "");
      string general = System.IO.Path.Combine("options", "pages", "mysqlprofiler", "general");
      Assert.Equal(module, value(general, "Module"));
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("Document", "WriteToSqlLog")).Returns(false); // the module's SQL log switch
      var provider = (IOptionProvider)StudioType.Assembly.CreateInstance(value(System.IO.Path.Combine("modules", module.ToLowerInvariant()), "Class"));
      IOptionGroup group = provider.CreateOptionGroup("MySqlProfiler");
      group.SetDefaults();
      var page = (System.Windows.Forms.Control)provider.CreateOptionPage(value(general, "PageId"));
      Mock.Get(ServiceManager.Options).Setup(o => o.StartEditGroup("MySqlProfiler")).Returns(group);
      ((IOptionPage)page).LoadToControls();
      var noQueryCache = (DevExpress.XtraEditors.CheckEdit)page.Controls.Find("chkNoQueryCache", true).Single();
      Assert.True(noQueryCache.Checked);
      noQueryCache.Checked = false;
      ((IOptionPage)page).ApplyChanges();
      Assert.False((bool)group.GetValue("NoQueryCache"));
      Mock.Get(ServiceManager.Options).Verify(o => o.FinishEditGroup("MySqlProfiler", true));
    }

    // A run's Plan node chosen in the MySQL profiler control's history shows the query's EXPLAIN rows in the plan table
    // view, each row's picture and description answered by the control (the view is given no SqlProfiler); with
    // "Compare last two results" chosen, the next run is shown beside the last one.
    [Fact]
    public void APlanNodeChosenInTheHistory_ShowsTheExplainRowsWithTheControlsDescriptions_AndTheCompareCommandComparesTwoRuns()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Mock<IAnalyticsService>().Object);
      var options = new Devart.SytaTor.MySqlProfilerOptionGroup();
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("MySqlProfiler", It.IsAny<string>())).Returns((string g, string name) => options.GetValue(name));
      string query = "SELECT name FROM " + table + " WHERE name > 'a'";
      ProfilerHistoryElement first = Profile(query), second = Profile(query);
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.IocModuleRegistration", true), true)).Register(container);
      const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
      Type profilerControl = typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl), planControl = typeof(Devart.SytaTor.ExecutionPlanControl);
      using (var form = new System.Windows.Forms.Form())
      {
        var control = (Devart.SytaTor.QueryProfiler.SqlProfilerControl)container.Resolve<IQueryProfilerControl>();
        form.Controls.Add(control);
        form.Show();
        control.AddItem(first);
        var history = (DevExpress.XtraTreeList.TreeList)profilerControl.GetField("historyTreeView", Private).GetValue(control);
        Func<DevExpress.XtraTreeList.Nodes.TreeListNode, object> element = n => profilerControl.GetMethod("GetProfilerElement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { n });
        Action<ProfilerElementType> choose = type => history.SetFocusedNode(history.Nodes[0].Nodes[0].Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(n => element(n) == first.FindElement(type)));
        choose(ProfilerElementType.QueryPlanOld);
        object view = profilerControl.GetProperty("CurrentElementView", Private).GetValue(control);
        var rows = (DevExpress.XtraTreeList.TreeList)planControl.GetField("treeList", Private).GetValue(view);
        Assert.Same(first.FindElement(ProfilerElementType.QueryPlanOld).Data, rows.DataSource);
        DevExpress.XtraTreeList.Nodes.TreeListNode row = rows.Nodes[0];
        Assert.Equal(ServiceManager.Images.GetImageIndex(1009), (int)typeof(DevExpress.XtraTreeList.TreeList).GetMethod("GetNodeSelectImageIndex", Private).Invoke(rows, new object[] { row }));
        rows.SetFocusedNode(row);
        string description = ((DevExpress.XtraEditors.MemoEdit)planControl.GetField("edDescription", Private).GetValue(view)).Text;
        Assert.NotEmpty(description);
        Assert.Equal(control.GetDescription(first, rows.GetDataRecordByNode(row)), description);

        choose(ProfilerElementType.QueryStats); // the run's states, then "Compare last two results"
        ((DevExpress.XtraBars.BarItem)profilerControl.GetField("btComparisonTwoResults", Private).GetValue(control)).PerformClick();
        control.AddItem(second);
        view = profilerControl.GetProperty("CurrentElementView", Private).GetValue(control);
        var grid = (DevExpress.XtraGrid.GridControl)view.GetType().GetField("dgProfile", Private).GetValue(view);
        object[] compared = ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.MainView).Columns.Cast<DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn>()
          .Where(c => c.FieldName.StartsWith("duration")).Select(c => c.Tag).ToArray();
        Assert.Equal(2, compared.Length);
        Assert.Contains(first, compared);
        Assert.Contains(second, compared);
      }
    }

    // The document's Profiler view as SqlDocument keeps it: its callback leaves the view's data to the view's control.
    class ProfilerDocument : Devart.Shell.Common.Document.Document
    {
      public ProfilerDocument(IDocumentViewControl control) : base(null, null, "Profiler")
      {
        RegisterView(new Devart.Shell.Common.Document.DocumentView("Profiler", "Profiler", "Sql", "", -1) { Control = control });
      }
      public void Save(System.Xml.XmlWriter writer) => SerializeDocumentViewsToXml(writer, false, (view, data) => false);
      public Exception Load(System.Xml.XmlReader reader) => DeserializeDocumentViewsFromXml(reader, (view, data) => false);
    }

    // A profiled run is saved with the document's views (the design file's Profiler view holds the history) and read
    // back into a new Profiler view: its states' durations come back as numbers, its EXPLAIN rows with them.
    [Fact]
    public void AProfiledRun_SavedWithTheDocumentsViews_IsReadBackIntoANewProfilerView()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Mock<IAnalyticsService>().Object);
      var options = new Devart.SytaTor.MySqlProfilerOptionGroup();
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("MySqlProfiler", It.IsAny<string>())).Returns((string g, string name) => options.GetValue(name));
      string query = "SELECT name FROM " + table + " WHERE id > 1";
      ProfilerHistoryElement run = Profile(query);
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.IocModuleRegistration", true), true)).Register(container);
      var root = (IocContainer)ServiceManager.Container; // the history's server version is read by the MySQL provider's server information
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.MySql.MySqlIocModuleRegistration", true))).Register((IIocContainerBuilder)root[MySqlId]);
      var file = new System.Text.StringBuilder();
      object documents = ServiceManager.TryGetService(typeof(IDocumentService).GUID);
      ServiceManager.AddService(typeof(IDocumentService).GUID, new Mock<IDocumentService>().Object); // the view control listens to its saves
      try
      {
      using (var view = new SqlProfilerDocumentViewControl(container))
      using (var writer = System.Xml.XmlWriter.Create(file))
      {
        view.AddItem(run);
        new ProfilerDocument(view).Save(writer);
      }
      using (var view = new SqlProfilerDocumentViewControl(container))
      using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(file.ToString())))
      {
        reader.MoveToContent();
        Assert.Null(new ProfilerDocument(view).Load(reader));
        var control = view.Controls.OfType<Devart.SytaTor.QueryProfiler.SqlProfilerControl>().Single();
        var history = (System.Collections.IEnumerable)typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl)
          .GetField("profilerHistory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);
        ProfilerHistoryElement restored = history.Cast<ProfilerHistoryElement>().Single();
        Assert.Equal(query, restored.SqlText);
        Func<ProfilerHistoryElement, IEnumerable<object>> durations = r => ((DataTable)r.FindElement(ProfilerElementType.QueryStats).Data).Rows.Cast<DataRow>().Select(row => row["duration"]);
        Assert.Equal(durations(run).Select(Convert.ToDecimal).Cast<object>(), durations(restored));
        Assert.Equal(table, ((DataTable)restored.FindElement(ProfilerElementType.QueryPlanOld).Data).Rows[0]["table"]);
      }
      }
      finally
      {
        if (documents != null)
          ServiceManager.AddService(typeof(IDocumentService).GUID, documents);
        else
          ServiceManager.RegisterService(typeof(IDocumentService).GUID, id => null);
      }
    }

    [Fact]
    public void TwoProfiledRuns_InTheMySqlProfilerControl_ShowTheirStatesAndAreComparedInBands()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Mock<IAnalyticsService>().Object);
      var options = new Devart.SytaTor.MySqlProfilerOptionGroup(); // the group the control reads its difference delta from
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("MySqlProfiler", It.IsAny<string>())).Returns((string g, string name) => options.GetValue(name));
      string query = "SELECT name FROM " + table + " WHERE id > 1";
      ProfilerHistoryElement first = Profile(query), second = Profile(query);
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.IocModuleRegistration", true), true)).Register(container);
      using (var form = new System.Windows.Forms.Form())
      {
        var control = (Devart.SytaTor.QueryProfiler.SqlProfilerControl)container.Resolve<IQueryProfilerControl>();
        control.Dock = System.Windows.Forms.DockStyle.Fill;
        form.Controls.Add(control);
        form.Show();
        control.AddItem(first);
        const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        object view = typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl).GetProperty("CurrentElementView", Private).GetValue(control);
        Assert.Equal("MySqlProfilerResultControl", view.GetType().Name);
        var grid = (DevExpress.XtraGrid.GridControl)view.GetType().GetField("dgProfile", Private).GetValue(view);
        var states = (DataTable)grid.DataSource;
        Assert.Same(first.FindElement(ProfilerElementType.QueryStats).Data, states);
        var duration = ((DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView).Columns["duration"];
        Assert.Equal(states.Rows.Cast<DataRow>().Sum(r => Convert.ToDecimal(r["duration"])), (decimal)duration.SummaryItem.SummaryValue);

        typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl).GetField("historyAmount", Private).SetValue(control, 2);
        control.AddItem(second);
        var banded = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.MainView;
        var durations = banded.Columns.Cast<DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn>().Where(c => c.FieldName.StartsWith("duration")).ToArray();
        Assert.Equal(2, durations.Length);
        Assert.All(durations, c => Assert.Same(banded.Bands[1], c.OwnerBand));
        Assert.Contains(durations, c => c.Tag == second && c.Caption == control.GetHistoryElementName(second));
        Assert.True(((Devart.SytaTor.QueryProfiler.IProfilerElementView)view).CanPrint);

        // The run's JSON plan is drawn on the MySQL plan diagram: the scan's box is the MySQL operation box.
        typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl).GetMethod("ShowInfo", Private, null, new[] { typeof(ProfilerHistoryElement), typeof(IQueryProfilerElement) }, null)
          .Invoke(control, new object[] { second, second.FindElement(ProfilerElementType.QueryPlan) });
        var diagramView = (PlanDiagramView)typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl).GetProperty("CurrentElementView", Private).GetValue(control);
        Assert.Equal("MySqlPlanDiagramView", diagramView.GetType().Name);
        var diagram = (Devart.Diagram.Diagram)typeof(PlanDiagramView).GetField("_diagram", Private).GetValue(diagramView);
        PlanOperationModel scan = ((System.Collections.IEnumerable)diagram.ModelService.RootModel.Children).OfType<PlanOperationModel>().Single(b => b.BaseModel.HasProperty("table_name"));
        Assert.Equal("MySqlPlanOperationModel", scan.GetType().Name);
        var tip = new DevExpress.Utils.SuperToolTip(); // the scan's hint, as the MySQL hint builder makes it
        ((Devart.SytaTor.QueryProfiler.Diagram.Hints.IHintBuilder)Activator.CreateInstance(StudioType.Assembly.GetType("ML.MySqlHintBuilder", true), true)).Build(scan.BaseModel, tip);
        string[] texts = tip.Items.Cast<DevExpress.Utils.BaseToolTipItem>().Select(i => (i as DevExpress.Utils.ToolTipItem)?.Text).ToArray();
        Assert.Equal("Index Range Scan", scan.GetComment(CommentType.OperationName).Text); // the key range of "id > 1"
        Assert.Contains("Object Name " + table, texts);
      }
    }

    // Reopening a saved .sql: the MySQL module's document factory (the .sql extension's first in the installer's data)
    // takes the file whose design names the MySQL provider, as a saved MySQL document's does (its Profiler view then
    // reads the history back, as above); a file with no design or another provider's it leaves to the next factory, the
    // SQL Server one (NotSupportedException, which the document service reads as "try the next").
    [Fact]
    public void ASavedSqlFile_IsReopenedByTheMySqlFactoryOnlyWhereItsDesignNamesTheMySqlProvider()
    {
      var factory = (IDocumentFactory)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.MySql.MySqlDocumentFactory", true), true);
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "y02_" + Guid.NewGuid().ToString("N")), file = System.IO.Path.Combine(folder, "a.sql");
      System.IO.Directory.CreateDirectory(folder);
      System.IO.File.WriteAllText(file, "SELECT 1");
      Func<Guid, Exception> open = provider =>
      {
        if (provider != Guid.Empty)
          System.IO.File.WriteAllText(file + ".design", "<Document><Properties><DatabaseProvider>" + provider + "</DatabaseProvider></Properties></Document>");
        string view = null;
        return Record.Exception(() => factory.CreateDocument(file, ref view, false, System.Text.Encoding.UTF8, null, null, null));
      };
      try
      {
        Assert.IsType<NotSupportedException>(open(Guid.Empty));
        Assert.IsType<NotSupportedException>(open((Guid)StudioType.Assembly.GetType("Devart.Shell.Constants", true).GetField("SqlProviderId", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null))); // SQL Server's
        Exception mySql = open(MySqlId); // made as the MySQL document (this test host has no editor for it)
        Assert.False(mySql is NotSupportedException, mySql?.ToString());
      }
      finally
      {
        System.IO.Directory.Delete(folder, true);
      }
    }

    // File > Print of a profiled run with no printer installed (this machine's case): the print preview shows the
    // run's pages on the default page instead of stopping at "No printers are installed".
    [Fact]
    public void APrintedRun_WithNoPrinterInstalled_ShowsItsPagesInThePreview()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Mock<IAnalyticsService>().Object);
      Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("Text", "TabSize")).Returns(4);
      ProfilerHistoryElement run = Profile("SELECT name FROM " + table); // before the form: the profiler raises its events on the UI thread
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      ((IIocModuleRegistration)Activator.CreateInstance(StudioType.Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.IocModuleRegistration", true), true)).Register(container);
      using (var form = new System.Windows.Forms.Form())
      {
        var control = (Devart.SytaTor.QueryProfiler.SqlProfilerControl)container.Resolve<IQueryProfilerControl>();
        form.Controls.Add(control);
        form.Show();
        control.AddItem(run);
        var view = (Devart.SytaTor.QueryProfiler.IProfilerElementView)typeof(Devart.SytaTor.QueryProfiler.SqlProfilerControl)
          .GetProperty("CurrentElementView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);
        int pages = -1;
        using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
        {
          timer.Tick += (sender, e) =>
          {
            var preview = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f != form && f.Modal);
            if (preview == null)
              return;
            timer.Stop();
            pages = preview.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single().Controls.Count;
            preview.Close();
          };
          timer.Start();
          view.Print();
        }
        Assert.True(pages > 0, "pages: " + pages);
      }
    }
  }
}
