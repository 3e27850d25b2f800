using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Moq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The SQL Server half of the code completion (027): its contexts' candidate kinds and the order
  /// of its keywords in the member list.
  /// </summary>
  public class ZalbeLiaSqlServerTests
  {
    private static object Create(string name, params object[] args) =>
      Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer." + name), args);

    [Fact]
    public void TableNamesAreOfferedWithSchemasAsQualifiers()
    {
      // select * from |
      var context = (CodeContext)Create("TableSchemaContext", CodeContexts.TableSource);

      Assert.True(context.TypeFilter.Contains(DeclarationType.Table | DeclarationType.Database | DeclarationType.Schema));
      Assert.False(new TableContext(CodeContexts.TableSource).TypeFilter.Contains(DeclarationType.Schema));
    }

    [Fact]
    public void KeywordsComeBeforeCommandsEachInTextOrder()
    {
      var keywords = new List<KeywordItem>
      {
        new KeywordItem(1, "SELECT", TokenCategory.Command),
        new KeywordItem(2, "where", TokenCategory.Keyword),
        new KeywordItem(3, "DELETE", TokenCategory.Command),
        new KeywordItem(4, "as", TokenCategory.Keyword),
      };

      // The member list sorts its keywords with the provider's comparer (SortedKeywordList).
      keywords.Sort((IComparer<KeywordItem>)Create("SqlServerKeywordComparer"));

      Assert.Equal(new[] { "as", "where", "DELETE", "SELECT" }, keywords.Select(k => k.Text).ToArray());
    }

    // The SQL provider's registration, as the studio runs it into the provider's container: the
    // completion factory, one SQL Server types tree (schema objects under a database's schemas) and
    // the SQL Server search tree builder on it.
    [Fact]
    public void TheSqlProviderContainerGetsTheSqlServerCompletionClasses()
    {
      Type registration = typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration");
      Func<Type, string> containerId = type => ((IocRegistrationAttribute)Attribute.GetCustomAttribute(type, typeof(IocRegistrationAttribute))).ContainerId;
      Assert.Equal(containerId(typeof(Devart.SytaTor.SqlServer.IocModuleRegistration)), containerId(registration)); // the SQL provider's
      var container = new IocContainer(Guid.NewGuid(), new IocContainer()); // a provider container is a child of the root
      ((IIocModuleRegistration)Activator.CreateInstance(registration)).Register(container);
      IServerTypesTree tree = container.Resolve<IServerTypesTree>();
      Assert.Same(tree, container.Resolve<IServerTypesTree>());
      Assert.Contains(tree.Database.Single(node => node.Type == DbObjectType.Schema), node => node.Type == DbObjectType.Table);
      Assert.Equal("SqlSearchTreeBuilder", container.Resolve<Devart.SytaTor.ZalbeLia.Core.Search.SearchTreeBuilder>().GetType().Name);
      Assert.True(container.IsRegistered<IZalbeLiaFactory>());
      // the completion core's contexts and parameter info texts are SQL Server's: update t set | = @x
      // offers variables; a synonym of a table function returns a table
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var columns = (CodeContext)container.Resolve<ICodeContextsFactory>().CreateContext(CodeContexts.CrudColumnListWithVariable, null);
        Assert.True(columns.TypeFilter.Contains(DeclarationType.Column | DeclarationType.Variable));
        Assert.True(((CodeContext)container.Resolve<ICodeContextsFactory>().CreateContext(CodeContexts.Schema, null)).GetProperty<bool>("DeclarationExpected")); // 027's fuller context
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
      }
      var function = new Declaration("f", DeclarationType.TableValuedFunction, null, null);
      Assert.Equal("returns table", container.Resolve<Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.IParameterInfoContentGenerator>()
        .GetReturnText(new ReferenceDeclaration(function, "s", DeclarationType.Synonym, null, null, false)));
    }

    // Script as ALTER (the smart tag's source text): a procedure's CREATE, read by the SQL Server
    // tokenizer of the provider's container, comes back as ALTER with its schema-qualified name.
    [Fact]
    public void AProceduresSourceComesBackAsAlter()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      object previous = ServiceManager.GetService(typeof(IOptionService).GUID);
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      object features = ServiceManager.GetService(typeof(IFeaturesService).GUID);
      ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
      try
      {
        var container = new IocContainer(Guid.NewGuid(), new IocContainer());
        container.Register<Devart.SytaTor.SqlServer.SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        var generator = container.Resolve<Devart.SytaTor.ZalbeLia.Core.Features.SmartTag.SmartTagTextGenerator>(new Mock<IStringListEx>().Object, new Mock<IZalbeLiaEnvironmentDescriptor>().Object);
        var procedure = new Declaration("p", DeclarationType.Procedure, null, null) { Parent = new Declaration("dbo", DeclarationType.Schema, null, null) };
        procedure.SetProperty("SourceText", new[] { "\n CREATE  PROCEDURE dbo . p\n/* by\nme */ AS SELECT 1 ", "create proc [dbo].[p];2 as select 2" });

        var result = generator.GenerateText(4, new[] { procedure }, null);

        Assert.Equal("ALTER  PROCEDURE dbo.p\n/* by\nme */ AS SELECT 1\r\n\r\nGO\r\n\r\nALTER proc dbo.p;2 as select 2\r\n\r\nGO", result.Text);
        Assert.Equal("ALTER  PROCEDURE dbo.p".Length, result.CaretOffset);
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(IOptionService).GUID, previous);
        if (features != null)
          ServiceManager.AddService(typeof(IFeaturesService).GUID, features);
      }
    }

    // A source whose first batch is no CREATE of the object (a SET line before it) keeps only the
    // batch that converts, with the caret at the end of its name.
    [Fact]
    public void ASourceBatchThatIsNoCreateIsLeftOutOfTheAlter()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      object previous = ServiceManager.GetService(typeof(IOptionService).GUID);
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      object features = ServiceManager.GetService(typeof(IFeaturesService).GUID);
      ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
      try
      {
        var container = new IocContainer(Guid.NewGuid(), new IocContainer());
        container.Register<Devart.SytaTor.SqlServer.SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        var generator = container.Resolve<Devart.SytaTor.ZalbeLia.Core.Features.SmartTag.SmartTagTextGenerator>(new Mock<IStringListEx>().Object, new Mock<IZalbeLiaEnvironmentDescriptor>().Object);
        var procedure = new Declaration("p", DeclarationType.Procedure, null, null) { Parent = new Declaration("dbo", DeclarationType.Schema, null, null) };
        procedure.SetProperty("SourceText", new[] { "SET ANSI_NULLS ON", "CREATE PROCEDURE p AS SELECT 1" });

        var result = generator.GenerateText(4, new[] { procedure }, null);

        Assert.Equal("ALTER PROCEDURE dbo.p AS SELECT 1\r\n\r\nGO", result.Text);
        Assert.Equal("ALTER PROCEDURE dbo.p".Length, result.CaretOffset);
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(IOptionService).GUID, previous);
        if (features != null)
          ServiceManager.AddService(typeof(IFeaturesService).GUID, features);
      }
    }

    [Fact]
    public void FactoryExtendsTheColumnContextWithVariablesAndFallsBackToTheCore()
    {
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var factory = (IZalbeLiaFactory)Create("SqlServerCompleteFactory", new Mock<IIocContainer>().Object);

        // update t set | = @x: columns, and variables too
        var columns = (CodeContext)factory.CreateContext(CodeContexts.CrudColumnListWithVariable);
        Assert.True(columns.TypeFilter.Contains(DeclarationType.Column | DeclarationType.Variable));
        Assert.False(((CodeContext)factory.CreateContext(CodeContexts.Column)).TypeFilter.Contains(DeclarationType.Variable));
        // a context with no SQL Server case is the core's
        Assert.IsType<TableContext>(factory.CreateContext(CodeContexts.TableSource));
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
      }
    }

    // Options, Completion, Advanced for SQL Server: the page loads the group being edited and shows
    // its default schema box in SQL Server's wording (the core page has none) and its quoting choice.
    [Fact]
    public void TheAdvancedPageShowsSqlServersDefaultSchemaAndQuotingChoices()
    {
      var group = new Devart.SytaTor.ZalbeLia.SqlServer.SqlServerCompleteOptionGroup(null) { IncludeDefaultSchema = true };
      group.QuoteIdentifiers = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.QuoteCondition.WhenRequired;
      var options = new Mock<IOptionService>();
      options.Setup(o => o.StartEditGroup("ZalbeLiaSqlServer")).Returns(group);
      object previous = ServiceManager.GetService(typeof(IOptionService).GUID);
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      try
      {
        using (var page = (Devart.Shell.Controls.BaseOptionsControl)Create("SqlServerAdvancedOptionPage", "ZalbeLiaSqlServer"))
        {
          page.LoadToControls();
          DevExpress.XtraEditors.CheckEdit Edit(string name) => (DevExpress.XtraEditors.CheckEdit)page.GetType().BaseType.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
          Assert.Equal("ZalbeLiaAdvancedPage_IncludeDefaultSchema", Edit("chkInclussDefaultSchema").Text);
          Assert.True(Edit("chkInclussDefaultSchema").Checked);
          Assert.True(Edit("rbQuoteIfRequired").Checked);
        }
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(typeof(IOptionService).GUID, previous);
      }
    }

    // A row of the member list as the built list makes it (CompletionItemsBuilder: a
    // DeclarationCompletionItem of a table variable's column) gets its text through the list's
    // own view (022's FlatView): a label control for its name, and its table as the parent name.
    [Fact]
    public void TheMemberListsViewShowsADeclarationItemsNameAndParent()
    {
      var assembly = typeof(CodeContext).Assembly;
      var model = new Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationModel
      {
        DisplayText = "name",
        ParentName = "@tv",
        Type = DeclarationType.Column,
        Path = new Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath(new ColumnDeclaration("name", new DataTypeInfo("nvarchar(20)"), null), 0),
      };
      object item = Activator.CreateInstance(assembly.GetType("Devart.SytaTor.ZalbeLia.Internal.DeclarationCompletionItem"), model, Devart.SytaTor.ZalbeLia.Internal.CompletionItemKind.Declaration);
      var container = new Mock<IIocContainer> { DefaultValue = DefaultValue.Mock };
      Type viewType = assembly.GetType("Devart.SytaTor.ZalbeLia.FlatView");
      object view = Activator.CreateInstance(viewType, container.Object, System.Drawing.SystemFonts.DefaultFont);
      var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
      viewType.GetMethod("SpecifyColorSchema", flags).Invoke(view, new object[] { null }); // the label controls (UpdateColorSchema's last step)
      var columns = ((TreeTable)viewType.GetMethod("GetMainTable").Invoke(view, null)).Columns;
      object Value<T>(string column) => viewType.GetMethod("GetValue").MakeGenericMethod(typeof(T)).Invoke(view, new[] { item, columns.Single(c => c.Name == column) });

      Assert.Equal("ColorizedLabelControl", viewType.GetMethod("GetControl").Invoke(view, new[] { item, columns.Single(c => c.Name == "NameColumn") })?.GetType().Name);
      Assert.Equal("name", ((Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor[])Value<Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor[]>("NameColumn")).Single().Text);
      Assert.Equal("@tv", Value<string>("ParentNameColumn"));
    }

    // The parameter info controller's window (022's ParameterInfoWindow, which its constructor makes) loads its
    // overload counter's arrows (025's CounterControl, from the assembly's Images.*Arrow*.bmp): without them the
    // constructor threw, so the SQL document's host had no parameter info controller.
    [Fact]
    public void TheParameterInfoWindowLoadsItsCounterArrows()
    {
      Guid styleId = typeof(IVisualStyleService).GUID;
      object previous = ServiceManager.GetService(styleId);
      var style = new Mock<IVisualStyleService>();
      style.Setup(v => v.GetColor(It.IsAny<SkinColors>())).Returns(System.Drawing.Color.White);
      ServiceManager.AddService(styleId, style.Object);
      try
      {
        Type window = typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.ParameterInfoWindow");
        using ((IDisposable)Activator.CreateInstance(window, new IocContainer(), new Mock<IZalbeLiaWindowHost>().Object))
        {
        }
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(styleId, previous);
        else
          ServiceManager.RegisterService(styleId, id => null);
      }
    }

    // Parameter info: after f(a, | chose the second of two overloads, a new model for the same call with one
    // overload (the list of another load) shows that one instead of reading past the list.
    [Fact]
    public void AModelWithFewerOverloadsForTheSameCallShowsItsFirst()
    {
      Guid styleId = typeof(IVisualStyleService).GUID;
      object previous = ServiceManager.GetService(styleId);
      var style = new Mock<IVisualStyleService>();
      style.Setup(v => v.GetColor(It.IsAny<SkinColors>())).Returns(System.Drawing.Color.White);
      ServiceManager.AddService(styleId, style.Object);
      try
      {
        Type window = typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.ParameterInfoWindow");
        using (var control = (IDisposable)Activator.CreateInstance(window, new IocContainer(), new Mock<IZalbeLiaWindowHost>().Object))
        {
          var braces = new TextSpan(new Point(2, 0), new Point(9, 0));
          Func<string[][], Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel> model = overloads => new Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel
          {
            BracesRange = braces,
            CommaLocations = new List<Point> { new Point(4, 0) },
            IsParameterDefined = true,
            ParameterIndex = 1,
            UpdateInfo = new Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoUpdateViewModel(),
            Functions = overloads.Select(names => new Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.FunctionViewModel
            {
              Name = "f",
              Parameters = names.Select(name => new Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterViewModel { Name = name }).ToList(),
            }).ToList(),
          };
          var update = window.GetMethod("UpdateParameterInfo");
          var index = window.GetField("functionIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
          update.Invoke(control, new object[] { model(new[] { new[] { "@a" }, new[] { "@a", "@b" } }) });
          Assert.Equal(1, index.GetValue(control));

          update.Invoke(control, new object[] { model(new[] { new[] { "@a" } }) });
          Assert.Equal(0, index.GetValue(control));
        }
      }
      finally
      {
        if (previous != null)
          ServiceManager.AddService(styleId, previous);
        else
          ServiceManager.RegisterService(styleId, id => null);
      }
    }

    // Quick info on a mouse rest reads the text position under the mouse through the editor's ScreenToText: it
    // gave another column than the one painted there (TextToScreen) on Mono's text widths, so a rest over f of
    // dbo.f( showed dbo's quick info, and one over @tv showed none.
    [Fact]
    public void AMouseRestReadsTheColumnPaintedUnderIt()
    {
      var edit = (System.Windows.Forms.Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      using (var form = new System.Windows.Forms.Form { Size = new System.Drawing.Size(400, 200) })
      {
        form.Controls.Add(edit);
        form.Show();
        edit.Text = "SELECT dbo.f(1, 2)";
        Func<string, object[], object> call = (name, args) => edit.GetType().GetMethod(name, new[] { typeof(int), typeof(int) }).Invoke(edit, args);
        var f = (System.Drawing.Point)call("TextToScreen", new object[] { 11, 0 });
        Assert.Equal(new System.Drawing.Point(11, 0), call("ScreenToText", new object[] { f.X + 1, f.Y + 1 }));
      }
    }

    // DECLARE @tv TABLE (...) above SELECT * FROM @tv t: a mouse rest over @tv after FROM (the SQL Server select column
    // context, as the factory gives QueryTableSource; the core table source context offers tables only) shows the table
    // variable's quick info at its name.
    [Fact]
    public void AMouseRestOverATableVariableAfterFromShowsItsQuickInfo()
    {
      var model = (Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel)ViewModelAt(ZalbeLiaFeature.QuickInfo, 15,
        "DECLARE @tv TABLE (id int, name nvarchar(20))", "SELECT * FROM @tv t");
      Assert.Equal("<b>@tv</b> (variable)", model.Caption);
      Assert.Equal(new Point(14, 1), model.DispayStart);
    }

    // EXEC p| and EXEC p | below the script's CREATE PROC p: the routine's name (027's ExecuteContext) while the caret is
    // at it, its parameters (027's ExecuteRoutineParametersContext, which allows parameter info) after the white space.
    [Fact]
    public void AnExecsRoutineParametersFollowTheWhiteSpaceAfterItsName()
    {
      Func<string, ICodeContext> context = exec => ((Devart.SytaTor.ZalbeLia.Core.Features.MemberList.MemberListViewModel)ViewModelAt(
        ZalbeLiaFeature.MemberList, exec.Length, "CREATE PROC p @x int, @y varchar(5) AS SELECT 1", "GO", exec)).ContextInfo.Context.CodeContext;
      Assert.Equal(CodeContexts.Execute, context("EXEC dbo.p").Id);
      Assert.Equal(CodeContexts.Params, context("EXEC dbo.p ").Id);
      Assert.True(context("EXECUTE p @x = 1, ").GetProperty<bool>("ParameterInfoAllowed"));
    }

    // EXEC p | below the script's CREATE PROC p (a space typed after the name asks, as a ( does): parameter info for p
    // without parentheses (027's EXEC state through its parameter info helper), the current one moved by each comma;
    // an EXEC later in the batch starts a call, a statement after the EXEC ends it.
    [Fact]
    public void AnExecsWhiteSpaceAfterTheRoutinesNameGivesItsParameterInfo()
    {
      Func<string, Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel> info = exec =>
        (Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.ParameterInfoViewModel)ViewModelAt(ZalbeLiaFeature.ParameterInfo,
          exec.Length, "CREATE PROC p @x int, @y varchar(5) AS SELECT 1", "GO", exec);
      var model = info("EXEC p ");
      Assert.Equal("p", model.Functions.Single().Name);
      Assert.Equal(new[] { "@x int", "@y varchar" }, model.Functions.Single().Parameters.Select(p => p.Name));
      Assert.Equal(1, info("EXECUTE dbo.p @x = 1, ").ParameterIndex);
      Assert.Null(info("EXEC p"));
      Assert.Equal("p", info("SELECT 1 EXEC p ").Functions.Single().Name); // the batch's later statement
      Assert.Null(info("EXEC p 1 SELECT 2 "));
    }

    // A mouse rest over @tv of SELECT * FROM @tv t lists its columns as a table's tip does (the types tree counts a
    // variable with columns as a table source); a variable of a scalar type gets no rows.
    [Fact]
    public void ATableVariablesQuickInfoListsItsColumns()
    {
      Func<int, string, Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel> tip = (column, line) =>
        (Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel)ViewModelAt(ZalbeLiaFeature.QuickInfo, column,
          "DECLARE @tv TABLE (id int, name nvarchar(20)), @x int", line);
      Assert.Equal(new[] { "id", "name" }, tip(15, "SELECT * FROM @tv t").DataTable.Select(row => row.Cells[0].Text));
      Assert.Null(tip(8, "SELECT @x").DataTable);
    }

    /// <summary>
    /// The view model that the SQL document's view model provider builds for a feature at a column of a script's last
    /// line (as the host manager asks at a typed key or a mouse rest), the script's scope read at the request, with no
    /// connection (the SQL Server environment's own default owners).
    /// </summary>
    private static object ViewModelAt(ZalbeLiaFeature feature, int column, params string[] lines)
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      var colors = new SortedList<string, Devart.Shell.Common.ColoredElement>(); // the editor's colours, which a quick info's text takes
      foreach (string element in new[] { "Code", "DataType", "Function", "Keyword", "String" })
        colors.Add(element, new Devart.Shell.Common.TextElement());
      options.Setup(o => o.GetValue("Text", "FontColorsOptions")).Returns(colors);
      Guid[] ids = { typeof(IOptionService).GUID, typeof(IFeaturesService).GUID, typeof(ILanguageService).GUID, typeof(IDeclarationRepository).GUID, typeof(IIocContainer).GUID };
      object[] previous = Array.ConvertAll(ids, id => ServiceManager.GetService(id));
      var root = new IocContainer();
      object[] services = { options.Object, new Mock<IFeaturesService>().Object, new DataConnectionModule().GetService(ids[2]), new DataConnectionModule().GetService(ids[3]), root };
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        for (int i = 0; i < ids.Length; i++)
          ServiceManager.AddService(ids[i], services[i]);
        System.Reflection.Assembly studio = typeof(CodeContext).Assembly;
        foreach (string registration in new[] { "Devart.SytaTor.ZalbeLia.IocModuleRegistration", "Devart.SytaTor.ZalbeLia.Core.IocModuleRegistration" })
          ((IIocModuleRegistration)Activator.CreateInstance(studio.GetType(registration), true)).Register(root);
        var container = new IocContainer(Guid.NewGuid(), root);
        container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(studio.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        container.RegisterSingletone(studio.GetType("Devart.SytaTor.ZalbeLia.SqlServer.SqlServerHighlightBlocksContainer"), typeof(Devart.SytaTor.ZalbeLia.Core.Features.Highlight.IHighlightBlocksContainer));
        var state = new SqlScriptState();
        var document = new Mock<IZalbeLiaEnvironmentDescriptorEx>();
        document.Setup(e => e.FactoryId).Returns(container.Id);
        document.Setup(e => e.LegalScopes).Returns(new List<string> { "d.sql" });
        document.Setup(e => e.ActiveScope).Returns("d.sql");
        document.Setup(e => e.GetScriptState(It.IsAny<Point>())).Returns(state);
        document.Setup(e => e.GetDefaultOwners(It.IsAny<Point>())).Returns(new DefaultNameMap());
        int last = lines.Length - 1;
        var batch = new SqlServerParserTests.Batch { TextSpan = new TextSpan(0, last, lines[last].Length, last), State = state };
        var source = new Mock<IDbEditorSource>();
        source.Setup(s => s.GetScriptContext(It.IsAny<Point>(), It.IsAny<TextAction>())).Returns(() =>
        {
          new ScriptTargetProvider(container).Update("d.sql", new SqlServerTokenSourceProvider().GetTokens(string.Join("\n", lines), true));
          return batch;
        });
        source.Setup(s => s.GetTokenSource(It.IsAny<Point>(), It.IsAny<Point>())).Returns((Point start, Point end) => SqlServerParserTests.Tokens(lines, start, end));
        source.Setup(s => s.GetTokenSource(batch, It.IsAny<bool>())).Returns(() => SqlServerParserTests.Tokens(lines, batch.TextSpan.Start, batch.TextSpan.End));
        var host = new Mock<IZalbeLiaWindowHost>();
        host.Setup(h => h.EditorSource).Returns(source.Object);
        host.Setup(h => h.Lines).Returns(new Mock<IStringListEx>().Object);
        var request = new UpdatingContextsRequest(System.Threading.CancellationToken.None);
        request.AddData(new ContextRequestData(feature, new Point(column, last), 0));
        return new ZalbeLiaControllersViewModelProvider(container, host.Object, new SqlServerEnvironmentDescriptor(document.Object)).FillContexts(request).Single().ViewModel;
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
  }
}
