using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.SqlServer;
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
      public string Validate(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo) { return name; }
      public string ValidatePureName(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo) { return name; }
      public string ValidateString(string text) { return "'" + DoubleStringQuote(text) + "'"; }
      public bool IsQuoted(string name) { return name.StartsWith("[") && name.EndsWith("]"); }
      public bool IsQuoted(string name, out QuoteKind startQuote, out QuoteKind endQuote) { startQuote = endQuote = IsQuoted(name) ? QuoteKind.Bracket : QuoteKind.None; return IsQuoted(name); }
      public string[] Split(string name, bool dotsOnly = true) { return name.Split('.'); }
      public int CompareUserNames(string name1, string name2) { return Compare(name1, name2, ValidateOptions.None); }
    }

    private class Source : IDbObjectSourceConnection
    {
      public IDbObjectModel InitialServer { get; set; }
      public Dictionary<DbObjectType, string> DefaultOwners { get; } = new Dictionary<DbObjectType, string>();
    }

    private class Location : Devart.SytaTor.ScriptSupport.ScriptLocation
    {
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

    // The shell's container and the SQL Server provider's below it, filled as the start fills them (IocContainerService):
    // the repository's exported registration (007) and its SQL Server binder's (009), each into the container its
    // [IocRegistration] names. Gives the provider's container.
    internal static IocContainer RegisteredContainers(IocContainer root)
    {
      IocContainer provider = null;
      foreach (Type type in new[] { typeof(IocModuleRegistration), typeof(SqlServerObjectBinder).Assembly.GetType("Devart.SytaTor.Repository.SqlServer.IocModuleRegistration", true) })
      {
        string id = ((IocRegistrationAttribute)Attribute.GetCustomAttribute(type, typeof(IocRegistrationAttribute))).ContainerId;
        IocContainer container = string.IsNullOrEmpty(id) ? root : provider = (IocContainer)root.CreateContainer(new Guid(id));
        ((IIocModuleRegistration)Activator.CreateInstance(type, true)).Register(container);
      }
      return provider;
    }

    private static IObjectRepository CreateRepository(Mapper mapper)
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      RegisteredContainers(container);
      container.Register<DbObjectBinder, IDbObjectBinder>(); // a provider's binder, played by the base one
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

    // The SQL Server provider's repository: 009's module registration makes SqlServerObjectBinder the
    // binder of the provider's container, which binds with the source's initial server (its collation, version, data folder).
    private static IObjectRepository CreateSqlServerRepository(Mapper mapper, IDbObjectModel initialServer)
    {
      var root = new IocContainer();
      root.SetDefaultNativeContainer();
      IocContainer container = RegisteredContainers(root);
      container.Register<NameConverter, ISchemaObjectNameConverter>(); // the provider's (037's)
      IObjectRepository repository = container.Resolve<IObjectRepository>(new RepositoryOptions(new Source { InitialServer = initialServer }));
      repository.Mapper = mapper;
      return repository;
    }

    private static DbObjectReference SqlDb() { return new DbObjectReference(DbObjectType.Database, "shop", new DbObjectReference(DbObjectType.Server, "")); }
    private static DbObjectReference Dbo() { return new DbObjectReference(DbObjectType.Schema, "dbo", SqlDb()); }
    private static DbObjectReference Ref(DbObjectType type, string name, IDbObjectReference parent, string description) { return new DbObjectReference(type, name, parent, description); }
    private static DbObjectReference TableRef(string table, string description = null) { return Ref(DbObjectType.Table, table, Dbo(), description); }

    // The models a SQL Server scripts folder gives, in the order of its scripts (CREATE DATABASE shop ON PRIMARY
    // (FILENAME 'shop.mdf'); orders with a key to customers, which comes later, and a trigger; customers with its
    // primary key, whose index follows it): each finds its parent, its references (those that name what comes
    // later when the group ends) and the settings it inherits, and a trigger is a dependency of its table.
    [Fact]
    public void FillBindsSqlServerModelsWithTheirReferencesAndDependencies()
    {
      var server = new SqlServerModel("") { CollationName = "Latin1_General_CI_AS", ServerVersion = 13000000, DefaultDataLocation = "/var/opt/mssql/data" };
      var trigger = new TriggerModel("trg_orders", Dbo(), new Location());
      trigger.AddReference(TableRef("orders", "TargetObject"));
      var fk = new SqlForeignKeyModel("fk_orders_customers", TableRef("orders"), new Location()) { TargetTable = TableRef("customers", "TargetObject") };
      fk.AddReference(Ref(DbObjectType.Column, "id", TableRef("customers"), "FK_ReferencesColumn"));
      var pkIndex = new SqlRelationalIndexModel("pk_customers", TableRef("customers", "Parent"), new Location()) { IsUnique = true };
      pkIndex.AddReference(Ref(DbObjectType.Column, "id", TableRef("customers"), "TargetColumns"));
      pkIndex.AddReference(Ref(DbObjectType.UniqueKey, "pk_customers", TableRef("customers"), "Index_RelatedKey"));
      var pk = new SqlUniqueKeyModel("pk_customers", TableRef("customers"), new Location()) { IsPrimary = true };
      pk.AddReference(Ref(DbObjectType.Index, "pk_customers", TableRef("customers"), "Key_RelatedIndex"));
      var id = new SqlColumnModel("id", TableRef("customers"), new Location());
      var customers = new SqlTableModel("customers", Dbo(), new Location());
      var orders = new SqlTableModel("orders", Dbo(), new Location());
      var db = new SqlDatabaseModel("shop", new DbObjectReference(DbObjectType.Server, ""), new Location());
      var primary = new SqlDbFileGroupModel("PRIMARY", SqlDb(), new Location()) { IsPrimary = true };
      var file = new SqlDbFileModel("shop_data", SqlDb(), new Location()) { FileName = "shop.mdf" };
      var mapper = new Mapper();
      mapper.Models.AddRange(new IDbObjectModel[] { new SqlServerModel(""), db, primary, file, new DbObjectModel(DbObjectType.Schema, "dbo", SqlDb(), new Location()),
        orders, fk, trigger, customers, id, pk, pkIndex });

      IObjectRepository repository = CreateSqlServerRepository(mapper, server);
      repository.Fill();

      Assert.Equal("Latin1_General_CI_AS", db.CollationName);
      Assert.Equal(130, db.CompatibilityLevel);
      Assert.True(primary.IsDefault);
      Assert.Equal("/var/opt/mssql/data/shop.mdf", file.FileName);
      Assert.Same(primary, customers.Storage.Object);
      Assert.Same(primary, pkIndex.Storage.Object);
      Assert.Same(pk, pkIndex.RelatedKey.Object);
      Assert.Same(pkIndex, pk.RelatedIndex.Object);
      Assert.Same(pk, customers.PrimaryKey);
      Assert.True(id.IsUnique);
      Assert.Same(customers, fk.TargetTable.Object);
      Assert.Equal("pk_customers", fk.ReferencedConstraint);
      Assert.Same(orders, trigger.Target.Object);
      Assert.Equal(new IDbObjectModel[] { trigger }, orders.Dependencies);
      Assert.Empty(customers.Dependencies);
    }

    // A foreign key names the unique index made of exactly its columns, not a later, wider one; a database takes
    // the level of a server version that no list names (SQL Server 2019) from its major version.
    [Fact]
    public void AForeignKeyTakesTheIndexOfExactlyItsColumnsAndADatabaseTheLevelOfANewerServer()
    {
      var fk = new SqlForeignKeyModel("fk_orders_customers", TableRef("orders")) { TargetTable = TableRef("customers", "TargetObject") };
      fk.AddReference(Ref(DbObjectType.Column, "id", TableRef("customers"), "FK_ReferencesColumn"));
      var exact = new SqlRelationalIndexModel("ux_id", TableRef("customers", "Parent")) { IsUnique = true };
      exact.AddReference(Ref(DbObjectType.Column, "id", TableRef("customers"), "TargetColumns"));
      var wider = new SqlRelationalIndexModel("ux_id_code", TableRef("customers", "Parent")) { IsUnique = true };
      wider.AddReference(Ref(DbObjectType.Column, "id", TableRef("customers"), "TargetColumns"));
      wider.AddReference(Ref(DbObjectType.Column, "code", TableRef("customers"), "TargetColumns"));
      var db = new SqlDatabaseModel("shop", new DbObjectReference(DbObjectType.Server, ""));
      var mapper = new Mapper();
      mapper.Models.AddRange(new IDbObjectModel[] { new SqlServerModel(""), db, new DbObjectModel(DbObjectType.Schema, "dbo", SqlDb()),
        new SqlTableModel("orders", Dbo()), new SqlTableModel("customers", Dbo()), new SqlColumnModel("id", TableRef("customers")),
        new SqlColumnModel("code", TableRef("customers")), exact, wider, fk });

      CreateSqlServerRepository(mapper, new SqlServerModel("") { ServerVersion = 15000000 }).Fill();

      Assert.Equal("ux_id", fk.ReferencedConstraint);
      Assert.Equal(150, db.CompatibilityLevel);
    }

    // A filegroup declared DEFAULT takes the default from PRIMARY, and a table that names no storage goes
    // to it; a FILESTREAM filegroup keeps out of the choice.
    [Fact]
    public void ADefaultFilegroupTakesTheDefaultFromPrimaryAndHoldsTheTables()
    {
      var primary = new SqlDbFileGroupModel("PRIMARY", SqlDb()) { IsPrimary = true };
      var data = new SqlDbFileGroupModel("data", SqlDb()) { IsDefault = true };
      var stream = new SqlDbFileGroupModel("stream", SqlDb()) { IsDefault = true, FileGroupType = SqlDbFileGroupType.FileStream };
      var table = new SqlTableModel("orders", Dbo());
      var mapper = new Mapper();
      mapper.Models.AddRange(new IDbObjectModel[] { new SqlServerModel(""), new SqlDatabaseModel("shop", new DbObjectReference(DbObjectType.Server, "")),
        new DbObjectModel(DbObjectType.Schema, "dbo", SqlDb()), primary, data, stream, table });

      CreateSqlServerRepository(mapper, new SqlServerModel("")).Fill();

      Assert.False(primary.IsDefault);
      Assert.True(data.IsDefault);
      Assert.True(stream.IsDefault);
      Assert.Same(data, table.Storage.Object);
    }

    // What names another object is linked back from it: a rule bound to a column (sp_bindrule) and a
    // default constraint of a column give the column a reference to them; a permission is added to its grantee,
    // which comes later; dbo is a system user.
    [Fact]
    public void RulesDefaultsAndPermissionsAreLinkedBackFromWhatTheyName()
    {
      var column = new SqlColumnModel("state", TableRef("orders"));
      var rule = new DbObjectModel(DbObjectType.Rule, "r_state", Dbo());
      rule.AddReference(Ref(DbObjectType.Column, "state", TableRef("orders"), "TargetObject"));
      var constraint = new DbObjectModel(DbObjectType.DefaultConstraint, "df_state", TableRef("orders"));
      constraint.AddReference(Ref(DbObjectType.Column, "state", TableRef("orders"), "DefaultConstraint_Column"));
      var permission = new SqlPermissionModel("SELECT", SqlDb()) { Grantee = Ref(DbObjectType.User, "app", SqlDb(), "Grantee") };
      var app = new SqlPrincipalModel(DbObjectType.User, "app", SqlDb());
      var dbo = new SqlPrincipalModel(DbObjectType.User, "dbo", SqlDb());
      var mapper = new Mapper();
      mapper.Models.AddRange(new IDbObjectModel[] { new SqlServerModel(""), new SqlDatabaseModel("shop", new DbObjectReference(DbObjectType.Server, "")),
        new DbObjectModel(DbObjectType.Schema, "dbo", SqlDb()), new SqlTableModel("orders", Dbo()), column, rule, constraint, permission, app, dbo });

      CreateSqlServerRepository(mapper, new SqlServerModel("")).Fill();

      Assert.Same(rule, column.GetReference("Rule").Object);
      Assert.Same(constraint, column.GetReference("DefaultObject").Object);
      Assert.Equal(new[] { permission }, app.Permissions);
      Assert.True(dbo.IsSystem);
      Assert.False(app.IsSystem);
    }
  }
}
