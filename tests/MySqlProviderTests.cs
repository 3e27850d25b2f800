using System;
using System.Data;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Moq;
using Xunit;

namespace Tests
{
  // The studio's MySQL provider (095, Devart.Data.MySql) as a caller uses it through ADO.NET, against
  // the MariaDB server that .ci/run starts on this machine (127.0.0.1:3306, database and user studio_test).
  public class MySqlProviderTests : IDisposable
  {
    const string ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
    readonly string table = "dept_" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public void Dispose()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand drop = Command(connection, "DROP TABLE IF EXISTS " + table))
        drop.ExecuteNonQuery();
    }

    static IDbConnection Connect()
    {
      Type connection = typeof(IOptionGroup).Assembly.GetType("Devart.Data.MySql.MySqlConnection", true);
      var result = (IDbConnection)Activator.CreateInstance(connection, ConnectionString);
      result.Open();
      return result;
    }

    static IDbCommand Command(IDbConnection connection, string text, params object[] nameValues)
    {
      IDbCommand command = connection.CreateCommand();
      command.CommandText = text;
      for (int i = 0; i < nameValues.Length; i += 2)
      {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = (string)nameValues[i];
        parameter.Value = nameValues[i + 1];
        command.Parameters.Add(parameter);
      }
      return command;
    }

    [Fact]
    public void AConnectionOpensOnTheServerAndReadsARowOfValues()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT 1, 'x', NULL"))
      using (IDataReader reader = select.ExecuteReader())
      {
        Assert.Equal(ConnectionState.Open, connection.State);
        Assert.True(reader.Read());
        Assert.Equal(1L, Convert.ToInt64(reader.GetValue(0)));
        Assert.Equal("x", reader.GetString(1));
        Assert.True(reader.IsDBNull(2));
        Assert.False(reader.Read());
      }
    }

    [Fact]
    public void AReaderSaysWhetherItsResultHasRows()
    {
      using (IDbConnection connection = Connect())
      {
        using (IDbCommand select = Command(connection, "SELECT 1, 'x' FROM DUAL WHERE 1 = 0"))
        using (var reader = (System.Data.Common.DbDataReader)select.ExecuteReader())
          Assert.False(reader.HasRows);
        using (IDbCommand select = Command(connection, "SELECT 1"))
        using (var reader = (System.Data.Common.DbDataReader)select.ExecuteReader())
          Assert.True(reader.HasRows);
      }
    }

    [Fact]
    public void RowsAreInsertedSelectedAndCountedWithParameters()
    {
      using (IDbConnection connection = Connect())
      {
        using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (deptno INT PRIMARY KEY, dname VARCHAR(40), budget DECIMAL(10,2))"))
          create.ExecuteNonQuery();
        string insert = "INSERT INTO " + table + " (deptno, dname, budget) VALUES (:no, :name, :budget)";
        using (IDbCommand command = Command(connection, insert, "no", 10, "name", "Accounting", "budget", 1500.5m))
          Assert.Equal(1, command.ExecuteNonQuery());
        // A quote in a value and a NULL pass through the parameters as they are.
        using (IDbCommand command = Command(connection, insert, "no", 20, "name", "O'Brien & Sons", "budget", DBNull.Value))
          Assert.Equal(1, command.ExecuteNonQuery());

        using (IDbCommand select = Command(connection, "SELECT deptno, dname, budget FROM " + table + " WHERE deptno > :min", "min", 15))
        using (IDataReader reader = select.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(20, Convert.ToInt32(reader.GetValue(0)));
          Assert.Equal("O'Brien & Sons", reader.GetString(1));
          Assert.True(reader.IsDBNull(2));
          Assert.False(reader.Read());
        }
        using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table + " WHERE budget IS NOT NULL"))
          Assert.Equal(1L, Convert.ToInt64(count.ExecuteScalar()));
        using (IDbCommand budget = Command(connection, "SELECT budget FROM " + table + " WHERE deptno = :no", "no", 10))
          Assert.Equal("1500.50", Convert.ToString(budget.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture));
      }
    }

    static object Create(string typeName, params object[] args)
    {
      return Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Data.MySql." + typeName, true), args);
    }

    void CreateDepartments(IDbConnection connection)
    {
      using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (deptno INT AUTO_INCREMENT PRIMARY KEY, dname VARCHAR(40) NOT NULL, loc VARCHAR(20))"))
        create.ExecuteNonQuery();
      using (IDbCommand insert = Command(connection, "INSERT INTO " + table + " (dname, loc) VALUES ('Accounting', 'NEW YORK'), ('Research', NULL)"))
        insert.ExecuteNonQuery();
    }

    [Fact]
    public void TheSchemaTableDescribesEachColumnWithItsKeyAndBaseTable()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        using (IDbCommand select = Command(connection, "SELECT deptno, dname, loc, CAST(1.5 AS DECIMAL(10,2)) AS budget FROM " + table))
        using (IDataReader reader = select.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          DataTable schema = reader.GetSchemaTable();
          Assert.Equal(new[] { "deptno", "dname", "loc" }, new[] { schema.Rows[0]["ColumnName"], schema.Rows[1]["ColumnName"], schema.Rows[2]["ColumnName"] });
          Assert.Equal(typeof(int), schema.Rows[0]["DataType"]);
          Assert.Equal(new object[] { true, false }, new[] { schema.Rows[0]["IsKey"], schema.Rows[1]["IsKey"] });
          Assert.Equal(new object[] { false, true }, new[] { schema.Rows[1]["AllowDBNull"], schema.Rows[2]["AllowDBNull"] });
          Assert.Equal(table, schema.Rows[1]["BaseTableName"]);
          Assert.Equal((short)2, schema.Rows[3]["NumericScale"]);
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void AnAdaptersChangesGoBackThroughTheCommandBuilder()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        var adapter = (System.Data.Common.DbDataAdapter)Create("MySqlDataAdapter", "SELECT deptno, dname, loc FROM " + table, connection);
        var builder = (System.Data.Common.DbCommandBuilder)Create("MySqlCommandBuilder", adapter);
        DataTable data = new DataTable();
        Assert.Equal(2, adapter.Fill(data));
        data.Rows[1]["loc"] = "DALLAS";
        data.Rows[0].Delete();
        DataRow sales = data.Rows.Add(null, "Sales", "CHICAGO");
        // Asked for, the inserted row comes back with the key the server generated.
        builder.GetType().GetProperty("OptionSetCommand").SetValue(builder, Enum.Parse(builder.GetType().GetProperty("OptionSetCommand").PropertyType, "Insert"), null);
        Assert.Equal(3, adapter.Update(data));
        Assert.Equal(3, Convert.ToInt32(sales["deptno"]));
        Assert.Contains(builder.QuoteIdentifier("loc"), builder.GetUpdateCommand().CommandText);
        using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table + " WHERE loc IN ('DALLAS', 'CHICAGO') AND dname <> 'Accounting'"))
          Assert.Equal(2L, Convert.ToInt64(count.ExecuteScalar()));
      }
    }

    [Fact]
    public void ADataTableFillsItselfFromItsSelectCommandAndSendsItsChangesBack()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        var data = (DataTable)Create("MySqlDataTable", "SELECT deptno, dname, loc FROM " + table + " ORDER BY deptno", connection);
        data.GetType().GetMethod("Open", Type.EmptyTypes).Invoke(data, null);
        Assert.Equal(2, data.Rows.Count);
        Assert.Equal("Research", data.Rows[1]["dname"]);
        Assert.True(data.Columns["deptno"].AutoIncrement);
        data.Rows[1]["loc"] = "BOSTON";
        Assert.Equal(1, data.GetType().GetMethod("Update", Type.EmptyTypes).Invoke(data, null));
        using (IDbCommand loc = Command(connection, "SELECT loc FROM " + table + " WHERE dname = 'Research'"))
          Assert.Equal("BOSTON", loc.ExecuteScalar());
      }
    }

    [Fact]
    public void ARolledBackTransactionLeavesNoRowAndACommittedOneKeepsIt()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        foreach (bool commit in new[] { false, true })
        {
          using (IDbTransaction transaction = connection.BeginTransaction())
          using (IDbCommand insert = Command(connection, "INSERT INTO " + table + " (dname) VALUES (:name)", "name", "Operations"))
          {
            insert.Transaction = transaction;
            Assert.Equal(1, insert.ExecuteNonQuery());
            if (commit)
              transaction.Commit();
            else
              transaction.Rollback();
          }
          using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table + " WHERE dname = 'Operations'"))
            Assert.Equal(commit ? 1L : 0L, Convert.ToInt64(count.ExecuteScalar()));
        }
      }
    }

    [Fact]
    public void APreparedCommandRunsAgainWithNewParameterValues()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        using (IDbCommand select = Command(connection, "SELECT dname FROM " + table + " WHERE deptno = :no", "no", 1))
        {
          select.Prepare();
          Assert.Equal("Accounting", select.ExecuteScalar());
          ((IDbDataParameter)select.Parameters[0]).Value = 2;
          Assert.Equal("Research", select.ExecuteScalar());
        }
      }
    }

    [Fact]
    public void ASelectFromAMissingTableRaisesTheServersError()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT * FROM " + table + "_missing"))
      {
        Exception error = Assert.ThrowsAny<Exception>(() => select.ExecuteReader().Dispose());
        Assert.Equal("Devart.Data.MySql", error.GetType().Namespace);
        Assert.Contains(table + "_missing' doesn't exist", error.Message);
        Assert.Equal(ConnectionState.Open, connection.State);
      }
    }

    // A statement that names a local file gets that file's rows from the client.
    [Fact]
    public void ALocalFileThatTheStatementNamesIsLoaded()
    {
      string file = System.IO.Path.GetTempFileName();
      try
      {
        System.IO.File.WriteAllText(file, "10\tAccounting\n");
        using (IDbConnection connection = Connect())
        {
          using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (deptno INT, dname VARCHAR(40))"))
            create.ExecuteNonQuery();
          using (IDbCommand load = Command(connection, "LOAD DATA LOCAL INFILE '" + file + "' INTO TABLE " + table))
            load.ExecuteNonQuery();
          using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table))
            Assert.Equal(1L, Convert.ToInt64(count.ExecuteScalar()));
        }
      }
      finally
      {
        System.IO.File.Delete(file);
      }
    }

    // The studio's MySQL provider as its start registers it (the MySQL container of the provider list): its factory's
    // connection support opens on the server, names it and lists its databases, and splits a script at its delimiters.
    [Fact]
    public void TheStudiosMySqlProviderFromItsRegistrationConnectsAndSplitsAScript()
    {
      using (var studio = new Registered())
      using (var support = studio.Support())
      {
        Assert.Equal("MySQL", studio.Container.Resolve<IDatabaseProvider>().DisplayName);
        support.ConnectionString = ConnectionString;
        support.Open();
        Assert.True(support.IsOpen);
        Assert.Equal("studio_test.127.0.0.1", support.GetDefaultName());
        Assert.Equal("MariaDb", support.ServerInformation.GetProperty("ServerType").ToString());
        Assert.True(support.ServerInformation.ServerVersionNumber >= 100000); // its own version, after MariaDB's 5.5.5-
        Assert.Contains("studio_test", support.GetDatabaseNames(null, true));
        Assert.True(support.LoginEquivalentTo("host=127.0.0.1;user id=studio_test;database=STUDIO_TEST;password=other"));
        Assert.False(support.LoginEquivalentTo("host=127.0.0.1;user id=root;database=studio_test"));

        IDbScript script = support.CreateScript("SELECT 1;\nSELECT ';' AS `a;b` -- c;\n;\nDELIMITER //\nCREATE PROCEDURE p() BEGIN SELECT 1; END//\n");
        var statements = script.Statements.Cast<ISqlStatement>().ToList();
        Assert.Equal(new[] { "SELECT 1", "SELECT ';' AS `a;b` -- c;", "CREATE PROCEDURE p() BEGIN SELECT 1; END" }, statements.Select(s => s.Text));
        Assert.Equal(new[] { 0, 1, 4 }, statements.Select(s => s.LineNumber)); // from 0: the executor adds 1 for the Error List
      }
    }

    // A password that the server refuses leaves the studio's connection support closed, with the server's error.
    [Fact]
    public void TheStudiosMySqlConnectionSupportStaysClosedWhenTheServerRefusesTheLogin()
    {
      using (var studio = new Registered())
      {
        IDataConnectionSupport support = studio.Support();
        support.ConnectionString = ConnectionString.Replace("Password=studio_test", "Password=wrong");
        Exception error = Assert.ThrowsAny<Exception>(() => support.Open());
        Assert.Contains("Access denied", error.Message);
        Assert.False(support.IsOpen);
      }
    }

    // New Connection asked for the MySQL provider (as the MySQL security manager's connection list asks) opens the
    // connection editor form with MySQL's editor, though another provider stands first; what is typed there makes a
    // MySQL connection whose string opens on the server.
    [Fact]
    public void ANewConnectionOfTheMySqlProviderIsEditedWithItsEditorAndOpens()
    {
      using (var studio = new Registered())
      {
        var form = (IDataConnectionEditorForm)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("ConnectionEditor.ConnectionEditorForm", true), true);
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += delegate
        {
          var dialog = (System.Windows.Forms.Form)form;
          if (!dialog.Visible)
            return;
          timer.Stop();
          foreach (var box in new[] { "edHost=127.0.0.1", "edPort=3306", "edUser=studio_test", "edPassword=studio_test", "edDatabase=studio_test" })
            dialog.Controls.Find(box.Split('=')[0], true).Single().Text = box.Split('=')[1];
          ((System.Windows.Forms.IButtonControl)dialog.Controls.Find("btOK", true)[0]).PerformClick();
        };
        timer.Start();
        IDataConnection connection = form.CreateConnection(studio.Id, null);
        Assert.Equal(studio.Id, connection.Provider);
        Assert.Equal("studio_test", connection.SecurityInfo["Password"]);
        ((System.Windows.Forms.Form)form).Dispose();
        using (IDataConnectionSupport support = studio.Support())
        {
          support.ConnectionString = connection.ConnectionSupport.ConnectionString;
          support.Open();
          Assert.Equal("studio_test", support.Database);
        }
      }
    }

    // A SQL document on a MySQL connection, as the studio joins it from the MySQL container: its editor source comes
    // from the container's language service (MySQL's back-quoted names); its executor reads a script's parameters into
    // its own command, and reads each result through a copy of its command that the connection support makes, which
    // runs the typed statement on the server.
    [Fact]
    public void TheMySqlSqlDocumentsExecutorRunsAStatementOnTheServer()
    {
      using (var studio = new Registered())
      using (var support = studio.Support())
      {
        IDbLanguageService language = studio.Container.ResolveDbLanguage();
        Assert.Equal("`a b`", language.NameConverter.Validate("a b", ValidateOptions.None));
        Assert.IsAssignableFrom<IDbSource>(language.CreateSource());
        support.ConnectionString = ConnectionString;
        support.Open();
        var executor = (SqlExecutor)studio.Container.Resolve<ISqlExecutor>();
        executor.ConnectionSupport = support;
        Assert.Equal(0, executor.Parameters.Count);
        var command = support.CreateCommand("SELECT 1 AS x");
        using (IDbConnection connection = Connect())
        using (IDataReader reader = ((IDbCommand)((DataConnectionSupport)support).CloneCommand(WithConnection(command, connection))).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("x", reader.GetName(0));
          Assert.Equal(1L, Convert.ToInt64(reader[0]));
        }
      }
    }

    // The MySQL SQL document's executor runs a query as Execute does and reads its rows into the result table, whose
    // list it indexes at PrefetchRowCount (200) to fetch that far: a result of more rows than that and one of a single
    // row each come whole, and the first run's reader is closed, so the connection runs the second; the Data view shows it.
    [Fact]
    public void TheMySqlExecutorReadsResultsOfMoreRowsThanItsPrefetchAndOfOneRowWhole()
    {
      Guid[] shell = { typeof(IOptionService).GUID, typeof(IOutputService).GUID, typeof(IWindowService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(shell);
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetValue(It.IsAny<string>(), It.IsAny<string>())).Returns(false);
      ServiceManager.AddService(shell[0], options.Object);
      ServiceManager.AddService(shell[1], new Mock<IOutputService>().Object);
      ServiceManager.AddService(shell[2], new Mock<IWindowService>().Object);
      try
      {
        using (var studio = new Registered())
        using (var support = studio.Support())
        {
          support.ConnectionString = ConnectionString;
          support.Open();
          var executor = (SqlExecutor)studio.Container.Resolve<ISqlExecutor>();
          executor.ConnectionSupport = support;
          executor.Target = new System.Windows.Forms.Control(); // the document's window, whose thread it runs on
          var tables = new System.Collections.Generic.List<DataTable>();
          executor.ShowData += (sender, e) => tables.AddRange(e.Tables);
          foreach (string sql in new[] { "SELECT seq FROM seq_1_to_300", "SELECT 1 AS x" })
          {
            executor.Sql = sql;
            executor.Invoke();
          }
          Assert.Equal(new[] { 300, 1 }, tables.Select(t => t.Rows.Count));
          Assert.Equal(300L, Convert.ToInt64(tables[0].Rows[299][0]));
          Assert.Equal(1L, Convert.ToInt64(tables[1].Rows[0]["x"]));

          // The document's Data view, as the data editor module's service makes it, shows the result.
          var module = (IModule)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.SytaTor.DataEditor.DataEditorModule", true));
          using (var view = (System.Windows.Forms.Control)((IDataViewService)module.GetService(typeof(IDataViewService).GUID)).CreateDataView())
          {
            ((IDataView)view).ViewData(new[] { null, tables[0] });
            Assert.Same(tables[0], ((IDataView)view).DataTable);
          }
        }
      }
      finally
      {
        ServiceRegistrations.Restore(shell, previous);
      }
    }

    // New Pivot Table in a MySQL document: the module that Studio/registry names for IPivotGridService makes the
    // document's PivotGrid view, whose grid shows the rows of the result table that the document hands it.
    [Fact]
    public void ThePivotViewFromTheRegistrysModuleShowsTheRowsItIsHanded()
    {
      string root = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(IOptionGroup).Assembly.Location), "registry", "LocalMachine", "software", "devart", "sytator studio");
      Func<string, string> value = path => System.Xml.Linq.XElement.Load(System.IO.Path.Combine(root, path, "values.xml")).Elements("value")
        .Single(v => (string)v.Attribute("name") == (path.StartsWith("services") ? "Module" : "Class")).Value;
      string module = value(System.IO.Path.Combine("services", typeof(IPivotGridService).GUID.ToString("B")));
      var service = (IPivotGridService)((IModule)typeof(IOptionGroup).Assembly.CreateInstance(value(System.IO.Path.Combine("modules", module.ToLowerInvariant()))))
        .GetService(typeof(IPivotGridService).GUID);
      var rows = new DataTable();
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        using (IDbCommand select = Command(connection, "SELECT deptno, dname, loc FROM " + table))
        using (IDataReader reader = select.ExecuteReader())
          rows.Load(reader);
      }
      using (var form = new System.Windows.Forms.Form())
      using (IDocumentViewControl pivot = service.CreatePivotGrid())
      {
        form.Controls.Add((System.Windows.Forms.Control)pivot);
        form.Show();
        ((IDataAwarable)pivot).DataTable = rows;
        var grid = (System.Windows.Forms.DataGridView)pivot;
        Assert.Equal(2, grid.Rows.Count);
        Assert.Equal("Research", grid.Rows[1].Cells["dname"].Value);
      }
    }

    // OK in MySQL's connection editor names a new connection as the explorer shows it: its database and host, with a
    // number while another connection holds that name.
    [Fact]
    public void TheMySqlEditorNamesANewConnectionByItsDatabaseAndHost()
    {
      using (var studio = new Registered())
      {
        studio.Connections.Add(Mock.Of<IDataConnection>(c => c.Name == "studio_test.127.0.0.1"));
        var editor = (IDataConnectionEditor)((IFactory)studio.Container.Resolve<IDatabaseProviderObjectFactory>()).CreateObject("DataConnectionEditor");
        var connection = new DataConnection(ServiceManager.GetService<IDataConnectionService>(), studio.Support());
        editor.LoadProperties(connection);
        foreach (var box in new[] { "edHost=127.0.0.1", "edUser=studio_test", "edDatabase=studio_test" })
          ((System.Windows.Forms.Control)editor).Controls.Find(box.Split('=')[0], true).Single().Text = box.Split('=')[1];
        editor.SaveProperties(connection);
        Assert.Equal("studio_test.127.0.0.1 (2)", connection.Name);
        ((IDisposable)editor).Dispose();
      }
    }

    // A connection made in MySQL's editor with the user left empty: the SQL document reads its user for the status
    // bar under "uid" from the provider's connection string (it stopped there with "Keyword not supported: 'User Id'").
    [Fact]
    public void AMySqlConnectionWithAnEmptyUserGivesTheDocumentAnEmptyUser()
    {
      using (var studio = new Registered())
      {
        var factory = (IFactory)studio.Container.Resolve<IDatabaseProviderObjectFactory>();
        var editor = (IDataConnectionEditor)factory.CreateObject("DataConnectionEditor");
        var connection = new DataConnection(ServiceManager.GetService<IDataConnectionService>(), studio.Support());
        editor.LoadProperties(connection);
        ((System.Windows.Forms.Control)editor).Controls.Find("edHost", true).Single().Text = "127.0.0.1";
        editor.SaveProperties(connection);
        var builder = (System.Data.Common.DbConnectionStringBuilder)factory.CreateObject("ConnectionString");
        builder.ConnectionString = connection.ConnectionSupport.ConnectionString;
        Assert.Equal("", builder["uid"]);
        ((IDisposable)editor).Dispose();
      }
    }

    // Each statement a MySQL SQL document runs puts its message in the Output window's General pane at the executor's
    // default output level: a query opened, an UPDATE done, a table altered.
    [Fact]
    public void TheMySqlExecutorWritesEachStatementsMessageToTheOutput()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(20)); INSERT INTO " + table + " VALUES (1, 'a'), (2, 'b'), (3, 'c')"))
        create.ExecuteNonQuery();
      Guid[] shell = { typeof(IOptionService).GUID, typeof(IOutputService).GUID, typeof(IWindowService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(shell);
      var messages = new System.Collections.Generic.List<string>();
      var output = new Mock<IOutputService>();
      output.Setup(o => o.OutputString("General", It.IsAny<string>(), It.IsAny<bool>())).Callback<string, string, bool>((pane, text, activate) => messages.Add(text));
      ServiceManager.AddService(shell[0], Mock.Of<IOptionService>(o => o.GetValue(It.IsAny<string>(), It.IsAny<string>()) == (object)false));
      ServiceManager.AddService(shell[1], output.Object);
      ServiceManager.AddService(shell[2], new Mock<IWindowService>().Object);
      try
      {
        using (var studio = new Registered())
        using (var support = studio.Support())
        {
          support.ConnectionString = ConnectionString;
          support.Open();
          var executor = (SqlExecutor)studio.Container.Resolve<ISqlExecutor>();
          executor.ConnectionSupport = support;
          executor.Target = new System.Windows.Forms.Control();
          foreach (string sql in new[] { "SELECT 1 AS x", "UPDATE " + table + " SET name = 'z' WHERE id > 1", "ALTER TABLE " + table + " ADD note VARCHAR(10)" })
          {
            executor.Sql = sql;
            executor.Invoke();
          }
          // (The string table answers a text's key.)
          Assert.Equal(3, messages.Count);
          Assert.StartsWith("MySqlExecutor: StatementInfo_QueryOpened", messages[0]);
          Assert.StartsWith("MySqlExecutor: StatementInfo_UpdateSucceeded", messages[1]);
          Assert.StartsWith("MySqlExecutor: StatementInfo_TableAltered", messages[2]);
        }
      }
      finally
      {
        ServiceRegistrations.Restore(shell, previous);
      }
    }

    static T WithConnection<T>(T command, IDbConnection connection) where T : IDbCommand
    {
      command.Connection = connection;
      return command;
    }

    // The start's MySQL registration in a root container of the test's own, the standalone shell and a provider list
    // that gives the registered factory, for the test's time.
    class Registered : IDisposable
    {
      static readonly Guid[] Replaced = { typeof(IShell).GUID, typeof(IDatabaseProviderService).GUID, typeof(IIocContainer).GUID, typeof(IUIShell).GUID, typeof(IDataConnectionService).GUID };
      readonly ServiceInfo[] previous = ServiceRegistrations.Save(Replaced);
      public readonly IIocContainer Container;
      public readonly Guid Id;
      public readonly System.Collections.ArrayList Connections = new System.Collections.ArrayList(); // the studio's connections

      public Registered()
      {
        var root = new IocContainer();
        Type registration = typeof(IOptionGroup).Assembly.GetType("Devart.SytaTor.MySql.MySqlIocModuleRegistration", true);
        Guid id = Id = new Guid(((IocRegistrationAttribute)Attribute.GetCustomAttribute(registration, typeof(IocRegistrationAttribute))).ContainerId);
        ((IIocModuleRegistration)Activator.CreateInstance(registration)).Register(root.CreateContainer(id));
        Container = root[id];
        var factory = Container.Resolve<IDatabaseProviderObjectFactory>();
        var mySql = new Mock<IDatabaseProvider>();
        mySql.SetupGet(d => d.Guid).Returns(id);
        mySql.Setup(d => d.CreateObject(It.IsAny<string>())).Returns<string>(name => name == "Factory" ? factory : ((IFactory)factory).CreateObject(name));
        // Another provider stands first in the list; only its editor can be had.
        var first = Mock.Of<IDatabaseProvider>(d => d.Guid == Guid.NewGuid() && d.CreateObject("DataConnectionEditor") == ((IFactory)factory).CreateObject("DataConnectionEditor"));
        var providers = new Mock<IDatabaseProviderService>();
        providers.SetupGet(p => p.Count).Returns(2);
        providers.Setup(p => p[0]).Returns(first);
        providers.Setup(p => p[id]).Returns(mySql.Object);
        ServiceManager.AddService(Replaced[0], new Mock<IShell>().Object);
        ServiceManager.AddService(Replaced[1], providers.Object);
        ServiceManager.AddService(Replaced[2], root);
        ServiceManager.AddService(Replaced[3], Mock.Of<IUIShell>(u => u.GUIMode == GUIMode.Console));
        var connections = new Mock<IDataConnectionService>();
        connections.As<System.Collections.IEnumerable>().Setup(c => c.GetEnumerator()).Returns(() => Connections.GetEnumerator());
        ServiceManager.AddService(Replaced[4], connections.Object);
      }

      public IDataConnectionSupport Support()
      {
        return (IDataConnectionSupport)((IFactory)Container.Resolve<IDatabaseProviderObjectFactory>()).CreateObject("DataConnectionSupport");
      }

      public void Dispose()
      {
        ServiceRegistrations.Restore(Replaced, previous);
      }
    }

    // Parameters in a MySQL document: the MySQL container's parameters editor (which the SQL document's Parameters and
    // its executor resolve) shows the script's :id, its name drawn in the skin's disabled text colour (a name can't be
    // edited there), and the value typed into its grid selects the matching row.
    [Fact]
    public void TheMySqlParametersEditorTakesTheValueOfAScriptsParameter()
    {
      Guid[] shell = { typeof(IImageRepository).GUID, typeof(ICommandService).GUID, typeof(IOptionService).GUID, typeof(IVisualStyleService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(shell);
      ServiceManager.AddService(shell[0], new Devart.Shell.Utils.ImageRepository());
      ServiceManager.AddService(shell[1], new Mock<ICommandService>().Object); // the toolbar's commands (hidden here)
      ServiceManager.AddService(shell[2], Mock.Of<IOptionService>(o => o.GetValue("Shell", "VisualStyle") == (object)VisualStyle.Default && o.GetValue("Shell", "EnableMainFormSkin") == (object)false));
      ServiceManager.AddService(shell[3], new VisualStyleService());
      try
      {
        using (var studio = new Registered())
        using (IDbConnection connection = Connect())
        {
          CreateDepartments(connection);
          var executor = (SqlExecutor)studio.Container.Resolve<ISqlExecutor>();
          executor.Sql = "SELECT dname FROM " + table + " WHERE deptno = :id";
          var parameter = (IDbDataParameter)executor.Parameters.Cast<IDataParameter>().Single();
          Assert.Equal("id", parameter.ParameterName);
          var editor = (ParametersControl)studio.Container.Resolve<IParametersControl>();
          editor.FillControls(new[] { (IDataParameter)parameter });
          var grid = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(ParametersControl).GetField("viewParameters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(editor);
          using (var picture = new System.Drawing.Bitmap(grid.GridControl.Width, grid.GridControl.Height))
          {
            grid.GridControl.DrawToBitmap(picture, new System.Drawing.Rectangle(System.Drawing.Point.Empty, picture.Size));
            System.Drawing.Rectangle name = grid.GetViewInfo().GetCellBounds(0, grid.Columns[0]);
            int drawn = 0;
            for (int x = name.Left + 3; x < name.Right - 3; x++)
              for (int y = name.Top + 2; y < name.Bottom - 2; y++)
                drawn += picture.GetPixel(x, y) != picture.GetPixel(name.Left + 1, name.Top + 1) ? 1 : 0;
            Assert.True(drawn > 10, "the name is not seen: " + drawn);
          }
          grid.SetRowCellValue(0, grid.Columns[6], "2"); // the Value column
          Assert.True(editor.CheckParametersValid());
          Assert.Equal("2", parameter.Value);
          using (IDbCommand select = Command(connection, executor.Sql, "id", parameter.Value))
            Assert.Equal("Research", select.ExecuteScalar());
          editor.Dispose();
        }
      }
      finally
      {
        ServiceRegistrations.Restore(shell, previous);
      }
    }

    // Execute in a MySQL document reads a DROP for a change of the database list with MySQL's lexer (002's executor has
    // none; it stopped there with a NullReferenceException), so the script's next statement runs and shows its rows.
    [Fact]
    public void AScriptsDropIsReadWithTheMySqlLexerAndItsNextStatementRuns()
    {
      Guid[] shell = { typeof(IOptionService).GUID, typeof(IOutputService).GUID, typeof(IWindowService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(shell);
      ServiceManager.AddService(shell[0], Mock.Of<IOptionService>(o => o.GetValue(It.IsAny<string>(), It.IsAny<string>()) == (object)false));
      ServiceManager.AddService(shell[1], new Mock<IOutputService>().Object);
      ServiceManager.AddService(shell[2], new Mock<IWindowService>().Object);
      try
      {
        using (var studio = new Registered())
        using (var support = studio.Support())
        {
          support.ConnectionString = ConnectionString;
          support.Open();
          var executor = (SqlExecutor)studio.Container.Resolve<ISqlExecutor>();
          executor.ConnectionSupport = support;
          executor.Target = new System.Windows.Forms.Control();
          var tables = new System.Collections.Generic.List<DataTable>();
          executor.ShowData += (sender, e) => tables.AddRange(e.Tables);
          executor.Sql = "DROP TABLE IF EXISTS " + table + ";\nSELECT 2 AS x;";
          executor.Invoke();
          Assert.Equal(2L, Convert.ToInt64(tables.Single().Rows[0]["x"]));
        }
      }
      finally
      {
        ServiceRegistrations.Restore(shell, previous);
      }
    }
  }
}
