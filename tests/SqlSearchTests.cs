using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Moq;
using Xunit;

namespace Tests
{
  // The object search (034's SQL Server provider, registered by 034's IocModuleRegistration): the catalog query runs in
  // each chosen database on the search's connection, and the objects it gives are matched by name here.
  public class SqlSearchTests
  {
    public class NameConverter : ISchemaObjectNameConverter
    {
      public string Validate(string name, ValidateOptions options) => name;
      public string Build(params string[] parts) => string.Join(".", parts);
      public int Compare(string name1, string name2, ValidateOptions options) => string.Compare(name1, name2, StringComparison.Ordinal);
      public bool IsEqual(string name1, string name2, ValidateOptions options) => name1 == name2;
      public string ClearQuotes(string name) => name;
      public string DoubleStringQuote(string text) => text;
      public string Validate(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo) => name;
      public string ValidatePureName(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo) => name;
      public string ValidateString(string text) => "'" + text + "'";
      public bool IsQuoted(string name) => false;
      public bool IsQuoted(string name, out QuoteKind startQuote, out QuoteKind endQuote) { startQuote = endQuote = QuoteKind.None; return false; }
      public string[] Split(string name, bool dotsOnly = true) => name.Split('.');
      public int CompareUserNames(string name1, string name2) => Compare(name1, name2, ValidateOptions.None);
      public string IdentQuoteBegin => "[";
      public string IdentQuoteEnd => "]";
    }

    // The results window's side: it takes the results on its own thread (here the caller's).
    class Results : ISynchronizeInvoke
    {
      public readonly List<IFindObjectResult> Found = new List<IFindObjectResult>();
      public void Add(IFindObjectResult result) => Found.Add(result);
      public bool InvokeRequired => false;
      public object Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
      public IAsyncResult BeginInvoke(Delegate method, object[] args) => throw new NotSupportedException();
      public object EndInvoke(IAsyncResult result) => throw new NotSupportedException();
    }

    // The objects' scripts as the provider's DDL generator gives them ("schema.name" to its text).
    public class DdlGenerator : IDdlGenerator
    {
      public static Dictionary<string, string> Scripts = new Dictionary<string, string>();
      readonly List<string[]> added = new List<string[]>();
      public event EventHandler<DescribeProgressEventArgs> Progress;
      public event EventHandler<ObjectDdlGeneratedEventArgs> ObjectDdlGenerated;
      public event EventHandler<DbObjectErrorEventArgs> Error;
      public IDataConnectionSupport ConnectionSupport { get; set; }
      public Devart.SytaTor.SchemaType SchemaType { get; set; }
      public IDbCommandExtension Command { get; set; }
      public bool AnalyseDependencies { get; set; }
      public bool UseDefaultErrorHandler { get; set; }
      public bool ForceRefresh { get; set; }
      public IOptionGroup Options { get; set; }
      public void AddObjectInfo(string owner, string objectType, ICollection<IDbObject> dbObjects) => throw new NotSupportedException();
      public void AddObjectInfo(string owner, string objectType, string schema, ICollection<string> names) => throw new NotSupportedException();
      public void AddObjectInfo(string owner, string objectType, string schema, string name) => added.Add(new[] { owner, objectType, schema, name });
      public void AddObjectInfo(string owner, string objectType, IDbObject dbObject) => throw new NotSupportedException();
      public void ClearObjectInfo() => added.Clear();
      public void Abort() { }
      public void GenerateDdl()
      {
        foreach (string[] o in added)
          ObjectDdlGenerated(this, new ObjectDdlGeneratedEventArgs(new Mock<DbSourceObject>().Object, o[0], o[1], o[2], o[3], Scripts[o[2] + "." + o[3]], null));
      }
      public IDdlCollection GetDdlCollection() => throw new NotSupportedException();
    }

    // Runs a search of the mode through the provider that 034's registration registers, on a server whose catalog
    // query answers the rows given (object name, schema, type code); gives the queries run and the results.
    static List<IFindObjectResult> Search(ObjectSearchMode mode, string findWhat, string nameFilter, string[] databases, List<string> queries, params string[][] rows)
    {
      object previous = ServiceManager.GetService(typeof(IIocContainer).GUID);
      var root = new IocContainer();
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      try
      {
        Guid providerId = Guid.NewGuid();
        var container = (IocContainer)root.CreateContainer(providerId);
        container.Register(typeof(NameConverter), typeof(ISchemaObjectNameConverter));
        container.Register(typeof(DdlGenerator), typeof(IDdlGenerator));
        var registration = (IIocModuleRegistration)Activator.CreateInstance(
          typeof(ServiceManager).Assembly.GetType("Devart.SytaTor.SqlSearch.SqlServer.IocModuleRegistration", true), true);
        registration.Register(container);
        var provider = (DbObjectFindProvider)((IIocContainer)container).Resolve(typeof(IDbObjectFindProvider));

        var catalog = new DataTable();
        foreach (string column in new[] { "object_id", "object_name", "schema_name", "object_type", "parent_name", "parent_type" })
          catalog.Columns.Add(column);
        for (int i = 0; i < rows.Length; i++)
          catalog.Rows.Add(i.ToString(), rows[i][0], rows[i][1], rows[i][2], null, null);
        var command = new Mock<IDbCommandExtension> { DefaultValue = DefaultValue.Mock };
        command.SetupProperty(c => c.CommandText);
        command.SetupProperty(c => c.Connection);
        command.Setup(c => c.ExecuteReader()).Returns(() => { queries.Add(command.Object.CommandText); return catalog.CreateDataReader(); });
        var server = new Mock<IServerInformation>();
        server.As<IPropertyProvider>().Setup(p => p.IsPropertySupported(It.IsAny<string>())).Returns(true);
        server.As<IPropertyProvider>().Setup(p => p.GetProperty("UseSchemaInLocalization")).Returns(false);
        server.SetupGet(s => s.ServerVersionNumber).Returns(11000000);
        var connection = new Mock<IDataConnectionSupport> { DefaultValue = DefaultValue.Mock };
        connection.SetupGet(c => c.Provider).Returns(providerId);
        connection.SetupGet(c => c.IsOpen).Returns(true);
        connection.SetupGet(c => c.ServerInformation).Returns(server.Object);
        connection.Setup(c => c.CreateCommand(It.IsAny<string>())).Returns(command.Object);

        var results = new Results();
        var stopped = new ManualResetEvent(false);
        provider.ConnectionSupport = connection.Object;
        provider.AddResultItem += results.Add;
        provider.OperationStop += (s, e) => stopped.Set();
        if (Window != null)
          Window(provider, connection);
        else
        {
        provider.FindTypes = provider.GetSearchObjectTypes(mode);
        provider.FindOptions = new FindOptions { UseWildCards = true };
        provider.OwnerObjects = databases;
        provider.FindWhat = findWhat;
        provider.NameFilter = nameFilter;
        provider.StartSearch(mode, true);
        }
        // The window's side takes the results on its own thread (this one), so its messages are let through while waiting.
        for (int wait = 0; !stopped.WaitOne(10) && wait < 2000; wait++)
          Application.DoEvents();
        Assert.True(stopped.WaitOne(0));
        return results.Found;
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(IIocContainer).GUID, previous);
      }
    }

    // Set by a test that starts the search from the search window (given the provider and the connection) instead.
    static Action<DbObjectFindProvider, Mock<IDataConnectionSupport>> Window;

    // The Find Object window (032), given a connection and a database as the Find Object command gives them: Start runs a
    // name search of the text typed in Find what there, through the provider that the connection's database provider gives.
    [Fact]
    public void TheFindObjectWindowStartsANameSearchOfItsTextInTheConnectionsDatabase()
    {
      var warnings = new List<string>();
      var saved = new[] { typeof(IDatabaseProviderService), typeof(IDataConnectionService), typeof(IImageRepository), typeof(IMessageService), typeof(IFeaturesService), typeof(IShell), typeof(IVisualStyleService) }
        .ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      var savedSyncInvoke = ServiceManager.SyncInvoke;
      FindObjectControl window = null; // disposed at the end: left, its connection list would follow later tests' connection services
      Window = (provider, connection) =>
      {
        var databaseProvider = new Mock<IDatabaseProvider>();
        databaseProvider.Setup(p => p.CreateObject("ObjectFindProvider")).Returns(provider);
        var providers = new Mock<IDatabaseProviderService>();
        providers.Setup(p => p[It.IsAny<Guid>()]).Returns(databaseProvider.Object);
        var messages = new Mock<IMessageService> { DefaultValue = DefaultValue.Mock };
        messages.Setup(m => m.ShowWarning(It.IsAny<IWin32Window>(), It.IsAny<string>())).Callback<IWin32Window, string>((w, text) => warnings.Add(text));
        ServiceManager.AddService(typeof(IDatabaseProviderService).GUID, providers.Object);
        ServiceManager.AddService(typeof(IDataConnectionService).GUID, new Mock<IDataConnectionService> { DefaultValue = DefaultValue.Mock }.Object);
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Mock<IImageRepository> { DefaultValue = DefaultValue.Mock }.Object);
        ServiceManager.AddService(typeof(IMessageService).GUID, messages.Object);
        ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
        ServiceManager.AddService(typeof(IShell).GUID, new Mock<IShell> { DefaultValue = DefaultValue.Mock }.Object);
        ServiceManager.AddService(typeof(IVisualStyleService).GUID, new Mock<IVisualStyleService> { DefaultValue = DefaultValue.Mock }.Object);

        ServiceManager.SyncInvoke = ServiceManager.SyncInvoke ?? new SynchronizeInvokeEx();
        window = new FindObjectControl();
        ((IFindObjectControl)window).ConnectionSupport = connection.Object;
        ((IFindObjectControl)window).InitialDatabase = "Sales";
        var findWhat = (DevExpress.XtraEditors.MRUEdit)typeof(FindObjectControl).GetField("cbFindWhat", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        findWhat.EditValue = findWhat.Text = "*Customer*";
        ((DevExpress.XtraEditors.CheckEdit)typeof(FindObjectControl).GetField("chkWildCards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).Checked = true;
        typeof(FindObjectControl).GetMethod("btStart_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { null, EventArgs.Empty });
        Assert.Empty(warnings);
      };
      try
      {
        var queries = new List<string>();
        var found = Search(ObjectSearchMode.Name, null, null, null, queries,
          new[] { "Customers", "dbo", "U" }, new[] { "Orders", "dbo", "U" });

        Assert.StartsWith("USE [Sales];", Assert.Single(queries));
        Assert.Equal("Sales.Customers", Assert.Single(found).Owner + "." + found[0].Name);
      }
      finally
      {
        Window = null;
        window?.Dispose();
        ServiceManager.SyncInvoke = savedSyncInvoke;
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    [Fact]
    public void ANameSearchRunsTheCatalogQueryInEachDatabaseAndReportsTheObjectsWhoseNameMatches()
    {
      var queries = new List<string>();
      var found = Search(ObjectSearchMode.Name, "*Customer*", "*Customer*", new[] { "Sales", "H]R" }, queries,
        new[] { "Customers", "dbo", "U" }, new[] { "Orders", "dbo", "U" }, new[] { "GetCustomer", "sales", "P" }, new[] { "PK_Orders", "dbo", "PK" });

      // One query a database, run there (its name bracketed); the names are matched in each database's objects.
      Assert.Equal(2, queries.Count);
      Assert.StartsWith("USE [Sales];", queries[0]);
      Assert.StartsWith("USE [H]]R];", queries[1]);
      Assert.Contains("FROM sys.objects sysobj", queries[0]);
      Assert.Equal(new[] { "Sales.Customers", "Sales.GetCustomer", "H]R.Customers", "H]R.GetCustomer" }, found.Select(r => r.Owner + "." + r.Name));
      Assert.Equal(new[] { "Table", "Procedure" }, found.Take(2).Select(r => ((FindObjectResult)r).ObjectType));
    }

    // Users, schemas, keys and the like have no schema: their rows give NULL there, and the search goes on past them.
    [Fact]
    public void ANameSearchReportsTheObjectsThatHaveNoSchema()
    {
      var queries = new List<string>();
      var found = Search(ObjectSearchMode.Name, "*Customer*", "*Customer*", new[] { "Sales" }, queries,
        new[] { "CustomerData", null, "SCH" }, new[] { "Customers", "dbo", "U" });

      Assert.Equal(new[] { "CustomerData", "Customers" }, found.Select(r => r.Name));
      Assert.Null(found[0].Schema);
    }

    // A source search scripts the objects the catalog gives and reports each line that holds the text.
    [Fact]
    public void ASourceSearchReportsTheLinesOfTheObjectsScriptsThatHoldTheText()
    {
      DdlGenerator.Scripts = new Dictionary<string, string>
      {
        ["sales.GetCustomer"] = "CREATE PROCEDURE sales.GetCustomer\nAS\nSELECT * FROM dbo.customers",
        ["dbo.Orders"] = "CREATE TABLE dbo.Orders (id int)",
      };
      var queries = new List<string>();
      var found = Search(ObjectSearchMode.Source, "*Customers*", "", new[] { "Sales" }, queries,
        new[] { "GetCustomer", "sales", "P" }, new[] { "Orders", "dbo", "U" });

      Assert.Contains("ddl_objects", Assert.Single(queries));
      var line = (FindObjectResult)Assert.Single(found);
      Assert.Equal("GetCustomer", line.Name);
      Assert.Equal(3, line.Location);
      Assert.Equal("SELECT * FROM dbo.customers", line.MatchData);
    }
  }
}
