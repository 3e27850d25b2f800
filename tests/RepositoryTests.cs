using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;
using Xunit;

namespace Tests
{
  // 007's object repository as the studio joins it (040's RepositoryManager): the shell's container with
  // the repository's module registration, a source connection and a mapper handed in by the caller,
  // then FillAsync; objects are found by UID and references resolved by kind and name.
  public class RepositoryTests
  {
    // The provider's name rules (case-insensitive, [] quotes), which the provider registers.
    private class NameConverter : ISchemaObjectNameConverter
    {
      public string IdentQuoteBegin { get { return "["; } }
      public string IdentQuoteEnd { get { return "]"; } }
      public string Validate(string name, ValidateOptions options) { return name; }
      public string Build(params string[] parts) { return string.Join(".", parts); }
      public int Compare(string name1, string name2, ValidateOptions options) { return string.Compare(name1, name2, StringComparison.OrdinalIgnoreCase); }
      public bool IsEqual(string name1, string name2, ValidateOptions options) { return Compare(name1, name2, options) == 0; }
      public string ClearQuotes(string name) { return name.Trim('[', ']'); }
      public string DoubleStringQuote(string text) { return text.Replace("'", "''"); }
    }

    private class Source : IDbObjectSourceConnection
    {
      public IDbObjectModel InitialServer { get; set; }
      public Dictionary<DbObjectType, string> DefaultOwners { get; } = new Dictionary<DbObjectType, string>();
    }

    private class Location : ILocation
    {
      public LocationType Type => LocationType.File;
    }

    // The caller's mapper: the models of the scripts, as a script mapper hands them in.
    private class Mapper : IObjectMapper
    {
      public List<IDbObjectModel> Models = new List<IDbObjectModel>();
      public IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null) { return new List<IDbObjectModel>(Models); }
      public Func<IList<ModelLoadUpInfo>, IList<IDbObjectModel>> Members = infos => new List<IDbObjectModel>();
      public IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> loadUpList, IPropertiesCache cache, RepositoryOptions options, IProgress progress = null) { return Members(loadUpList); }
      public void Save(IList<IDbObjectModel> originalObjects, IList<IDbObjectModel> modifiedObjects = null) { }
    }

    private static IObjectRepository CreateRepository(Mapper mapper)
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      new IocModuleRegistration().Register(container);
      container.Register<DbObjectBinder, IDbObjectBinder>();
      container.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
      container.Register<NameConverter, ISchemaObjectNameConverter>();
      IObjectRepository repository = container.Resolve<IObjectRepository>(new RepositoryOptions(new Source()));
      repository.Mapper = mapper;
      return repository;
    }

    private static DbObjectReference Db() { return new DbObjectReference(DbObjectType.Database, "shop"); }

    [Fact]
    public void FillLoadsTheModelAndResolvesItsReferences()
    {
      var mapper = new Mapper();
      var db = new DatabaseModel("shop", null, new Location());
      var orders = new DbObjectModel(DbObjectType.Table, "orders", Db(), new Location());
      var column = new DbObjectModel(DbObjectType.Column, "customer_id", new DbObjectReference(DbObjectType.Table, "orders", Db()), new Location());
      // The key comes before the table it refers to: its reference is resolved when the group finishes.
      var key = new DbObjectModel(DbObjectType.ForeignKey, "fk_orders_customers", new DbObjectReference(DbObjectType.Table, "orders", Db()), new Location());
      IDbObjectReference referenced = key.AddReference(new DbObjectReference(DbObjectType.Table, "[Customers]", Db(), "Referenced"));
      var customers = new DbObjectModel(DbObjectType.Table, "customers", Db(), new Location());
      mapper.Models.AddRange(new IDbObjectModel[] { column, orders, key, db, customers });

      IObjectRepository repository = CreateRepository(mapper);
      repository.FillAsync().Wait();

      Assert.Same(orders, repository.GetObject(orders.UID));
      Assert.Same(column, repository.GetObject(column.UID));
      Assert.Same(db, orders.Parent.Object);
      Assert.Equal(new IDbObjectModel[] { orders, customers }, db.Members.GetMembersOfType(DbObjectType.Table));
      Assert.Equal(new IDbObjectModel[] { column }, orders.Members.GetMembersOfType(DbObjectType.Column));
      Assert.Equal(new IDbObjectModel[] { key }, orders.Members.GetMembersOfType(DbObjectType.ForeignKey));
      Assert.Same(customers, referenced.Object);
      Assert.Same(column, repository.Resolve(new DbObjectReference(DbObjectType.Column, "CUSTOMER_ID", new DbObjectReference(DbObjectType.Table, "orders", Db()))));
      Assert.Null(repository.Resolve(new DbObjectReference(DbObjectType.Table, "missing", Db())));
    }

    // One UID twice: a copy with a location replaces one without; two located copies are an error.
    [Fact]
    public void ALocatedCopyReplacesAnUnlocatedOneAndTwoLocatedCopiesFail()
    {
      var mapper = new Mapper();
      var unlocated = new DbObjectModel(DbObjectType.Table, "orders", Db());
      var located = new DbObjectModel(DbObjectType.Table, "orders", Db(), new Location());
      mapper.Models.AddRange(new IDbObjectModel[] { new DatabaseModel("shop"), unlocated, located });
      IObjectRepository repository = CreateRepository(mapper);
      repository.FillAsync().Wait();
      Assert.Same(located, repository.GetObject(located.UID));

      mapper.Models.Add(new DbObjectModel(DbObjectType.Table, "orders", Db(), new Location()));
      var error = Assert.Throws<AggregateException>(() => CreateRepository(mapper).FillAsync().Wait());
      Assert.IsType<ObjectAlreadyExistsException>(error.InnerException);
    }

    // Members of a kind still marked for load-up are loaded (described) when they are first asked for.
    [Fact]
    public void MembersMarkedForLoadUpAreLoadedWhenAskedFor()
    {
      var mapper = new Mapper();
      var db = new DatabaseModel("shop");
      db.Members.LoadUpMask = DbObjectType.Table | DbObjectType.View;
      mapper.Models.Add(db);
      IDbObjectModel loadedFor = null;
      var orders = new DbObjectModel(DbObjectType.Table, "orders", Db());
      mapper.Members = infos => { loadedFor = infos.Single().Model; return new List<IDbObjectModel> { orders }; };
      var repository = (DbObjectRepository)CreateRepository(mapper);
      repository.Fill();

      Assert.Empty(repository.GetMembers(Db(), DbObjectType.Schema));
      Assert.Null(loadedFor);
      Assert.Equal(new IDbObjectModel[] { orders }, repository.GetMembers(Db(), DbObjectType.Table));
      Assert.Same(db, loadedFor);
      Assert.Same(db, orders.Parent.Object);
    }
  }
}
