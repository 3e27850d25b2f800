using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Data;
using Devart.SytaTor.Data;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Moq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// SQL Server's parser as the completion's context collector (023's CodeContextCollector) runs it for a member
  /// list request: the studio's language service hands it out, and its clause actions give the context at the caret.
  /// </summary>
  public class SqlServerParserTests
  {
    // SELECT t.| (and t. in the other clauses of a statement with the alias t): the code context is that clause's,
    // so the list offers columns (in WHERE with the expression's variables and functions); the caret after FROM gives
    // table sources instead.
    [Fact]
    public void AnAliasDotGivesTheColumnContextOfTheClauseTheCaretIsIn()
    {
      WithCollector(contextAt =>
      {
        CodeContext select = contextAt("SELECT a, t.");
        Assert.Equal(CodeContexts.SelectColumn, select.Id);
        Assert.True(select.TypeFilter.Contains(DeclarationType.Column));
        Assert.True(select.Keywords.IsIdentifierExpected);
        CodeContext where = contextAt("SELECT * FROM dbo.T t WHERE t.a = 1 AND t.");
        Assert.Equal(CodeContexts.SelectColumn, where.Id);
        Assert.True(where.TypeFilter.Contains(DeclarationType.Variable));
        Assert.Equal(CodeContexts.JoinCondition, contextAt("SELECT * FROM dbo.T t JOIN dbo.U u ON u.a = t.").Id);
        Assert.Equal(CodeContexts.OrderBy, contextAt("SELECT * FROM dbo.T t ORDER BY t.").Id);
        Assert.Equal(CodeContexts.QueryTableSource, contextAt("SELECT t.a FROM ").Id);
        Assert.Equal(CodeContexts.SelectColumn, contextAt("SELECT * FROM (SELECT a FROM dbo.U) t WHERE t.a IN (SELECT t.").Id);
      });
    }

    // List Members at a statement's start and after a name: the keyword list (the member list's keywords, as 022's
    // window shows them) holds the statement's first words, then the words that may follow the clause's names.
    [Fact]
    public void AStatementsStartAndANameGiveTheKeywordsThatMayFollow()
    {
      WithCollector(contextAt =>
      {
        Func<string, string[]> keywords = text => contextAt(text).Keywords.Cast<ICompletionItem>().Select(k => k.Text.ToUpperInvariant()).ToArray();
        Assert.Contains("SELECT", keywords(""));
        Assert.Contains("DECLARE", keywords("SELECT 1; "));
        Assert.Contains("FROM", keywords("SELECT a "));
        Assert.Contains("WHERE", keywords("SELECT a FROM dbo.T t "));
        Assert.DoesNotContain("FROM", keywords("SELECT a, "));
        Assert.True(contextAt("SELECT a FROM dbo.T t ").Keywords.IsIdentifierExpected);
      });
    }

    // A script's CREATE FUNCTION and PROCEDURE declare their routines in its scope, with their parameters, so a call's
    // parameter info has something to show without a server.
    [Fact]
    public void AScriptsCreateFunctionAndProcedureDeclareTheirRoutines()
    {
      var provider = new Devart.SytaTor.LanguageService.SqlServer.SqlServerScriptScopeProvider();
      provider.SetScript("a.sql", new SqlServerTokenSourceProvider().GetTokens(
        "CREATE FUNCTION dbo.f (@a int, @b nvarchar(10)) RETURNS int AS BEGIN RETURN @a END\nGO\nCREATE PROC p @x int, @y AS varchar(5) OUTPUT AS SELECT 1\nSELECT dbo.f(1, 2)"));
      IScriptScope scope = (IScriptScope)provider.GetScope("a.sql");

      // under owners of their database and schema, as the types tree holds routines; an omitted one is unnamed
      Func<string, ICompositeDeclaration> schema = name => (ICompositeDeclaration)((ICompositeDeclaration)scope.GetDeclarations(DeclarationType.Database).Single(d => d.Name == ""))
        .Members.GetMembersOfType(DeclarationType.Schema).Single(d => d.Name == name);
      var f = (FunctionDeclaration)schema("dbo").Members.GetMembersOfType(DeclarationType.Function).Single();
      Assert.Equal("f", f.Name);
      Assert.Equal(new[] { "@a int", "@b nvarchar" }, f.Members.GetMembersByMask(DeclarationType.Parameter).Select(m => m.Name + " " + ((ITypedDeclaration)m).DataTypeInfo.GetTypeString(null)).ToArray());
      var p = (ICompositeDeclaration)schema("").Members.GetMembersOfType(DeclarationType.Procedure).Single();
      Assert.Equal(new[] { "@x", "@y" }, p.Members.GetMembersByMask(DeclarationType.Parameter).Select(m => m.Name).ToArray());
      Assert.NotEqual(DeclarationType.None, f.Type & DeclarationType.StoredRoutine); // as parameter info picks a routine
    }

    /// <summary>Runs the body with the code context at the end of a text, as the member list asks for it.</summary>
    private static void WithCollector(Action<Func<string, CodeContext>> body)
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      Guid languageId = typeof(ILanguageService).GUID;
      object previous = ServiceManager.GetService(typeof(IOptionService).GUID), features = ServiceManager.GetService(typeof(IFeaturesService).GUID);
      object language = ServiceManager.GetService(languageId);
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(languageId, new DataConnectionModule().GetService(languageId)); // as the start's registry names it
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var container = new IocContainer(Guid.NewGuid(), new IocContainer());
        container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        var host = new Mock<IZalbeLiaWindowHost>();
        host.Setup(h => h.EditorSource).Returns(new Mock<IDbEditorSource>().Object);
        object collector = Activator.CreateInstance(typeof(ContextProcessData).Assembly.GetType("HZ.CodeContextCollector"), container, host.Object, CancellationToken.None);
        Func<string, CodeContext> contextAt = text =>
        {
          var caret = new Point(text.Length, 0);
          var data = new ContextProcessData(new ContextRequestData(ZalbeLiaFeature.MemberList, caret, 0), null) { RelativePosition = caret };
          data.Context = new EntireContext { SyntaxContext = new Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext(caret, new List<string> { "t" }) };
          var tokens = new SqlServerTokenSourceProvider();
          return (CodeContext)collector.GetType().GetMethod("GetCodeContext").Invoke(collector, new object[]
            { new TokenStream(tokens.GetTokens(text)), new TokenStream(tokens.GetTokens(" ")), data, new SqlScriptState(), StartParseRule.SqlScript });
        };

        body(contextAt);
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
        if (previous != null)
          ServiceManager.AddService(typeof(IOptionService).GUID, previous);
        if (features != null)
          ServiceManager.AddService(typeof(IFeaturesService).GUID, features);
        if (language != null)
          ServiceManager.AddService(languageId, language);
      }
    }

    // SELECT t.| FROM dbo.T t, then SELECT T.| FROM dbo.T: the SQL provider's script scope provider (as the source's
    // target provider asks for it at a completion request) puts the statement's table sources, with their aliases,
    // into the declaration repository under the script's moniker; the member list's data provider resolves t (and
    // the unaliased T) to dbo.T, in the server scope that ZalbeLiaUtils.AddServerScope (the document's call) reads
    // through a connection of this test's own (no SQL Server here) answering the catalog queries, and lists T's
    // columns, read when first asked for (the repository's LoadUp, as the member list controller calls it).
    [Fact]
    public void AnAliasDotAndATableNameDotListTheColumnsOfTheirTable()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      Guid[] ids = { typeof(IOptionService).GUID, typeof(IFeaturesService).GUID, typeof(ILanguageService).GUID, typeof(IDeclarationRepository).GUID, typeof(IIocContainer).GUID };
      object[] previous = Array.ConvertAll(ids, id => ServiceManager.GetService(id));
      var repository = (IDeclarationRepository)new DataConnectionModule().GetService(ids[3]);
      ServiceManager.AddService(ids[0], options.Object);
      ServiceManager.AddService(ids[1], new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(ids[2], new DataConnectionModule().GetService(ids[2]));
      ServiceManager.AddService(ids[3], repository);
      var root = new IocContainer();
      ServiceManager.AddService(ids[4], root); // the provider containers' root, where the completion finds its factory's container
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var container = new IocContainer(Guid.NewGuid(), root);
        container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        var command = new Mock<IDbCommand>();
        command.SetupProperty(c => c.CommandText);
        command.Setup(c => c.CreateParameter()).Returns(() => new System.Data.SqlClient.SqlParameter());
        command.Setup(c => c.Parameters).Returns(new System.Data.SqlClient.SqlCommand().Parameters);
        command.Setup(c => c.ExecuteReader()).Returns(() =>
        {
          var rows = new DataTable();
          bool columns = command.Object.CommandText.Contains("sys.columns");
          foreach (string name in columns ? new[] { "name" } : new[] { "schema", "name", "type" })
            rows.Columns.Add(name);
          if (!columns)
            rows.Rows.Add("dbo", "T", "U ");
          else if (Equals(((IDataParameter)command.Object.Parameters["@schema"]).Value, "dbo") && Equals(((IDataParameter)command.Object.Parameters["@name"]).Value, "T"))
            Array.ForEach(new[] { "id", "name" }, column => rows.Rows.Add(column));
          return rows.CreateDataReader();
        });
        var connection = new Mock<IDbConnectionExtension>();
        connection.Setup(c => c.CreateCommand()).Returns(command.Object);
        var server = new Mock<IDataConnectionSupport>();
        server.Setup(c => c.Provider).Returns(container.Id);
        server.Setup(c => c.ConnectionString).Returns("Data Source=srv;Initial Catalog=db");
        server.Setup(c => c.LockIDbConnection("db")).Returns(connection.Object);
        ZalbeLiaUtils.AddServerScope(server.Object, "db", false, true);
        var owners = new DefaultNameMap();
        owners.SetCurrentOwner(DeclarationType.Database, "db");
        owners.SetCurrentOwner(DeclarationType.Schema, "dbo");
        var environment = new Mock<IZalbeLiaEnvironmentDescriptor>();
        environment.Setup(e => e.FactoryId).Returns(container.Id);
        environment.Setup(e => e.ActiveScope).Returns("a.sql");
        environment.Setup(e => e.LegalScopes).Returns(new List<string> { "a.sql", ZalbeLiaUtils.GetConnectionScopeMoniker(server.Object) });
        environment.Setup(e => e.GetDefaultOwners(It.IsAny<Point>())).Returns(owners);
        var host = new Mock<IZalbeLiaWindowHost>();
        host.Setup(h => h.EditorSource).Returns(new Mock<IDbEditorSource>().Object);
        object collector = Activator.CreateInstance(typeof(ContextProcessData).Assembly.GetType("HZ.CodeContextCollector"), container, host.Object, CancellationToken.None);
        var tokens = new SqlServerTokenSourceProvider();
        Func<string, string, string, IList<IDeclaration>> members = (before, after, name) =>
        {
          new ScriptTargetProvider(container).Update("a.sql", tokens.GetTokens(before + after));
          var caret = new Point(before.Length, 0);
          var data = new ContextProcessData(new ContextRequestData(ZalbeLiaFeature.MemberList, caret, 0), null) { RelativePosition = caret };
          data.Context = new EntireContext { Position = caret, SyntaxContext = new MemberNames(caret, name) };
          data.Context.CodeContext = (CodeContext)collector.GetType().GetMethod("GetCodeContext").Invoke(collector, new object[]
            { new TokenStream(tokens.GetTokens(before)), new TokenStream(tokens.GetTokens(after)), data, new SqlScriptState(), StartParseRule.SqlScript });
          var list = new Devart.SytaTor.ZalbeLia.Core.Features.MemberList.MemberListDataProvider(container, environment.Object);
          var result = list.GetList(data.Context);
          if (result.IncompleteInfo.IsIncomplete && repository.LoadUp(result.IncompleteInfo).Wait(5000))
            result = list.GetList(data.Context);
          return result.Result.Select(m => m.Path.Declaration).ToList();
        };

        Assert.Equal(new[] { "id", "name" }, members("SELECT t.", " FROM dbo.T t", "t").Select(d => d.Name).OrderBy(n => n));
        Assert.Equal(new[] { "id", "name" }, members("SELECT T.", " FROM dbo.T", "T").Select(d => d.Name).OrderBy(n => n));
        Assert.Empty(members("SELECT u.", " FROM dbo.T t", "u"));
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
        for (int i = 0; i < ids.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(ids[i], previous[i]);
          else
            ServiceManager.RegisterService(ids[i], id => null);
      }
    }

    // DECLARE @tv TABLE (id int, name nvarchar(20)) above SELECT t.| FROM @tv t (and ... WHERE t.|): the script scope
    // alone (no connection) holds the table variable with its columns, and the alias t lists them with their types.
    [Fact]
    public void ATableVariablesAliasDotListsTheColumnsOfItsDeclare()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      Guid[] ids = { typeof(IOptionService).GUID, typeof(IFeaturesService).GUID, typeof(ILanguageService).GUID, typeof(IDeclarationRepository).GUID, typeof(IIocContainer).GUID };
      object[] previous = Array.ConvertAll(ids, id => ServiceManager.GetService(id));
      var repository = (IDeclarationRepository)new DataConnectionModule().GetService(ids[3]);
      ServiceManager.AddService(ids[0], options.Object);
      ServiceManager.AddService(ids[1], new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(ids[2], new DataConnectionModule().GetService(ids[2]));
      ServiceManager.AddService(ids[3], repository);
      var root = new IocContainer();
      ServiceManager.AddService(ids[4], root);
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var container = new IocContainer(Guid.NewGuid(), root);
        container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        var environment = new Mock<IZalbeLiaEnvironmentDescriptor>();
        environment.Setup(e => e.FactoryId).Returns(container.Id);
        environment.Setup(e => e.ActiveScope).Returns("b.sql");
        environment.Setup(e => e.LegalScopes).Returns(new List<string> { "b.sql" });
        environment.Setup(e => e.GetDefaultOwners(It.IsAny<Point>())).Returns(new DefaultNameMap());
        var host = new Mock<IZalbeLiaWindowHost>();
        host.Setup(h => h.EditorSource).Returns(new Mock<IDbEditorSource>().Object);
        object collector = Activator.CreateInstance(typeof(ContextProcessData).Assembly.GetType("HZ.CodeContextCollector"), container, host.Object, CancellationToken.None);
        var tokens = new SqlServerTokenSourceProvider();
        Func<string, string, IList<IDeclaration>> members = (last, after) =>
        {
          string before = "DECLARE @n int, @tv TABLE (id int PRIMARY KEY, name nvarchar(20))\n" + last;
          new ScriptTargetProvider(container).Update("b.sql", tokens.GetTokens(before + after));
          var caret = new Point(last.Length, 1);
          var data = new ContextProcessData(new ContextRequestData(ZalbeLiaFeature.MemberList, caret, 0), null) { RelativePosition = caret };
          data.Context = new EntireContext { Position = caret, SyntaxContext = new MemberNames(caret, "t") };
          data.Context.CodeContext = (CodeContext)collector.GetType().GetMethod("GetCodeContext").Invoke(collector, new object[]
            { new TokenStream(tokens.GetTokens(before)), new TokenStream(tokens.GetTokens(after)), data, new SqlScriptState(), StartParseRule.SqlScript });
          return new Devart.SytaTor.ZalbeLia.Core.Features.MemberList.MemberListDataProvider(container, environment.Object).GetList(data.Context).Result.Select(m => m.Path.Declaration).ToList();
        };

        IList<IDeclaration> columns = members("SELECT t.", " FROM @tv t");
        Assert.Equal(new[] { "id", "name" }, columns.Select(d => d.Name).OrderBy(n => n));
        Assert.Equal("nvarchar", ((ITypedDeclaration)columns.First(d => d.Name == "name")).DataTypeInfo.Name);
        Assert.Equal(new[] { "id", "name" }, members("SELECT * FROM @tv t WHERE t.", "").Select(d => d.Name).OrderBy(n => n));
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
        for (int i = 0; i < ids.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(ids[i], previous[i]);
          else
            ServiceManager.RegisterService(ids[i], id => null);
      }
    }

    // SELECT f( and SELECT dbo.f( typed below a script's CREATE FUNCTION dbo.f: the view model that the window's view
    // model provider builds for the parameter info controller (as the host manager does at a typed '(') holds f with
    // its parameters: the script's function stands under its schema dbo and an unnamed database, which the SQL Server
    // environment names without a connection (a connection's database names it too).
    [Fact]
    public void ACallOfAScriptsFunctionGetsItsParameters()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      Guid[] ids = { typeof(IOptionService).GUID, typeof(IFeaturesService).GUID, typeof(ILanguageService).GUID, typeof(IDeclarationRepository).GUID, typeof(IIocContainer).GUID };
      object[] previous = Array.ConvertAll(ids, id => ServiceManager.GetService(id));
      ServiceManager.AddService(ids[0], options.Object);
      ServiceManager.AddService(ids[1], new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(ids[2], new DataConnectionModule().GetService(ids[2]));
      ServiceManager.AddService(ids[3], new DataConnectionModule().GetService(ids[3]));
      var root = new IocContainer();
      ServiceManager.AddService(ids[4], root);
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        System.Reflection.Assembly studio = typeof(CodeContext).Assembly;
        foreach (string registration in new[] { "Devart.SytaTor.ZalbeLia.IocModuleRegistration", "Devart.SytaTor.ZalbeLia.Core.IocModuleRegistration" })
          ((IIocModuleRegistration)Activator.CreateInstance(studio.GetType(registration), true)).Register(root);
        var container = new IocContainer(Guid.NewGuid(), root);
        container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(studio.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        container.RegisterSingletone(studio.GetType("Devart.SytaTor.ZalbeLia.SqlServer.SqlServerHighlightBlocksContainer"), typeof(Devart.SytaTor.ZalbeLia.Core.Features.Highlight.IHighlightBlocksContainer)); // as 037's registration
        Func<string, string, Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel> info = (call, database) =>
        {
          string[] lines = { "CREATE FUNCTION dbo.f (@a int, @b nvarchar(10)) RETURNS int AS BEGIN RETURN @a END", "GO", call };
          var state = new SqlScriptState();
          var document = new Mock<IZalbeLiaEnvironmentDescriptorEx>(); // the SQL document, as 048's ConnectedDocument answers
          document.Setup(e => e.FactoryId).Returns(container.Id);
          document.Setup(e => e.LegalScopes).Returns(new List<string> { "c.sql" });
          document.Setup(e => e.ActiveScope).Returns("c.sql");
          document.Setup(e => e.GetScriptState(It.IsAny<Point>())).Returns(state);
          var owners = new DefaultNameMap();
          owners.SetCurrentOwner(DeclarationType.Database, database);
          document.Setup(e => e.GetDefaultOwners(It.IsAny<Point>())).Returns(owners);
          var source = new Mock<IDbEditorSource>(); // the SQL editor's source: its last batch, its tokens and the script's scope
          var batch = new Batch { TextSpan = new TextSpan(0, 2, call.Length, 2), State = state };
          source.Setup(s => s.GetScriptContext(It.IsAny<Point>(), It.IsAny<TextAction>())).Returns(() =>
          {
            new ScriptTargetProvider(container).Update("c.sql", new SqlServerTokenSourceProvider().GetTokens(string.Join("\n", lines), true));
            return batch;
          });
          source.Setup(s => s.GetTokenSource(It.IsAny<Point>(), It.IsAny<Point>())).Returns((Point start, Point end) => Tokens(lines, start, end));
          source.Setup(s => s.GetTokenSource(batch, It.IsAny<bool>())).Returns(() => Tokens(lines, batch.TextSpan.Start, batch.TextSpan.End));
          var host = new Mock<IZalbeLiaWindowHost>();
          host.Setup(h => h.EditorSource).Returns(source.Object);
          host.Setup(h => h.Lines).Returns(new Mock<IStringListEx>().Object);
          var request = new UpdatingContextsRequest(CancellationToken.None);
          request.AddData(new ContextRequestData(ZalbeLiaFeature.ParameterInfo, new Point(call.Length, 2), 0));
          return (Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel)new Devart.SytaTor.ZalbeLia.Core.Features.Common.ZalbeLiaControllersViewModelProvider(
            container, host.Object, new SqlServerEnvironmentDescriptor(document.Object)).FillContexts(request).Single().ViewModel;
        };
        Func<Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel, string> shown = model =>
          string.Join(";", model.Functions.Select(f => f.Name + "(" + string.Join(", ", f.Parameters.Select(p => p.Name)) + ")"));

        Assert.Equal("f(@a int, @b nvarchar)", shown(info("SELECT f(", null)));
        Assert.Equal("f(@a int, @b nvarchar)", shown(info("SELECT dbo.f(", null)));
        var second = info("SELECT dbo.f(1, ", "db");
        Assert.Equal("f(@a int, @b nvarchar)", shown(second));
        Assert.Equal(1, second.ParameterIndex);
        Assert.Empty(info("SELECT sys.f(", null).Functions);
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
        for (int i = 0; i < ids.Length; i++)
          if (previous[i] != null)
            ServiceManager.AddService(ids[i], previous[i]);
          else
            ServiceManager.RegisterService(ids[i], id => null);
      }
    }

    /// <summary>The tokens of the lines that end after start, read from the text up to end, as the SQL source gives them.</summary>
    internal static ISqlTokenSource Tokens(string[] lines, Point start, Point end)
    {
      string text = string.Join("\n", lines.Take(end.Y + 1).Select((line, i) => i == end.Y ? line.Substring(0, Math.Min(end.X, line.Length)) : line));
      ISqlTokenSource all = new SqlServerTokenSourceProvider().GetTokens(text);
      var tokens = new List<Devart.SytaTor.LanguageService.Lexer.SqlToken>();
      while (all.NextToken())
      {
        var token = (Devart.SytaTor.LanguageService.Lexer.SqlToken)all.CurrentToken;
        if (token.End.Y > start.Y || token.End.Y == start.Y && token.End.X > start.X)
          tokens.Add(token);
      }
      return (ISqlTokenSource)Activator.CreateInstance(all.GetType(), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new object[] { all.TextSource, tokens }, null);
    }

    /// <summary>A batch of the script, as the SQL source finds it at a position.</summary>
    internal class Batch : IScriptContext
    {
      public TextSpan TextSpan { get; set; }
      public ISqlScriptState State { get; set; }
      public StartParseRule StartRule => StartParseRule.SqlScript;
      public bool DeclarationExpected => false;
    }

    /// <summary>The names typed before the caret's dot, as the member list's syntax context gives them.</summary>
    private class MemberNames : Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext, IMemberListContext
    {
      public MemberNames(Point caret, string name) : base(caret, new List<string>(name.Split('.'))) { }
      public string NextWord => null;
      public bool IsStartQuoteTyped => false;
      public bool IsEndQuoteTyped => false;
      public QuoteKind StartQuote => QuoteKind.None;
      public QuoteKind EndQuote => QuoteKind.None;
      public bool CanAutoCommit => true;
    }
  }
}
