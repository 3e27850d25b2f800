using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Moq;
using Xunit;

namespace Tests
{
  // The data compare on the local MariaDB: the source is studio_test and the target a database of the
  // tests' own (studio1test, which studio_test's grant covers), each with tables and a view of the tests' own.
  public class DataCompareTests
  {
    const string ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=";
    static readonly Guid MySqlId = new Guid("C5A0B136-CDED-4A8B-A374-957139FDACE2");

    // Makes the two databases' tables: orders (a key; a name that differs only in case in
    // row 1, a total in row 2, row 3 only in the source, row 4 only in the target), notes (no key) and a view.
    static void MakeTables(IDataConnectionSupport support)
    {
      support.Open();
      foreach (string database in new[] { "studio_test", "studio1test" })
      {
        bool source = database == "studio_test";
        QueryHelper.ExecuteNonQuery(support, "CREATE DATABASE IF NOT EXISTS " + database);
        foreach (string sql in new[] {
          "DROP VIEW IF EXISTS {0}.a08_v", "DROP TABLE IF EXISTS {0}.a08_orders, {0}.a08_notes",
          "CREATE TABLE {0}.a08_orders (id int PRIMARY KEY, name varchar(20), total decimal(8,2), photo blob)",
          "CREATE TABLE {0}.a08_notes (txt varchar(20))",
          "CREATE VIEW {0}.a08_v AS SELECT id, name FROM {0}.a08_orders",
          source ? "INSERT INTO {0}.a08_orders VALUES (1, 'Ann', 10, 0x01), (2, 'Bob', 20, NULL), (3, 'C''y', 30, NULL)"
            : "INSERT INTO {0}.a08_orders VALUES (1, 'ann', 10, 0x01), (2, 'Bob', 25, NULL), (4, 'Dee', 40, NULL)",
          source ? "INSERT INTO {0}.a08_notes VALUES ('x'), ('y')" : "INSERT INTO {0}.a08_notes VALUES ('x'), ('z')" })
          QueryHelper.ExecuteNonQuery(support, string.Format(sql, database));
      }
    }

    // The studio's MySQL container (its provider, name rules and comparison service, with the data comparison's
    // registration) as the only provider of the list, the two databases as connections of the studio's list (the
    // source the active document's), and a comparer of the container on them; the services are put back after.
    sealed class Studio : IDisposable
    {
      static readonly Guid[] Replaced = { typeof(IIocContainer).GUID, typeof(IDatabaseProviderService).GUID, typeof(IDataConnectionService).GUID, typeof(IDocumentService).GUID, typeof(IVisualStyleService).GUID, typeof(IImageRepository).GUID };
      readonly ServiceInfo[] previous;
      public readonly IIocContainer Container;
      public readonly IDataConnection[] Connections;

      public Studio()
      {
        typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
        // Saved after the host services are in, so that putting them back keeps those for the classes that run later.
        previous = ServiceRegistrations.Save(Replaced);
        var root = new IocContainer();
        IIocContainerBuilder mySql = root.CreateContainer(MySqlId);
        new Devart.SytaTor.MySql.MySqlIocModuleRegistration().Register(mySql);
        new Devart.SytaTor.Security.MySql.MySqlSecurityIocModuleRegistration().Register(mySql);
        new Devart.SytaTor.Compare.MySqlDataComparisonIocModuleRegistration().Register(mySql);
        Container = root[MySqlId];
        var factory = Container.Resolve<IDatabaseProviderObjectFactory>();
        var provider = new Mock<IDatabaseProvider>();
        provider.SetupGet(d => d.Guid).Returns(MySqlId);
        provider.Setup(d => d.CreateObject(It.IsAny<string>())).Returns<string>(name => name == "Factory" ? factory : ((IFactory)factory).CreateObject(name));
        var providers = new Mock<IDatabaseProviderService>();
        providers.SetupGet(p => p.Count).Returns(1);
        providers.Setup(p => p[0]).Returns(provider.Object);
        providers.Setup(p => p[MySqlId]).Returns(provider.Object);
        ServiceManager.AddService(Replaced[0], root);
        ServiceManager.AddService(Replaced[1], providers.Object);
        ServiceManager.AddService(Replaced[4], Mock.Of<IVisualStyleService>(v => v.GetColor(It.IsAny<SkinColors>()) == System.Drawing.Color.White));
        ServiceManager.AddService(Replaced[5], new Mock<IImageRepository>().Object);
        Connections = new[] { "studio_test", "studio1test" }.Select(database =>
        {
          var support = (IDataConnectionSupport)((IFactory)factory).CreateObject("DataConnectionSupport");
          support.ConnectionString = ConnectionString + database;
          var connection = Mock.Of<IDataConnection>(c => c.Name == database && c.Provider == MySqlId && c.ConnectionSupport == support
            && c.SecurityInfo == new Dictionary<string, string> { { "Password", "studio_test" } });
          support.DataConnection = connection;
          return connection;
        }).ToArray();
        ServiceManager.AddService(Replaced[2], Mock.Of<IDataConnectionService>(s => s.GetConnections() == Connections));
        var document = new Mock<IDocument>().As<IConnectable>();
        document.SetupGet(d => d.ConnectionSupport).Returns(Connections[0].ConnectionSupport);
        ServiceManager.AddService(Replaced[3], Mock.Of<IDocumentService>(d => d.ActiveDocument == (IDocument)document.Object));
        MakeTables(Connections[0].ConnectionSupport);
      }

      public DataComparer Comparer(bool ignoreCase, bool compareBlobs, bool compareViews)
      {
        var comparer = (DataComparer)Container.Resolve<Devart.SytaTor.Compare.IDataComparison>();
        comparer.SourceConnectionSupport = Connections[0].ConnectionSupport;
        comparer.TargetConnectionSupport = Connections[1].ConnectionSupport;
        comparer.SourceSchema = "studio_test";
        comparer.TargetSchema = "studio1test";
        comparer.IgnoreCase = ignoreCase;
        comparer.CompareBlobs = compareBlobs;
        comparer.CompareViews = compareViews;
        return comparer;
      }

      public void Dispose()
      {
        foreach (IDataConnection connection in Connections)
          connection.ConnectionSupport.Close();
        ServiceRegistrations.Restore(Replaced, previous);
      }
    }

    // The data compare from its command: 054's package command DataComparison (its handler, as the package's
    // module registers it) resolves the wizard and the comparison from the provider's comparison container and hands
    // it the active document's connection and database; the target and all four kinds of rows are chosen on the first page, a
    // commit every 2 statements on the options page, and Next shows the finish page with each table's rows and the
    // script (the view is not compared: Compare Views is off).
    [Fact]
    public void ThePackagesDataComparisonCommandComparesTwoDatabasesAndShowsTheScript()
    {
      using (var studio = new Studio())
      {
        var handlers = new Dictionary<string, CommandHandler[]>();
        var target = new Mock<ICommandTarget>();
        target.Setup(t => t.RegisterCommandHandlers(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<CommandHandler>(), It.IsAny<CommandHandler>()))
          .Callback((string name, string group, CommandHandler invoke, CommandHandler update) => handlers[name] = new[] { invoke, update });
        typeof(DocumentUtils).Assembly.GetType("Devart.SytaTor.Vs.SytaTorCommands").GetMethod("RegisterHandlers").Invoke(null, new object[] { target.Object });
        var pages = new List<string>();
        string result = null;
        var timer = new Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
          Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "WizardForm");
          if (form == null)
            return;
          Func<string, Control> find = name => form.Controls.Find(name, true).FirstOrDefault();
          try
          {
            if (pages.Count == 0)
            {
              ((ComboBox)find("targetConnection")).SelectedItem = studio.Connections[1];
              foreach (string kind in new[] { "chkIdentical", "chkDifference", "chkNew", "chkMissing" })
                ((CheckBox)find(kind)).Checked = true;
              pages.Add(((ComboBox)find("sourceConnection")).Text + " " + find("sourceSchema").Text + ", " + find("targetSchema").Text);
            }
            else if (pages.Count == 1)
            {
              ((CheckBox)find("chkCommit")).Checked = true;
              find("edCommitRecords").Text = "2";
              pages.Add(find("chkCommit").Text);
            }
            else
            {
              result = find("tbResult").Text;
              timer.Stop();
              ((IButtonControl)find("btFinish")).PerformClick();
              return;
            }
            ((IButtonControl)find("btNext")).PerformClick();
          }
          catch (Exception ex)
          {
            result = ex.ToString();
            timer.Stop();
            form.Close();
          }
        };
        timer.Start();
        var status = CommandStatus.StatusNotHandled;
        handlers["DataComparison"][0](new Mock<ICommand>().Object, ref status, null);
        timer.Dispose();
        Assert.True(pages.Count == 2, result);
        Assert.Equal(new[] { "studio_test studio_test, studio1test", "DataComparerOptions_chkCommitText" }, pages);
        Assert.Equal(string.Join(Environment.NewLine,
          "a08_notes: 1 identical, 0 different, 1 only in source, 1 only in target",
          "a08_orders: 0 identical, 2 different, 1 only in source, 1 only in target", "",
          "DELETE FROM `studio1test`.`a08_orders` WHERE `id` = 4;",
          "UPDATE `studio1test`.`a08_orders` SET `name` = 'Ann' WHERE `id` = 1;",
          "COMMIT;",
          "UPDATE `studio1test`.`a08_orders` SET `total` = '20.00' WHERE `id` = 2;",
          "INSERT INTO `studio1test`.`a08_orders` (`id`, `name`, `total`, `photo`) VALUES (3, 'C''y', '30.00', NULL);",
          "COMMIT;",
          "DELETE FROM `studio1test`.`a08_notes` WHERE `txt` = 'z';",
          "INSERT INTO `studio1test`.`a08_notes` (`txt`) VALUES ('y');",
          "COMMIT;", ""), result.Replace("\r\n", Environment.NewLine));
      }
    }

    // The comparer's rules: IgnoreCase pairs the name that differs only in case as identical; the view is compared
    // only with CompareViews, on all its columns (it has no key); the script, run on the target, leaves no difference.
    [Fact]
    public void TheComparerFollowsItsOptionsAndItsScriptBringsTheTargetToTheSource()
    {
      using (var studio = new Studio())
      {
        DataComparer comparer = studio.Comparer(true, false, true);
        comparer.CheckDifferent = comparer.CheckOnlyInSource = comparer.CheckOnlyInTarget = true;
        comparer.Compare();
        Assert.Equal(new[] { 1, 1, 1, 1 }, comparer.Results["a08_orders"]);
        Assert.Equal(new[] { 2, 0, 1, 1 }, comparer.Results["a08_v"]);
        Assert.Equal(new[] { 1, 0, 1, 1 }, comparer.Results["a08_notes"]);

        comparer = studio.Comparer(false, false, false);
        comparer.CheckDifferent = comparer.CheckOnlyInSource = comparer.CheckOnlyInTarget = true;
        comparer.Compare();
        Assert.False(comparer.Results.ContainsKey("a08_v"));
        foreach (string statement in comparer.Script.Split(new[] { ";" + Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
          QueryHelper.ExecuteNonQuery(studio.Connections[1].ConnectionSupport, statement);
        comparer.Compare();
        Assert.Equal(new[] { 3, 0, 0, 0 }, comparer.Results["a08_orders"]);
        Assert.Equal(new[] { 2, 0, 0, 0 }, comparer.Results["a08_notes"]);
        Assert.Equal("", comparer.Script);
      }
    }
  }
}
