using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.SytaTor.TestSupport.SqlServer.UI.Views;
using Xunit;

namespace Tests
{
  // 040's test runner (TestRunner.TestExecutor, as the test manager's Run commands call it through ITestRunner): the
  // selected tests are grouped by server, each group runs on one session of the unit test framework (tSQLt) and every
  // test gets one result; the licence check comes first.
  public class TestSupportTests : IDisposable
  {
    // The shell's services are global: those the tests replace are put back after each test.
    static Type Internal(string name) => typeof(ServiceManager).Assembly.GetType(name, true);
    static readonly Guid[] replaced = { typeof(IWindowService).GUID, typeof(IAsyncOperationService).GUID, typeof(IIocContainer).GUID,
      Internal("MetadataServices.IRepositoryService").GUID, Internal("TestRunnerContracts.ITestRunner").GUID, typeof(IUIShell).GUID,
      typeof(IStatusBarService).GUID };
    readonly object[] previous = replaced.Select(id => ServiceManager.GetService(id)).ToArray();

    public void Dispose()
    {
      for (int i = 0; i < replaced.Length; i++)
        if (previous[i] != null)
          ServiceManager.AddService(replaced[i], previous[i]);
    }

    // An interface answered by a function of the member's name and arguments (a value type's default otherwise).
    class Fake : RealProxy, IRemotingTypeInfo
    {
      readonly Func<string, object[], object> answer;
      readonly Type[] types;
      public Fake(Type type, Func<string, object[], object> answer, Type[] more) : base(type) { this.answer = answer; types = more.Concat(new[] { type }).ToArray(); }
      public static object Of(Type type, Func<string, object[], object> answer) => new Fake(type, answer, new Type[0]).GetTransparentProxy();
      public static T Of<T>(Func<string, object[], object> answer, params Type[] more) => (T)new Fake(typeof(T), answer, more).GetTransparentProxy();
      public string TypeName { get; set; }
      public bool CanCastTo(Type type, object o) => types.Any(type.IsAssignableFrom);
      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        try
        {
          object value = answer(call.MethodName, call.Args);
          Type type = ((MethodInfo)call.MethodBase).ReturnType;
          if (value == null && type.IsValueType && type != typeof(void))
            value = Activator.CreateInstance(type);
          return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
        catch (Exception x)
        {
          return new ReturnMessage(x, call);
        }
      }
    }

    // A server with the framework: each test's Result and Msg row, written by tSQLt.Run and read from tSQLt.TestResult.
    static IDataConnectionSupport Server(Dictionary<string, string[]> results, List<string> executed)
    {
      Func<IDbCommand> command = () =>
      {
        string text = null;
        object name = null;
        var parameter = Fake.Of<IDbDataParameter>((m, a) => { if (m == "set_Value") name = a[0]; return null; });
        var parameters = Fake.Of<IDataParameterCollection>((m, a) => null);
        return Fake.Of<IDbCommand>((m, a) =>
        {
          switch (m)
          {
            case "set_CommandText": text = (string)a[0]; return null;
            case "CreateParameter": return parameter;
            case "get_Parameters": return parameters;
            case "ExecuteNonQuery":
              executed.Add(text + " " + name);
              if (results[(string)name][0] != "Success")
                throw new InvalidOperationException("Test Case Summary: 1 test case(s) executed, 0 succeeded, 1 failed");
              return 0;
            case "ExecuteReader":
              var table = new DataTable();
              table.Columns.Add("Result");
              table.Columns.Add("Msg");
              table.Rows.Add(results[(string)name]);
              return table.CreateDataReader();
          }
          return null;
        });
      };
      var session = Fake.Of<Devart.SytaTor.Data.IDbConnectionExtension>((m, a) => m == "CreateCommand" ? command() : null);
      return Fake.Of<IDataConnectionSupport>((m, a) => m == "get_IsOpen" ? (object)true : m == "LockIDbConnection" ? session : null);
    }

    static IDbObjectModel Test(string database, string testClass, string name, ILocation location)
    {
      var db = Fake.Of<IDbObjectReference>((m, a) => m == "get_Name" ? database : null);
      var schema = Fake.Of<IDbObjectReference>((m, a) => m == "get_Name" ? testClass : m == "get_Parent" ? db : null);
      return Fake.Of<IDbObjectModel>((m, a) => m == "get_Name" ? name : m == "get_Parent" ? schema : m == "get_Location" ? location : null);
    }

    static ILocation Location(LocationType type, IDataConnectionSupport connection) =>
      Fake.Of<IServerLocation>((m, a) => m == "get_Type" ? (object)type : m == "get_Connection" ? connection : null);

    // The shell's services the runner calls: the tool windows, the UI thread's invoker (run in place here) and the
    // provider's container, which hands out the product's licence (none: validation is skipped).
    static void Shell(object productInfo)
    {
      ServiceManager.AddService(typeof(IWindowService).GUID, Fake.Of<IWindowService>((m, a) => m == "FindToolWindow" ? Fake.Of<IToolWindow>((n, b) => null) : null));
      var target = Fake.Of<ISynchronizeInvokeEx>((m, a) => m == "BeginInvoke" ? ((Delegate)a[0]).DynamicInvoke((object[])a[1]) : null);
      ServiceManager.AddService(typeof(IAsyncOperationService).GUID, Fake.Of<IAsyncOperationService>((m, a) => m == "get_Target" ? target : null));
      var provider = Fake.Of<IIocContainer>((m, a) => m == "Resolve" ? productInfo : null);
      ServiceManager.AddService(typeof(IIocContainer).GUID, Fake.Of<IIocContainer>((m, a) => m == "get_Item" ? provider : null));
    }

    // Runs the tests through the runner and answers each test's result, in the order reported, once Finished is raised.
    static async Task<List<Tuple<IDbObjectModel, TestResult>>> Run(params IDbObjectModel[] tests)
    {
      object runner = Activator.CreateInstance(typeof(ServiceManager).Assembly.GetType("TestRunner.TestExecutor", true), true);
      var results = new List<Tuple<IDbObjectModel, TestResult>>();
      var finished = new TaskCompletionSource<bool>();
      Handle(runner, "TestExecuted", e => results.Add(Tuple.Create((IDbObjectModel)Get(e, "Test"), (TestResult)Get(e, "TestResult"))));
      Handle(runner, "Finished", e => finished.TrySetResult(true));
      runner.GetType().GetMethod("RunTests").Invoke(runner, new object[] { tests });
      await Task.WhenAny(finished.Task, Task.Delay(10000));
      Assert.True(finished.Task.IsCompleted);
      Assert.False((bool)Get(runner, "IsRunning"));
      return results;
    }

    static object Get(object o, string property) => o.GetType().GetProperty(property).GetValue(o);

    static void Handle(object runner, string name, Action<EventArgs> handler)
    {
      EventInfo info = runner.GetType().GetEvent(name);
      info.AddEventHandler(runner, Delegate.CreateDelegate(info.EventHandlerType, new Handler(handler), typeof(Handler).GetMethod("Invoke")));
    }

    class Handler
    {
      readonly Action<EventArgs> action;
      public Handler(Action<EventArgs> action) { this.action = action; }
      public void Invoke(object sender, EventArgs e) => action(e);
    }

    [Fact]
    public async Task RunTests_RunsEachTestOnItsServer_AndReportsFrameworkResult_OrErrorOffServer()
    {
      Shell(null);
      var executed = new List<string>();
      var server = Location(LocationType.Server, Server(new Dictionary<string, string[]>
      {
        ["[Sales].[test order total]"] = new[] { "Success", null },
        ["[Sales].[test tax]"] = new[] { "Failure", "Expected: <10> but was: <12>" },
      }, executed));
      IDbObjectModel total = Test("Shop", "Sales", "test order total", server), tax = Test("Shop", "Sales", "test tax", server);
      IDbObjectModel script = Test("Shop", "Sales", "test draft", Location(LocationType.File, null));

      var results = await Run(total, tax, script);

      Assert.Equal(new[] { "EXEC [Shop].tSQLt.Run @TestName = @name; [Sales].[test order total]", "EXEC [Shop].tSQLt.Run @TestName = @name; [Sales].[test tax]" }, executed);
      Assert.Equal(new[] { total, tax, script }, results.Select(r => r.Item1).ToArray());
      Assert.Equal(new[] { TestStatus.Succeded, TestStatus.Failed, TestStatus.Error }, results.Select(r => r.Item2.Status).ToArray());
      Assert.Null(results[0].Item2.GetErrorMessage());
      Assert.Equal("Expected: <10> but was: <12>", results[1].Item2.GetErrorMessage());
      Assert.NotNull(results[2].Item2.GetErrorMessage());
    }

    // The test manager (TestManagerPresenter, as ViewBinder starts it on the window's model): choosing a connection
    // lists its databases, expanding one lists its test classes with their tests' counts, checking a class or a test
    // keeps the checked counts of class and database, and Run Checked hands exactly the checked tests to the runner.
    // The window's events are raised on a view left unbuilt: the control is not built off the UI thread (a test of the
    // results window, built through the module, hung under Mono).
    [Fact]
    public void TestManager_ListsDatabasesClassesAndTests_CountsChecked_RunsChecked()
    {
      var connection = Fake.Of<IDataConnectionSupport>((m, a) => null);
      IDbObjectModel Named(string name) => Fake.Of<IDbObjectModel>((m, a) => m == "get_Name" ? name : null);
      var schemas = new Dictionary<string, string[]> { ["Sales"] = new[] { "test order total", "test tax" }, ["Stock"] = new[] { "test reorder" } };
      Func<string, object[], object> repository = (m, a) =>
      {
        Assert.Same(connection, a.FirstOrDefault());
        IList<IDbObjectModel> list =
          m == "LoadDatabases" ? new[] { Named("Shop"), Named("HR") } :
          m == "LoadSchemas" && (string)a[1] == "Shop" ? schemas.Keys.Select(Named).ToArray() :
          m == "LoadChildObjects" && (string)a[1] == "Shop" ? schemas[(string)a[2]].Select(Named).ToArray() : new IDbObjectModel[0];
        return Task.FromResult(list);
      };
      ServiceManager.AddService(Internal("MetadataServices.IRepositoryService").GUID, Fake.Of(Internal("MetadataServices.IRepositoryService"), repository));
      var run = new List<string>();
      ServiceManager.AddService(Internal("TestRunnerContracts.ITestRunner").GUID, Fake.Of(Internal("TestRunnerContracts.ITestRunner"),
        (m, a) => { if (m == "RunTests") run.AddRange(((IEnumerable<IDbObjectModel>)a[0]).Select(t => t.Name)); return null; }));

      var view = (TestManagerView)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TestManagerView));
      GC.SuppressFinalize(view);
      var model = new TestManagerModel();
      object binder = Activator.CreateInstance(Internal("Devart.SytaTor.TestSupport.SqlServer.UI.Views.ViewBinder"), true);
      binder.GetType().GetMethod("Start").Invoke(binder, new object[] { view, model });
      Assert.Same(model, view.DataSource);
      view.DataSource = null; // the unbuilt view cannot redraw; the presenter keeps the model
      // The repository's answers are complete tasks, so each handler has finished when the event returns.
      Action<string, EventArgs> raise = (name, e) =>
        ((Delegate)typeof(TestManagerView).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).DynamicInvoke(view, e);

      raise("ConnectionChanged", new EventArgs<IDataConnectionSupport>(connection));
      Assert.Equal(new[] { "Shop", "HR" }, model.Databases.Select(d => d.Name).ToArray());
      Assert.False(model.IsRefreshing);
      TreeNodeModel shop = model.Databases[0];
      raise("DatabaseExpanded", new EventArgs<TreeNodeModel>(shop));
      Assert.Equal(new[] { "Sales", "Stock" }, shop.Classes.Select(c => c.Name).ToArray());
      Assert.Equal(new[] { 2, 1 }, shop.Classes.Select(c => c.TestsCount).ToArray());
      Assert.Equal(3, shop.TestsCount);
      Assert.True(shop.IsExpanded);
      Assert.False(model.HasChecked);

      TreeNodeModel sales = shop.Classes[0], stock = shop.Classes[1];
      raise("ClassCheckedChanged", new TestNodeCheckedEventArgs { Model = sales, NewCheckState = true });
      raise("CurrentNodeChanged", new EventArgs<TreeNodeModel>(stock));
      Assert.Equal(new[] { "test reorder" }, model.GridModel.Select(t => t.Name).ToArray());
      Assert.Equal(new[] { 2, 0 }, shop.Classes.Select(c => c.CheckedCount).ToArray());
      Assert.True(sales.IsChecked);
      Assert.Equal(2, shop.CheckedCount);
      Assert.True(shop.HasChecked && !shop.IsChecked && model.HasChecked);
      raise("TestCheckedChanged", new TestCheckedEventArgs { Model = model.GridModel[0], NewCheckState = true });
      Assert.Equal(3, shop.CheckedCount);
      Assert.True(shop.IsChecked && stock.IsChecked);

      raise("RunChecked", EventArgs.Empty);
      Assert.Equal(new[] { "test order total", "test reorder", "test tax" }, run.OrderBy(n => n).ToArray());
    }

    // A licence that refuses the test support feature (validation cancelled) stops the run before it starts.
    [Fact]
    public void RunTests_LicenceRefused_RunsNothing()
    {
      Shell(Fake.Of<IProductInfo>((m, a) => { if (m == "ValidateLaysense") throw new OperationCanceledException(); return null; }, typeof(ILaysenseInfo)));
      var executed = new List<string>();
      var server = Location(LocationType.Server, Server(new Dictionary<string, string[]> { ["[Sales].[test tax]"] = new[] { "Success", null } }, executed));
      object runner = Activator.CreateInstance(typeof(ServiceManager).Assembly.GetType("TestRunner.TestExecutor", true), true);
      bool started = false;
      Handle(runner, "Starting", e => started = true);
      runner.GetType().GetMethod("RunTests").Invoke(runner, new object[] { new[] { Test("Shop", "Sales", "test tax", server) } });
      Assert.False(started);
      Assert.Empty(executed);
    }

    // The explorer's Run All Tests and Run Test commands (TestSupportModule, as the shell invokes them on the selected
    // node): Run All Tests on a node below a database runs that database's tests; Run Test on a node that is no
    // procedure does nothing.
    [Fact]
    public void RunAllTests_OnANodeBelowADatabase_RunsThatDatabasesTests()
    {
      var connection = Fake.Of<IDataConnectionSupport>((m, a) => null);
      var shop = Fake.Of<IDatabase>((m, a) => m == "get_Name" ? "Shop" : m == "get_ConnectionSupport" ? connection : null);
      INode Node(object value, INode parent) => Fake.Of<INode>((m, a) => m == "get_NodeObject" ? value : m == "get_ParentNode" ? parent : null);
      INode sales = Node("Sales", Node(shop, Node("Local1", null)));
      IList<IDbObjectModel> tests = new[] { Fake.Of<IDbObjectModel>((m, a) => m == "get_Name" ? "test tax" : null) };
      ServiceManager.AddService(typeof(IStatusBarService).GUID, Fake.Of<IStatusBarService>((m, a) => null));
      ServiceManager.AddService(Internal("MetadataServices.IRepositoryService").GUID, Fake.Of(Internal("MetadataServices.IRepositoryService"),
        (m, a) => m == "LoadChildObjects" && a[0] == connection && (string)a[1] == "Shop" ? Task.FromResult(tests) : null));
      var run = new List<IDbObjectModel>();
      ServiceManager.AddService(Internal("TestRunnerContracts.ITestRunner").GUID, Fake.Of(Internal("TestRunnerContracts.ITestRunner"),
        (m, a) => { if (m == "RunTests") run.AddRange((IEnumerable<IDbObjectModel>)a[0]); return null; }));
      var module = new TestSupportModule();
      typeof(TestSupportModule).GetMethod("RegisterCommandHandlers", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(module, null);
      ICommand Command(string name) => Fake.Of<ICommand>((m, a) => m == "get_Name" ? name : m == "get_Group" ? "SqlUnitTest" : null);

      module.InvokeCommand(Command("RunAllTests"), sales);
      module.InvokeCommand(Command("RunTest"), sales);

      Assert.Equal(tests, run);
    }

    // "Open test" (the test windows' OpenTest, AddNewTestWizard's finish): with the framework in the test's database the
    // procedure's object is made by the provider's transformer and the provider's document provider (both as their
    // [IocRegistration]s put them in the SQL Server container) opens its document on its Code view on the test's connection.
    [Fact]
    public void OpenTest_OpensTheProceduresObjectDocumentOnItsCodeViewInTheTestsDatabase()
    {
      var provider = new IocContainer();
      provider.SetDefaultNativeContainer();
      new Devart.SytaTor.Compare.IocModuleRegistration().Register(provider);
      new IocModuleRegistration().Register(provider);
      ServiceManager.AddService(typeof(IIocContainer).GUID, Fake.Of<IIocContainer>((m, a) => m == "get_Item" ? provider : null));
      ServiceManager.AddService(Internal("MetadataServices.IRepositoryService").GUID,
        Fake.Of(Internal("MetadataServices.IRepositoryService"), (m, a) => m == "HasTestFramework" ? Task.FromResult(true) : null));
      var opened = new List<object[]>();
      ServiceManager.AddService(typeof(IUIShell).GUID, Fake.Of<IUIShell>((m, a) => { if (m == "OpenEditor") opened.Add(a); return null; }));
      Guid editors = Guid.NewGuid();
      var factory = Fake.Of<IDatabaseProviderObjectFactory>((m, a) => m == "get_ObjectEditorFactoryId" ? (object)editors : null);
      var local1 = Fake.Of<IDataConnection>((m, a) => m == "get_Name" ? "Local1" : null);
      var connection = Fake.Of<IDataConnectionSupport>((m, a) => m == "get_Factory" ? factory : m == "get_DataConnection" ? local1 : null);
      var location = new ServerLocation("Server=127.0.0.1,1", connection);
      var test = new Devart.SytaTor.DbObjectModels.SqlServer.SqlProcedureModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(new Devart.SytaTor.SqlServer.SqlServerNameConverter()), location)
      {
        Name = "test tax",
        Parent = new Devart.SytaTor.DbObjectModels.DbObjectReference { Type = DbObjectType.Schema, Name = "Sales", Location = location,
          Parent = new Devart.SytaTor.DbObjectModels.DbObjectReference { Type = DbObjectType.Database, Name = "Shop", Location = location } },
      };

      Internal("SqlTestGeneration.TestSupportHelpers").GetMethod("OpenTestProcedureAsync").Invoke(null, new object[] { test });

      var call = Assert.Single(opened);
      Assert.Equal(@"Procedure\[Shop].[Sales].[test tax]\Local1", call[0]);
      Assert.Equal("Code", call[1]);
      Assert.Equal(editors, call[2]);
    }
  }
}
