using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using ComparisonState = Devart.SytaTor.Compare.ComparisonState;
using Devart.SytaTor.Integration;
using Devart.SytaTor.SchemaTools;
using Devart.SytaTor.Wizards;
using EnvDTE;
using EnvDTE80;
using Moq;
using Xunit;

namespace Tests
{
  // Parts 029 and 030: the data and schema compare add-ins as their host (SSMS) loads them; part 013: the schema
  // export option group; the schema comparison of a provider.
  public class SchemaToolsTests
  {
    class HostServices : IServiceProvider
    {
      public readonly DTE2 Dte;
      public readonly AddIn AddIn = new Mock<AddIn>().Object;

      public HostServices(string registryRoot)
      {
        var dte = new Mock<DTE2>();
        dte.SetupGet(d => d.RegistryRoot).Returns(registryRoot);
        dte.SetupGet(d => d.Version).Returns("2016");
        dte.SetupGet(d => d.Edition).Returns("Standard");
        Dte = dte.Object;
      }

      public object GetService(Type serviceType)
      {
        return serviceType == typeof(DTE2) ? Dte : serviceType == typeof(AddIn) ? (object)AddIn : null;
      }
    }

    static ShellBase LoadModule(string moduleType, HostServices host)
    {
      var module = (IntegrationModuleBase)Activator.CreateInstance(typeof(IntegrationModuleBase).Assembly.GetType(moduleType, true), true);
      return module.Initialize(new IntegratedServiceProvider(host));
    }

    [Fact]
    public void TheSchemaCompareModuleMakesItsShellForTheHostWithTheProductsLinks()
    {
      var host = new HostServices(@"Software\Microsoft\SQL Server Management Studio\13.0");
      ShellBase shell = LoadModule("Devart.SytaTor.SqlSchemaCompare.Integration.SqlSchemaCompareModule", host);

      Assert.Equal("Devart.SytaTor.SqlSchemaCompare.Integration.SqlSchemaCompareShell", shell.GetType().FullName);
      IProductInfo product = shell.ProductInfo;
      Assert.Equal("Devart.SytaTor.SqlSchemaCompare.Integration.SqlSchemaCompareProductInfo", product.GetType().FullName);
      Assert.EndsWith("sytator/sql/schemacompare/docs/index.html", product.GetString(ProductInfoString.Documentation));
      Assert.DoesNotContain(" ", product.GetString(ProductInfoString.Feedback));
    }

    [Fact]
    public void TheDataCompareModuleMakesItsShellForAnOlderManagementStudioAndRefusesAnotherHost()
    {
      ShellBase shell = LoadModule("Devart.SytaTor.SqlDataCompare.Integration.SqlDataCompareModule",
        new HostServices(@"Software\Microsoft\Microsoft SQL Server\110\Tools\Shell"));
      Assert.Equal("Devart.SytaTor.SqlDataCompare.Integration.SqlDataCompareShell", shell.GetType().FullName);
      Assert.EndsWith("sytator/sql/datacompare/docs/index.html", shell.ProductInfo.GetString(ProductInfoString.Documentation));
      // The compare window's links read the product's addresses under their *Url names.
      foreach (ProductInfoString link in new[] { ProductInfoString.DevartUrl, ProductInfoString.OnlineHelpUrl, ProductInfoString.SupportUrl,
        ProductInfoString.ForumUrl, ProductInfoString.BlogUrl, ProductInfoString.OrderUrl })
        Assert.Contains("vendor.example", shell.ProductInfo.GetString(link));

      Assert.Throws<InvalidOperationException>(() => LoadModule("Devart.SytaTor.SqlDataCompare.Integration.SqlDataCompareModule",
        new HostServices(@"Software\Vendor\OtherIde\1.0")));
    }

    [Fact]
    public void ADroppedDatabasesStateNeedsItsNameAndAServerThatAnswers()
    {
      MethodInfo getState = typeof(IntegrationModuleBase).Assembly.GetType("Devart.SytaTor.Integration.DatabaseHelper", true)
        .GetMethod("GetDatabaseState", BindingFlags.Public | BindingFlags.Static);
      Func<string, string, Exception> state = (connection, database) =>
        Assert.Throws<TargetInvocationException>(() => getState.Invoke(null, new object[] { connection, database })).InnerException;

      Assert.IsType<ArgumentException>(state("Data Source=127.0.0.1,1;Connect Timeout=1", ""));
      Exception unreachable = state("Data Source=127.0.0.1,1;Connect Timeout=1", "shop");
      Assert.IsType<InvalidOperationException>(unreachable);
      Assert.Equal("Cannot obtain database status.", unreachable.Message);
    }

    class ExportOptions : Devart.SytaTor.SchemaExportOptionGroup
    {
      public ExportOptions() : base(null) { }
    }

    [Fact]
    public void TheSchemaExportTriggerOptionAnswersUnderItsOlderNameToo()
    {
      var options = new ExportOptions();
      Assert.True(options.IncludeDMLTriggers);
      options.SetValue("ScriptDMLTriggers", false);
      Assert.False((bool)options.GetValue("IncludeDMLTriggers"));
      Assert.True(options.IsOptionSupported("ScriptDMLTriggers"));
    }

    // Part 013: the execute script module, as a provider's module derives from it with the provider's id (no built
    // provider does yet, and no provider container is made at the start), runs the execute script wizard of the
    // provider's container on the script file that the command is given, on the provider's default connection; the
    // wizard opens (not modal) with its connection page, whose database list the shell's container gives.
    class ProviderExecuteScriptModule : ExecuteScriptModule
    {
      public ProviderExecuteScriptModule(Guid providerId) : base(providerId) { }
    }

    [Fact]
    public void TheExecuteScriptCommandRunsTheProvidersWizardOnTheGivenScriptAndDefaultConnection()
    {
      Guid[] replaced = { typeof(IIocContainer).GUID, typeof(IFeaturesService).GUID, typeof(IDataConnectionService).GUID,
        typeof(IVisualStyleService).GUID, typeof(IImageRepository).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
      var root = new IocContainer();
      var providerContainer = new IocContainer(Guid.NewGuid(), root);
      root.Register(typeof(Devart.SytaTor.UI.Presenters.DatabaseComboBoxPresenter), typeof(Devart.SytaTor.UI.Interfaces.IDatabaseComboBoxPresenter));
      providerContainer.RegisterSingletone(typeof(ExecuteScriptWizard), typeof(ExecuteScriptWizard));
      var connection = new Mock<IDataConnection>();
      connection.SetupGet(c => c.Name).Returns("shop on localhost");
      var support = new Mock<IDataConnectionSupport>();
      support.SetupGet(c => c.DataConnection).Returns(connection.Object);
      connection.SetupGet(c => c.ConnectionSupport).Returns(support.Object);
      var connections = new Mock<IDataConnectionService>();
      connections.Setup(c => c.GetDefaultConnection(providerContainer.Id)).Returns(connection.Object);
      connections.Setup(c => c.GetEnumerator()).Returns(() => new[] { connection.Object }.GetEnumerator());
      ServiceManager.AddService(replaced[0], root);
      ServiceManager.AddService(replaced[1], new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(replaced[2], connections.Object);
      var style = new Mock<IVisualStyleService>();
      style.Setup(v => v.GetColor(It.IsAny<SkinColors>())).Returns(System.Drawing.Color.White);
      ServiceManager.AddService(replaced[3], style.Object);
      ServiceManager.AddService(replaced[4], new Mock<IImageRepository>().Object);
      try
      {
        var module = new ProviderExecuteScriptModule(providerContainer.Id);
        module.Attach(null);
        var command = new Mock<ICommand>();
        command.SetupGet(c => c.Name).Returns("ExecuteScript");
        command.SetupGet(c => c.Group).Returns("ScriptExecution");

        Assert.Equal(CommandStatus.StatusHandled, ((ICommandTarget)module).InvokeCommand(command.Object, "/tmp/shop.sql"));
        var wizard = providerContainer.Resolve<ExecuteScriptWizard>();
        Assert.Equal("/tmp/shop.sql", wizard.FileName);
        Assert.Equal("shop on localhost", wizard.ConnectionName);
        System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1];
        Assert.IsAssignableFrom<SytaTorWizardForm>(form);
        form.Close();
        wizard.Dispose();
      }
      finally
      {
        ServiceRegistrations.Restore(replaced, previous);
      }
    }

    // The execute script wizard goes on from its file page only with a script that exists and a connection
    // (else a warning, and the page stays).
    [Fact]
    public void TheExecuteScriptWizardsFilePageNeedsAnExistingScriptAndAConnection()
    {
      Guid[] replaced = { typeof(IIocContainer).GUID, typeof(IFeaturesService).GUID, typeof(IDataConnectionService).GUID,
        typeof(IVisualStyleService).GUID, typeof(IImageRepository).GUID, typeof(IMessageService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
      var root = new IocContainer();
      root.Register(typeof(Devart.SytaTor.UI.Presenters.DatabaseComboBoxPresenter), typeof(Devart.SytaTor.UI.Interfaces.IDatabaseComboBoxPresenter));
      var connections = new Mock<IDataConnectionService>();
      connections.Setup(c => c.GetEnumerator()).Returns(() => new IDataConnection[0].GetEnumerator());
      var style = new Mock<IVisualStyleService>();
      style.Setup(v => v.GetColor(It.IsAny<SkinColors>())).Returns(System.Drawing.Color.White);
      var messages = new Mock<IMessageService>();
      object[] services = { root, new Mock<IFeaturesService>().Object, connections.Object, style.Object, new Mock<IImageRepository>().Object, messages.Object };
      for (int i = 0; i < replaced.Length; i++)
        ServiceManager.AddService(replaced[i], services[i]);
      string script = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "x11_execute_shop.sql");
      System.IO.File.Delete(script);
      var wizard = new ExecuteScriptWizard { FileName = script };
      try
      {
        wizard.Restart();
        wizard.NextPage();
        Assert.Equal("PageExecuteScriptFile", wizard.CurrentPageId);
        Assert.Throws<OperationCanceledException>(() => wizard.NextPage());
        messages.Verify(m => m.ShowWarning(null, It.IsAny<string>()), Times.Once());
        Assert.Equal(System.Text.Encoding.Default.CodePage, wizard.FileEncoding.CodePage); // the list's default: the system's
        System.IO.File.WriteAllText(script, "SELECT 1\r\nGO\r\n");
        Assert.Throws<OperationCanceledException>(() => wizard.NextPage());
        messages.Verify(m => m.ShowWarning(It.IsAny<System.Windows.Forms.IWin32Window>(), It.IsAny<string>(), It.IsAny<object[]>()));
        Assert.Equal("PageExecuteScriptFile", wizard.CurrentPageId);
      }
      finally
      {
        wizard.Dispose();
        System.IO.File.Delete(script);
        ServiceRegistrations.Restore(replaced, previous);
      }
    }

    // The schema comparison of the SQL Server provider's container, as the studio's registration fills it and
    // 020's source control steps resolve it: models read from scripts and a database's objects paired by kind and name,
    // and the script that brings the target to the source from the objects' own DDL (drops first, then a table before
    // the view on it).
    [Fact]
    public void TheProvidersSchemaComparisonPairsTwoObjectSetsAndScriptsTheirDifferences()
    {
      var root = new IocContainer();
      var sqlServer = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440");
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(root.CreateContainer(sqlServer));
      IComparisonService service = root[sqlServer].Resolve<IComparisonService>();
      SqlTable Table(string name, params string[] columns)
      {
        var table = new SqlTable(null, name, "shop", "dbo", null, null);
        foreach (string column in columns)
          table.Columns.Add(new SqlColumn(null, column, (SqlColumnType)"int", null, null));
        return table;
      }
      // The source side is read from scripts: repository models made into the provider's objects, as 020's repository does.
      var dbo = new DbObjectReference(Devart.SytaTor.DbObjectType.Schema, "dbo", new DbObjectReference(Devart.SytaTor.DbObjectType.Database, "shop"));
      var recent = new SourceObjectModel(Devart.SytaTor.DbObjectType.View, "recent", dbo);
      recent.Properties.SetProperty((byte)ObjectProperty.SourceText, "CREATE VIEW dbo.recent AS SELECT id FROM dbo.orders");
      IDbObjectModel TableModel(string name, params string[] columns)
      {
        var table = new SqlTableModel(name, dbo);
        foreach (string column in columns)
          table.Members.Add(new SqlColumnModel(column, new DbObjectReference(table)) { DataType = new DataTypeReference(column == "total" ? "decimal" : "int", column == "total" ? new[] { 10, 2 } : new int[0]) });
        return table;
      }
      var transformer = service.Container.Resolve<Devart.SytaTor.DbObjects.IDbObjectTransformer>();
      var source = new[] { recent, TableModel("orders", "id", "total"), TableModel("customers", "id") }.Select(m => transformer.ToDbObjectFromModel(service.Container, m, null)).ToList();
      var target = new List<IDbObject> { Table("orders", "id"), Table("customers", "id"), new SqlView(null, "old", "shop", "dbo", null, null) { Text = "CREATE VIEW dbo.old AS SELECT 1 AS one" } };
      IDbObjectsMetadataProvider Side(List<IDbObject> objects)
      {
        var side = service.Container.Resolve<IDbObjectsMetadataProvider>();
        side.Objects = objects.GroupBy(o => o.ObjectType).ToDictionary(g => g.Key, g => (IList<IDbObject>)g.ToList());
        return side;
      }
      using (ISchemaComparison comparison = service.Container.Resolve<ISchemaComparison>())
      {
        comparison.Options = service.Container.Resolve<ISchemaComparisonOptions>();
        comparison.Options.SetValue("IgnoreObjectTypeFilter", true);
        comparison.SourceProvider = Side(source);
        comparison.TargetProvider = Side(target);
        IComparisonResult result = comparison.Compare(System.Threading.CancellationToken.None);
        Assert.Equal(new[] { "recent", "orders", "customers", "old" }, result.ComparisonObjects.Select(p => (p.Source ?? p.Target).Name));
        Assert.Equal(new[] { ComparisonState.SourceOnly, ComparisonState.Different, ComparisonState.Equal, ComparisonState.TargetOnly }.Select(s => (int)s), result.ComparisonObjects.Select(p => (int)p.State));
        Assert.Equal(1, result.EqualCount);
        Assert.Equal(new[] { true, true, false, true }, result.ComparisonObjects.Select(p => p.IncludeInScript));
      }
      string script = service.GetAlterScript(source, target, service.Container.Resolve<ISchemaComparisonOptions>(), false, false, false);
      Assert.Equal(string.Join(Environment.NewLine, "DROP VIEW [dbo].[old]", "GO", "ALTER TABLE [dbo].[orders] ADD [total] decimal(10, 2) NULL", "GO",
        "CREATE VIEW dbo.recent AS SELECT id FROM dbo.orders", "GO", ""), script);
    }

    // Two scripts folders of my own as the sides of the SQL Server provider's comparison, each resolved and
    // set as 020's source control sets a folder side (ComparisonUtils.CreateScriptFolderMetadataProvider), read into
    // 007's repository through 016's folder source and mapper and 017's builder (the scripts parsed by SQL Server's source
    // through ScriptSupportTests' language service), paired by kind and name; the compared objects give the synchronization
    // script.
    [Fact]
    public void TwoScriptsFoldersAreComparedAndTheirDifferencesScripted()
    {
      var root = (IocContainer)typeof(ScriptSupportTests).GetMethod("SqlServerContainer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      var sqlServer = RepositoryTests.RegisteredContainers(root).Id; // the repository and the SQL Server binder, as the start registers them
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(root.CreateContainer(sqlServer));
      IComparisonService service = root[sqlServer].Resolve<IComparisonService>();
      var server = new Mock<IServerInformation>();
      server.Setup(s => s.IsPropertySupported("DefaultSchema")).Returns(true);
      server.Setup(s => s.GetProperty("DefaultSchema")).Returns("dbo");
      string folders = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "compare-" + Guid.NewGuid().ToString("N"));
      IMetadataProvider Folder(string name, params string[] scripts)
      {
        string folder = System.IO.Path.Combine(folders, name);
        System.IO.Directory.CreateDirectory(folder);
        for (int i = 0; i < scripts.Length; i++)
          System.IO.File.WriteAllText(System.IO.Path.Combine(folder, i + ".sql"), scripts[i]);
        IScriptFolderMetadataProvider side = service.Container.Resolve<IScriptFolderMetadataProvider>();
        side.FolderPath = folder;
        side.SetServerInformation(server.Object);
        side.SchemaName = "shop";
        return side;
      }
      ServiceInfo[] previous = ServiceRegistrations.Save(new[] { typeof(IIocContainer).GUID });
      ServiceManager.AddService(typeof(IIocContainer).GUID, root); // the SQL Server binder's resolvers ask the shell's container
      try
      {
        using (ISchemaComparison comparison = service.Container.Resolve<ISchemaComparison>())
        {
          comparison.Options = service.Container.Resolve<ISchemaComparisonOptions>();
          comparison.SourceProvider = Folder("source", "CREATE TABLE orders (id int NOT NULL, total money)", "CREATE TABLE customers (id int, name varchar(40))");
          comparison.TargetProvider = Folder("target", "CREATE TABLE dbo.orders (id int NOT NULL)\nCREATE TABLE customers (id int, name varchar(40))", "CREATE TABLE old (id int)");
          IComparisonResult result = comparison.Compare(System.Threading.CancellationToken.None);
          Assert.Equal(new[] { "dbo.orders Different", "dbo.customers Equal", "dbo.old TargetOnly" },
            result.ComparisonObjects.Select(p => (p.Source ?? p.Target).SchemaName + "." + (p.Source ?? p.Target).Name + " " + p.State));
          string script = service.GetAlterScript(result.ComparisonObjects.Where(p => p.Source != null).Select(p => p.Source).ToList(),
            result.ComparisonObjects.Where(p => p.Target != null).Select(p => p.Target).ToList(), comparison.Options, false, false, false);
          Assert.Equal(string.Join(Environment.NewLine, "DROP TABLE [dbo].[old]", "GO", "ALTER TABLE [dbo].[orders] ADD [total] money NULL", "GO", ""), script);
        }
      }
      finally
      {
        ServiceRegistrations.Restore(new[] { typeof(IIocContainer).GUID }, previous);
        System.IO.Directory.Delete(folders, true);
      }
    }

    // A scripts folder side as the wizard sets it from the studio's start, with no SQL Server connected and so
    // no server information: names written without a schema are read under SQL Server's default schema, dbo.
    [Fact]
    public void AScriptsFolderReadWithNoServerTakesTheDefaultSchemaDbo()
    {
      var root = (IocContainer)typeof(ScriptSupportTests).GetMethod("SqlServerContainer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      var sqlServer = RepositoryTests.RegisteredContainers(root).Id;
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(root.CreateContainer(sqlServer));
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "noserver-" + Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(folder);
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "a.sql"), "CREATE TABLE orders (id int)\nCREATE TABLE sales.customers (id int)");
      IScriptFolderMetadataProvider side = root[sqlServer].Resolve<IComparisonService>().Container.Resolve<IScriptFolderMetadataProvider>();
      side.FolderPath = folder;
      side.SchemaName = "shop";
      ServiceInfo[] previous = ServiceRegistrations.Save(new[] { typeof(IIocContainer).GUID });
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      try
      {
        Assert.Equal(new[] { "dbo.orders", "sales.customers" }, ((Devart.SytaTor.Compare.ScriptFolderMetadataProvider)side).ReadObjects().Select(o => o.SchemaName + "." + o.Name).OrderBy(n => n));
      }
      finally
      {
        ServiceRegistrations.Restore(new[] { typeof(IIocContainer).GUID }, previous);
        System.IO.Directory.Delete(folder, true);
      }
    }

    // The schema comparison wizard, as 054's package command resolves it from the provider's comparison
    // container and hands it the provider's comparison and the database (001's project command has it made by the
    // service's indexer): two scripts folders of my own typed in and compared from the window, which lists the pairs
    // and shows the synchronization script (the scripts parsed by SQL Server's source; a column's default constraint
    // is written with the column).
    [Fact]
    public void TheSchemaComparisonWizardComparesTwoScriptsFoldersAndShowsTheScript()
    {
      var root = (IocContainer)typeof(ScriptSupportTests).GetMethod("SqlServerContainer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      var sqlServer = RepositoryTests.RegisteredContainers(root).Id;
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(root.CreateContainer(sqlServer));
      IComparisonService service = root[sqlServer].Resolve<IComparisonService>();
      string folders = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));
      string Folder(string name, string script)
      {
        string folder = System.IO.Path.Combine(folders, name);
        System.IO.Directory.CreateDirectory(folder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "a.sql"), script);
        return folder;
      }
      ServiceInfo[] previous = ServiceRegistrations.Save(new[] { typeof(IIocContainer).GUID });
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      var wizard = (System.Windows.Forms.Form)service[sqlServer].CreateObject("SchemaComparisonWizard");
      try
      {
        ((IWizard)wizard).SetProperty("Comparison", service.Container.Resolve<ISchemaComparison>());
        ((IWizard)wizard).SetProperty("SourceSchema", "shop");
        var server = new Mock<IServerInformation>();
        server.Setup(i => i.IsPropertySupported("DefaultSchema")).Returns(true);
        server.Setup(i => i.GetProperty("DefaultSchema")).Returns("dbo");
        ((IWizard)wizard).SetProperty("SourceDataConnectionSupport", Mock.Of<IDataConnectionSupport>(c => c.ServerInformation == server.Object));
        wizard.Show();
        wizard.Controls.Find("source", true)[0].Text = Folder("source", "CREATE TABLE orders (id int, total money CONSTRAINT df_total DEFAULT (0))");
        wizard.Controls.Find("target", true)[0].Text = Folder("target", "CREATE TABLE dbo.orders (id int)\nCREATE TABLE dbo.old (id int)");
        ((System.Windows.Forms.Button)wizard.Controls.Find("compare", true)[0]).PerformClick();
        var list = (System.Windows.Forms.ListView)wizard.Controls.Find("objects", true)[0];
        Assert.Equal(new[] { "Table dbo.orders Different", "Table dbo.old TargetOnly" },
          list.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text))));
        Assert.Equal(string.Join(Environment.NewLine, "DROP TABLE [dbo].[old]", "GO", "ALTER TABLE [dbo].[orders] ADD [total] money NULL DEFAULT (0)", "GO", ""),
          wizard.Controls.Find("script", true)[0].Text.Replace("\r\n", Environment.NewLine));
      }
      finally
      {
        wizard.Dispose();
        ServiceRegistrations.Restore(new[] { typeof(IIocContainer).GUID }, previous);
        System.IO.Directory.Delete(folders, true);
      }
    }

    // The comparison wizard from the start: the projects module runs 001's project node command
    // SchemaComparisonNew (group DatabaseCompare) on the current project's node, as a shortcut runs it with no node
    // chosen: hidden with no project open, shown and enabled on the open project.
    [Fact]
    public void TheProjectsModuleRunsTheProjectNodesSchemaComparisonCommandOnTheCurrentProject()
    {
      var module = new Devart.SytaTor.Projects.ProjectsModule();
      var projects = new Mock<IProjectService>();
      var command = new Mock<ICommand>();
      command.SetupAllProperties();
      command.Setup(c => c.Name).Returns("SchemaComparisonNew");
      command.Setup(c => c.Group).Returns("DatabaseCompare");
      ServiceInfo[] previous = ServiceRegistrations.Save(new[] { typeof(IProjectService).GUID });
      ServiceManager.AddService(typeof(IProjectService).GUID, projects.Object);
      try
      {
        module.UpdateCommand(command.Object, null);
        Assert.False(command.Object.Visible || command.Object.Enabled);
        projects.Setup(p => p.CurrentProject).Returns(new Devart.SytaTor.Projects.DbProject(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Sales.dbp"), true));
        module.UpdateCommand(command.Object, null);
        Assert.True(command.Object.Visible && command.Object.Enabled);
      }
      finally
      {
        ServiceRegistrations.Restore(new[] { typeof(IProjectService).GUID }, previous);
      }
    }

    // The export window that the SQL Server provider's NewSchemaSnapshot and CreateScriptsFolderOrSnapshot
    // commands resolve from its comparison container (002's CreateScriptsForm): opened with no connection, as the
    // started studio opens it with nothing chosen in the explorer, Create warns that a connection is needed.
    [Fact]
    public void TheExportWindowOfTheSnapshotCommandsNeedsAConnectionToCreate()
    {
      var root = new IocContainer();
      var sqlServer = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440");
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(root.CreateContainer(sqlServer));
      ServiceInfo[] previous = ServiceRegistrations.Save(new[] { typeof(IMessageService).GUID });
      var messages = new Mock<IMessageService>();
      ServiceManager.AddService(typeof(IMessageService).GUID, messages.Object);
      var window = (System.Windows.Forms.Form)root[sqlServer].Resolve<IComparisonService>().Container.Resolve<IDataSourceExportForm>();
      try
      {
        ((IDataSourceExportForm)window).InitFromDb(null, null, StorageTypes.ScriptsFolder);
        window.Show();
        ((System.Windows.Forms.Button)window.Controls.Find("create", true)[0]).PerformClick();
        messages.Verify(m => m.ShowWarning(window, It.IsAny<string>(), It.IsAny<object[]>()), Times.Once());
      }
      finally
      {
        window.Dispose();
        ServiceRegistrations.Restore(new[] { typeof(IMessageService).GUID }, previous);
      }
    }

    // ALTER TABLE ... ADD in a scripts folder, read as 017's alter object of the table: the column it adds and
    // the default it adds FOR a column are the compared table's; the next statement of the batch is still read.
    [Fact]
    public void AnAlterTableOfAScriptsFolderAddsItsColumnAndDefaultToTheComparedTable()
    {
      var root = (IocContainer)typeof(ScriptSupportTests).GetMethod("SqlServerContainer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      var sqlServer = RepositoryTests.RegisteredContainers(root).Id;
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(root.CreateContainer(sqlServer));
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "alter-" + Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(folder);
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "a.sql"), "CREATE TABLE orders (id int, qty int)\nGO\nALTER TABLE dbo.orders ADD CONSTRAINT df_qty DEFAULT (1) FOR qty\n" +
        "ALTER TABLE orders WITH CHECK ADD note varchar(20) NOT NULL, CONSTRAINT ck CHECK (qty > 0)\nCREATE TABLE items (code int)");
      IScriptFolderMetadataProvider side = root[sqlServer].Resolve<IComparisonService>().Container.Resolve<IScriptFolderMetadataProvider>();
      side.FolderPath = folder;
      side.SchemaName = "shop";
      ServiceInfo[] previous = ServiceRegistrations.Save(new[] { typeof(IIocContainer).GUID });
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      try
      {
        IList<IDbObject> objects = ((Devart.SytaTor.Compare.ScriptFolderMetadataProvider)side).ReadObjects();
        Assert.Equal(new[] { "items", "orders" }, objects.Select(o => o.Name).OrderBy(n => n));
        Assert.Equal(new[] { "[id] int NULL", "[qty] int NULL DEFAULT (1)", "[note] varchar(20) NOT NULL" },
          ((SqlTable)objects.Single(o => o.Name == "orders")).Columns.Select(c => c.GetDdlText(null)));
      }
      finally
      {
        ServiceRegistrations.Restore(new[] { typeof(IIocContainer).GUID }, previous);
        System.IO.Directory.Delete(folder, true);
      }
    }
  }
}
