using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using RowComparisonDelegate = Devart.SytaTor.QueryProfiler.RowComparisonDelegate;
using ProfilerElement = Devart.SytaTor.QueryProfiler.ProfilerElement;
using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement;
using SqlProfiler = Devart.SytaTor.QueryProfiler.SqlProfiler;
using SqlProfilerHistory = Devart.SytaTor.QueryProfiler.SqlProfilerHistory;
using Xunit;

namespace Tests
{
  // The query profiler keeps its results in a history with a capacity (the oldest go first), and compares
  // two profiling results by merging their tables on a key column, one value column per result and the differences.
  public class QueryProfilerTests
  {
    private static ProfilerHistoryElement Result(string sql, int minute, float duration)
    {
      return new ProfilerHistoryElement(sql, new DateTime(2026, 12, 13, 22, minute, 0), duration, null,
        new IQueryProfilerElement[] { new ProfilerElement(ProfilerElementType.Plan, sql) });
    }

    private static DataTable StatusTable(params object[] namesAndValues)
    {
      DataTable table = new DataTable();
      table.Columns.Add(SqlProfiler.ColumnNameStatusName, typeof(string));
      table.Columns.Add(SqlProfiler.ColumnNameStatusValue, typeof(int));
      for (int i = 0; i < namesAndValues.Length; i += 2)
        table.Rows.Add(namesAndValues[i], namesAndValues[i + 1]);
      return table;
    }

    [Fact]
    public void History_KeepsTheNewestResultsUpToItsCapacity_AndTellsOfEachChange()
    {
      SqlProfilerHistory history = new SqlProfilerHistory(null) { Capacity = 2 };
      int changes = 0;
      history.Changed += (s, e) => changes++;
      ProfilerHistoryElement first = Result("select 1", 1, 0.5f), second = Result("select 2", 2, 0.25f), third = Result("select 3", 3, 1f);

      history.Add(first);
      history.Add(second);
      history.Add(third);

      Assert.Equal(new IQueryProfilerElement[] { second, third }, history);
      Assert.Equal(3, changes);
      Assert.Same(third, third.Elements[0].Parent);
      Assert.Equal(-1, ProfilerHistoryElement.CompareByDateAscending(second, third));
    }

    [Fact]
    public void History_LoweredCapacityTrimsOnce_ClearOfAnEmptyHistoryTellsNothing()
    {
      SqlProfilerHistory history = new SqlProfilerHistory(null);
      history.AddRange(new IQueryProfilerElement[] { Result("a", 1, 1), Result("b", 2, 1), Result("c", 3, 1) });
      int changes = 0;
      history.Changed += (s, e) => changes++;

      history.Capacity = 1;
      Assert.Equal(1, history.Count);
      Assert.Equal(1, changes);

      history.Clear();
      history.Clear();
      Assert.Equal(0, history.Count);
      Assert.Equal(2, changes);
    }

    [Fact]
    public void History_LoweredCapacity_KeepsTheNewestResults()
    {
      SqlProfilerHistory history = new SqlProfilerHistory(null);
      ProfilerHistoryElement first = Result("a", 1, 1), second = Result("b", 2, 1), third = Result("c", 3, 1);
      history.AddRange(new IQueryProfilerElement[] { first, second, third });

      history.Capacity = 2;

      Assert.Equal(new IQueryProfilerElement[] { second, third }, history);
    }

    [Fact]
    public void Compare_MergesTwoResultsOnTheKey_OneValueColumnEach_DifferencesAgainstTheFirst()
    {
      DataTable before = StatusTable("Handler_read_next", 10, "Select_scan", 1);
      DataTable after = StatusTable("Handler_read_next", 4, "Sort_rows", 7);
      RowComparisonDelegate compare = (key, x, y) =>
        x == null || y == null || x is DBNull || y is DBNull ? ProfilerDifference.Nonsignificant
        : (int)x > (int)y ? ProfilerDifference.Greater : (int)x < (int)y ? ProfilerDifference.Lesser : ProfilerDifference.Nonsignificant;

      DataTable merged = SqlProfiler.MergeTablesForComparison(new[] { before, after }, new[] { "value" }, 0, compare);

      Assert.Equal(new[] { "variable_name", "value1", "value2", SqlProfiler.ColumnNameIsDifferent },
        new[] { merged.Columns[0].ColumnName, merged.Columns[1].ColumnName, merged.Columns[2].ColumnName, merged.Columns[3].ColumnName });
      Assert.Equal(3, merged.Rows.Count);
      DataRow reads = merged.Select("variable_name = 'Handler_read_next'")[0];
      Assert.Equal(10, reads["value1"]);
      Assert.Equal(4, reads["value2"]);
      Assert.Equal(ProfilerDifference.Greater, ((IDictionary<int, ProfilerDifference>)reads[SqlProfiler.ColumnNameIsDifferent])[2]);
      DataRow sort = merged.Select("variable_name = 'Sort_rows'")[0];
      Assert.Equal(DBNull.Value, sort["value1"]);
      Assert.Equal(7, sort["value2"]);
      Assert.Throws<ArgumentException>(() => SqlProfiler.MergeTablesForComparison(new DataTable[0], new[] { "value" }, 0, compare));
    }
  }
}

namespace Tests
{
  using System.Linq;
  using System.Reflection;
  using System.Runtime.Remoting.Messaging;
  using System.Runtime.Remoting.Proxies;
  using Devart.Shell;
  using Devart.Shell.LanguageService;
  using Devart.SytaTor.LanguageService;
  using Devart.SytaTor.LanguageService.StatementExpressions;
  using Devart.SytaTor.QueryBuilder;

  // The query builder's SQL text, written by 004's SqlGenerator from a statement model of tables, joins,
  // columns, criteria, grouping and sorting.
  public class QueryBuilderTests : IDisposable
  {
    // The provider's container, where the clause editors find its formatter (SQL Server's, as 027 registers it).
    private static readonly Guid ProviderId = new Guid("5e7d0c7e-4a51-4f0e-9c3a-0b1d2e3f4a5b");
    private readonly object previousRoot = ServiceManager.TryGetService(typeof(IIocContainer).GUID);

    private readonly IocContainer root = new IocContainer();

    public QueryBuilderTests()
    {
      new IocContainer(ProviderId, root).RegisterSingletone<Devart.SytaTor.SqlServer.SqlServerCodeFormatter, Devart.SytaTor.CodeDom.ICodeFormatter>();
      ServiceManager.AddService(typeof(IIocContainer).GUID, root);
    }

    public void Dispose()
    {
      ServiceManager.AddService(typeof(IIocContainer).GUID, previousRoot ?? new IocContainer());
    }

    // The provider's generator: the language's operators and functions (the provider's language service stands in).
    private class Generator : SqlGenerator
    {
      public Generator() : base(Guid.Empty) { operators = new Operators(); functions = new Functions(); }
    }

    // An interface that answers each call by the function given.
    private class Fake : RealProxy
    {
      private readonly Func<IMethodCallMessage, object> answer;
      public Fake(Type type, Func<string, object> answer) : this((IMethodCallMessage call) => answer(call.MethodName), type) { }
      public Fake(Func<IMethodCallMessage, object> answer, Type type) : base(type) { this.answer = answer; }
      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        object result = answer(call);
        return result is Exception ? new ReturnMessage((Exception)result, call) : new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
      }
    }

    private static string Sql(SelectStatement statement)
    {
      return Provided(() => new Generator().Generate(statement, false));
    }

    // Made while the provider service answers the generator's language service.
    private static T Provided<T>(Func<T> make)
    {
      object language = new Fake(typeof(IDbLanguageService), m => null).GetTransparentProxy();
      object provider = new Fake(typeof(IDatabaseProvider), m => m == "CreateObject" ? language : null).GetTransparentProxy();
      Guid id = typeof(IDatabaseProviderService).GUID;
      object previous = ServiceManager.TryGetService(id);
      ServiceManager.AddService(id, new Fake(typeof(IDatabaseProviderService), m => provider).GetTransparentProxy());
      try
      {
        return make();
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(id, previous);
      }
    }

    private static MultiOperation Operation(string op, params Expression[] operands)
    {
      MultiOperation operation = new MultiOperation();
      operation.Operators.Add(op);
      foreach (Expression operand in operands)
        operation.Add(operand);
      return operation;
    }

    private static FromListItem Table(SelectStatement statement, string name, string alias)
    {
      FromListItem table = new FromListItem(name) { Alias = alias };
      statement.FromList.Add(table);
      return table;
    }

    [Fact]
    public void Generate_WritesTheSelectOfTablesJoinsColumnsCriteriaGroupingAndSorting()
    {
      SelectStatement statement = new SelectStatement(null, null);
      FromListItem customers = Table(statement, "Customers", "c");
      FromListItem orders = Table(statement, "Orders", "o");
      statement.JoinList.Add(new JoinItem { LeftJoinItem = customers, RightJoinItem = orders, JoinType = JoinType.LeftJoin,
        Condition = Operation("Equality", new Expression("c.Id"), new Expression("o.CustomerId")) });
      statement.SelectList.Add(new SelectListItem("c.Name") { Alias = "Customer" });
      statement.SelectList.Add(new SelectListItem("COUNT(o.Id)") { Alias = "Orders" });
      statement.WhereList = Operation("And", Operation("Equality", new Expression("c.Country"), new Expression("'DE'")),
        Operation("Greater", new Expression("o.Total"), new Expression("100")));
      statement.GroupList.Add(new GroupListItem("c.Name"));
      statement.HavingList = Operation("Greater", new FunctionOperation("COUNT", new Expression("o.Id")), new Expression("1"));
      statement.OrderList.Add(new GroupListItem("c.Name") { Order = OrderType.Desc });
      statement.OrderList.Add(new GroupListItem("Orders") { Order = OrderType.Asc });

      Assert.Equal("SELECT c.Name AS Customer, COUNT(o.Id) AS Orders FROM Customers c Left Outer Join Orders o ON c.Id = o.CustomerId"
        + " WHERE c.Country = 'DE' AND o.Total > 100 GROUP BY c.Name HAVING COUNT(o.Id) > 1 ORDER BY c.Name Desc, Orders", Sql(statement));
    }

    [Fact]
    public void Generate_ParenthesisesByPriority_ListsFreeTablesBeforeJoinChains_AndWritesSubqueries()
    {
      SelectStatement statement = new SelectStatement(null, null);
      statement.SelectList.Add(new SelectListItem("*"));
      statement.SelectList.Add(new SelectListItem("a.X"));
      FromListItem a = Table(statement, "A", "a"), b = Table(statement, "B", "b"), c = Table(statement, "C", "c");
      Table(statement, "D", null);
      statement.JoinList.Add(new JoinItem { LeftJoinItem = a, RightJoinItem = b, JoinType = JoinType.InnerJoin, Condition = new Expression("a.Id = b.Id") });
      statement.JoinList.Add(new JoinItem { LeftJoinItem = b, RightJoinItem = c, JoinType = JoinType.CrossJoin });
      SelectStatement subquery = new SelectStatement(null, null);
      Table(subquery, "E", null);
      MultiOperation or = Operation("Or", new Expression("a.X = 1"), new Expression("a.X = 2"));
      statement.WhereList = Operation("And", or, new FunctionOperation("EXISTS", subquery));

      Assert.Equal("SELECT *, a.X FROM D, A a Inner Join B b ON a.Id = b.Id Cross Join C c WHERE (a.X = 1 OR a.X = 2) AND EXISTS(SELECT *  FROM E)", Sql(statement));
      Assert.Equal("SELECT 1 FROM DUAL", Sql(new SelectStatement(null, null) { SelectList = { new SelectListItem("1") } }));
    }
      // A language service of the base's own parsing (the provider's formatter, sources and names are not asked for).
    private class Language : LanguageServiceBase
    {
      public override Devart.SytaTor.CodeDom.ICodeFormatter CreateFormatter() { throw new NotSupportedException(); }
      public override void GetDatabaseObjects(System.IO.TextReader reader, DbObjectsInfo info) { throw new NotSupportedException(); }
      public override Devart.Shell.LanguageService.IEditorSource CreateSource() { throw new NotSupportedException(); }
      public override ISchemaObjectNameConverter NameConverter { get { throw new NotSupportedException(); } }
      public override object GetExpression(string text, StartParseRule startRule, ISqlScriptState state) { throw new NotSupportedException(); }
      public override Guid ProviderId { get { return QueryBuilderTests.ProviderId; } }
    }

    private static object Parse(string text, CodeContext context = CodeContext.Unknown)
    {
      return ((IDbLanguageService)new Language()).GetExpression(text, context);
    }

    [Fact]
    public void GetExpression_LoadsAQueryTextIntoTheModel_ThatGeneratesTheSameSelect()
    {
      SelectStatement statement = (SelectStatement)Parse("select c.Name as Customer, COUNT(o.Id) Orders from Customers c left join Orders o on c.Id = o.CustomerId"
        + " where c.Country = 'DE' and o.Total > 100 group by c.Name having COUNT(o.Id) > 1 order by c.Name desc, Orders");

      Assert.Equal(JoinType.LeftJoin, statement.JoinList[0].JoinType);
      Assert.Equal("c", statement.JoinList[0].LeftJoinItem.Alias);
      Assert.Equal("Orders", statement.SelectList[1].Alias);
      Assert.Equal("SELECT c.Name AS Customer, COUNT(o.Id) AS Orders FROM Customers c Left Outer Join Orders o ON c.Id = o.CustomerId"
        + " WHERE c.Country = 'DE' AND o.Total > 100 GROUP BY c.Name HAVING COUNT(o.Id) > 1 ORDER BY c.Name Desc, Orders", Sql(statement));
    }

    [Fact]
    public void GetExpression_JoinsToTheTableTheConditionNames_KeepsPriorities_SubqueriesAndTheTextAfterTheClauses()
    {
      SelectStatement statement = (SelectStatement)Parse("SELECT DISTINCT a.* FROM A a JOIN B b ON a.Id = b.AId JOIN C c ON c.AId = a.Id, D"
        + " WHERE (a.X = 1 OR a.X - (2 - 1) = 0) AND a.Y IN (1, 2) AND NOT a.Z LIKE 'q%' AND a.W IS NOT NULL"
        + " AND EXISTS (SELECT 1 FROM E WHERE E.Id = a.Id) LIMIT 10");

      Assert.Same(statement.FromList[0], statement.JoinList[1].LeftJoinItem);
      Assert.Equal("SELECT DISTINCT a.* FROM D, A a Inner Join B b ON a.Id = b.AId Inner Join C c ON c.AId = a.Id WHERE (a.X = 1 OR a.X - (2 - 1) = 0)"
        + " AND a.Y IN (1, 2) AND NOT a.Z LIKE 'q%' AND a.W IS NOT NULL AND EXISTS(SELECT 1 FROM E WHERE E.Id = a.Id) LIMIT 10", Sql(statement));
    }

    [Fact]
    public void GetExpression_ReadsTheItemOrConditionItsPlaceTakes_AndRefusesTextItCannotRead()
    {
      Assert.Equal("Total", ((SelectListItem)Parse("o.Price * o.Quantity AS Total", CodeContext.SelectList)).Alias);
      Assert.Equal(OrderType.Desc, ((GroupListItem)Parse("o.Total DESC", CodeContext.OrderList)).Order);
      Assert.Equal("And", ((MultiOperation)Parse("a = 1 AND b <> 2", CodeContext.WhereList)).Operators[0]);
      Assert.Throws<ParsingFailException>(() => Parse("SELECT FROM t"));
      Assert.Throws<ParsingFailException>(() => Parse("SELECT a FROM t WHERE"));
      Assert.Throws<ParsingFailException>(() => Parse("SELECT 'a FROM t"));
      Assert.Throws<ParsingFailException>(() => Parse("c.Name AS", CodeContext.SelectList));
    }

    // The provider's name rules: names in double quotes, compared without case.
    private class Names : SchemaObjectNameConverter
    {
      public override string IdentQuoteBegin { get { return "\""; } }
      public override string IdentQuoteEnd { get { return "\""; } }
      public override string Validate(string name, ValidateOptions options) { return name; }
      public override string Build(params string[] parts) { return string.Join(".", parts); }
      public override int Compare(string name1, string name2, ValidateOptions options) { return string.Compare(name1, name2, StringComparison.OrdinalIgnoreCase); }
      public override bool IsEqual(string name1, string name2, ValidateOptions options) { return Compare(name1, name2, options) == 0; }
      public override string ClearQuotes(string name) { return name.Trim('"'); }
      public override string DoubleStringQuote(string text) { return text.Replace("'", "''"); }
    }

    // A database object (a table of columns, a column of its table) that answers its name, its table or its columns.
    private static T DbObject<T>(string name, object owner, params string[] columns)
    {
      List<IDbColumn> list = new List<IDbColumn>();
      object dbObject = new Fake(typeof(T), m => m == "get_Name" ? name : m == "get_Columns" ? list : m == "get_OwnerObject" ? owner
        : m == "get_DataType" ? new Fake(typeof(IDbColumnType), n => n == "get_Name" ? "int" : null).GetTransparentProxy() : null).GetTransparentProxy();
      foreach (string column in columns)
        list.Add(DbObject<IDbColumn>(column, dbObject));
      return (T)dbObject;
    }

    // A builder on that connection; its statement pages (diagram and clause editors) take the studio's services, which
    // stand in: its images and mocks of the rest where no other test set them, and the shell (invariant locale) and options.
    private static QueryBuilderControl Builder(IDataConnectionSupport connection = null)
    {
      if (!(ServiceManager.Images is Devart.Shell.Utils.ImageRepository)) // a mock left by another test can't make an image
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      // The shell and the options are always the builder's own: a mock left by another test has no locale or group.
      {
        var shell = new Moq.Mock<IShell> { DefaultValue = Moq.DefaultValue.Mock };
        shell.Setup(s => s.LocaleInfo).Returns(System.Globalization.CultureInfo.InvariantCulture);
        ServiceManager.AddService(typeof(IShell).GUID, shell.Object);
      }
      {
        var options = new Moq.Mock<IOptionService> { DefaultValue = Moq.DefaultValue.Mock };
        IOptionGroup group = new QueryBuilderModule().CreateOptionGroup("QueryBuilder");
        options.Setup(o => o.GetValue("QueryBuilder", Moq.It.IsAny<string>())).Returns((string g, string name) => group.GetValue(name));
        ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      }
      foreach (Type service in new[] { typeof(IFeaturesService), typeof(IVisualStyleService), typeof(IHelpService), typeof(ICommandService),
        typeof(IUIShell), typeof(IOptionService), typeof(IShortcutManager), typeof(ICommandBarService), typeof(IMessageService) })
        if (ServiceManager.GetService(service.GUID) == null)
        {
          var mock = (Moq.Mock)Activator.CreateInstance(typeof(Moq.Mock<>).MakeGenericType(service));
          mock.DefaultValue = Moq.DefaultValue.Mock;
          ServiceManager.AddService(service.GUID, mock.Object);
        }
      return Provided(() => new QueryBuilderControl(null) { ConnectionSupport = connection ?? Connection() });
    }

    // The connection of a database of Customers and Orders, as the provider's connection support answers the analyzer.
    private static IDataConnectionSupport Connection(IDatabaseProviderObjectFactory providerFactory = null)
    {
      Dictionary<string, IDbTable> tables = new Dictionary<string, IDbTable>(StringComparer.OrdinalIgnoreCase) {
        { "Customers", DbObject<IDbTable>("Customers", null, "Id", "Name", "Country") },
        { "Orders", DbObject<IDbTable>("Orders", null, "Id", "CustomerId", "Total") } };
      object language = new Language();
      object names = new Names();
      object factory = new Fake((IMethodCallMessage call) =>
        call.MethodName != "CreateObject" ? null : (string)call.Args[0] == "LanguageService" ? language : (string)call.Args[0] == "SchemaObjectNameConverter" ? names
        : (string)call.Args[0] == "Operators" ? new Operators() : (string)call.Args[0] == "SqlGenerator" ? Provided(() => new Generator()) : null, typeof(IDatabaseProviderObjectFactory)).GetTransparentProxy();
      factory = providerFactory ?? factory;
      return (IDataConnectionSupport)new Fake((IMethodCallMessage call) =>
        call.MethodName == "get_Factory" ? factory : call.MethodName != "CreateObjectByType" ? null : tables.ContainsKey((string)call.Args[0]) ? tables[(string)call.Args[0]]
        : (bool)call.Args[3] ? (object)new MessageException("No table " + call.Args[0]) : null, typeof(IDataConnectionSupport)).GetTransparentProxy();
    }

    [Fact]
    public void ResolveReferences_BindsALoadedQueryToItsTables_MovesWhereComparisonsOfTwoTablesIntoJoins()
    {
      IDataConnectionSupport connection = Connection();
      SelectStatement statement = (SelectStatement)Parse("select c.Name, COUNT(o.Id) Orders from Customers c, Orders o"
        + " where o.CustomerId = c.Id and Country = 'DE' group by c.Name order by Orders desc");

      new SelectStatementAnalyzer(connection).ResolveReferences(statement);

      Assert.Equal("Customers", ((IDbObject)statement.FromList[0].Reference).Name);
      Assert.Equal("Name", ((IDbObject)statement.SelectList[0].Reference).Name);
      Assert.Same(statement.FromList[0], statement.JoinList[0].RightJoinItem);
      Assert.Equal("SELECT c.Name, COUNT(o.Id) AS Orders FROM Orders o Inner Join Customers c ON o.CustomerId = c.Id"
        + " WHERE c.Country = 'DE' GROUP BY c.Name ORDER BY Orders Desc", Sql(statement));
    }

    [Fact]
    public void Analyze_RefusesNamesNoTableOrMoreThanOneTableGives_AndAliasesInWhere()
    {
      SelectStatementAnalyzer analyzer = new SelectStatementAnalyzer(Connection());
      Func<string, SelectStatement> load = text => { SelectStatement s = (SelectStatement)Parse(text); analyzer.ResolveReferences(s); return s; };

      Assert.Throws<AnalyzerException>(() => load("select c.Phone from Customers c"));
      Assert.Throws<AnalyzerException>(() => load("select Name from Clients"));
      Assert.Throws<AnalyzerException>(() => load("select Id from Customers c, Orders o"));
      Assert.Throws<AnalyzerException>(() => load("select c.Name N from Customers c where N = 'x'"));
      Assert.Throws<AnalyzerException>(() => load("select c.Name N, c.Id N from Customers c"));
      Assert.Equal("SELECT c.Name FROM Customers c", Sql(load("select c.Name from Customers c, dual")));
    }

    // Only the repeat of an equal item gets a generated alias: a further, different item keeps its own name.
    [Fact]
    public void Analyze_AliasesTheRepeatOfAnEqualItem_NotTheItemsAfterIt()
    {
      SelectStatement statement = (SelectStatement)Parse("select c.Name, c.Name, c.Id from Customers c");
      new SelectStatementAnalyzer(Connection()).ResolveReferences(statement);

      Assert.False(string.IsNullOrEmpty(statement.SelectList[1].Alias));
      Assert.True(string.IsNullOrEmpty(statement.SelectList[2].Alias));
    }

    [Fact]
    public void Analyze_ReadsWhatTheDesignerAddsClauseByClause_IntoTheSelectItBuilds()
    {
      SelectStatementAnalyzer analyzer = new SelectStatementAnalyzer(Connection());
      SelectStatement statement = new SelectStatement(new Language(), null);
      Func<SelectClauseType, string, Expression> read = (clause, text) => analyzer.Analyze(statement, clause, text, null);
      FromListItem customers = (FromListItem)read(SelectClauseType.FromList, "Customers");
      statement.FromList.Add(customers);
      FromListItem orders = (FromListItem)read(SelectClauseType.FromList, "Orders o");
      statement.FromList.Add(orders);
      Assert.Equal("Customers1", ((FromListItem)read(SelectClauseType.FromList, "Customers")).Alias);

      statement.JoinList.Add(new JoinItem { LeftJoinItem = customers, RightJoinItem = orders, JoinType = JoinType.LeftJoin,
        Condition = read(SelectClauseType.JoinList, "Customers.Id = o.CustomerId") });
      statement.SelectList.Add((SelectListItem)read(SelectClauseType.SelectList, "Name"));
      statement.SelectList.Add((SelectListItem)read(SelectClauseType.SelectList, "SUM(o.Total) AS Spent"));
      statement.WhereList = read(SelectClauseType.WhereList, "Country = 'DE' OR Total > 100");
      statement.GroupList.Add((GroupListItem)read(SelectClauseType.GroupList, "Name"));
      statement.OrderList.Add((GroupListItem)read(SelectClauseType.OrderList, "Spent DESC"));

      Assert.Equal("SELECT Customers.Name, SUM(o.Total) AS Spent FROM Customers Left Outer Join Orders o ON Customers.Id = o.CustomerId"
        + " WHERE Customers.Country = 'DE' OR o.Total > 100 GROUP BY Customers.Name ORDER BY Spent Desc", Sql(statement));
      Assert.Throws<AnalyzerException>(() => read(SelectClauseType.WhereList, "Spent > 1"));
    }

    [Fact]
    public void Actions_AddTwoTablesAJoinColumnsACriterionAndASort_IntoTheBuildersSqlText_WithUndoAndRedo()
    {
      QueryBuilderControl builder = Builder();
      Func<ISelectStatementUndoUnit, HResult> run = action => action.Do(builder.UndoManager);
      SelectStatement statement = builder.CurrentSelectStatement;
      int changes = 0;
      statement.Changed += (s, e) => changes++;

      Assert.Equal(HResult.OK, run(new Devart.SytaTor.QueryBuilder.Action<IDbObject>(ActionType.Insert, null, DbObject<IDbTable>("Customers", null), builder)));
      run(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertTable, null, "Orders o", builder));
      MultiOperation on = Operation("Equality", new Expression("Customers.Id"), new Expression("o.CustomerId"));
      run(new Devart.SytaTor.QueryBuilder.Action<Expression>(ActionType.AddJoinWithoutCondition,
        new JoinItem { LeftJoinItem = statement.FromList[0], RightJoinItem = statement.FromList[1], JoinType = JoinType.LeftJoin }, on, builder));
      run(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SelectField, null, "Customers.Name", string.Empty, builder));
      run(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SelectField, null, "o.Total", string.Empty, builder));
      Assert.Equal(HResult.False, run(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeFilter, null, "", builder)));
      run(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeFilter, null, "Country = 'DE'", builder));
      Expression total = new Expression(null) { Reference = statement.SelectList[1].Reference, ParentExpression = statement.FromList[1] };
      run(new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.SetOrderType, total, OrderType.Desc, string.Empty, builder));

      string sql = "SELECT Customers.Name, o.Total FROM Customers Left Outer Join Orders o ON Customers.Id = o.CustomerId WHERE Customers.Country = 'DE'";
      Assert.Equal(sql + " ORDER BY o.Total Desc", builder.GetStatementText(null));
      Assert.Equal(7, changes);
      builder.UndoManager.UndoTo(null);
      builder.UndoManager.UndoTo(null);
      Assert.Equal("SELECT Customers.Name, o.Total FROM Customers Left Outer Join Orders o ON Customers.Id = o.CustomerId", builder.GetStatementText(null));
      builder.UndoManager.RedoTo(null);
      builder.UndoManager.RedoTo(null);
      Assert.Equal(sql + " ORDER BY o.Total Desc", builder.GetStatementText(null));
      Assert.Throws<AnalyzerException>(() => run(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SelectField, null, "o.Phone", builder)));
      Assert.Equal(2, statement.SelectList.Count);

      Assert.False(builder.ParseText("SELECT FROM Orders"));
      Assert.True(builder.ParseText("select Name from Customers c where Country = 'DE'"));
      Assert.Equal("SELECT c.Name FROM Customers c WHERE c.Country = 'DE'", builder.GetStatementText(null));
    }

    // A column's Function cell gives its item the text with the function (the alias kept), an unchecked column leaves
    // the select list, and a table dropped or pasted on the diagram joins FROM; all three are undone.
    [Fact]
    public void Actions_SetAColumnsFunctionKeepingItsAlias_TakeAColumnOut_AndAddADroppedTable()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name, c.Id AS Code from Customers c"));
      SelectStatement statement = builder.CurrentSelectStatement;
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetFunction, statement.SelectList[1], "COUNT(c.Id)", string.Empty, builder));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.RemoveFromSelectList, statement.SelectList[0], null, builder));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.DropTable, null, "Orders", string.Empty, builder));
      Assert.Equal("SELECT COUNT(c.Id) AS Code FROM Customers c, Orders", builder.GetStatementText(null));
      for (int i = 0; i < 3; i++)
        builder.UndoManager.UndoTo(null);
      Assert.Equal("SELECT c.Name, c.Id AS Code FROM Customers c", builder.GetStatementText(null));
    }

    // A left click on a column's check box in the diagram (the diagram's hit test at the 12×12 box in the column's row)
    // picks the column into the select list and a second one takes it out; the Where editor's add button adds a clause
    // on the first column of the query's tables (the editor's columns are the FROM items' own).
    [Fact]
    public void Diagram_ColumnsCheckBoxClickPicksTheColumn_AndTheWhereEditorAddsAClauseOnAColumnOfTheTables()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name from Customers c"));
      object view = typeof(QueryBuilderControl).GetProperty("View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(builder);
      var diagram = (Devart.Diagram.Diagram)view.GetType().GetProperty("Diagram", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
      Devart.Diagram.Controller field = diagram.ControllerService.Controllers.First(c => (c.Model as IFieldModel)?.Name == "Country");
      var box = (Devart.Diagram.ShapeBase)((Devart.Diagram.Controller)field.GetType().GetField("cbInSelect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field)).Shape;
      var port = diagram.ControllerService.InteractionService.ViewPortService;
      Action click = () => typeof(System.Windows.Forms.Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(diagram.ViewService.DrawService.DiagramControl,
        new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, (int)((box.WorldBounds.Left + 6 - port.Location.XValue) * port.Scale),
          (int)((box.WorldBounds.Top + 6 - port.Location.YValue) * port.Scale), 0) });
      click();
      Assert.Equal("SELECT c.Name, c.Country FROM Customers c", builder.GetStatementText(null));
      click();
      Assert.Equal("SELECT c.Name FROM Customers c", builder.GetStatementText(null));

      var where = new WhereEditorControl(builder, EditorType.Where);
      where.SynchronizeWithControls();
      where.AddClause(where.RootNode);
      Assert.Equal("c.Id", ((DevExpress.LegacyFiltering.ClauseNode)where.RootNode.SubNodes[0]).FirstOperand.PropertyName);
    }

    // The Where tab's added clause gets its value in an editor opened over the value: the value closed with Enter puts
    // the tree into the WHERE (through MakeInsertConditionAction), quoted as text.
    [Fact]
    public void WhereEditor_ValueTypedInTheClausesEditor_WritesTheWhereClause()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name from Customers c"));
      var where = new WhereEditorControl(builder, EditorType.Where);
      where.SynchronizeWithControls();
      where.AddClause(where.RootNode);
      var clause = (DevExpress.LegacyFiltering.ClauseNode)where.RootNode.SubNodes[0];
      where.FocusInfo = new DevExpress.LegacyFiltering.FilterControlFocusInfo(clause, clause.BaseElementsNumber);
      typeof(DevExpress.LegacyFiltering.FilterControl).GetMethod("ShowValueEditor", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(where, new object[] { clause, new System.Drawing.Rectangle(10, 10, 60, 16) });
      Assert.NotNull(where.ActiveEditor);
      where.ActiveEditor.EditValue = "A%";
      where.CloseValueEditor(true);
      Assert.Null(where.ActiveEditor);
      Assert.Equal("SELECT c.Name FROM Customers c WHERE c.Id LIKE 'A%'", builder.GetStatementText(null));
    }

    // The value editor over a clause's value, closed with the value given: the clause's tree goes to the statement.
    private static void EditValue(CriteriaEditorControl editor, DevExpress.LegacyFiltering.ClauseNode clause, int operand, string value)
    {
      editor.FocusInfo = new DevExpress.LegacyFiltering.FilterControlFocusInfo(clause, clause.BaseElementsNumber + operand);
      typeof(DevExpress.LegacyFiltering.FilterControl).GetMethod("ShowValueEditor", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(editor, new object[] { clause, new System.Drawing.Rectangle(10, 10, 60, 16) });
      editor.ActiveEditor.EditValue = value;
      editor.CloseValueEditor(true);
    }

    // The Where tab's tree is drawn one line a node, so that a click on the second clause's value opens the editor over
    // that value; the comparison (=) built from the statement is written back with the new value.
    [Fact]
    public void WhereEditor_TreeDrawnOneLineANode_AClickOnTheSecondClausesValueEditsIt()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name from Customers c where c.Id = 1 and c.Name = 'B'"));
      var where = new WhereEditorControl(builder, EditorType.Where) { Width = 400, Height = 200 };
      where.SynchronizeWithControls();
      using (var bitmap = new System.Drawing.Bitmap(400, 200))
      using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
        typeof(System.Windows.Forms.Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
          .Invoke(where, new object[] { new System.Windows.Forms.PaintEventArgs(graphics, where.ClientRectangle) });
      var second = (DevExpress.LegacyFiltering.ClauseNode)where.RootNode.SubNodes[1];
      Assert.True(second.ViewInfo.TextBounds.Top >= ((DevExpress.LegacyFiltering.Node)where.RootNode.SubNodes[0]).ViewInfo.TextBounds.Bottom);
      var label = second.LabelInfo.ViewInfo;
      System.Drawing.Rectangle value = Enumerable.Range(0, label.Count).Select(i => label[i])
        .First(item => (item.InfoText.Tag as DevExpress.LegacyFiltering.NodeElement)?.Type == DevExpress.LegacyFiltering.ElementType.Value).Bounds;
      typeof(System.Windows.Forms.Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(where,
        new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, value.X + 2, value.Y + value.Height / 2, 0) });
      Assert.Same(second, where.FocusInfo.Node);
      where.ActiveEditor.EditValue = "C";
      where.CloseValueEditor(true);
      Assert.Equal("SELECT c.Name FROM Customers c WHERE c.Id = 1 AND c.Name = 'C'", builder.GetStatementText(null));
    }

    // The criteria trees write what they show: a NOT group and an IN list read from the WHERE and written back, a text
    // operator as a LIKE pattern in the HAVING, and a join's condition into its ON.
    [Fact]
    public void CriteriaEditors_WriteNotGroupsInListsAndTextOperators_TheHavingAndAJoinsOn()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name from Customers c where not (c.Id in (1, 2) or c.Name not like 'A%')"));
      var where = new WhereEditorControl(builder, EditorType.Where);
      where.SynchronizeWithControls();
      Assert.Equal("NotOr", where.RootNode.NodeType.ToString());
      EditValue(where, (DevExpress.LegacyFiltering.ClauseNode)where.RootNode.SubNodes[0], 1, "3");
      Assert.Equal("SELECT c.Name FROM Customers c WHERE NOT (c.Id IN (1, 3) OR NOT c.Name LIKE 'A%')", builder.GetStatementText(null));

      Assert.True(builder.ParseText("select c.Name, count(c.Id) from Customers c group by c.Name having count(c.Id) > 1"));
      var having = new WhereEditorControl(builder, EditorType.Having);
      having.SynchronizeWithControls();
      having.AddClause(having.RootNode);
      var added = (DevExpress.LegacyFiltering.ClauseNode)having.RootNode.SubNodes[1];
      added.FirstOperand = new DevExpress.Data.Filtering.OperandProperty("c.Name");
      added.Operation = DevExpress.LegacyFiltering.ClauseType.BeginsWith;
      EditValue(having, added, 0, "B");
      Assert.Equal("SELECT c.Name, count(c.Id) AS Expr1 FROM Customers c GROUP BY c.Name HAVING count(c.Id) > 1 AND c.Name LIKE 'B%'", builder.GetStatementText(null));

      Assert.True(builder.ParseText("select c.Name, o.Total from Customers c join Orders o on o.CustomerId = c.Id"));
      var joins = new JoinEditorControl(builder);
      joins.SynchronizeWithControls();
      var join = (DevExpress.LegacyFiltering.GroupNode)joins.RootNode.SubNodes[0];
      joins.AddClause(join);
      EditValue(joins, (DevExpress.LegacyFiltering.ClauseNode)join.SubNodes[1], 0, "c.Country");
      Assert.Equal("SELECT c.Name, o.Total FROM Customers c Inner Join Orders o ON c.Id = o.CustomerId AND c.Id LIKE c.Country", builder.GetStatementText(null));
      Assert.Equal(2, ((DevExpress.LegacyFiltering.GroupNode)((DevExpress.LegacyFiltering.GroupNode)joins.RootNode.SubNodes[0]).SubNodes[0]).SubNodes.Count);
    }

    // The Group By tab's buttons, as the tabbed editor shows the statement after each: a column moved right leaves the
    // column list, two grouped columns change places, one goes back and an expression is added; the Order By tab's sort
    // button turns an item's order.
    [Fact]
    public void GroupByTab_ButtonsMoveSwapTakeOutAndAddAnExpression_TheOrderByTabsSortButtonTurnsTheOrder()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name, c.Country from Customers c"));
      Type type = typeof(GridEditor).Assembly.GetType("Devart.SytaTor.QueryBuilder.GroupEditor");
      Func<StatementEditor, string, object> field = (editor, name) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
      Action<StatementEditor, string> click = (editor, name) => { ((DevExpress.XtraEditors.SimpleButton)field(editor, name)).PerformClick(); editor.Synchronize(); };
      using (var form = new System.Windows.Forms.Form { Width = 600, Height = 400 })
      {
        var groupBy = (StatementEditor)Activator.CreateInstance(type, builder, EditorType.GroupBy);
        var orderBy = (StatementEditor)Activator.CreateInstance(type, builder, EditorType.OrderBy);
        form.Controls.Add(groupBy);
        form.Controls.Add(orderBy);
        form.Show();
        groupBy.Synchronize();
        click(groupBy, "btMoveRight");
        click(groupBy, "btMoveRight");
        Assert.Equal("SELECT c.Name, c.Country FROM Customers c GROUP BY c.Name, c.Country", builder.GetStatementText(null));
        Assert.DoesNotContain(((DevExpress.XtraEditors.ListBoxControl)field(groupBy, "lbxColumns")).Items.Cast<object>(), item => item.ToString().Contains("Name"));
        ((DevExpress.XtraEditors.ListBoxControl)field(groupBy, "lbxGrouping")).SelectedIndex = 1;
        click(groupBy, "btMoveUp");
        Assert.Equal("SELECT c.Name, c.Country FROM Customers c GROUP BY c.Country, c.Name", builder.GetStatementText(null));
        click(groupBy, "btMoveLeft");
        ((DevExpress.XtraEditors.TextEdit)field(groupBy, "edExpression")).Text = "c.Id";
        click(groupBy, "btAdd");
        Assert.Equal("SELECT c.Name, c.Country FROM Customers c GROUP BY c.Name, c.Id", builder.GetStatementText(null));
        orderBy.Synchronize();
        click(orderBy, "btMoveRight");
        click(orderBy, "btSort");
        Assert.Equal("SELECT c.Name, c.Country FROM Customers c GROUP BY c.Name, c.Id ORDER BY c.Name Desc", builder.GetStatementText(null));
      }
    }

    // The Selection tab's Sort cell of a select item orders the query by the item's column, and the Group By tab groups it.
    [Fact]
    public void Actions_SortCellOfASelectItem_OrdersByItsColumn_AndTheGroupByTabGroupsByIt()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name from Customers c"));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.SetOrder, builder.CurrentSelectStatement.SelectList[0], OrderType.Desc, string.Empty, builder));
      Assert.Equal("SELECT c.Name FROM Customers c ORDER BY c.Name Desc", builder.GetStatementText(null));
      // The Group By tab's column moved right groups the query by it.
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.AddGroup, builder.CurrentSelectStatement.SelectList[0], string.Empty, string.Empty, builder));
      Assert.Equal("SELECT c.Name FROM Customers c GROUP BY c.Name ORDER BY c.Name Desc", builder.GetStatementText(null));
    }

    // The Selection tab's grid: a second press on the focused Sort cell opens its list, and Enter on a sort orders the
    // query; the editor that the reload of the rows closed is not validated again, and no error follows.
    [Fact]
    public void SelectionGrid_SecondPressOnTheSortCellOpensItsEditor_AndEnterOrdersTheQuery()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name, c.Id from Customers c"));
      var editor = (GridEditor)Activator.CreateInstance(typeof(GridEditor).Assembly.GetType("Devart.SytaTor.QueryBuilder.SelectionEditor"), builder);
      using (var form = new System.Windows.Forms.Form { Width = 1000, Height = 500 })
      {
        editor.Dock = System.Windows.Forms.DockStyle.Fill;
        form.Controls.Add(editor);
        form.Show();
        editor.Synchronize();
        var view = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(GridEditor).GetField("dataGridView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
        object info = view.GetType().GetField("viewInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        var cell = (System.Drawing.Rectangle)info.GetType().GetMethod("GetCellBounds").Invoke(info, new object[] { 0, view.Columns[4] });
        Action press = () => view.GetType().GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view,
          new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0) });
        press();
        Assert.Null(view.ActiveEditor);
        press();
        view.ActiveEditor.EditValue = "Descending";
        view.ActiveEditor.IsModified = true;
        typeof(System.Windows.Forms.Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view.ActiveEditor,
          new object[] { new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Enter) });
        Assert.Null(view.ActiveEditor);
        Assert.Equal("SELECT c.Name, c.Id FROM Customers c ORDER BY c.Name Desc", builder.GetStatementText(null));
      }
    }

    // An ORDER BY entry with no direction sorts ascending, and the Selection tab's Sort cell says so.
    [Fact]
    public void SelectionGrid_SortCellOfAnOrderWithNoDirection_ShowsAscending()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name, c.Id from Customers c order by c.Name, c.Id desc"));
      var editor = (GridEditor)Activator.CreateInstance(typeof(GridEditor).Assembly.GetType("Devart.SytaTor.QueryBuilder.SelectionEditor"), builder);
      using (var form = new System.Windows.Forms.Form { Width = 1000, Height = 500 })
      {
        editor.Dock = System.Windows.Forms.DockStyle.Fill;
        form.Controls.Add(editor);
        form.Show();
        editor.Synchronize();
        var view = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(GridEditor).GetField("dataGridView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
        Assert.Equal("Ascending", view.GetRowCellValue(0, view.Columns[4]));
        Assert.Equal("Descending", view.GetRowCellValue(1, view.Columns[4]));
      }
    }

    // Giving the builder its connection before anything was designed changes no undo stack, so the document (which
    // writes the design's text back on a change) keeps its text.
    [Fact]
    public void Builder_GivenItsConnectionWithNothingDone_TellsOfNoChange()
    {
      QueryBuilderControl builder = Builder();
      int changes = 0;
      builder.UndoManager.Changed += (s, e) => changes++;
      builder.ConnectionSupport = Connection();
      Assert.Equal(0, changes);
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertTable, null, "Orders o", builder));
      builder.ConnectionSupport = Connection();
      Assert.Equal(2, changes);
    }

    // The builder opens its root statement's page (004's statement control with its diagram and clause editors), and
    // tables of my own put into the statement give its SELECT text.
    [Fact]
    public void Page_OfTheRootStatement_WithTheSelectTextOfItsTables()
    {
      QueryBuilderControl builder = Builder();
      object page = typeof(QueryBuilderControl).GetProperty("CurrentPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(builder);
      Assert.Same(builder.RootStatement, page.GetType().GetProperty("Statement").GetValue(page));
      Assert.NotNull(typeof(QueryBuilderControl).GetProperty("View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(builder));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<IDbObject>(ActionType.Insert, null, DbObject<IDbTable>("Customers", null), builder));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertTable, null, "Orders o", builder));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SelectField, null, "o.Total", string.Empty, builder));
      Assert.Equal("SELECT o.Total FROM Customers, Orders o", builder.GetStatementText(null));
      // The page follows the statement: its diagram shows a table a FROM item, also after an undo.
      Func<int> tables = () => { object view = typeof(QueryBuilderControl).GetProperty("View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(builder);
        return ((System.Collections.ICollection)view.GetType().GetMethod("GetTables").Invoke(view, null)).Count; };
      Assert.Equal(2, tables());
      builder.UndoManager.UndoTo(null);
      builder.UndoManager.UndoTo(null);
      Assert.Equal(1, tables());
    }

    [Fact]
    public void Builder_AsTheDocumentsDesignView_TellsOfItsDocumentAndChanges_GivesAColumnsFilter_AndClears()
    {
      QueryBuilderControl builder = Builder();
      new QueryBuilderControl(null).StartDesign(false); // a Design view with no connection yet shows an empty page
      IQueryBuilder design = builder;
      int assigned = 0, changes = 0;
      builder.DocumentAssigned += (s, e) => assigned++;
      builder.Changed += (s, e) => changes++;
      ((IDocumentViewControl)builder).Document = null;
      design.Database = "Sales";
      Assert.True(design.ParseText("select Name, Country from Customers c where Country = 'DE'"));
      Assert.Equal("Sales", builder.RootStatement.Analyzer.ScriptState.Database);
      Assert.True(((IDocumentViewControl)builder).HasDataToSerialize);
      SelectStatement statement = builder.CurrentSelectStatement;
      FilterInfo filter = statement.ExtractFilter(statement.SelectList[1]);
      Assert.Equal("=", filter.OperatorText);
      Assert.Equal("'DE'", builder.SqlGenerator.Generate(filter.Constant));
      Assert.Null(statement.ExtractFilter(statement.SelectList[0]));
      Assert.Equal("c", statement.FromList[0].TableInfo.Identifier);
      Assert.Equal(3, statement.FromList[0].TableInfo.Columns.Count);
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SelectField, null, "c.Id", string.Empty, builder));
      design.Clear();
      Assert.True(design.IsEmpty);
      Assert.Equal(1, assigned);
      Assert.Equal(1, changes);
    }

    // On a SQL Server connection the builder takes SQL Server's name rules, the operators and SQL Server's generator from
    // the provider's own factory (037's), which made none of them before (the builder threw NotSupportedException).
    [Fact]
    public void Builder_OnASqlServerConnection_WritesItsSelectWithTheProvidersFactory()
    {
      new IocContainer(new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440"), root).RegisterSingletone(typeof(Language), typeof(IDbLanguageService)); // 055 Constants.SqlProviderId
      QueryBuilderControl builder = Builder(Connection(new Devart.SytaTor.SqlServer.SqlProviderObjectFactory(null)));
      Assert.IsType<Devart.SytaTor.SqlServer.SqlServerNameConverter>(builder.RootStatement.NameConverter);
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertTable, null, "Orders o", builder));
      builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeFilter, null, "Total > 100 AND Id < 5", builder));
      Assert.Equal("SELECT *  FROM Orders o WHERE o.Total > 100 AND o.Id < 5", builder.GetStatementText(null));
      Assert.IsType<Devart.SytaTor.SqlServer.SqlServerSqlGenerator>(builder.SqlGenerator);
    }

    // On a MySQL connection (made by the MySQL container's factory, as the start registers it) the builder binds a loaded
    // query to tables, columns and keys read from MariaDB's information_schema, adds a table of it, writes its SELECT
    // text, and refuses a table the database does not hold.
    [Fact]
    public void Builder_OnAMySqlConnection_BindsItsQueryToTablesReadFromMariaDb_AndWritesItsSelect()
    {
      IIocContainer mySql = new IocContainer(new Guid("C5A0B136-CDED-4A8B-A374-957139FDACE2"), root); // Constants.MySqlProviderId
      new Devart.SytaTor.MySql.MySqlIocModuleRegistration().Register((IIocContainerBuilder)mySql);
      object factory = mySql.Resolve<IDatabaseProviderObjectFactory>();
      var support = (IDataConnectionSupport)((IFactory)factory).CreateObject("DataConnectionSupport");
      Guid id = typeof(IDatabaseProviderService).GUID;
      object previous = ServiceManager.TryGetService(id);
      ServiceManager.AddService(id, new Fake(typeof(IDatabaseProviderService), m => new Fake(typeof(IDatabaseProvider), n => factory).GetTransparentProxy()).GetTransparentProxy());
      try
      {
        Assert.Same(factory, support.Factory); // the connection's factory, kept from here on
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(id, previous);
        else
          ServiceManager.RegisterService(id, i => null);
      }
      QueryBuilderControl builder = Builder(support); // with the shell that the connection string asks
      support.ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
      support.Open();
      try
      {
        QueryHelper.ExecuteNonQuery(support, "CREATE TABLE IF NOT EXISTS qbt_authors (id INT PRIMARY KEY, name VARCHAR(40))");
        QueryHelper.ExecuteNonQuery(support, "CREATE TABLE IF NOT EXISTS qbt_books (id INT PRIMARY KEY, author_id INT, title VARCHAR(60),"
          + " CONSTRAINT fk_qbt_books_author FOREIGN KEY (author_id) REFERENCES qbt_authors (id))");
        Assert.True(builder.ParseText("select a.name, title from qbt_authors a join qbt_books b on b.author_id = a.id where title like 'E%'"));
        SelectStatement statement = builder.CurrentSelectStatement;
        Assert.Equal("varchar(60)", ((IDbColumn)statement.SelectList[1].Reference).DataType.GetTypeString());
        Assert.Equal(new[] { "ForeignKey", "Primary" }, statement.FromList[1].TableInfo.Constraints.Cast<IDbConstraint>().Select(c => c.Type));
        builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertTable, null, "studio_test.qbt_authors a2", builder));
        builder.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SelectField, null, "a2.id", string.Empty, builder));
        Assert.Equal("SELECT a.name, b.title, a2.id FROM studio_test.qbt_authors a2, studio_test.qbt_authors a"
          + " Inner Join studio_test.qbt_books b ON a.id = b.author_id WHERE b.title LIKE 'E%'", builder.GetStatementText(null));
        Assert.Throws<AnalyzerException>(() => builder.ParseText("select id from qbt_none"));
      }
      finally
      {
        QueryHelper.ExecuteNonQuery(support, "DROP TABLE IF EXISTS qbt_books, qbt_authors");
        support.Dispose();
      }
    }

    // The SQL Server provider's New Query command (its group's NewQuery, 002's handler) opens a new SQL document in
    // its Design view, the query builder.
    [Fact]
    public void NewQuery_OfTheSqlServerProvider_OpensANewSqlDocumentInItsDesignView()
    {
      var options = new Moq.Mock<IOptionService> { DefaultValue = Moq.DefaultValue.Mock };
      options.Setup(o => o.GetValue("Document", "WriteToSqlLog")).Returns(false);
      var documents = new Moq.Mock<IDocumentService>();
      Type[] replaced = { typeof(IOptionService), typeof(IDocumentService), typeof(IWindowService), typeof(ICommandService), typeof(IModuleManager) };
      object[] previous = Array.ConvertAll(replaced, t => ServiceManager.TryGetService(t.GUID));
      object[] mocks = { options.Object, documents.Object, new Moq.Mock<IWindowService>().Object, new Moq.Mock<ICommandService>().Object, new Moq.Mock<IModuleManager>().Object };
      for (int i = 0; i < replaced.Length; i++)
        ServiceManager.AddService(replaced[i].GUID, mocks[i]);
      try
      {
        var module = new Devart.SytaTor.SqlServer.SqlProviderModule();
        module.GetType().GetMethod("RegisterCommandHandlers", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(module, null);
        var command = new Moq.Mock<ICommand>();
        command.SetupGet(c => c.Name).Returns("NewQuery");
        command.SetupGet(c => c.Group).Returns("Database");
        Assert.Equal(CommandStatus.StatusHandled, ((ICommandTarget)module).InvokeCommand(command.Object, null));
        documents.Verify(d => d.CreateDocument(Moq.It.IsAny<string>(), "Design", new Guid("2991ACCE-39DD-4AD4-825A-30FFE1445E16"), true, null, null, null));
      }
      finally
      {
        for (int i = 0; i < replaced.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(replaced[i].GUID, previous[i]);
      }
    }

    // The diagram's control of the builder's root page, and a control method (a mouse or drag event) called on it.
    private static Devart.Diagram.Diagram DiagramOf(QueryBuilderControl builder)
    {
      object view = typeof(QueryBuilderControl).GetProperty("View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(builder);
      return (Devart.Diagram.Diagram)view.GetType().GetProperty("Diagram", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
    }

    private static void Raise(Devart.Diagram.Diagram diagram, string method, EventArgs e)
    {
      typeof(System.Windows.Forms.Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(diagram.ViewService.DrawService.DiagramControl, new object[] { e });
    }

    // A MySQL connection's explorer tree (the hierarchy its container resolves for it) holds a Table folder of its
    // database's tables, read from MariaDB; a table's node dragged over the builder's diagram is taken as a copy, and
    // dropped on it adds the table to FROM (004's drop handler and transmitter).
    [Fact]
    public void Explorer_MySqlConnectionsTableNode_DroppedOnTheDiagram_AddsTheTableToFrom()
    {
      IIocContainer mySql = new IocContainer(new Guid("C5A0B136-CDED-4A8B-A374-957139FDACE2"), root); // Constants.MySqlProviderId
      new Devart.SytaTor.MySql.MySqlIocModuleRegistration().Register((IIocContainerBuilder)mySql);
      object factory = mySql.Resolve<IDatabaseProviderObjectFactory>();
      var support = (IDataConnectionSupport)((IFactory)factory).CreateObject("DataConnectionSupport");
      Guid id = typeof(IDatabaseProviderService).GUID;
      object previous = ServiceManager.TryGetService(id);
      ServiceManager.AddService(id, new Fake(typeof(IDatabaseProviderService), m => new Fake(typeof(IDatabaseProvider), n => factory).GetTransparentProxy()).GetTransparentProxy());
      try
      {
        Assert.Same(factory, support.Factory);
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(id, previous);
        else
          ServiceManager.RegisterService(id, i => null);
      }
      QueryBuilderControl builder = Builder(support); // with the shell that the connection string asks
      support.ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
      support.Open();
      var connection = new Moq.Mock<IDataConnection>(); // the explorer's connection, whose name the table's moniker and the builder name
      connection.SetupGet(c => c.Name).Returns("Local");
      support.DataConnection = connection.Object;
      try
      {
        QueryHelper.ExecuteNonQuery(support, "CREATE TABLE IF NOT EXISTS a01_authors (id INT PRIMARY KEY, name VARCHAR(40))");
        QueryHelper.ExecuteNonQuery(support, "CREATE TABLE IF NOT EXISTS a01_books (id INT PRIMARY KEY, author_id INT, title VARCHAR(60))");
        var hierarchy = mySql.Resolve<IDataConnectionHierarchy>(support, false);
        INode folder = (INode)hierarchy.GetChildren(null).Cast<INode>().Single();
        Assert.Equal("Table", folder.Text);
        INode books = hierarchy.GetChildren(folder).Cast<INode>().Single(n => n.Text == "a01_books");
        Assert.True(books.HasDataObject);
        Assert.False(folder.HasDataObject);
        Assert.True(builder.ParseText("select a.name from a01_authors a"));
        Devart.Diagram.Diagram diagram = DiagramOf(builder);
        var over = new System.Windows.Forms.DragEventArgs(books.CreateDataObject(), 0, 20, 20, System.Windows.Forms.DragDropEffects.All, System.Windows.Forms.DragDropEffects.None);
        Raise(diagram, "OnDragOver", over);
        Assert.Equal(System.Windows.Forms.DragDropEffects.Copy, over.Effect);
        Raise(diagram, "OnDragDrop", new System.Windows.Forms.DragEventArgs(books.CreateDataObject(), 0, 20, 20, System.Windows.Forms.DragDropEffects.All, System.Windows.Forms.DragDropEffects.Copy));
        Assert.Equal("SELECT a.name FROM studio_test.a01_authors a, studio_test.a01_books", builder.GetStatementText(null));
      }
      finally
      {
        QueryHelper.ExecuteNonQuery(support, "DROP TABLE IF EXISTS a01_books, a01_authors");
        support.Dispose();
      }
    }

    // A column dragged onto a column of another table in the diagram (the link the column draws, taken by the other
    // column) joins the two tables on them (004's link transmitter: AddJoinWithoutCondition); dragged onto a column of
    // its own table it joins nothing.
    [Fact]
    public void Diagram_ColumnDraggedOntoAnotherTablesColumn_JoinsTheTablesOnThem()
    {
      QueryBuilderControl builder = Builder();
      Assert.True(builder.ParseText("select c.Name from Customers c, Orders o"));
      Devart.Diagram.Diagram diagram = DiagramOf(builder);
      var port = diagram.ControllerService.InteractionService.ViewPortService;
      Func<string, string, System.Drawing.Point> at = (table, column) =>
      {
        var row = ((Devart.Diagram.ShapeBase)diagram.ControllerService.Controllers.First(c => c.Model is SelectFieldModel && ((SelectFieldModel)c.Model).Name == column
          && ((SelectTableModel)c.Model.Parent.Parent).Identifier == table).Shape).WorldBounds;
        return new System.Drawing.Point((int)((row.Left + row.Width / 2 - port.Location.XValue) * port.Scale), (int)((row.Top + row.Height / 2 - port.Location.YValue) * port.Scale));
      };
      Action<System.Drawing.Point, System.Drawing.Point> drag = (from, to) =>
      {
        Raise(diagram, "OnMouseDown", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, from.X, from.Y, 0));
        Raise(diagram, "OnMouseMove", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, to.X, to.Y, 0));
        Raise(diagram, "OnMouseUp", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, to.X, to.Y, 0));
      };
      drag(at("c", "Id"), at("c", "Country"));
      Assert.Equal("SELECT c.Name FROM Customers c, Orders o", builder.GetStatementText(null));
      drag(at("c", "Id"), at("o", "CustomerId"));
      Assert.Equal("SELECT c.Name FROM Customers c Inner Join Orders o ON c.Id = o.CustomerId", builder.GetStatementText(null));
    }
  }
}
