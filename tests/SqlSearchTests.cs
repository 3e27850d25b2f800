using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Data;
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

    [Fact]
    public void ANameSearchRunsTheCatalogQueryInEachDatabaseAndReportsTheObjectsWhoseNameMatches()
    {
      object previous = ServiceManager.GetService(typeof(IIocContainer).GUID);
      var root = new IocContainer();
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      try
      {
        Guid providerId = Guid.NewGuid();
        var container = (IocContainer)root.CreateContainer(providerId);
        container.Register(typeof(NameConverter), typeof(ISchemaObjectNameConverter));
        var registration = (IIocModuleRegistration)Activator.CreateInstance(
          typeof(ServiceManager).Assembly.GetType("Devart.SytaTor.SqlSearch.SqlServer.IocModuleRegistration", true), true);
        registration.Register(container);
        var provider = (DbObjectFindProvider)((IIocContainer)container).Resolve(typeof(IDbObjectFindProvider));

        // The server's catalog: object name, schema, type code and parent of each object.
        var catalog = new DataTable();
        foreach (string column in new[] { "object_id", "object_name", "schema_name", "object_type", "parent_name", "parent_type" })
          catalog.Columns.Add(column);
        catalog.Rows.Add("1", "Customers", "dbo", "U", null, null);
        catalog.Rows.Add("2", "Orders", "dbo", "U", null, null);
        catalog.Rows.Add("3", "GetCustomer", "sales", "P", null, null);
        catalog.Rows.Add("4", "PK_Orders", "dbo", "PK", "Orders", "U");
        var queries = new List<string>();
        var command = new Mock<IDbCommandExtension> { DefaultValue = DefaultValue.Mock };
        command.SetupProperty(c => c.CommandText);
        command.SetupProperty(c => c.Connection);
        command.Setup(c => c.ExecuteReader()).Returns(() => { queries.Add(command.Object.CommandText); return catalog.CreateDataReader(); });
        var server = new Mock<IServerInformation>();
        server.As<IPropertyProvider>().Setup(p => p.IsPropertySupported(It.IsAny<string>())).Returns(true);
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
        provider.FindTypes = provider.GetSearchObjectTypes(ObjectSearchMode.Name);
        provider.FindOptions = new FindOptions { UseWildCards = true };
        provider.OwnerObjects = new[] { "Sales", "HR" };
        provider.FindWhat = provider.NameFilter = "*Customer*";
        provider.StartSearch(ObjectSearchMode.Name, true);
        Assert.True(stopped.WaitOne(20000));

        // One query a database, run there; the names are matched in each database's objects, schemas too.
        Assert.Equal(2, queries.Count);
        Assert.StartsWith("USE [Sales];", queries[0]);
        Assert.StartsWith("USE [HR];", queries[1]);
        Assert.Contains("FROM sys.objects sysobj", queries[0]);
        Assert.Equal(new[] { "Sales.Customers", "Sales.GetCustomer", "HR.Customers", "HR.GetCustomer" },
          results.Found.Select(r => r.Owner + "." + r.Name));
        Assert.Equal(new[] { "Table", "Procedure" }, results.Found.Take(2).Select(r => ((FindObjectResult)r).ObjectType));
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(IIocContainer).GUID, previous);
      }
    }
  }
}
