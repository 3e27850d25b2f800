using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ScriptSupport;
using Devart.SytaTor.ZalbeLia;
using Moq;
using Xunit;

namespace Tests
{
  // 014's script support: a folder of scripts opened as a source and walked file by file, and the
  // reference detector that puts the parser's name parts together into the qualified names a script uses.
  public class ScriptSupportTests
  {
    private static object Create(string typeName, params object[] args)
    {
      Type type = typeof(ScriptLocation).Assembly.GetType(typeName, true);
      return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
    }

    private static object Call(object target, string name, params object[] args)
    {
      return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
    }

    private static object Get(object target, string name)
    {
      PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
      return property != null ? property.GetValue(target) : target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    [Fact]
    public void ScriptsFolderIsOpenedAsSourceAndReadFileByFile()
    {
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(folder, "tables"));
      File.WriteAllText(Path.Combine(folder, "orders.sql"), "CREATE TABLE orders (id int)");
      File.WriteAllText(Path.Combine(folder, "tables", "customers.sql"), "CREATE TABLE customers (id int)");
      File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a script");
      File.WriteAllText(Path.Combine(folder, "backup.sqlx"), "not a script either");
      try
      {
        var connection = (IScriptSourceConnection)Create("UH.FolderScriptSourceConnection", new IocContainer(), new DirectoryInfo(folder));
        connection.DefaultOwners[DbObjectType.Database] = "shop";
        Assert.False(connection.IsOpened);
        connection.Open();
        Assert.True(connection.IsOpened);
        Assert.Equal(2, Get(connection, "Count"));

        var read = new Dictionary<string, string>();
        while ((bool)Call(connection, "MoveNext"))
        {
          var location = (IScriptLocation)connection.Location;
          Assert.Equal(LocationType.File, location.Type);
          Assert.Equal(Path.GetFileName(location.Moniker), Get(connection, "Name"));
          // Each file's own source takes the folder's default owners and reads the file's text.
          object fileSource = Get(connection, "parser");
          Assert.Equal("shop", ((IScriptSourceConnection)fileSource).DefaultOwners[DbObjectType.Database]);
          read[location.Moniker] = ((ITextBuffer)Get(fileSource, "Buffer")).GetText();

          // A span found in the file is located in the same script.
          IScriptLocation nested = ((IScriptLocationFactory)fileSource).CreateLocation(new TextSpan(0, 0, 6, 0));
          Assert.Equal(location.Moniker, nested.Moniker);
          Assert.Same(location, ((ScriptLocation)nested).Parent);
          Assert.Equal(new Point(6, 0), nested.Span.End);
        }
        Assert.Equal("CREATE TABLE orders (id int)", read[Path.Combine(folder, "orders.sql")]);
        Assert.Equal("CREATE TABLE customers (id int)", read[Path.Combine(folder, "tables", "customers.sql")]);
        connection.Close();
        Assert.False(connection.IsOpened);
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void ScriptsFolderTurnsOutdatedWhenAScriptChangesButNotForOtherFiles()
    {
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        var connection = (IScriptSourceConnection)Create("UH.FolderScriptSourceConnection", new IocContainer(), new DirectoryInfo(folder));
        connection.Open();
        File.WriteAllText(Path.Combine(folder, "readme.txt"), "no script");
        System.Threading.Thread.Sleep(1500);
        Assert.False(connection.IsOutdated);
        File.WriteAllText(Path.Combine(folder, "views.sql"), "CREATE VIEW v AS SELECT 1");
        for (int i = 0; i < 50 && !connection.IsOutdated; i++)
          System.Threading.Thread.Sleep(100);
        Assert.True(connection.IsOutdated);
        // Opening again reads the folder anew.
        connection.Open();
        Assert.False(connection.IsOutdated);
        connection.Close();
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    // The parser's syntax actions as the detector takes them: a name part, a qualifier dot, the end of a name, a code context.
    private const uint NamePart = 196659, Dot = 196660, EndOfName = 196661, AddContext = 131075, LastContext = 131079, RemoveContext = 131077;

    private static List<List<ReferenceNameEntry>> Detect(IReferenceDetector detector)
    {
      var names = new List<List<ReferenceNameEntry>>();
      detector.Detected += (sender, e) => names.Add(e.Value.ToList());
      return names;
    }

    private static bool Act(IReferenceDetector detector, uint action, params object[] args)
    {
      object result;
      return detector.DoAction(action, args, out result);
    }

    [Fact]
    public void ScriptNamesArePutTogetherFromTheParsersNameParts()
    {
      var detector = (IReferenceDetector)Create("Devart.SytaTor.ScriptSupport.Parsing.ReferenceDetector");
      var names = Detect(detector);
      // SELECT * FROM shop.dbo.orders JOIN customers
      Act(detector, NamePart, "shop", new TextSpan(14, 0, 18, 0));
      Act(detector, Dot, new TextSpan(18, 0, 19, 0));
      Act(detector, NamePart, "dbo", new TextSpan(19, 0, 22, 0));
      Act(detector, Dot, new TextSpan(22, 0, 23, 0));
      Act(detector, NamePart, "orders", new TextSpan(23, 0, 29, 0));
      // A name part that follows without a dot starts the next name.
      Act(detector, NamePart, "customers", new TextSpan(35, 0, 44, 0));
      Act(detector, EndOfName);

      Assert.Equal(2, names.Count);
      Assert.Equal(new[] { "shop", "dbo", "orders" }, names[0].Select(n => n.NamePart));
      Assert.Equal(new Point(23, 0), names[0][2].Span.Start);
      Assert.Equal(new[] { "customers" }, names[1].Select(n => n.NamePart));
      Assert.False(Act(detector, 0x50001));
    }

    [Fact]
    public void EachNamePartTakesTheContextInForceAtItsPosition()
    {
      var detector = (IReferenceDetector)Create("Devart.SytaTor.ScriptSupport.Parsing.ReferenceDetector");
      var names = Detect(detector);
      var column = (CodeContexts)3;
      var table = (CodeContexts)4;
      Act(detector, AddContext, column, new Point(7, 0));
      Act(detector, AddContext, table, new Point(14, 0));
      // A context that comes before the last one in the text is dropped.
      Act(detector, AddContext, (CodeContexts)9, new Point(10, 0));
      object last;
      detector.DoAction(LastContext, new object[0], out last);
      Assert.Equal(1, last);

      Act(detector, NamePart, "x", new TextSpan(0, 0, 1, 0));
      Act(detector, NamePart, "id", new TextSpan(7, 0, 9, 0));
      Act(detector, NamePart, "orders", new TextSpan(14, 0, 20, 0));
      // Leaving the table context: later names fall back to the column context.
      Act(detector, RemoveContext);
      Act(detector, NamePart, "total", new TextSpan(0, 1, 5, 1));
      detector.Reset();

      Assert.Equal(new[] { CodeContexts.None, column, table, column }, names.Select(n => n.Single().ContextId).ToArray());
    }

    // 016's select query analyzer: the names a select uses, each column matched to the FROM entries it may
    // come from (by alias, else by the table's last name parts; a bare name to all), empty owners filled.
    [Fact]
    public void SelectQueryAnalyzerMatchesEachColumnToTheTablesItMayComeFrom()
    {
      // SELECT o.id, total, customers.name, 'x', price * 2, [shop.eu]..customers.city FROM orders o, [shop.eu]..customers
      Func<string, ExpressionType, string, SelectedItemInfo> item = (name, type, alias) => new SelectedItemInfo { Name = name, Type = type, Alias = alias };
      var select = new Mock<ISelectExpression>();
      select.Setup(s => s.GetSelectList()).Returns(new[] { item("o.id", ExpressionType.ObjectNames, null), item("total", ExpressionType.ObjectNames, "[t]"),
        item("customers.name", ExpressionType.ObjectNames, null), item("'x'", ExpressionType.Text, null), item("price * 2", ExpressionType.CalculatedExpression, null),
        item("[shop.eu]..customers.city", ExpressionType.ObjectNames, null) });
      select.Setup(s => s.GetFromList()).Returns(new[] { item("orders", ExpressionType.ObjectNames, "o"), item("[shop.eu]..customers", ExpressionType.ObjectNames, null) });
      var language = new Mock<IDbLanguageService>();
      language.Setup(l => l.GetExpression(It.IsAny<string>(), StartParseRule.SelectExpression3, null)).Returns(select.Object);
      var converter = new Mock<ISchemaObjectNameConverter>();
      converter.SetupGet(c => c.IdentQuoteBegin).Returns("[");
      converter.SetupGet(c => c.IdentQuoteEnd).Returns("]");
      converter.Setup(c => c.ClearQuotes(It.IsAny<string>())).Returns((string n) => n == null ? null : n.Trim('[', ']'));
      var container = new Mock<IIocContainer>();
      container.Setup(c => c.Resolve<ISchemaObjectNameConverter>(It.IsAny<object[]>())).Returns(converter.Object);
      container.Setup(c => c.Resolve<IDbLanguageService>(It.IsAny<object[]>())).Returns(language.Object);

      IList<SelectItem> items = new SelectQueryAnalyzer(container.Object).Analyze("SELECT ...", null, new[] { "dbo" });

      Assert.Equal(new[] { "o" }, items[0].Parents.Select(p => p.Alias));
      Assert.Equal(new[] { "orders" }, items[0].Parents[0].FullName);
      Assert.Equal("t", items[1].Alias);
      Assert.Equal(2, items[1].Parents.Count);
      Assert.Equal(new[] { "shop.eu", "dbo", "customers" }, items[2].Parents.Single().FullName);
      Assert.Equal("'x'", items[3].ExpressionValue);
      Assert.True(items[4].IsComputed);
      // A column's empty owner is filled before it is matched: the whole table name must agree.
      Assert.Equal(new[] { "shop.eu", "dbo", "customers", "city" }, items[5].FullName);
      Assert.Equal("customers", items[5].Parents.Single().FullName[2]);
    }

    // A provider's part of the object builder, standing for any provider: the models of the kinds a script names.
    private class Builder : ScriptObjectBuilder
    {
      public Builder(IIocContainer container) : base(container) { }
      protected override void SetFunctionProperty(string propertyName, params object[] parameters) { }
      protected override void SetProcedureProperty(string propertyName, params object[] parameters) { }
      protected override void SetTableProperty(string propertyName, params object[] parameters) { }
      protected override T CreateDbObjectInstance<T>(string type, ILocation location, IList<string> names, params object[] parameters)
      {
        IDbObjectReference parent = GetRootReferenceByMember(names, DbObjectType.FromString(type));
        if (type == "Column")
          return (T)(DbObjectModel)new ColumnModel(null, null, location);
        if (type == "UniqueKey")
          return (T)(DbObjectModel)new UniqueKeyModel(null, null, location);
        if (type == "CheckConstraint")
          return (T)(DbObjectModel)new CheckConstraintModel(null, null, location);
        return (T)(type == "Database" ? new DatabaseModel(null) : new DbObjectModel(DbObjectType.FromString(type), null, parent, location));
      }
    }

    // SQL Server's language service, whose source parses the scripts and raises the builder's actions; a select's
    // parse (the select analyzer's) is SQL Server's, or the test's where it gives one.
    private class Language : Devart.SytaTor.SqlServer.SqlServerLanguageService
    {
      public static object Expression; // what the parse of a text answers (none: SQL Server's own parse)
      public override object GetExpression(string text, StartParseRule startRule, ISqlScriptState state) { return Expression ?? base.GetExpression(text, startRule, state); }
    }

    [Fact]
    public void ScriptsFolderIsReadIntoTheObjectsItsScriptsCreate()
    {
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(folder, "sub"));
      File.WriteAllText(Path.Combine(folder, "a.sql"), "CREATE TABLE orders (id int NOT NULL, note varchar)\nCREATE TABLE sales.customers (id int)");
      File.WriteAllText(Path.Combine(folder, "sub", "b.sql"), "CREATE TABLE items (code int)");
      File.WriteAllText(Path.Combine(folder, "notes.txt"), "CREATE TABLE skipped (id int)");
      try
      {
        // The shell's root container, as IocContainerService makes it from the exported registrations.
        var container = new IocContainer();
        container.SetDefaultNativeContainer();
        new Devart.SytaTor.ScriptSupport.IocModuleRegistration().Register(container);
        container.Register(typeof(Language), typeof(IDbLanguageService));
        container.Register(typeof(SqlSearchTests.NameConverter), typeof(ISchemaObjectNameConverter));
        container.Register(typeof(DataTypeHelper), typeof(IDataTypeHelper));
        container.Register(typeof(Builder), typeof(ScriptObjectBuilder));

        var connection = container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(folder));
        connection.DefaultOwners[DbObjectType.Database] = "shop";
        var mapper = container.Resolve<IObjectMapper>("FolderMapper", connection);
        IList<IDbObjectModel> models = mapper.Load(null, new RepositoryOptions(connection));

        // One database model a database, however many scripts name it; a qualified name makes its own.
        Assert.Equal(new[] { "Database shop", "Table orders", "Column id", "Column note", "Database sales", "Table customers", "Column id", "Table items", "Column code" },
          models.Select(m => m.ToString()).ToArray());
        var orders = models[1];
        Assert.Equal("shop", orders.Parent.Name);
        Assert.Equal("sales", models[5].Parent.Name);
        var id = (ColumnModel)models[2];
        Assert.Equal("orders", id.Parent.Name);
        Assert.False(id.Nullable);
        Assert.True(((ColumnModel)models[3]).Nullable);
        Assert.Equal("int", id.DataType.Name);
        Assert.EndsWith("a.sql", orders.Location.Moniker);
        Assert.EndsWith("b.sql", models[7].Location.Moniker);
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void UnnamedConstraintsAreSystemNamedAndNothingIsBuiltInsideABodyOrWhileDisabled()
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      new Devart.SytaTor.ScriptSupport.IocModuleRegistration().Register(container);
      container.Register(typeof(Language), typeof(IDbLanguageService));
      container.Register(typeof(SqlSearchTests.NameConverter), typeof(ISchemaObjectNameConverter));
      container.Register(typeof(DataTypeHelper), typeof(IDataTypeHelper));
      var connection = container.Resolve<IDbObjectSourceConnection>("ScriptSource", "", new ScriptLocation("s.sql", TextSpan.Empty, Guid.Empty));
      connection.DefaultOwners[DbObjectType.Database] = "shop";
      var builder = new Builder(container);
      IList<IDbObjectModel> models = builder.Build(connection, null, new RepositoryOptions(connection));
      // The parser's actions as a parse raises them (the test plays them to the builder).
      Action<uint, object[]> act = (id, args) => builder.DoAction(id, args);
      act(0x80003, new object[] { Point.Empty });
      act(0x80007, new object[] { "Table", new List<string> { "t" } });
      act(0x80003, new object[] { Point.Empty });
      act(0x80007, new object[] { "UniqueKey" });
      act(0x80006, new object[] { "IsPrimary" });
      act(0x80004, new object[] { Point.Empty });
      act(0x80003, new object[] { Point.Empty });
      act(0x80007, new object[] { "CheckConstraint", "ck" });
      act(0x80006, new object[] { "SetExpression", "a > 0" });
      act(0x80004, new object[] { Point.Empty });
      act(0x80004, new object[] { Point.Empty });
      act(0x80001, new object[] { false });
      act(0x80003, new object[] { Point.Empty });
      act(0x80007, new object[] { "Table", new List<string> { "hidden" } });
      act(0x80004, new object[] { Point.Empty });
      act(0x80001, new object[] { true });
      act(0x80003, new object[] { Point.Empty });
      act(0x80007, new object[] { "Procedure", new List<string> { "p" } });
      act(0x80010, new object[0]);
      act(0x80003, new object[] { Point.Empty });
      act(0x80007, new object[] { "Table", new List<string> { "inner" } });
      act(0x80004, new object[] { Point.Empty });
      act(0x80011, new object[0]);
      act(0x80004, new object[] { Point.Empty });

      var key = (UniqueKeyModel)models[2];
      Assert.Equal(new[] { "Database shop", "Table t", "UniqueKey " + key.Name, "CheckConstraint ck", "Procedure p" }, models.Select(m => m.ToString()).ToArray());
      Assert.True(key.IsSystemNamed && key.IsPrimary);
      Assert.True(Guid.TryParse(key.Name, out Guid unused));
      Assert.Equal("t", key.Parent.Name);
      var check = (CheckConstraintModel)models[3];
      Assert.False(check.IsSystemNamed);
      Assert.Equal("a > 0", check.LogicalExpression);
    }

    // The container as the start makes it: each exported script support registration (016's, and 017's SQL Server
    // builder and select analyzer) registered as IocContainerService registers the [IocRegistration] exports.
    private static IocContainer SqlServerContainer()
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      Type[] types;
      try { types = typeof(ScriptObjectBuilder).Assembly.GetTypes(); }
      catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); } // the WPF types don't load under Mono
      foreach (Type type in types.Where(t => t.Namespace != null && t.Namespace.StartsWith("Devart.SytaTor.ScriptSupport")
        && t.GetCustomAttributes(typeof(IocRegistrationAttribute), false).Any()))
        ((IIocModuleRegistration)Activator.CreateInstance(type)).Register(container);
      container.Register(typeof(Language), typeof(IDbLanguageService));
      container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter));
      container.Register(typeof(DataTypeHelper), typeof(IDataTypeHelper));
      return container;
    }

    [Fact]
    public void ScriptsFolderIsReadIntoSqlServerObjectsBy017sBuilder()
    {
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      // Parsed by SQL Server's own source over its tokens.
      File.WriteAllText(Path.Combine(folder, "orders.sql"), "CREATE TABLE sales.orders (id int IDENTITY(100, 5) NOT NULL CONSTRAINT pk PRIMARY KEY, total money,\n" +
        "  code varchar(max) NULL, CHECK (total > 0), CONSTRAINT fk FOREIGN KEY (code) REFERENCES dbo.codes (code) ON DELETE CASCADE)\nGO\nCREATE VIEW [sales].[recent] AS SELECT id FROM sales.orders\nGO\n" +
        "CREATE PROCEDURE dbo.fill @n int AS\nCREATE TABLE #t (a int)\nGO\nGRANT SELECT, INSERT ON sales.orders TO ann");
      try
      {
        IocContainer container = SqlServerContainer();
        Assert.IsType<Devart.SytaTor.ScriptSupport.SqlServer.SqlScriptObjectBuilder>(container.Resolve<ScriptObjectBuilder>());
        var connection = container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(folder));
        connection.DefaultOwners[DbObjectType.Database] = "shop";
        connection.DefaultOwners[DbObjectType.Schema] = "dbo";
        IList<IDbObjectModel> models = container.Resolve<IObjectMapper>("FolderMapper", connection).Load(null, new RepositoryOptions(connection));

        // A two-part name is schema.table under the default database; nothing is built in a routine's body (#t).
        var key = models.OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlUniqueKeyModel>().Single();
        var check = models.OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlCheckConstraintModel>().Single();
        Assert.Equal(new[] { "Database shop", "Schema sales", "Table orders", "Column id", "UniqueKey pk", "Column total", "Column code", "CheckConstraint " + check.Name,
          "ForeignKey fk", "View recent", "Column id", "Schema dbo", "Procedure fill", "Permission ", "Permission " }, models.Select(m => m.ToString()).ToArray());
        Assert.Equal("sales", models[2].Parent.Name);
        Assert.Equal("shop", models[2].Parent.Parent.Name);
        Assert.IsType<Devart.SytaTor.DbObjectModels.SqlServer.SqlTableModel>(models[2]);
        var id = (Devart.SytaTor.DbObjectModels.SqlServer.SqlColumnModel)models[3];
        Assert.True(id.IsIdentity);
        Assert.Equal(100, id.IdentitySeed);
        Assert.Equal(5, id.IdentityIncrement);
        Assert.False(id.Nullable);
        var total = (Devart.SytaTor.DbObjectModels.SqlServer.SqlColumnModel)models[5];
        Assert.False(total.IsIdentity);
        Assert.True(total.Nullable);
        Assert.Equal("money", total.DataType.Name);
        Assert.Equal("orders", total.Parent.Name);
        // A key or check in a column belongs to the table; an unnamed one is system-named.
        Assert.True(key.IsPrimary && !key.IsSystemNamed);
        Assert.Equal("orders", key.Parent.Name);
        Assert.True(check.IsSystemNamed);
        Assert.Equal("total > 0", check.LogicalExpression);
        IDbObjectModel fk = models[8];
        Assert.Equal("orders", fk.GetReference("FK_OwnColumn").Parent.Name);
        Assert.Equal(new[] { "dbo", "codes", "code" }, new[] { fk.GetReference("TargetObject").Parent.Name, fk.GetReference("TargetObject").Name, fk.GetReference("FK_ReferencesColumn").Name });
        Assert.Equal("sales", models[9].Parent.Name);
        Assert.Equal("dbo", models[12].Parent.Name);
        Assert.Equal(new[] { "ann SELECT orders", "ann INSERT orders" }, models.OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlPermissionModel>()
          .Select(p => p.Grantee.Name + " " + p.Permission + " " + p.Target.Name));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    // A column's defaults (named, unnamed, WITH VALUES) and CREATE INDEX, read by SQL Server's source into
    // 017's default constraints and index of the table; the binder links each default to its column.
    [Fact]
    public void DefaultsAndIndexesOfAScriptsFolderAreReadInto017sModels()
    {
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "orders.sql"), "CREATE TABLE orders (id int CONSTRAINT df_id DEFAULT (-1) NOT NULL, made datetime DEFAULT getdate() WITH VALUES)\nGO\n" +
        "CREATE UNIQUE NONCLUSTERED INDEX ix_made ON dbo.orders (made DESC, id)");
      try
      {
        IocContainer container = SqlServerContainer();
        var connection = container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(folder));
        connection.DefaultOwners[DbObjectType.Database] = "shop";
        connection.DefaultOwners[DbObjectType.Schema] = "dbo";
        IList<IDbObjectModel> models = container.Resolve<IObjectMapper>("FolderMapper", connection).Load(null, new RepositoryOptions(connection));

        var defaults = models.OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlDefaultConstraintModel>().ToArray();
        Assert.Equal(new[] { "(-1) False False id", "getdate() True True made" }, defaults.Select(d => string.Join(" ", d.Expression, d.IsSystemNamed, d.WithValues,
          d.GetReference("DefaultConstraint_Column").Name)));
        Assert.Equal("df_id", defaults[0].Name);
        var index = models.OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlRelationalIndexModel>().Single();
        Assert.True(index.IsUnique && !index.IsClustered);
        Assert.Equal("ix_made", index.Name);
        Assert.Equal("orders", index.GetReference("Parent").Name);
        Assert.Equal(new[] { "made True", "id False" }, index.SortOrders.Select(o => o.Key + " " + (o.Value == SortDirection.Descending)));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    private static IList<IDbObjectModel> BuildSqlServer(Action<Action<uint, object[]>> play)
    {
      IocContainer container = SqlServerContainer();
      var connection = container.Resolve<IDbObjectSourceConnection>("ScriptSource", "", new ScriptLocation("s.sql", TextSpan.Empty, Guid.Empty));
      connection.DefaultOwners[DbObjectType.Database] = "shop";
      connection.DefaultOwners[DbObjectType.Schema] = "dbo";
      ScriptObjectBuilder builder = container.Resolve<ScriptObjectBuilder>();
      IList<IDbObjectModel> models = builder.Build(connection, null, new RepositoryOptions(connection));
      play((id, args) => builder.DoAction(id, args));
      return models;
    }

    // GRANT: one permission model a grantee and permission, on the target at the database's level; with no
    // target, server permissions go to the server's logins and roles.
    [Fact]
    public void GrantMakesOnePermissionAGranteeAndPermissionAtTheTargetsLevel()
    {
      Func<object[][], IList<IDbObjectModel>> grant = properties => BuildSqlServer(act =>
      {
        act(0x80003, new object[] { Point.Empty });
        act(0x80007, new object[] { "Permission" });
        foreach (object[] property in properties)
          act(0x80006, property);
        act(0x80004, new object[] { new Point(40, 0) });
      });

      var onTable = grant(new[] { new object[] { "State", "GRANT" }, new object[] { "Permission", "SELECT", null }, new object[] { "Permission", "INSERT", null },
        new object[] { "Grantee", "ann" }, new object[] { "Grantee", "bob" }, new object[] { "Target", new List<string> { "dbo", "orders" }, null, null } })
        .OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlPermissionModel>().ToList();
      Assert.Equal(new[] { "ann SELECT", "ann INSERT", "bob SELECT", "bob INSERT" }, onTable.Select(p => p.Grantee.Name + " " + p.Permission));
      Assert.All(onTable, p => Assert.Equal(Devart.SytaTor.DbObjectModels.SqlServer.PermissionState.Grant, p.State));
      Assert.All(onTable, p => Assert.Equal(DbObjectType.Database, p.Parent.Type));
      Assert.All(onTable, p => Assert.Equal(DbObjectType.DatabasePrincipals, p.Grantee.Type));
      Assert.Equal("orders", onTable[0].Target.Name);

      var server = grant(new[] { new object[] { "State", "DENY" }, new object[] { "Permission", "CONNECT SQL", null }, new object[] { "Grantee", "guest_login" } })
        .OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlPermissionModel>().Single();
      Assert.Equal(Devart.SytaTor.DbObjectModels.SqlServer.PermissionState.Deny, server.State);
      Assert.Equal(DbObjectType.Server, server.Parent.Type);
      Assert.Equal(DbObjectType.ServerPrincipals, server.Grantee.Type);
    }

    // GRANT SELECT ON orders (id, total): the whole target's model and one more a column, each made once.
    [Fact]
    public void AGrantOnColumnsKeepsTheTargetsModelAndAddsOneAColumn()
    {
      var permissions = BuildSqlServer(act =>
      {
        act(0x80003, new object[] { Point.Empty });
        act(0x80007, new object[] { "Permission" });
        act(0x80006, new object[] { "State", "GRANT" });
        act(0x80006, new object[] { "Permission", "SELECT", null });
        act(0x80006, new object[] { "Grantee", "ann" });
        act(0x80006, new object[] { "Target", new List<string> { "dbo", "orders" }, new List<string> { "id", "total" }, null });
        act(0x80004, new object[] { new Point(40, 0) });
      }).OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlPermissionModel>().ToList();

      Assert.Equal(new[] { null, "id", "total" }, permissions.Select(p => p.TargetColumn == null ? null : p.TargetColumn.Name));
    }

    // CREATE DATABASE: sizes read with their units (a growth in %), and a primary filegroup that names no file
    // gets the default one, named after the database.
    [Fact]
    public void DatabaseFilesTakeTheirSizesAndAnEmptyPrimaryFilegroupGetsTheDefaultFile()
    {
      Func<string, string, IList<IDbObjectModel>> create = (database, file) => BuildSqlServer(act =>
      {
        act(0x80003, new object[] { Point.Empty });
        act(0x80007, new object[] { "Database", new List<string> { database } });
        act(0x80003, new object[] { Point.Empty });
        act(0x80007, new object[] { "Filegroup", new List<string>() });
        if (file != null)
        {
          act(0x80003, new object[] { Point.Empty });
          act(0x80007, new object[] { "DatabaseFile", new List<string> { file } });
          act(0x80006, new object[] { "Size", "10", "GB" });
          act(0x80006, new object[] { "Filegrowth", "20", "%" });
          act(0x80006, new object[] { "MaxSize", "", null });
          act(0x80004, new object[] { Point.Empty });
        }
        act(0x80004, new object[] { Point.Empty });
        act(0x80004, new object[] { Point.Empty });
      });
      Func<IList<IDbObjectModel>, Devart.SytaTor.DbObjectModels.SqlServer.SqlDbFileModel> fileOf = models => models.OfType<Devart.SytaTor.DbObjectModels.SqlServer.SqlDbFileModel>().Single();

      var given = fileOf(create("sales", "sales_data"));
      Assert.Equal("sales_data", given.Name);
      Assert.Equal(10, given.Size.Value);
      Assert.Equal(Devart.SytaTor.DbObjectModels.SqlServer.BinaryPrefixes.Gb, given.Size.Unit);
      Assert.Equal(Devart.SytaTor.DbObjectModels.SqlServer.BinaryPrefixes.Pers, given.Filegrowth.Unit);
      Assert.Null(given.MaxSize);
      Assert.Equal("PRIMARY", given.GetReference("Filegroup").Name);

      var byDefault = fileOf(create("stock", null));
      Assert.Equal("stock.mdf", byDefault.FileName);
      Assert.True(byDefault.IsPrimary);
      Assert.Equal(5, byDefault.Size.Value);
      Assert.Equal(Devart.SytaTor.DbObjectModels.SqlServer.BinaryPrefixes.Mb, byDefault.Filegrowth.Unit);
    }

    // 017's name resolution: SQL Server's part before a table name is its schema, filled with the default
    // schema (the second default owner); the database part, when written, stays as written.
    [Fact]
    public void SqlServerSelectAnalyzerFillsAnEmptySchemaWithTheDefaultSchema()
    {
      var select = new Mock<ISelectExpression>();
      select.Setup(s => s.GetSelectList()).Returns(new[] { new SelectedItemInfo { Name = "o.id", Type = ExpressionType.ObjectNames } });
      select.Setup(s => s.GetFromList()).Returns(new[] { new SelectedItemInfo { Name = "shop..orders", Type = ExpressionType.ObjectNames, Alias = "o" },
        new SelectedItemInfo { Name = "stock.items", Type = ExpressionType.ObjectNames } });
      Language.Expression = select.Object;
      try
      {
        IList<SelectItem> items = SqlServerContainer().Resolve<SelectQueryAnalyzer>().Analyze("SELECT ...", null, new[] { "shop", "dbo" });
        OwnerItem orders = items.Single().Parents.Single();
        Assert.Equal(new[] { "shop", "dbo", "orders" }, orders.FullName);
        Assert.Equal("o", orders.Alias);
      }
      finally
      {
        Language.Expression = null;
      }
    }

    // A view's columns are read from its SELECT by SQL Server's language service (the query builder's
    // statement parser answers 017's select analyzer): a name matched to its table by the alias, an aliased calculation.
    [Fact]
    public void AViewsColumnsAreReadFromItsSelectBySqlServersLanguageService()
    {
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "big.sql"), "CREATE VIEW sales.big WITH SCHEMABINDING AS\nSELECT o.id, o.total * 2 AS twice FROM sales.orders o WHERE o.total > 100;\nGO");
      try
      {
        IocContainer container = SqlServerContainer();
        container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerLanguageService), typeof(IDbLanguageService));
        var connection = container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(folder));
        connection.DefaultOwners[DbObjectType.Database] = "shop";
        connection.DefaultOwners[DbObjectType.Schema] = "dbo";
        IList<IDbObjectModel> models = container.Resolve<IObjectMapper>("FolderMapper", connection).Load(null, new RepositoryOptions(connection));

        Assert.Equal(new[] { "View big", "Column id", "Column twice" }, models.Skip(2).Select(m => m.ToString()).ToArray());
        IDbObjectReference source = models[3].References.OfType<DbObjectInaccurateReference>().Single().Candidates.Single();
        Assert.Equal(new[] { "id", "orders", "sales" }, new[] { source.Name, source.Parent.Name, source.Parent.Parent.Name });
        Assert.True(((Devart.SytaTor.DbObjectModels.SqlServer.SqlColumnModel)models[4]).IsComputed);
        Assert.Equal("big", models[4].Parent.Name);
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }
  }
}
