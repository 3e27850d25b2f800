using System;
using System.IO;
using Devart.Shell;
using Devart.Shell.Utils;
using Xunit;

namespace Tests
{
  // Part 036: the add-in shell's document service (DocumentManagement.DocumentCollection), as
  // AddInShell registers it, without the host IDE.
  public class SqlServerAddInTests
  {
    static readonly Guid SqlFactory = new Guid("11111111-0000-0000-0000-000000000001");
    static readonly Guid TextFactory = new Guid("11111111-0000-0000-0000-000000000002");
    static readonly Guid AnyFactory = new Guid("11111111-0000-0000-0000-000000000003");

    static void WriteFactory(Stream stream, Guid id, string name, params object[] extensionsAndPriorities)
    {
      StreamHelper.WriteGuid(stream, id);
      StreamHelper.WriteGuid(stream, Guid.Empty);
      StreamHelper.WriteGuid(stream, Guid.Empty);
      StreamHelper.WriteString(stream, name);
      StreamHelper.WriteString(stream, name);
      StreamHelper.WriteInt(stream, extensionsAndPriorities.Length / 2);
      for (int i = 0; i < extensionsAndPriorities.Length; i += 2)
      {
        StreamHelper.WriteString(stream, (string)extensionsAndPriorities[i]);
        StreamHelper.WriteInt(stream, (int)extensionsAndPriorities[i + 1]);
      }
      StreamHelper.WriteInt(stream, 0);
    }

    static IDocumentService LoadDocumentService()
    {
      MemoryStream cache = new MemoryStream();
      StreamHelper.WriteInt(cache, 3);
      WriteFactory(cache, AnyFactory, "Any", "*", 1);
      WriteFactory(cache, TextFactory, "Text", "sql", 50, "txt", 10);
      WriteFactory(cache, SqlFactory, "Sql", "sql", 10);
      cache.Position = 0;
      Type type = typeof(IDocumentService).Assembly.GetType("DocumentManagement.DocumentCollection", true);
      IDocumentService service = (IDocumentService)Activator.CreateInstance(type, true);
      ((ICacheable)service).LoadFromCache(cache);
      return service;
    }

    [Fact]
    public void DocumentFactoriesForAFileComeByExtensionPriorityThenTheWildcard()
    {
      IDocumentService service = LoadDocumentService();
      Func<string, bool, Guid[]> factories = (moniker, exactOnly) => (Guid[])service.GetType()
        .GetMethod("GetFactoryList", new[] { typeof(string), typeof(bool) }).Invoke(service, new object[] { moniker, exactOnly });

      Assert.Equal(new[] { AnyFactory, SqlFactory, TextFactory }, factories("query.SQL", false));
      Assert.Equal(new[] { SqlFactory, TextFactory }, factories("query.sql", true));
      Assert.Null(factories("query.xyz", true));
    }

    [Fact]
    public void OfFactoriesWithEqualPriorityTheEarlierRegisteredComesFirst()
    {
      MemoryStream cache = new MemoryStream();
      StreamHelper.WriteInt(cache, 2);
      WriteFactory(cache, TextFactory, "Text", "sql", 10);
      WriteFactory(cache, SqlFactory, "Sql", "sql", 10);
      cache.Position = 0;
      Type type = typeof(IDocumentService).Assembly.GetType("DocumentManagement.DocumentCollection", true);
      object service = Activator.CreateInstance(type, true);
      ((ICacheable)service).LoadFromCache(cache);
      Assert.Equal(new[] { TextFactory, SqlFactory }, (Guid[])type
        .GetMethod("GetFactoryList", new[] { typeof(string), typeof(bool) }).Invoke(service, new object[] { "query.sql", true }));
    }

    [Fact]
    public void AFactoryIdRegisteredTwiceIsRefused()
    {
      MemoryStream cache = new MemoryStream();
      StreamHelper.WriteInt(cache, 2);
      WriteFactory(cache, SqlFactory, "Sql", "sql", 10);
      WriteFactory(cache, SqlFactory, "Sql again", "sql", 20);
      cache.Position = 0;
      Type type = typeof(IDocumentService).Assembly.GetType("DocumentManagement.DocumentCollection", true);
      ICacheable service = (ICacheable)Activator.CreateInstance(type, true);
      Assert.Throws<ArgumentException>(() => service.LoadFromCache(cache));
    }
  }
}
