using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.SqlServer;
using Moq;
using Xunit;

namespace Tests
{
  // The database explorer's tree of a SQL Server connection (000_Core DataConnectionHierarchy), as 037's connection
  // support hands it out from the provider's container that 037's registration fills. No SQL Server can be had here:
  // the tree runs up to the connection, to a server name of the test's own where nothing listens.
  public class SqlServerExplorerTests : IDisposable
  {
    static readonly Guid[] replaced = { typeof(IIocContainer).GUID, typeof(IModuleManager).GUID, typeof(IShell).GUID, typeof(IDatabaseProviderService).GUID, typeof(IUIShell).GUID,
      typeof(IWindowService).GUID, typeof(IOptionService).GUID, typeof(IDataConnectionService).GUID, typeof(IImageRepository).GUID, typeof(IMessageService).GUID,
      typeof(ICommandService).GUID, typeof(IDocumentService).GUID, typeof(ICommandBarService).GUID, typeof(IFeaturesService).GUID,
      typeof(ITextEditorService).GUID, typeof(Devart.SytaTor.IZalbeLiaService).GUID, typeof(IHelpService).GUID, typeof(IStatusBarService).GUID, typeof(IOutputService).GUID };
    readonly ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
    static readonly Guid SqlProviderId = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440"); // 055 Constants.SqlProviderId
    readonly IIocContainer provider;

    public SqlServerExplorerTests()
    {
      var modules = new Mock<IModuleManager>();
      modules.Setup(m => m.IsModuleRegistered(CommonModules.ObjectExplorerGuid)).Returns(true);
      ServiceManager.AddService(typeof(IModuleManager).GUID, modules.Object);
      var shell = new Mock<IShell> { DefaultValue = DefaultValue.Mock };
      shell.SetupGet(s => s.ApplicationName).Returns("h12s explorer test");
      shell.SetupGet(s => s.IdeType).Returns(IdeType.Studio);
      shell.SetupGet(s => s.LocaleInfo).Returns(System.Globalization.CultureInfo.InvariantCulture);
      ServiceManager.AddService(typeof(IShell).GUID, shell.Object);
      var ui = new Mock<IUIShell>();
      ui.SetupGet(u => u.GUIMode).Returns(GUIMode.Console);
      ServiceManager.AddService(typeof(IUIShell).GUID, ui.Object);
      var root = new IocContainer();
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      var container = root.CreateContainer(SqlProviderId);
      var registration = (IIocModuleRegistration)Activator.CreateInstance(
        typeof(ServiceManager).Assembly.GetType("Devart.SytaTor.SqlServer.IocModuleRegistration", true), true);
      registration.Register(container);
      provider = root[SqlProviderId];
      // The provider list hands out 037's provider (SqlDatabaseProvider) from its container.
      var providers = new Mock<IDatabaseProviderService>();
      providers.Setup(p => p[SqlProviderId]).Returns(() => provider.Resolve<IDatabaseProvider>());
      ServiceManager.AddService(typeof(IDatabaseProviderService).GUID, providers.Object);
    }

    public void Dispose()
    {
      ServiceRegistrations.Restore(replaced, previous);
    }

    IDataConnectionSupport Connection()
    {
      var support = provider.Resolve<IDataConnectionSupport>();
      support.ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=shop;User ID=sa;Password=secret;Connect Timeout=3";
      return support;
    }

    // Asks for the node's children as the explorer's tree does (-1: read in the background) and waits for the end.
    static Exception Expand(IHierarchy hierarchy, INode node)
    {
      Exception error = null;
      var done = new ManualResetEvent(false);
      EventHandler refreshed = (s, e) => done.Set();
      EventHandler<HierarchyAsyncErrorEventArgs> failed = (s, e) => { error = e.Exception; done.Set(); };
      hierarchy.Refreshed += refreshed;
      hierarchy.AsyncError += failed;
      try
      {
        if (hierarchy.GetChildCount(node) != -1)
          return null;
        Assert.True(done.WaitOne(30000));
        return error;
      }
      finally
      {
        hierarchy.Refreshed -= refreshed;
        hierarchy.AsyncError -= failed;
      }
    }

    [Fact]
    public void TheConnectionsTreeReadsItsDatabasesFromTheServerAndReportsAnUnreachableServer()
    {
      IDataConnectionSupport support = Connection();
      // The explorer's node of the connection shows the connection support's tree below it.
      var node = new DataConnection(new Mock<IDataConnectionService>().Object, support);
      var hierarchy = Assert.IsAssignableFrom<IDataConnectionHierarchy>(((INode)node).NestedHierarchy);
      Assert.Same(support, hierarchy.ConnectionSupport);
      Assert.Same(hierarchy, support.Hierarchy);

      Exception error = Expand(hierarchy, null);
      // Reading the databases opened the connection: the framework's SqlClient found no server there.
      Assert.IsType<System.Data.SqlClient.SqlException>(error);
      Assert.False(support.IsOpen);
      Assert.Empty(hierarchy.GetChildren(null));
    }
    // A login cancelled while the tree reads its connection (002's connection support throws OperationCanceledException)
    // ends the read as the user's abort, which the explorer's tree does not report as an error; a server's error is no abort.
    [Fact]
    public void ACancelledLoginEndsTheTreesReadAsTheUsersAbort()
    {
      var support = new Mock<IDataConnectionSupport>();
      support.Setup(s => s.CreateChildren(It.IsAny<IList>(), null, It.IsAny<bool>(), It.IsAny<SchemaType>(), null)).Throws<OperationCanceledException>();
      var hierarchy = new DataConnectionHierarchy(support.Object, true);
      HierarchyAsyncErrorEventArgs args = null;
      var done = new ManualResetEvent(false);
      hierarchy.AsyncError += (s, e) => { args = e; done.Set(); };
      Assert.Equal(-1, hierarchy.GetChildCount(null));
      Assert.True(done.WaitOne(30000));
      Assert.True(args.OperationWasAbortedByUser);
      support.Setup(s => s.CreateChildren(It.IsAny<IList>(), null, It.IsAny<bool>(), It.IsAny<SchemaType>(), null)).Throws<InvalidOperationException>();
      done.Reset();
      hierarchy.StartRefresh(null);
      Assert.True(done.WaitOne(30000));
      Assert.False(args.OperationWasAbortedByUser);
    }

    // A connection's context menu in the explorer (071's command bar service asks 054's popup provider, which 035's
    // connection list registers): the provider's commands that its updates keep visible are listed; an object that no
    // provider serves gets the "NoCommands" item.
    [Fact]
    public void TheConnectionsContextMenuListsItsCommands()
    {
      var commands = new Mock<ICommandService>();
      foreach (string name in new[] { "ModifyConnection", "OpenConnection", "DuplicateConnection", "BeginTransaction", "Commit", "Rollback", "AddToProject", "GroupConnectionObjects", "NoCommands" })
      {
        var command = new Mock<ICommand>();
        command.SetupAllProperties();
        command.SetupGet(c => c.Name).Returns(name);
        command.SetupGet(c => c.Group).Returns(name == "NoCommands" ? "Standard" : "SytaTor");
        commands.Setup(c => c.FindCommand(name, command.Object.Group)).Returns(command.Object);
      }
      ServiceManager.AddService(typeof(ICommandService).GUID, commands.Object);
      var bars = (ICommandBarService)Activator.CreateInstance(typeof(ServiceManager).Assembly.GetType("Devart.Shell.Studio.StudioCommandBarService", true), true);
      ServiceManager.AddService(typeof(ICommandBarService).GUID, bars);
      new DataConnectionPopupProvider();
      var connection = new DataConnection(new Mock<IDataConnectionService>().Object, Connection());
      Func<object, string[]> menu = item => ((System.Collections.Generic.IList<CommandInfo>)bars.GetType().GetMethod("GetAvailableCommands")
        .Invoke(bars, new object[] { null, new[] { item }, null })).Select(c => c.Command.Name).ToArray();
      Assert.Equal(new[] { "ModifyConnection", "OpenConnection", "DuplicateConnection", "BeginTransaction", "Commit", "Rollback" }, menu(connection));
      Assert.Equal(new[] { "NoCommands" }, menu("text"));
    }

    // The explorer window as the start joins it: the explorer module (000_Core ObjectExplorerModule, in
    // Studio/registry) registers the explorer service in the shell's container and makes the window's control, 043's
    // tree over the connection list (035), which shows the connection of the test's own; expanding its node reads
    // the connection's tree, and the tree reports the unreachable server to the shell.
    [Fact]
    public void TheExplorerWindowShowsTheConnectionAndReportsTheUnreachableServerOnExpanding()
    {
      ServiceManager.AddService(typeof(IWindowService).GUID, new Mock<IWindowService>().Object);
      ServiceManager.AddService(typeof(IOptionService).GUID, new Mock<IOptionService>().Object);
      ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      var list = new DataConnectionService(false);
      IDataConnection connection = list.AddConnection(Connection());
      ServiceManager.AddService(typeof(IDataConnectionService).GUID, list);
      Exception reported = null;
      ExceptionHandler shellHandler = ServiceManager.HandleExceptionDelegate;
      ServiceManager.HandleExceptionDelegate = (sender, e) => reported = e;
      var module = new ObjectExplorerModule();
      module.Register(null);
      using (var control = (Control)module.CreateToolWindowControl(new Guid("FCED07FC-A915-41FC-921C-1CF036D5098E")))
        try
        {
          var explorer = (IExplorerService)module.GetService(typeof(IExplorerService).GUID);
          Assert.Same(explorer, ServiceManager.Container.Resolve<IExplorerService>());
          Assert.Same(connection, Assert.Single(explorer.HierarchyWindow.SelectedNodes));
          Assert.Same(connection, explorer.CurrentConnection); // the tree's first selection is the explorer's connection

          control.CreateControl();
          explorer.HierarchyWindow.ExpandNode(connection);
          for (int i = 0; i < 300 && reported == null; i++)
          {
            Application.DoEvents();
            Thread.Sleep(100);
          }
          Assert.IsType<System.Data.SqlClient.SqlException>(reported);
          Assert.False(connection.IsOpen);
        }
        finally
        {
          ServiceManager.HandleExceptionDelegate = shellHandler;
        }
    }
    // The schema export's object page (001 SchemaExportWizard's "StructureHierarchy") starts at the wizard's
    // database: its folders, less those the backup's filter skips by object type; a folder reads its objects from the
    // server (played here by the command's rows: name, schema), less those the filter skips; a new object joins its folder.
    [Fact]
    public void TheSchemaExportsTreeStartsAtItsDatabaseAndLeavesOutWhatTheBackupSkips()
    {
      var rows = new System.Data.DataTable();
      rows.Columns.Add("name");
      rows.Columns.Add("schema");
      rows.Rows.Add("customers", "sales");
      rows.Rows.Add("orders", "dbo");
      var command = new Mock<Devart.SytaTor.Data.IDbCommandExtension> { DefaultValue = DefaultValue.Mock };
      command.Setup(c => c.ExecuteReader()).Returns(() => rows.CreateDataReader());
      var support = new Mock<IDataConnectionSupport> { DefaultValue = DefaultValue.Mock };
      var shop = new SqlDatabase(provider, "shop", support.Object, null);
      support.Setup(s => s.FindDatabase("shop", null)).Returns(shop);
      support.Setup(s => s.CreateCommand(It.Is<string>(sql => sql.Contains("'U'")))).Returns(command.Object);
      Func<string, DbObjectCollection, bool> skipCollection = (type, collection) => type == "View";
      Func<string, IDbObject, bool> skipChildren = (type, dbObject) => type == "Table" && dbObject.SchemaName == "sales";
      var hierarchy = provider.Resolve<IDataConnectionHierarchy>("StructureHierarchy", support.Object, "shop", skipCollection, skipChildren);

      Assert.Null(Expand(hierarchy, null));
      INode[] folders = hierarchy.GetChildren(null).Cast<INode>().ToArray();
      Assert.Equal(new[] { "Table", "Procedure", "Function" }, folders.Select(f => f.Text));
      Assert.False(folders[0].IsAlwaysLeaf);

      var invoice = new SqlTable(provider, "invoice", "shop", "dbo", support.Object, null) { OwnerObject = shop };
      Assert.Null(((HierarchyBase)hierarchy).AddObject(invoice));
      Assert.Null(Expand(hierarchy, folders[0]));
      INode orders = Assert.Single(hierarchy.GetChildren(folders[0]).Cast<INode>());
      Assert.Equal("orders", orders.Text);
      Assert.True(orders.IsAlwaysLeaf);

      INode added = ((HierarchyBase)hierarchy).AddObject(invoice);
      Assert.Same(folders[0], added.ParentNode);
      Assert.Equal(2, hierarchy.GetChildCount(folders[0]));
      Assert.Same(added, ((HierarchyBase)hierarchy).ExpandPath(invoice.GetPath(SchemaType.Full), true, true, false));

      // The explorer's Refresh of the folder (HierarchyControl.RefreshNode) reads it from the server again.
      rows.Rows.Add("lines", "dbo");
      var refreshed = new ManualResetEvent(false);
      hierarchy.Refreshed += (s, e) => refreshed.Set();
      hierarchy.StartRefresh(folders[0]);
      Assert.True(refreshed.WaitOne(30000));
      Assert.Equal(new[] { "orders", "lines" }, hierarchy.GetChildren(folders[0]).Cast<INode>().Select(n => n.Text));
    }
    // The explorer's Refresh of a connection's node goes through the connection list (035 DataConnectionService),
    // which refreshes the connection's tree and ends its own refresh when the tree reports the unreachable server.
    [Fact]
    public void RefreshingTheConnectionsNodeRefreshesItsTreeUpToTheServer()
    {
      IDataConnectionSupport support = Connection();
      var list = new DataConnectionService(false);
      var connection = new DataConnection(list, support);
      Exception error = null;
      var ended = new ManualResetEvent(false);
      ((INode)connection).NestedHierarchy.AsyncError += (s, e) => error = e.Exception;
      list.Refreshed += (s, e) => ended.Set();

      list.StartRefresh(connection);
      Assert.True(ended.WaitOne(30000));
      Assert.False(list.IsRefreshing);
      Assert.IsType<System.Data.SqlClient.SqlException>(error);
    }
    // After a lost connection a statement is sent again only where it reads: a SELECT, alone or after USE; a change, alone
    // or after USE, is not; a USE alone is.
    [Fact]
    public void OnlyAReadingStatementIsSentAgainAfterALostConnection()
    {
      IDataConnectionSupport support = Connection();
      var canReexecute = support.GetType().GetMethod("CanReexecute", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
      Func<string, bool> can = statement => (bool)canReexecute.Invoke(support, new object[] { statement });
      Assert.False(can("USE shop; DELETE FROM dbo.Orders"));
      Assert.False(can("DELETE FROM dbo.Orders"));
      Assert.True(can("USE shop; SELECT * FROM dbo.Orders"));
      Assert.True(can("SELECT * FROM dbo.Orders"));
      Assert.True(can("USE [shop];\nSELECT 1"));
      Assert.True(can("USE"));
    }
    // A connection's Databases folder (037 SqlDataConnectionSupport's DbObjectExtendedCollection) lists the databases
    // its reader reads, then its sub-folders (system databases, snapshots) as nodes of their own.
    [Fact]
    public void TheDatabasesFolderListsTheDatabasesItReadsThenItsSubFolders()
    {
      var support = new Mock<IDataConnectionSupport>().Object;
      var databases = new DbObjectExtendedCollection(support, "Databases", (list, command, force, schemaType, operation) =>
        list.Add(new SqlDatabase(provider, "shop", support, null)));
      var system = new DbObjectCollection(support, "System Databases", null);
      databases.SubCollections.Add(system);

      var children = new ArrayList();
      databases.CreateChildren(children, null, false, SchemaType.Full, null);
      Assert.Equal("shop", ((IDbObject)children[0]).Name);
      Assert.Same(system, children[1]);
      Assert.True(databases.Filled);
    }
    // The provider's backup wizard (037's SqlBackupWizard), made by the provider container's wizard factory as the
    // provider module's Backup Database command makes it: its first page opens the connection to read the server's
    // databases (the unreachable server's error); with none read, Next warns and stays on it, before its other pages.
    [Fact]
    public void TheBackupWizardReadsTheServersDatabasesOnItsFirstPage()
    {
      var wizard = (Devart.Shell.Wizards.Wizard)provider.Resolve<IWizardFactory>().CreateWizard("BackupWizard");
      wizard.SetProperty("ConnectionSupport", Connection());
      wizard.SetProperty("InitialObject", "shop");
      wizard.Restart();
      Assert.Throws<System.Data.SqlClient.SqlException>(() => wizard.NextPage());
      var messages = new Mock<IMessageService>();
      ServiceManager.AddService(typeof(IMessageService).GUID, messages.Object);
      wizard.SetProperty("ConnectionSupport", null);
      wizard.Restart();
      wizard.NextPage();
      Assert.Equal("PageBackupGeneral", wizard.CurrentPageId);
      Assert.Throws<OperationCanceledException>(() => wizard.NextPage());
      Assert.Equal("PageBackupGeneral", wizard.CurrentPageId);
      messages.Verify(m => m.ShowWarning(It.IsAny<IWin32Window>(), It.IsAny<string>()));
      var steps = new System.Collections.Generic.List<Devart.Shell.Wizards.WizardPageInfo>();
      Assert.Equal(0, wizard.GetSteps(steps));
      Assert.Equal(new[] { "PageBackupGeneral", "PageBackupMedia", "PageBackupOptions", "PageProgress", "PageFinish" }, steps.Select(p => p.Id));
    }

    // Generate Script As: the SQL provider module's handlers of 002's Create, Alter, Drop And Create and
    // Drop commands script the explorer's selection from the objects' models into a new SQL document on their connection.
    [Fact]
    public void GenerateScriptAsWritesTheSelectedObjectsScriptsIntoANewSqlDocument()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetValue("Document", "WriteToSqlLog")).Returns(false);
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      ServiceManager.AddService(typeof(ICommandService).GUID, new Mock<ICommandService>().Object);
      ServiceManager.AddService(typeof(IWindowService).GUID, new Mock<IWindowService>().Object);
      var documents = new Mock<IDocumentService>();
      var document = new Mock<ISqlDocument>();
      var connectable = document.As<IConnectable>();
      document.SetupProperty(d => d.Sql);
      documents.Setup(d => d.CreateDocument(It.IsAny<string>(), "Code", new Guid("2991ACCE-39DD-4AD4-825A-30FFE1445E16"), true, null, null, null)).Returns(document.Object);
      ServiceManager.AddService(typeof(IDocumentService).GUID, documents.Object);
      var module = new Devart.SytaTor.SqlServer.SqlProviderModule();
      module.GetType().GetMethod("RegisterCommandHandlers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(module, null);
      // The objects' connection hands out the provider's object factory (037's, as the running studio loads it).
      var connection = new Mock<IDataConnectionSupport>();
      connection.SetupGet(c => c.Factory).Returns(provider.Resolve<IDatabaseProviderObjectFactory>());
      IDataConnectionSupport support = connection.Object;
      var view = new SqlView(provider, "Recent", "shop", "dbo", support, null) { Text = "CREATE VIEW dbo.Recent AS SELECT 1 AS n" };
      var table = new SqlTable(provider, "Orders", "shop", "dbo", support, null);
      table.Columns.Add(new SqlColumn(null, "Id", (SqlColumnType)"int", null, null) { Nullable = false });
      Func<string, object, string> run = (name, selection) =>
      {
        var command = new Mock<ICommand>();
        command.SetupGet(c => c.Name).Returns(name);
        command.SetupGet(c => c.Group).Returns("Database");
        command.SetupProperty(c => c.Enabled);
        ((ICommandTarget)module).UpdateCommand(command.Object, selection);
        if (!command.Object.Enabled)
          return null;
        document.Object.Sql = null;
        ((ICommandTarget)module).InvokeCommand(command.Object, selection);
        return document.Object.Sql;
      };

      INode viewNode = new DataConnectionHierarchyNode(view, null, null);
      Assert.Equal("ALTER VIEW dbo.Recent AS SELECT 1 AS n", run("GenerateScriptAsAlter", viewNode));
      connectable.VerifySet(d => d.ConnectionSupport = support);
      Assert.Equal("DROP VIEW [dbo].[Recent]\r\nGO\r\nCREATE VIEW dbo.Recent AS SELECT 1 AS n", run("GenerateScriptAsDropAndCreate", view));
      var both = new[] { new DataConnectionHierarchyNode(table, null, null), viewNode };
      Assert.Equal("CREATE TABLE [dbo].[Orders] (\r\n  [Id] int NOT NULL\r\n)\r\nGO\r\nCREATE VIEW dbo.Recent AS SELECT 1 AS n", run("GenerateScriptAsCreate", both));
      Assert.Equal("DROP TABLE [dbo].[Orders]\r\nGO\r\nDROP VIEW [dbo].[Recent]", run("GenerateScriptAsDrop", both));
      // A table has no ALTER of its own (its ALTER is a change between two models), nor has anything without an object.
      Assert.Null(run("GenerateScriptAsAlter", both));
      Assert.Null(run("GenerateScriptAsCreate", new DataConnectionHierarchyNode(new DbObjectCollection(support, "Tables", null), null, null)));
      documents.Verify(d => d.CreateDocument(It.IsAny<string>(), "Code", It.IsAny<Guid>(), true, null, null, null), Times.Exactly(4));
    }

    // The object document: Edit Object asks the shell for the object's moniker under the object factory's
    // ObjectEditorFactoryId; the provider module hands out that document factory, which opens the object in 001's
    // DbObjectDocument. With no designer for SQL Server the document opens on its Code view, showing the model's DDL.
    [Fact]
    public void EditObjectOpensTheObjectDocumentOnItsCodeViewShowingTheModelsDdl()
    {
      IShell shell = ServiceManager.Shell;
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services of the code editor
      ServiceManager.AddService(typeof(IShell).GUID, shell);
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetValue(It.IsAny<string>(), It.IsAny<string>())).Returns(false);
      options.Setup(o => o.GetOptionGroup("Text")).Returns(ServiceManager.Options.GetOptionGroup("Text"));
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(typeof(ICommandService).GUID, new Mock<ICommandService>().Object);
      ServiceManager.AddService(typeof(IDocumentService).GUID, new Mock<IDocumentService>().Object);
      ServiceManager.AddService(typeof(Devart.SytaTor.IZalbeLiaService).GUID, new Mock<Devart.SytaTor.IZalbeLiaService>().Object);
      ServiceManager.AddService(typeof(IHelpService).GUID, new Mock<IHelpService> { DefaultValue = DefaultValue.Mock }.Object);
      ServiceManager.AddService(typeof(IStatusBarService).GUID, new Mock<IStatusBarService>().Object);
      var ui = Mock.Get(ServiceManager.UIShell);
      // The provider hands out its object factory (under this test's IDE type the provider list loads no module).
      var sql = new Mock<IDatabaseProvider>();
      sql.Setup(p => p.CreateObject("Factory")).Returns(provider.Resolve<IDatabaseProviderObjectFactory>());
      Mock.Get(ServiceManager.GetService<IDatabaseProviderService>()).Setup(p => p[SqlProviderId]).Returns(sql.Object);
      var factory = (IDocumentFactory)((IModule)new Devart.SytaTor.SqlServer.SqlProviderModule()).GetService(Devart.SytaTor.SqlServer.DocumentFactories.SqlServerObjectDocumentIdGuid);
      new Devart.SytaTor.Compare.IocModuleRegistration().Register((IIocContainerBuilder)provider); // the schema comparison that scripts the document's text, as the studio registers it
      IDataConnectionSupport support = Connection();
      new DataConnection(new Mock<IDataConnectionService>().Object, support); // the explorer's connection of the objects
      var table = new SqlTable(provider, "Orders", "shop", "dbo", support, null) { IsNotCreated = true };
      table.Columns.Add(new SqlColumn(null, "Id", (SqlColumnType)"int", null, null) { Nullable = false });
      var view = new SqlView(provider, "Recent", "shop", "dbo", support, null) { Text = "CREATE VIEW dbo.Recent AS SELECT 1 AS n", IsNotCreated = true };
      var procedure = new SqlProcedure(provider, "Touch", "shop", "dbo", support, null) { Text = "CREATE PROCEDURE dbo.Touch AS SELECT 1", IsNotCreated = true };
      Func<IDbObject, string> open = dbObject =>
      {
        string moniker = DocumentUtils.GenerateObjectMoniker(dbObject), shown = null;
        ui.Setup(u => u.OpenEditor(moniker, string.Empty, Devart.SytaTor.SqlServer.DocumentFactories.SqlServerObjectDocumentIdGuid, null, null, null, true))
          .Returns((string m, string v, Guid id, System.Text.Encoding e, IHierarchy h, INode n, bool a) =>
          {
            // The document service hands the explorer's node on to the factory.
            var document = (DbObjectDocument)factory.CreateDocument(m, ref v, false, e, h, new DataConnectionHierarchyNode(dbObject, null, null), null);
            Assert.Equal("Code", v);
            shown = document.Views["Code"] == null ? null : document.Text;
            document.Dispose();
            return null;
          });
        DocumentUtils.EditObject(null, dbObject, false);
        return shown;
      };

      Assert.Equal("CREATE TABLE [dbo].[Orders] (\r\n  [Id] int NOT NULL\r\n)\r\nGO\r\n", open(table));
      Assert.Equal("CREATE VIEW dbo.Recent AS SELECT 1 AS n\r\nGO\r\n", open(view));
      Assert.Equal("CREATE PROCEDURE dbo.Touch AS SELECT 1\r\nGO\r\n", open(procedure));
    }

    static string[] Steps(Devart.Shell.Wizards.Wizard wizard)
    {
      var steps = new System.Collections.Generic.List<Devart.Shell.Wizards.WizardPageInfo>();
      wizard.GetSteps(steps);
      return steps.Select(p => p.Id).ToArray();
    }
    // The provider's other wizards as the provider module's commands make them: Restore Database from the container's
    // wizard factory, Copy Database as TransferDatabaseMenu's handler makes it, Execute Script from the factory on the
    // provider's default connection. Each first page reaches the unreachable server (the copy's connections page
    // reports its error and drops the connection); with no connection, their pages follow in their order.
    [Fact]
    public void TheRestoreCopyAndScriptWizardsReachTheServerOnTheirFirstPagesAndWalkTheirPages()
    {
      ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      var messages = new Mock<IMessageService>();
      ServiceManager.AddService(typeof(IMessageService).GUID, messages.Object);
      var list = new DataConnectionService(false);
      list.AddConnection(Connection());
      ServiceManager.AddService(typeof(IDataConnectionService).GUID, list);
      var factory = provider.Resolve<IWizardFactory>();
      Type copy = typeof(ServiceManager).Assembly.GetType("Devart.SytaTor.SqlServer.DatabaseTransfer.TransferWizard", true);

      var restore = (Devart.Shell.Wizards.Wizard)factory.CreateWizard("RestoreDatabaseWizard");
      restore.SetProperty("ConnectionSupport", Connection());
      restore.Restart();
      Assert.Throws<System.Data.SqlClient.SqlException>(() => restore.NextPage());
      var script = (Devart.Shell.Wizards.Wizard)factory.CreateWizard("ExecuteScriptWizard");
      script.GetType().GetMethod("SetProviderGuid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(script, new object[] { SqlProviderId });
      script.Restart();
      Assert.Throws<System.Data.SqlClient.SqlException>(() => script.NextPage());
      var transfer = (Devart.Shell.Wizards.Wizard)Activator.CreateInstance(copy, true);
      copy.GetProperty("SourceConnectionSupport").SetValue(transfer, Connection());
      transfer.Restart();
      transfer.NextPage();
      messages.Verify(m => m.ShowError(It.IsAny<IWin32Window>(), It.IsAny<System.Data.SqlClient.SqlException>()));
      Assert.Null(copy.GetProperty("SourceConnectionSupport").GetValue(transfer));

      restore.SetProperty("ConnectionSupport", null);
      restore.Restart();
      for (int i = 0; i < 3; i++)
        restore.NextPage();
      Assert.Equal(new[] { "PageRestoreSourceTarget", "PageRestoreFiles", "PageRestoreOptions", "PageProgress", "PageFinish" }, Steps(restore));
      transfer = (Devart.Shell.Wizards.Wizard)Activator.CreateInstance(copy, true);
      transfer.Restart();
      transfer.NextPage();
      transfer.NextPage();
      Assert.Equal("PageSelectDatabases", transfer.CurrentPageId);
      Assert.Equal(new[] { "PageSelectConnections", "PageSelectDatabases", "PageTargetDatabases", "PageTransferSettings", "PageCopyLogins",
        "PageErrorOptions", "PageProgress", "PageFinish" }, Steps(transfer));
    }

    // A login cancelled while a wizard's first page loads (the copy's connections page opens its source) leaves that page
    // the wizard's current page, so the wizard form shows it (the cancel went up through NextPage and the form drew blank).
    [Fact]
    public void ALoginCancelledOnTheCopyWizardsFirstPageLeavesThatPageShown()
    {
      ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      ServiceManager.AddService(typeof(IDataConnectionService).GUID, new DataConnectionService(false));
      var login = new Mock<IDataConnectionSupport> { DefaultValue = DefaultValue.Mock };
      login.Setup(s => s.Open()).Throws<OperationCanceledException>();
      login.Setup(s => s.DataConnection.ConnectionSupport).Returns(login.Object);
      Type copy = typeof(ServiceManager).Assembly.GetType("Devart.SytaTor.SqlServer.DatabaseTransfer.TransferWizard", true);
      var transfer = (Devart.Shell.Wizards.Wizard)Activator.CreateInstance(copy, true);
      copy.GetProperty("SourceConnectionSupport").SetValue(transfer, login.Object);
      transfer.Restart();
      transfer.NextPage();
      login.Verify(s => s.Open());
      Assert.Equal("PageSelectConnections", transfer.CurrentPageId);
    }

    // Delete on a connection of the explorer: the connection list's popup provider (035, on 000_Core's
    // HierarchyPopupProvider) lists Delete in the connection's menu; run and confirmed, the list takes the connection out.
    [Fact]
    public void DeleteInTheConnectionsMenuAsksAndTakesTheConnectionOutOfTheList()
    {
      var delete = new Mock<ICommand>();
      delete.SetupAllProperties();
      delete.SetupGet(c => c.Name).Returns("Delete");
      delete.SetupGet(c => c.Group).Returns("Standard");
      var commands = new Mock<ICommandService>();
      commands.Setup(c => c.FindCommand("Delete", "Standard")).Returns(delete.Object);
      ServiceManager.AddService(typeof(ICommandService).GUID, commands.Object);
      var bars = (IPopupService)Activator.CreateInstance(typeof(ServiceManager).Assembly.GetType("Devart.Shell.Studio.StudioCommandBarService", true), true);
      ServiceManager.AddService(typeof(ICommandBarService).GUID, bars);
      ServiceManager.AddService(typeof(IWindowService).GUID, new Mock<IWindowService>().Object);
      ServiceManager.AddService(typeof(IOptionService).GUID, new Mock<IOptionService>().Object);
      var documents = new Mock<IDocumentService>();
      documents.Setup(d => d.GetEnumerator()).Returns(() => new object[0].GetEnumerator());
      ServiceManager.AddService(typeof(IDocumentService).GUID, documents.Object);
      var messages = new Mock<IMessageService>();
      messages.Setup(m => m.AskQuestionFormatted(It.IsAny<IWin32Window>(), It.IsAny<string>(), It.IsAny<object[]>())).Returns(true);
      ServiceManager.AddService(typeof(IMessageService).GUID, messages.Object);
      ServiceManager.AddService(typeof(IOutputService).GUID, new Mock<IOutputService>().Object);
      var list = new DataConnectionService(false);
      var connection = list.AddConnection(Connection());
      var menu = new ConnectionServicePopupProvider();
      var available = (System.Collections.Generic.IList<CommandInfo>)bars.GetType().GetMethod("GetAvailableCommands").Invoke(bars, new object[] { null, new[] { connection }, menu });
      Assert.Contains("Delete", available.Select(c => c.Command.Name));
      bars.InvokeCommand(delete.Object, new[] { connection }, menu);
      messages.Verify(m => m.AskQuestionFormatted(It.IsAny<IWin32Window>(), It.IsAny<string>(), It.IsAny<object[]>()), Times.Once());
      Assert.DoesNotContain(connection, list.GetConnections());
    }
  }
}
