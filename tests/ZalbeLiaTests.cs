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

    // The error tooltips (on each caret move) and Go To Begin/End (SuggestionBox) asked the factory for a helper
    // and threw "Cannot create helper for feature"; they get none, so their view model is built with no context.
    [Fact]
    public void ErrorTooltipsAndGoToBeginEndGetNoContextHelper()
    {
      var factory = new ContextHelperFactory(new IocContainer());
      Assert.Null(factory.CreateHelper(ZalbeLiaFeature.ErrorTooltips, new ContextHelperCreationSettings()));
      Assert.Null(factory.CreateHelper(ZalbeLiaFeature.SuggestionBox, new ContextHelperCreationSettings()));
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

    private class Highlighter : TextHighlighterBase
    {
      public Highlighter(IZalbeLiaWindowHost host) : base(host) { }
      protected override void UpdateUI() { }
      protected override bool TextToWindow(System.Drawing.Point textPoint, out System.Drawing.Point clientPoint) { clientPoint = textPoint; return true; }
      protected override bool IsMarkerVisible(IHighlightTextMarker marker, System.Drawing.Rectangle textRect) { return true; }
    }
  }
}
