using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Moq;
using Xunit;

namespace Tests
{
  // Rules that 001's object documents and object search rest on (000_Core): the SQL LIKE pattern
  // of a data search and the project options of an object document (<Pinned>).
  public class SytaTorCoreTests
  {
    [Fact]
    public void DataSearchPatternEscapesLikeWildcardsAndTakesTheUsersOnes()
    {
      // The text may stand anywhere in the value; LIKE's own %, _ and [ are matched as they are.
      Assert.Equal("%50[%] [_]off[[]1]%", MiscUtils.GetSqlPattern("50% _off[1]", false, false));
      // With wildcards the user's * and ? become LIKE's % and _; a whole-text pattern is not widened.
      Assert.Equal("ord%_x", MiscUtils.GetSqlPattern("ord*?x", true, true));
      Assert.True(MiscUtils.WildCardExist("Ord*"));
      Assert.False(MiscUtils.WildCardExist("Orders"));
    }

    [Fact]
    public void PinnedOptionIsReadBetweenItsTagsAndAnotherTagIsRefused()
    {
      XmlTextReader reader = new XmlTextReader(new StringReader("<Options><Pinned>True</Pinned></Options>"));
      reader.ReadStartElement();
      XmlHelper.CheckTag(reader, "Pinned", false);
      Assert.Equal("True", reader.ReadString());
      XmlHelper.CheckTag(reader, "Pinned", true);
      Assert.Equal(XmlNodeType.EndElement, reader.NodeType);

      XmlTextReader other = new XmlTextReader(new StringReader("<Options><Locked>True</Locked></Options>"));
      other.ReadStartElement();
      Assert.Throws<XmlException>(() => XmlHelper.CheckTag(other, "Pinned", false));
    }

    class Completion : IZalbeLiaFactory
    {
      public IOptionGroup Options { get { return null; } }
      public Devart.SytaTor.ZalbeLia.ICodeContext CreateContext(Devart.SytaTor.ZalbeLia.CodeContexts contextType) { return null; }
    }

    static IDataConnectionSupport Connection(Guid provider, string connectionString)
    {
      var connection = new Mock<IDataConnectionSupport>();
      connection.SetupGet(c => c.Provider).Returns(provider);
      connection.SetupGet(c => c.ConnectionString).Returns(connectionString);
      return connection.Object;
    }

    // The SQL documents' completion scope of their connection (ConnectedDocument: added when the connection opens,
    // updated on a database change and on Refresh, its moniker listed among the legal scopes).
    [Fact]
    public void AConnectionsServerScopeIsOneALoginAndFollowsTheDocumentsDatabase()
    {
      object previous = ServiceManager.GetService(typeof(IIocContainer).GUID);
      var root = new IocContainer();
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
      try
      {
        Guid provider = Guid.NewGuid(), plain = Guid.NewGuid();
        root.CreateContainer(provider).Register(typeof(Completion), typeof(IZalbeLiaFactory));
        root.CreateContainer(plain);
        IDataConnectionSupport master = Connection(provider, "Data Source=srv1;User ID=sa;Password=a;Initial Catalog=master");
        IDataConnectionSupport sales = Connection(provider, "Data Source=srv1;User ID=sa;Password=b;Initial Catalog=sales");
        IDataConnectionSupport other = Connection(provider, "Data Source=srv2;User ID=sa;Initial Catalog=master");

        string moniker = ZalbeLiaUtils.GetConnectionScopeMoniker(master);
        Assert.Equal(moniker, ZalbeLiaUtils.GetConnectionScopeMoniker(sales));
        Assert.NotEqual(moniker, ZalbeLiaUtils.GetConnectionScopeMoniker(other));
        Assert.DoesNotContain("Password", moniker, StringComparison.OrdinalIgnoreCase);

        ZalbeLiaUtils.AddServerScope(master, "master", false, true);
        ZalbeLiaUtils.ServerScope scope = ZalbeLiaUtils.GetServerScope(moniker);
        Assert.Same(master, scope.Connection);
        Assert.Equal(LocationType.Server, scope.Type);
        // Added again without update the scope stays; with update it takes the other connection and database.
        ZalbeLiaUtils.AddServerScope(sales, "sales");
        Assert.Equal("master", scope.Database);
        ZalbeLiaUtils.AddServerScope(sales, "sales", false, true);
        Assert.Same(sales, scope.Connection);
        Assert.Equal("sales", scope.Database);
        // A database change points the same scope elsewhere; Refresh makes the scope anew.
        ZalbeLiaUtils.UpdateServerScope(sales, "hr", false);
        Assert.Same(scope, ZalbeLiaUtils.GetServerScope(moniker));
        Assert.Equal("hr", scope.Database);
        ZalbeLiaUtils.UpdateServerScope(sales, "hr", true);
        Assert.NotSame(scope, ZalbeLiaUtils.GetServerScope(moniker));
        Assert.Equal("hr", ZalbeLiaUtils.GetServerScope(moniker).Database);

        // A provider without completion has no connection scope; nothing is added or updated for it.
        IDataConnectionSupport noCompletion = Connection(plain, "Data Source=srv3");
        Assert.False(ZalbeLiaUtils.CanGetConnectionScopeMoniker(plain));
        ZalbeLiaUtils.AddServerScope(noCompletion, "db");
        Assert.Null(ZalbeLiaUtils.GetServerScope(ZalbeLiaUtils.GetConnectionScopeMoniker(noCompletion)));
        ZalbeLiaUtils.UpdateServerScope(other, "master", false);
        Assert.Null(ZalbeLiaUtils.GetServerScope(ZalbeLiaUtils.GetConnectionScopeMoniker(other)));
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(IIocContainer).GUID, previous);
      }
    }

    // The default owners that the SQL document gives completion (ConnectedDocument.GetDefaultOwners on 022's
    // DefaultNameMap): owners of several kinds side by side, the current one first, repeats judged by the provider's
    // name rules.
    [Fact]
    public void DefaultOwnersKeepEachKindApartAndJudgeRepeatsByTheProvidersNameRules()
    {
      var converter = new Mock<ISchemaObjectNameConverter>();
      converter.Setup(c => c.Compare(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<ValidateOptions>()))
        .Returns((string a, string b, ValidateOptions o) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
      var container = new Mock<IIocContainer>();
      container.Setup(c => c.Resolve<ISchemaObjectNameConverter>(It.IsAny<object[]>())).Returns(converter.Object);
      Type type = typeof(ZalbeLiaUtils).Assembly.GetType("Devart.SytaTor.ZalbeLia.Core.Features.DefaultNameMap", true);
      object names = Activator.CreateInstance(type, container.Object);
      Func<string, object[], object> call = (name, args) => type.GetMethods().First(m => m.Name == name && m.GetParameters().Length == args.Length
        && (args.Length < 2 || m.GetParameters()[1].ParameterType == args[1].GetType())).Invoke(names, args);
      BitSet database = Devart.SytaTor.DeclarationRepository.DeclarationType.Database, schema = new BitSet(3);

      call("SetCurrentOwner", new object[] { database, "Sales" });
      call("SetCurrentOwner", new object[] { schema, "dbo" });
      call("SetCurrentOwner", new object[] { database, "" });
      call("Add", new object[] { schema, "sys" });
      call("Add", new object[] { schema, "SYS" });
      Assert.Equal("Sales", call("GetCurrentOwner", new object[] { database }));
      Assert.Equal(new[] { "dbo", "sys" }, ((IEnumerable<string>)call("GetDefaultOwners", new object[] { schema })).ToArray());
      Assert.True((bool)call("IsDefaultOwner", new object[] { schema, "Sys" }));
      Assert.False((bool)call("IsDefaultOwner", new object[] { database, "hr" }));
    }
  }
}
