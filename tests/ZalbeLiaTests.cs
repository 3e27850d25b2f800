using System;
using System.ComponentModel;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Moq;
using Xunit;

namespace Tests
{
  // 024's product (the ZalbeLia add-in's ProductInfo) asks the licence manager when its type starts: with no
  // licence the user gets no product, and every use of the class fails with the licence's refusal inside.
  // 022's add-in module: its commands as a shortcut given on Tools > Options > Keyboard invokes them.
  public class ZalbeLiaTests
  {
    // Go To Begin/End: 022's controller asks the controllers' view model provider for its feature (SuggestionBox),
    // which the context helper factory gives the highlight's helper; 023's provider moves the caret from a BEGIN
    // to the END that closes it and back, over the ENDs of CASE, END TRY and END CATCH (the SQL Server source's
    // tree of blocks). BEGIN TRY is no pair of the provider's: it registers BEGIN/END alone.
    [Fact]
    public void GoToBeginEndMovesFromABeginToTheEndThatClosesIt()
    {
      Func<System.Drawing.Point, object> go = BeginEndProvider("CREATE PROCEDURE p AS\nBEGIN\n  BEGIN TRY\n    BEGIN\n      SELECT CASE WHEN 1 = 1 THEN 1 END\n    END\n  END TRY\n  BEGIN CATCH\n  END CATCH\nEND");
      Func<int, int, string> moved = (x, y) => (go(new System.Drawing.Point(x, y)) as Devart.SytaTor.ZalbeLia.Core.Features.Navigation.NavigateToBeginEndViewModel)?.Point.ToString();
      Assert.Equal("{X=4,Y=5}", moved(4, 3));
      Assert.Equal("{X=9,Y=3}", moved(4, 5));
      Assert.Equal("{X=0,Y=9}", moved(0, 1));
      Assert.Equal("{X=5,Y=1}", moved(1, 9));
      Assert.Null(moved(3, 2));
      Assert.Null(moved(8, 4));
      var container = new IocContainer();
      container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter)); // as the SQL provider's
      Assert.IsType<HighlightContextHelper>(new ContextHelperFactory(container).CreateHelper(ZalbeLiaFeature.SuggestionBox, new ContextHelperCreationSettings()));
    }

    // Where the caret is on no BEGIN/END pair, Go To Begin/End goes into the insert markers: a value of an INSERT's
    // VALUES rows (a nested parenthesis inside it too) goes to its column.
    [Fact]
    public void GoToBeginEndOnAnInsertsValueGoesToItsColumn()
    {
      Func<System.Drawing.Point, object> go = BeginEndProvider("INSERT INTO t (a, b) VALUES (1, 2), (3, (4))");
      Func<int, string> moved = x => (go(new System.Drawing.Point(x, 0)) as Devart.SytaTor.ZalbeLia.Core.Features.Navigation.NavigateToBeginEndViewModel)?.Point.X.ToString();
      Assert.Equal("18", moved(32));
      Assert.Equal("18", moved(41));
      Assert.Equal("15", moved(37));
      Assert.Null(moved(2));
    }

    /// <summary>The view model of Go To Begin/End at a caret, in a SQL Server editor holding the script.</summary>
    private static Func<System.Drawing.Point, object> BeginEndProvider(string script)
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
      editor.EditorSource = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource();
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".sql");
      System.IO.File.WriteAllText(file, script);
      var form = new System.Windows.Forms.Form();
      form.Controls.Add((System.Windows.Forms.Control)editor);
      Assert.True(editor.LoadFromFile(file));
      var root = new IocContainer();
      foreach (string registration in new[] { "Devart.SytaTor.ZalbeLia.Core.IocModuleRegistration", "Devart.SytaTor.ZalbeLia.IocModuleRegistration" }) // 023's and 022's
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType(registration), true)).Register(root);
      var container = new IocContainer(Guid.NewGuid(), root); // as the SQL provider's
      container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter));
      container.Register(typeof(Devart.SytaTor.ZalbeLia.SqlServer.SqlServerHighlightBlocksContainer), typeof(IHighlightBlocksContainer));
      ((IIocModuleRegistration)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"), true)).Register(container);
      var provider = container.Resolve<Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("NavigateToBeginEndViewModelProvider", editor.EditorSource, editor.Lines as IStringListEx); // as the controllers' view model provider
      return caret => provider.GetViewModel(new ContextProcessData(new ContextRequestData(ZalbeLiaFeature.SuggestionBox, caret, 0), null));
    }

    [Fact]
    public void TheAddInsProductRefusesToStartWithoutALicence()
    {
      Type productInfo = typeof(IProductInfo).Assembly.GetType("FeHu5oNhTblWR1qqeq.ProductInfo", true);
      Exception error = Record.Exception(() => Activator.CreateInstance(productInfo, true));
      bool typeRefused = false;
      for (; error != null && !(error is LicenseException); error = error.InnerException)
        typeRefused |= error is TypeInitializationException;
      Assert.True(typeRefused);
      Assert.IsType<LicenseException>(error);
    }

    // Clear Suggestions: the module's own handler empties the declaration repository service (with completion
    // off in the options, nothing is sent on to the completion service).
    [Fact]
    public void ClearSuggestionsEmptiesTheDeclarationRepository()
    {
      Guid[] ids = { typeof(IFeaturesService).GUID, typeof(IDeclarationRepository).GUID, typeof(IOptionService).GUID, typeof(IAnalyticsService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(ids);
      try
      {
        var repository = new DeclarationRepository();
        repository.SetScope("a.sql", Mock.Of<IScope>(s => s.Location == Mock.Of<ILocation>()));
        ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
        ServiceManager.AddService(typeof(IDeclarationRepository).GUID, repository);
        ServiceManager.AddService(typeof(IOptionService).GUID, new Mock<IOptionService>().Object);
        ServiceManager.AddService(typeof(IAnalyticsService).GUID, new Mock<IAnalyticsService>().Object);
        var module = new ZalbeLiaModule();
        module.Attach(null);
        ((ICommandTarget)module).InvokeCommand(Mock.Of<ICommand>(c => c.Name == "ClearSuggestions" && c.Group == "ZalbeLia"), null);
        Assert.Null(repository.GetScopeLocation("a.sql"));
      }
      finally
      {
        ServiceRegistrations.Restore(ids, previous);
      }
    }

    // Quick Info: the controllers' view model provider asks the context helper factory for the quick info
    // controller's feature (it threw "Cannot create helper for feature: QuickInfo").
    [Fact]
    public void QuickInfoGetsItsContextHelper()
    {
      var container = new IocContainer();
      container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter)); // as the SQL provider's
      var factory = new ContextHelperFactory(container);
      Assert.IsType<QuickInfoContextHelper>(factory.CreateHelper(ZalbeLiaFeature.QuickInfo, new ContextHelperCreationSettings()));
    }

    // The error tooltips (on each caret move) asked the factory for a helper and threw "Cannot create helper for
    // feature"; they get none, so their view model is built with no context.
    [Fact]
    public void ErrorTooltipsGetNoContextHelper()
    {
      var factory = new ContextHelperFactory(new IocContainer());
      Assert.Null(factory.CreateHelper(ZalbeLiaFeature.ErrorTooltips, new ContextHelperCreationSettings()));
    }

    // View > Code Snippets: the snippet window reads its preview and splitter options from the SQL Server
    // factory's option group ("ZalbeLiaSqlServer", which the module makes); they are static members of its
    // base group, which the group's GetValue did not find (null, unboxed: the window's constructor threw).
    [Fact]
    public void TheSqlServerCompletionGroupGivesTheSnippetWindowsOptions()
    {
      IIocContainer sql = ServiceManager.GetContainer(new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440")); // the SQL provider's, as another test may have left it
      if (sql != null && !sql.IsRegistered<ISchemaObjectNameConverter>()) // the studio's has SQL Server's name rules (037's registration)
        sql.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter));
      IOptionGroup group = new ZalbeLiaModule().CreateOptionGroup("ZalbeLiaSqlServer");
      Assert.IsType<Devart.SytaTor.ZalbeLia.SqlServer.SqlServerCompleteOptionGroup>(group);
      Assert.IsType<bool>(group.GetValue("ShowSnippetPreview"));
      Assert.IsType<int>(group.GetValue("CodeSnippetsSplitterDistanceRatio"));
    }

    // The snippet service (025) reads the snippet folders registered under CodeSnippets: a key without a ProviderId
    // is passed over (its empty id stopped the service's start), and Snippet Manager's new root folder is written to
    // the user's keys where the machine has no CodeSnippets key to copy them from (a null key was closed).
    [Fact]
    public void SnippetKeysWithoutAProviderOrAMachineBranchAreNoError()
    {
      const string root = @"Software\Devart\Snippet service test";
      Guid[] replaced = { typeof(IShell).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(replaced);
      var shell = new Mock<IShell>();
      shell.Setup(s => s.GetRegistryRoot(It.IsAny<Microsoft.Win32.RegistryHive>()))
        .Returns<Microsoft.Win32.RegistryHive>(hive => hive == Microsoft.Win32.RegistryHive.CurrentUser ? root : root + @"\none");
      ServiceManager.AddService(typeof(IShell).GUID, shell.Object);
      Type service = typeof(ZalbeLiaModule).Assembly.GetType("Devart.SytaTor.ZalbeLia.CodeSnippetService", true);
      try
      {
        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(root + @"\CodeSnippets\folder"))
          key.SetValue("DirectoryPath", "snippets");
        object snippets = Activator.CreateInstance(service, true);
        Assert.Empty((System.Collections.ICollection)service.GetProperty("Hierarchies").GetValue(snippets));

        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(root + @"\CodeSnippets");
        service.GetMethod("SetRootPath").Invoke(snippets, new object[] { Guid.NewGuid(), "snippets" });
        using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(root + @"\CodeSnippets"))
          Assert.Empty(key.GetSubKeyNames());
      }
      finally
      {
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(root, false);
        ServiceRegistrations.Restore(replaced, saved);
      }
    }

    // Snippets window: a merge from the snippet service gives a tree node (025) a copy of the other tree's snippet;
    // the node's object, which the node comparer and Snippet Manager read, is that copy, not the snippet it held.
    [Fact]
    public void AMergedSnippetNodeHoldsItsNewSnippetAsItsObject()
    {
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".snippet");
      System.IO.File.WriteAllText(file, "<CodeSnippet><Header><Title>t</Title></Header><Snippet><Code>SELECT 1</Code></Snippet></CodeSnippet>");
      try
      {
        Type type = typeof(ZalbeLiaModule).Assembly.GetType("Devart.SytaTor.ZalbeLia.CodeSnippetNode", true);
        object node = Activator.CreateInstance(type, file);
        type.GetMethod("Merge").Invoke(node, new[] { Activator.CreateInstance(type, file) });
        Assert.Same(type.GetProperty("Snippet").GetValue(node), ((INode)node).NodeObject);
      }
      finally
      {
        System.IO.File.Delete(file);
      }
    }

    // Insert Snippet: 022's snippet controller takes the buffer version when its session begins, inserts, and
    // then reads its field offsets (of the text after its insert) at that version; a read at a version the
    // text has not reached is refused ("The source has changed" came after every insert).
    [Fact]
    public void ASnippetSessionsReadsHoldAfterItsOwnInsert()
    {
      var host = new Mock<IZalbeLiaWindowHost>();
      host.Setup(h => h.BufferVersion).Returns(4);
      host.Setup(h => h.OffsetToLineColumn(12)).Returns(new System.Drawing.Point(5, 2));
      var session = new SnippetData(new Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet(string.Empty, "t", "a", "d"), null, 3);
      Assert.Equal(new System.Drawing.Point(5, 2), host.Object.OffsetToLineColumn(12, session.GetActiveTextBufferVersion()));
      Assert.Throws<Devart.SytaTor.LanguageService.SourceChangedException>(() => host.Object.GetTextInRange(System.Drawing.Point.Empty, new System.Drawing.Point(5, 2), 5));
    }

    // Tools > Options > Text Editor > Completion: each page of the installer's entries (Studio/registry) is made by
    // the module the entry names (022's ZalbeLiaModule, which made none) and edits the completion options group.
    [Fact]
    public void TheCompletionOptionPagesAreMadeByTheModuleTheirEntriesName()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      string root = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ZalbeLiaModule).Assembly.Location), "registry", "LocalMachine", "software", "devart", "sytator studio");
      Func<string, string, string> value = (path, name) => System.Xml.Linq.XElement.Load(System.IO.Path.Combine(path, "values.xml"))
        .Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
      string[] pages = System.IO.Directory.GetDirectories(System.IO.Path.Combine(root, "options", "pages", "texteditor", "completion"));
      Assert.Equal(5, pages.Length);
      Guid[] ids = { typeof(IFeaturesService).GUID, typeof(IImageRepository).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(ids);
      try
      {
        ServiceManager.AddService(ids[0], new Mock<IFeaturesService>().Object);
        ServiceManager.AddService(ids[1], new Devart.Shell.Utils.ImageRepository()); // the suggestions page's image (the shared host's mock has no list)
        foreach (string page in pages)
        {
          string module = value(page, "Module");
          Assert.Equal(typeof(ZalbeLiaModule).FullName, value(System.IO.Path.Combine(root, "modules", module.ToLowerInvariant()), "Class"));
          var provider = (IOptionProvider)typeof(ZalbeLiaModule).Assembly.CreateInstance(typeof(ZalbeLiaModule).FullName);
          using (var control = (System.Windows.Forms.Control)provider.CreateOptionPage(value(page, "PageId")))
            Assert.Equal("ZalbeLiaOptions", ((IOptionPage)control).OptionGroupId);
        }
      }
      finally
      {
        ServiceRegistrations.Restore(ids, previous);
      }
    }

    // Text Editor > Completion > Alias: the page opens on the completion group, each exclude list's cells edited
    // with one delete button (the button a new button editor has, not doubled), and OK writes the lists back.
    [Fact]
    public void TheAliasPageOpensOnTheExcludeListsAndOkWritesThemBack()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var group = (Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup)new ZalbeLiaModule().CreateOptionGroup("ZalbeLiaOptions");
      group.ExcludeNames = new System.Collections.Generic.List<string> { "tmp" };
      Guid[] ids = { typeof(IOptionService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(ids);
      try
      {
        var options = new Mock<IOptionService> { DefaultValue = DefaultValue.Mock };
        options.Setup(o => o.StartEditGroup("ZalbeLiaOptions")).Returns(group);
        ServiceManager.AddService(ids[0], options.Object);
        using (var page = (ZalbeLiaAliasOptionsPage)new ZalbeLiaModule().CreateOptionPage("Alias"))
        {
          page.LoadToControls();
          var names = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(ZalbeLiaAliasOptionsPage).GetField("gvExcludeNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
          Assert.Equal("tmp", names.GetRowCellValue(0, names.Columns[0]));
          var edit = (DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)names.Columns[0].ColumnEdit;
          Assert.Equal(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete, Assert.Single(edit.Buttons).Kind);
          group.ExcludeNames = null;
          page.ApplyChanges();
          Assert.Equal(new[] { "tmp" }, group.ExcludeNames);
          options.Verify(o => o.FinishEditGroup("ZalbeLiaOptions", true));
        }
      }
      finally
      {
        ServiceRegistrations.Restore(ids, previous);
      }
    }

    // A character typed over a selection (a snippet field Tab selected) takes its place, as one undo step.
    [Fact]
    public void ACharacterTypedOverASelectionReplacesIt()
    {
      var edit = (System.Windows.Forms.Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      Action<string, object> call = (method, args) => edit.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(edit, new[] { args });
      using (var form = new System.Windows.Forms.Form())
      {
        form.Controls.Add(edit);
        form.Show();
        edit.Text = "SELECT id";
        call("OnKeyDown", new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.End));
        call("OnKeyDown", new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Left));
        call("OnKeyDown", new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Left));
        call("OnKeyPress", new System.Windows.Forms.KeyPressEventArgs('n'));
        Assert.Equal("SELECT n", edit.Text);
        call("OnKeyDown", new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z));
        Assert.Equal("SELECT id", edit.Text);
      }
    }

    // The pair's markers (the highlight controller's, after a caret move) show: a SQL document's completion host is
    // made with no view of its own (ZalbeLiaWindowMultiHostHelper), and its highlighter paints on the editor's view.
    [Fact]
    public void TheHostsHighlighterPaintsItsMarkersOnTheEditorsView()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".sql");
      editor.EditorSource = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource();
      System.IO.File.WriteAllText(file, "SELECT (1 + 2)");
      using (var form = new System.Windows.Forms.Form { Size = new System.Drawing.Size(400, 200) })
      {
        ((System.Windows.Forms.Control)editor).Dock = System.Windows.Forms.DockStyle.Fill;
        form.Controls.Add((System.Windows.Forms.Control)editor);
        form.Show();
        Assert.True(editor.LoadFromFile(file));
        var container = new IocContainer();
        container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter));
        var host = new ZalbeLiaWindowHostAdapter(container, editor, null);
        host.TextHighlighter.AddMarker((IHighlightTextMarker)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType("Devart.SytaTor.ZalbeLia.Highlight.SpanHighlightMarker", true),
          "HighlightSyntaxMarker", new TextSpan(new System.Drawing.Point(7, 0), new System.Drawing.Point(8, 0)), System.Drawing.Color.Blue));
        System.Windows.Forms.Control view = editor.ActiveEditor;
        using (var bitmap = new System.Drawing.Bitmap(view.Width, view.Height))
        {
          using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            view.GetType().GetMethod("OnPaint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(view, new object[] { new System.Windows.Forms.PaintEventArgs(graphics, view.ClientRectangle) });
          System.Drawing.Point open = editor.PosToClient(0, 7), plus = editor.PosToClient(0, 10);
          Func<System.Drawing.Point, bool> blue = p => { var c = bitmap.GetPixel(p.X + 1, p.Y + 1); return c.B > c.R + 30; };
          Assert.True(blue(open), "the marker's span is painted");
          Assert.False(blue(plus), "only the marker's span");
        }
        host.Dispose();
      }
    }

    // Go To Brace with the caret before ( or after ) in SELECT (1 + 2): the highlight context at the caret (the
    // SQL Server source's tokens) is the bracket, and the highlight view model holds the pair, which the highlight
    // controller moves the caret to (Go To Brace Extend selects to it).
    [Fact]
    public void GoToBraceFindsTheParenthesisPairAtTheCaret()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
      editor.EditorSource = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource();
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".sql");
      System.IO.File.WriteAllText(file, "SELECT (1 + 2)");
      using (var form = new System.Windows.Forms.Form())
      {
        form.Controls.Add((System.Windows.Forms.Control)editor);
        Assert.True(editor.LoadFromFile(file));
        var source = (IDbEditorSource)editor.EditorSource;
        var root = new IocContainer();
        foreach (string registration in new[] { "Devart.SytaTor.ZalbeLia.Core.IocModuleRegistration", "Devart.SytaTor.ZalbeLia.IocModuleRegistration" }) // 023's and 022's
          ((IIocModuleRegistration)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType(registration), true)).Register(root);
        var container = new IocContainer(Guid.NewGuid(), root); // as the SQL provider's
        container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter));
        container.Register(typeof(Devart.SytaTor.ZalbeLia.SqlServer.SqlServerHighlightBlocksContainer), typeof(IHighlightBlocksContainer));
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"), true)).Register(container);
        Func<int, string> pair = x =>
        {
          var caret = new System.Drawing.Point(x, 0);
          var data = new ContextProcessData(new ContextRequestData(ZalbeLiaFeature.Highlight, caret, 0), new HighlightContextHelper(container)) { RelativePosition = caret };
          data.Context = new EntireContext { Position = caret };
          var tokens = source.GetTokenSource(source.GetScriptContext(caret, TextAction.Default), true);
          new SyntaxContextDetector(container, System.Threading.CancellationToken.None).FillSyntaxContext(new System.Collections.Generic.List<ContextProcessData> { data },
            container.Resolve<ITokenStreamProvider>().CreateTokenStream(tokens, null, false));
          var model = (HighlightViewModel)new HighlightViewModelProvider(container, Mock.Of<IZalbeLiaEnvironmentDescriptor>(), source).GetViewModel(data);
          model = model.Children == null ? model : model.Children.Single(m => m.Type == HighlightType.Brackets); // the end of text after ) gives none
          return string.Join(" ", model.Fragments.Select(f => f.Start.X + "-" + f.End.X + ":" + f.NavigateTo));
        };
        Assert.Equal("7-8:ToFrontEdge 13-14:ToBackEdge", pair(7));
        Assert.Equal("7-8:ToFrontEdge 13-14:ToBackEdge", pair(14));
      }
    }

    // Snippet field editing: the highlighter moves a field's marker with the text typed in it (so the next Tab
    // selects the typed text and Enter copies it), shifts a marker after it and tells that the field grew.
    [Fact]
    public void AFieldsMarkerFollowsTheTextTypedInIt()
    {
      var host = new Mock<IZalbeLiaWindowHost>();
      var highlighter = new Highlighter(host.Object);
      var field = new EditableMarker(null, new TextSpan(new System.Drawing.Point(7, 0), new System.Drawing.Point(9, 0)), new Devart.Shell.Common.ColoredElement(System.Drawing.Color.Red, System.Drawing.Color.Transparent, "SnippetField"));
      var copy = new DependentMarker(null, new TextSpan(new System.Drawing.Point(32, 0), new System.Drawing.Point(34, 0)), new Devart.Shell.Common.ColoredElement(System.Drawing.Color.Silver, System.Drawing.Color.Black, "DependentSnippetMarker"));
      highlighter.AddMarker(field);
      highlighter.AddMarker(copy);
      IHighlightTextMarker grown = null;
      highlighter.MarkerIncreased += (s, e) => grown = e.Value;
      // "id" (columns 7-9) replaced by "name".
      host.Raise(h => h.ZalbeLiaEvent += null, new TextChangedZalbeLiaArgs("TextChanged", new System.Drawing.Point(7, 0), new System.Drawing.Point(9, 0), new System.Drawing.Point(11, 0)));
      Assert.Equal(new TextSpan(new System.Drawing.Point(7, 0), new System.Drawing.Point(11, 0)), field.Span);
      Assert.Equal(new TextSpan(new System.Drawing.Point(34, 0), new System.Drawing.Point(36, 0)), copy.Span);
      Assert.Same(field, grown);
      // The editor reports a deletion from the caret, its new end before its start: "na" (11-13) deleted.
      host.Raise(h => h.ZalbeLiaEvent += null, new TextChangedZalbeLiaArgs("TextChanged", new System.Drawing.Point(11, 0), new System.Drawing.Point(11, 0), new System.Drawing.Point(9, 0)));
      Assert.Equal(new TextSpan(new System.Drawing.Point(32, 0), new System.Drawing.Point(34, 0)), copy.Span);
    }

    // A snippet field's copies (Rename's other places of the name) are marked: the text options' colour gives their
    // markers a dotted frame that shows.
    [Fact]
    public void ASnippetFieldsCopiesAreFramedInTheTextOptionsColour()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      var colours = (System.Collections.Generic.SortedList<string, Devart.Shell.Common.ColoredElement>)ServiceManager.Options.GetOptionGroup("Text").GetValue("FontColorsOptions");
      var copy = new DependentMarker(null, new TextSpan(new System.Drawing.Point(8, 0), new System.Drawing.Point(14, 0)), colours["DependentSnippetMarker"]);
      Assert.True(copy.DrawBorder && copy.BorderColor.A == 255);
    }

    // Rename in the editor (j6's RenameController, made by 022's factory): the refactoring engine finds the script's
    // DECLAREd variable under the caret, and the rename's snippet puts its field at the place under the caret, the
    // variable's name, and its uses after it (the script's scope holds each use as a reference); on a keyword there is
    // nothing to rename.
    [Fact]
    public void RenameFindsTheScriptsVariableUnderTheCaretAsItsSnippetsField()
    {
      Assert.Null(RenamePlaces(new System.Drawing.Point(1, 1))); // SET: no symbol to rename
      Assert.Equal(new[] { 8, 23, 41, 50 }, RenamePlaces(new System.Drawing.Point(10, 0)));
    }

    /// <summary>The offsets of the rename snippet's places (its field first) with the caret at a point of the script
    /// "DECLARE @total int / SET @total = 1 / SELECT @total + @total", or null where there is nothing to rename.</summary>
    private static int[] RenamePlaces(System.Drawing.Point caret)
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      Guid[] ids = { typeof(IOptionService).GUID, typeof(IFeaturesService).GUID, typeof(Devart.SytaTor.LanguageService.ILanguageService).GUID, typeof(IDeclarationRepository).GUID, typeof(IIocContainer).GUID, typeof(IDocumentService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(ids);
      IServerTypesTree typesTree = Devart.SytaTor.ZalbeLia.CodeContext.TypesTree;
      try
      {
        ServiceManager.AddService(ids[0], options.Object);
        ServiceManager.AddService(ids[1], new Mock<IFeaturesService>().Object);
        ServiceManager.AddService(ids[2], new DataConnectionModule().GetService(ids[2]));
        ServiceManager.AddService(ids[3], new DataConnectionModule().GetService(ids[3]));
        var root = new IocContainer();
        ServiceManager.AddService(ids[4], root);
        ServiceManager.AddService(ids[5], new Mock<IDocumentService>().Object); // r.sql is not open: the addresses keep their spans
        foreach (string registration in new[] { "Devart.SytaTor.ZalbeLia.Core.IocModuleRegistration", "Devart.SytaTor.ZalbeLia.IocModuleRegistration" })
          ((IIocModuleRegistration)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType(registration), true)).Register(root);
        var container = new IocContainer(Guid.NewGuid(), root);
        container.Register(typeof(Devart.SytaTor.SqlServer.SqlServerNameConverter), typeof(ISchemaObjectNameConverter));
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(ZalbeLiaModule).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"), true)).Register(container);
        var environment = new Mock<IZalbeLiaEnvironmentDescriptor>();
        environment.Setup(e => e.FactoryId).Returns(container.Id);
        environment.Setup(e => e.ActiveScope).Returns("r.sql");
        environment.Setup(e => e.LegalScopes).Returns(new System.Collections.Generic.List<string> { "r.sql" });
        environment.Setup(e => e.GetDefaultOwners(It.IsAny<System.Drawing.Point>())).Returns(new DefaultNameMap());
        string[] lines = { "DECLARE @total int", "SET @total = 1", "SELECT @total + @total" };
        new Devart.SytaTor.LanguageService.ScriptTargetProvider(container).Update("r.sql", new Devart.SytaTor.SqlServer.SqlServerTokenSourceProvider().GetTokens(string.Join("\n", lines)));
        var engine = container.Resolve<Devart.SytaTor.ZalbeLia.Core.Features.Refactoring.IRefactoringEngine>(environment.Object);
        var model = engine.FindAsync(caret).Result;
        if (model == null)
          return null;
        Assert.Equal("@total", model.Path.Name);
        var host = new Mock<IZalbeLiaWindowHost>();
        host.Setup(h => h.CaretPosition).Returns(caret);
        host.Setup(h => h.LineColumnToOffset(It.IsAny<System.Drawing.Point>())).Returns((System.Drawing.Point p) => lines.Take(p.Y).Sum(l => l.Length + 1) + p.X);
        host.Setup(h => h.OffsetToLineColumn(It.IsAny<int>())).Returns((int o) => new System.Drawing.Point(o, 0));
        var helper = container.Resolve<Devart.SytaTor.ZalbeLia.Refactor.IRefactoringHelper>();
        var snippet = new Devart.SytaTor.ZalbeLia.Refactor.CodeRefactoringSnippet(host.Object, model.Path.Name, model.Locations.Select(l => helper.CreateAddress(model.Path, l)).ToList());
        Assert.Equal(snippet.Start.X, snippet.Substitutions.Single().Positions[0].Position);
        return snippet.Substitutions.Single().Positions.Select(m => m.Position).ToArray();
      }
      finally
      {
        Devart.SytaTor.ZalbeLia.CodeContext.TypesTree = typesTree;
        ServiceRegistrations.Restore(ids, previous);
      }
    }

    private class Highlighter : TextHighlighterBase
    {
      public Highlighter(IZalbeLiaWindowHost host) : base(host) { }
      protected override void UpdateUI() { }
      protected override bool TextToWindow(System.Drawing.Point textPoint, out System.Drawing.Point clientPoint) { clientPoint = textPoint; return true; }
      protected override bool IsMarkerVisible(IHighlightTextMarker marker, System.Drawing.Rectangle textRect) { return true; }
    }

    // Rename on a use of a DECLAREd variable: the script's scope holds the use as a reference that resolves to the
    // DECLARE, so the snippet's field is the use under the caret, and the variable's name and its other uses copy it.
    [Fact]
    public void RenameOnAUseOfAVariableTakesItsDeclarationAndEveryUse()
    {
      Assert.Equal(new[] { 41, 8, 23, 50 }, RenamePlaces(new System.Drawing.Point(9, 2)));
    }

    // The member list's Return (the completion's insert, through the SQL editor's ReplaceText) leaves the caret after
    // the inserted word with nothing selected, so the next typed characters follow the word.
    [Fact]
    public void AnInsertedCompletionItemLeavesTheCaretAfterItWithNothingSelected()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      using (var form = new System.Windows.Forms.Form())
      {
        var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
        form.Controls.Add((System.Windows.Forms.Control)editor);
        editor.Text = "SELECT * FROM @tv t WHERE t.";
        editor.ReplaceText(new System.Drawing.Point(28, 0), new System.Drawing.Point(28, 0), "id");
        Assert.True(editor.Selection.IsEmpty);
        Assert.Equal(new System.Drawing.Point(30, 0), editor.CaretPosition);
      }
    }

    // A compound action of the SQL editor (Rename keeps one open while the user types in its field): each edit in it
    // is told at once (TextChanged, which the rename's markers and the display follow), and one undo takes back all
    // of its edits (Escape's rollback, CompoundAction.Cancel).
    [Fact]
    public void AnEditorsCompoundActionTellsEachEditAndIsUndoneAsOneStep()
    {
      typeof(TextCompareTests).GetMethod("Service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // the shared host services
      using (var form = new System.Windows.Forms.Form())
      {
        var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
        form.Controls.Add((System.Windows.Forms.Control)editor);
        editor.Text = "SET @a = @a";
        int told = 0;
        editor.TextChanged += (s, e) => told++;
        editor.StartCompoundAction("Rename");
        editor.ReplaceText(new System.Drawing.Point(9, 0), new System.Drawing.Point(11, 0), "@b");
        Assert.NotEqual(0, told);
        editor.ReplaceText(new System.Drawing.Point(4, 0), new System.Drawing.Point(6, 0), "@b");
        editor.FinishCompoundAction();
        Assert.Equal("SET @b = @b", editor.Text);
        ((Devart.Ole.UndoManager.IOleUndoManager)editor.UndoManager).UndoTo(null);
        Assert.Equal("SET @a = @a", editor.Text);
      }
    }

    // The member list's filter on "abcd": an item that may not be the best match (a clause) matches in full and drops
    // the partial "abzz" kept before it, so the best match starts anew, and "AxBxCxDx" (its capitals) after it is
    // selected, with the selection active.
    [Fact]
    public void AfterAClauseDropsThePartialMatchesTheNextFullMatchIsSelected()
    {
      var options = new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null);
      options.FilterOptions = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.FilterOptions.All; // the option's default
      var filter = new TreeTableFilter(options);
      filter.BeforeFiltration("abcd");
      bool selected;
      filter.GetFilterAction(new FilterItem("abzz", true), out selected);
      Assert.Equal(FilterAction.ClearAndAdd, filter.GetFilterAction(new FilterItem("abcd", false), out selected));
      Assert.Equal(FilterAction.AddItem, filter.GetFilterAction(new FilterItem("AxBxCxDx", true), out selected));
      Assert.True(selected);
      Assert.True(filter.AfterFiltration());
    }

    private class FilterItem : IFilterableItem
    {
      public FilterItem(string text, bool best)
      {
        FilterParts = new[] { text };
        CanSelectAsBestMatch = best;
      }

      public string[] FilterParts { get; }

      public bool CanSelectAsBestMatch { get; }
    }
  }
}
