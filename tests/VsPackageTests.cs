using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Moq;
using Xunit;

namespace Tests
{
  // 054's Find Object command as the studio joins it: the connection module (registered in Studio/registry) holds its
  // handler (054 CommandRegistration) and makes the search window (032) for the tool window registered there.
  public class VsPackageTests : IDisposable
  {
    // The tool windows a test makes are disposed after it: left, their connection lists follow the connection services
    // that later tests register, and refill on their timers while a later test's dialog pumps messages.
    readonly List<IDisposable> made = new List<IDisposable>();
    public void Dispose() => made.ForEach(window => window.Dispose());

    static readonly Guid FindObjectWindow = new Guid("DAF1E166-7DC0-453A-B77C-511B92EB5704");

    // Runs Find Object through the module with the explorer's connection (database "Sales") and the node selected
    // (made for that connection); gives the search window the command showed and whether its tool window was activated.
    FindObjectControl FindObject(Func<IDataConnectionSupport, INode> selected, out bool activated)
    {
      var types = new[] { typeof(IDatabaseProviderService), typeof(IDataConnectionService), typeof(IImageRepository), typeof(IMessageService), typeof(IFeaturesService), typeof(IShell), typeof(IVisualStyleService), typeof(IWindowService), typeof(IExplorerService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      var savedSyncInvoke = ServiceManager.SyncInvoke;
      try
      {
        // The connection's data provider gives the window its search provider (034's, in the studio).
        var databaseProvider = new Mock<IDatabaseProvider>();
        databaseProvider.Setup(p => p.CreateObject("ObjectFindProvider")).Returns(new Mock<IDbObjectFindProvider> { DefaultValue = DefaultValue.Mock }.Object);
        var providers = new Mock<IDatabaseProviderService>();
        providers.Setup(p => p[It.IsAny<Guid>()]).Returns(databaseProvider.Object);
        ServiceManager.AddService(typeof(IDatabaseProviderService).GUID, providers.Object);
        foreach (Type type in types.Skip(1).Take(6))
        {
          var service = (Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(type));
          service.DefaultValue = DefaultValue.Mock;
          ServiceManager.AddService(type.GUID, service.Object);
        }
        ServiceManager.SyncInvoke = ServiceManager.SyncInvoke ?? new SynchronizeInvokeEx();
        var module = new DataConnectionModule();
        module.Attach();
        var window = (FindObjectControl)module.CreateToolWindowControl(FindObjectWindow);
        made.Add(window);
        bool shown = false;
        var toolWindow = new Mock<IToolWindow>();
        toolWindow.SetupGet(w => w.HostedControl).Returns(window);
        toolWindow.Setup(w => w.Activate()).Callback(() => shown = true);
        var windows = new Mock<IWindowService>();
        windows.Setup(w => w.FindToolWindow(FindObjectWindow)).Returns(toolWindow.Object);
        // The service stays for the tests after (ServiceManager removes none): the connection list walks its windows.
        windows.Setup(w => w.GetEnumerator()).Returns(() => new List<IWindow>().GetEnumerator());
        ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);

        var connection = new Mock<IDataConnectionSupport> { DefaultValue = DefaultValue.Mock };
        connection.SetupGet(c => c.Database).Returns("Sales");
        var explorer = new Mock<IExplorerService> { DefaultValue = DefaultValue.Mock };
        explorer.SetupGet(e => e.CurrentConnection.ConnectionSupport).Returns(connection.Object);
        explorer.SetupGet(e => e.HierarchyWindow.SelectedNodes).Returns(selected == null ? new List<INode>() : new List<INode> { selected(connection.Object) });
        ServiceManager.AddService(typeof(IExplorerService).GUID, explorer.Object);

        var command = new Mock<ICommand>();
        command.SetupGet(c => c.Name).Returns("FindObject");
        command.SetupGet(c => c.Group).Returns("SytaTor");
        Assert.Equal(CommandStatus.StatusHandled, module.InvokeCommand(command.Object, null));
        Assert.Same(connection.Object, ((IFindObjectControl)window).ConnectionSupport);
        activated = shown;
        return window;
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
        // The invoker marshals to this test's thread, which pumps no more after it: the tests after take their own.
        ServiceManager.SyncInvoke = savedSyncInvoke;
      }
    }

    [Fact]
    public void FindObjectShowsTheSearchWindowOnTheExplorersConnectionAndDatabase()
    {
      bool activated;
      var window = FindObject(null, out activated);
      Assert.True(activated);
      Assert.Equal("Sales", ((IFindObjectControl)window).InitialDatabase);
    }

    // A selected node takes the database it stands under, when that database is of the same connection.
    [Fact]
    public void FindObjectTakesTheDatabaseTheSelectedNodeStandsUnder()
    {
      Func<string, string, IDataConnectionSupport, INode, INode> node = (type, name, connection, parent) =>
      {
        var dbObject = new Mock<IDbObject>();
        dbObject.SetupGet(o => o.ObjectType).Returns(type);
        dbObject.SetupGet(o => o.Name).Returns(name);
        dbObject.SetupGet(o => o.ConnectionSupport).Returns(connection);
        var result = new Mock<INode>();
        result.SetupGet(n => n.NodeObject).Returns(dbObject.Object);
        result.SetupGet(n => n.ParentNode).Returns(parent);
        return result.Object;
      };
      bool activated;
      Assert.Equal("HR", ((IFindObjectControl)FindObject(c => node("Table", "Orders", c, node("Database", "HR", c, null)), out activated)).InitialDatabase);
      // A database of another connection is not taken: the explorer's connection keeps its own.
      var other = new Mock<IDataConnectionSupport>().Object;
      Assert.Equal("Sales", ((IFindObjectControl)FindObject(c => node("Table", "Orders", c, node("Database", "HR", other, null)), out activated)).InitialDatabase);
    }
    // The host's part for a tool window of the package: Visual Studio makes the pane its package names
    // (ProvideToolWindow) and sites it with its own service provider; the pane shows the studio's tool window
    // registered under the pane's GUID.
    class HostServices : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
      public int QueryService(ref Guid service, ref Guid riid, out IntPtr ppvObject)
      {
        ppvObject = IntPtr.Zero;
        return unchecked((int)0x80004002);
      }
    }

    // A window of the studio that the find dialog searches (ITextSearchProvider) with the target it hands out.
    class SearchWindow : System.Windows.Forms.Control, ITextSearchProvider
    {
      public Mock<ISearchable> Target = new Mock<ISearchable>();
      public int ItemCount { get { return 1; } }
      public ITextSearchProvider NextTarget { get { return null; } }
      public ITextSearchProvider SearchTarget { get { return Target.As<ITextSearchProvider>().Object; } }
    }

    // The studio's window service gives the tool window registered under an id, with the control made for that id.
    static T OpenPane<T>(Func<Guid, System.Windows.Forms.Control> hostedFor) where T : Devart.Shell.Vs.VsToolWindowPane, new()
    {
      var saved = ServiceManager.GetService(typeof(IWindowService).GUID);
      try
      {
        var windows = new Mock<IWindowService>();
        windows.Setup(w => w.FindToolWindow(It.IsAny<Guid>())).Returns<Guid>(id =>
        {
          var toolWindow = new Mock<IToolWindow>();
          toolWindow.SetupGet(w => w.HostedControl).Returns(hostedFor(id));
          return toolWindow.Object;
        });
        windows.Setup(w => w.GetEnumerator()).Returns(() => new List<IWindow>().GetEnumerator());
        ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);
        var pane = new T();
        ((Microsoft.VisualStudio.Shell.Interop.IVsWindowPane)pane).SetSite(new HostServices());
        return pane;
      }
      finally
      {
        // ServiceManager removes none: where no window service stood, one that finds no window takes this one's place.
        var none = new Mock<IWindowService>();
        none.Setup(w => w.GetEnumerator()).Returns(() => new List<IWindow>().GetEnumerator());
        ServiceManager.AddService(typeof(IWindowService).GUID, saved ?? none.Object);
      }
    }

    [Fact]
    public void TheHostOpensTheFindObjectPaneOnTheStudiosFindObjectWindow()
    {
      var types = new[] { typeof(IImageRepository), typeof(IMessageService), typeof(IFeaturesService), typeof(IShell), typeof(IVisualStyleService), typeof(IDatabaseProviderService), typeof(IDataConnectionService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        foreach (Type type in types)
        {
          var service = (Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(type));
          service.DefaultValue = DefaultValue.Mock;
          ServiceManager.AddService(type.GUID, service.Object);
        }
        // The studio's connection module makes the search window for the id the pane stands under.
        var module = new DataConnectionModule();
        var pane = OpenPane<Devart.SytaTor.Vs.FindObjectsPane>(id => (System.Windows.Forms.Control)module.CreateToolWindowControl(id));
        made.Add((System.Windows.Forms.Control)pane.Window);
        Assert.IsType<FindObjectControl>(pane.Window);
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    // The find dialog's calls on a pane: a new pattern or new options start a search with the dialog's options,
    // the same again goes on from the last match.
    [Fact]
    public void ThePaneFindsWithTheDialogsOptionsAndGoesOnWithTheSamePattern()
    {
      var savedShell = ServiceManager.GetService(typeof(IShell).GUID);
      ServiceManager.AddService(typeof(IShell).GUID, new Mock<IShell> { DefaultValue = DefaultValue.Mock }.Object);
      try
      {
        var window = new SearchWindow();
        var parameters = new List<IFindReplaceParameters>();
        window.Target.Setup(s => s.Find(It.IsAny<IFindReplaceParameters>())).Callback<IFindReplaceParameters>(parameters.Add).Returns(true);
        window.Target.Setup(s => s.FindNext()).Returns(false);
        var find = (Microsoft.VisualStudio.TextManager.Interop.IVsFindTarget)OpenPane<Devart.SytaTor.Vs.FindObjectResultsPane>(id => window);
        uint found;
        find.Find("ord.rs", 0x8u | 0x2000u, 0, null, out found);
        Assert.Equal(1u, found);
        Assert.Equal("ord.rs", parameters[0].Pattern);
        const FindReplaceOptions asked = FindReplaceOptions.MatchCase | FindReplaceOptions.WholeWord | FindReplaceOptions.Up;
        Assert.Equal(FindReplaceOptions.MatchCase, parameters[0].Options & asked);
        Assert.Equal(FindReplacePattern.RegExp, parameters[0].PatternType);
        find.Find("ord.rs", 0x8u | 0x2000u, 0, null, out found);
        Assert.Equal(0u, found);
        window.Target.Verify(s => s.FindNext(), Times.Once());
        find.Find("ord.rs", 0x1u, 0, null, out found);
        Assert.Equal(FindReplaceOptions.WholeWord, parameters[1].Options & asked);
        Assert.Equal(FindReplacePattern.None, parameters[1].PatternType);
      }
      finally
      {
        if (savedShell != null)
          ServiceManager.AddService(typeof(IShell).GUID, savedShell);
      }
    }

    // The explorer's options page (054's) as the options dialog opens it from the studio's explorer module (registered in
    // Studio/registry as "Database Explorer\General"): it loads the explorer's group, Apply writes it, closing without
    // Apply ends the edit unapplied.
    [Fact]
    public void TheExplorersOptionsPageLoadsAndAppliesItsGroupAndDiscardsOnClose()
    {
      IOptionService before = ServiceManager.Options;
      var module = new ObjectExplorerModule();
      var group = module.CreateOptionGroup("DbExplorer");
      var options = new Mock<IOptionService>();
      options.Setup(o => o.StartEditGroup("DbExplorer")).Returns(group);
      ServiceManager.RegisterService(typeof(IOptionService).GUID, id => options.Object);
      try
      {
        Func<string, IOptionPage> open = name =>
        {
          var page = module.CreateOptionPage("DbExplorerGeneral");
          page.LoadToControls();
          var box = (DevExpress.XtraEditors.CheckEdit)((System.Windows.Forms.Control)page).Controls.Find(name, true).Single();
          Assert.False(box.Checked);
          box.Checked = true;
          return page;
        };
        open("rbTableViewRetrieveData").ApplyChanges();
        Assert.Equal("RetrieveData", group.GetValue("TableViewDefaultAction"));
        Assert.Equal("OpenObjectEditor", group.GetValue("ProcedureFunctionDefaultAction"));
        options.Verify(o => o.FinishEditGroup("DbExplorer", true), Times.Once());

        open("chkShowColumnDetails").DiscardChanges();
        options.Verify(o => o.FinishEditGroup("DbExplorer", false), Times.Once());
        Assert.Equal(false, group.GetValue("ShowColumnDetails"));
      }
      finally
      {
        ServiceManager.RegisterService(typeof(IOptionService).GUID, id => before);
      }
    }

    // View > Other Windows > Data Source (054's command on the studio's connection module) activates the Data Source
    // window the module makes: it shows the data source control of the active document's view, its empty text else.
    [Fact]
    public void TheDataSourceWindowShowsTheActiveViewsDataSourceControl()
    {
      var dataSourceWindow = new Guid("BA220613-7F54-47FD-8AA0-BCAE606AC35D");
      var types = new[] { typeof(IWindowService), typeof(IDocumentService), typeof(IHelpService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        var documents = new Mock<IDocumentService>();
        var windows = new Mock<IWindowService>();
        windows.Setup(w => w.GetEnumerator()).Returns(() => new List<IWindow>().GetEnumerator());
        ServiceManager.AddService(typeof(IDocumentService).GUID, documents.Object);
        ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);
        ServiceManager.AddService(typeof(IHelpService).GUID, new Mock<IHelpService> { DefaultValue = DefaultValue.Mock }.Object);
        var module = new DataConnectionModule();
        module.Attach();
        var window = (System.Windows.Forms.Control)module.CreateToolWindowControl(dataSourceWindow);
        var toolWindow = new Mock<IToolWindow>();
        windows.Setup(w => w.FindToolWindow(dataSourceWindow)).Returns(toolWindow.Object);
        var command = new Mock<ICommand>();
        command.SetupGet(c => c.Name).Returns("ShowDataSource");
        command.SetupGet(c => c.Group).Returns("SytaTor");
        Assert.Equal(CommandStatus.StatusHandled, module.InvokeCommand(command.Object, null));
        toolWindow.Verify(w => w.Activate());

        var empty = window.Controls.Cast<System.Windows.Forms.Control>().Single();
        Assert.Equal(CommonServicesSR.EmptyDataSource, empty.Text);
        var view = new Mock<IDocumentViewControl>().As<IDataSourceControlProvider>();
        var dataSource = new System.Windows.Forms.Panel();
        view.SetupGet(v => v.DataSourceControl).Returns(dataSource);
        var document = new Mock<IDocument>();
        document.SetupGet(d => d.Window.ActiveView.Control).Returns((IDocumentViewControl)view.Object);
        documents.Raise(d => d.DocumentActivated += null, document.Object);
        Assert.Equal(new[] { empty, dataSource }, window.Controls.Cast<System.Windows.Forms.Control>());
        documents.Raise(d => d.DocumentClosed += null, document.Object);
        Assert.Equal(new[] { empty }, window.Controls.Cast<System.Windows.Forms.Control>());
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }
    // The package's Summary command (054's ShowSummary on the studio's connection module) activates the summary window
    // that the module makes, with the summary service it serves.
    [Fact]
    public void TheSummaryCommandActivatesTheSummaryWindowTheModuleMakes()
    {
      var summaryWindow = new Guid("5AA2000E-7B79-405B-BDAC-A42D6C52097F");
      var types = new[] { typeof(IWindowService), typeof(IHelpService), typeof(IVisualStyleService), typeof(IImageRepository), typeof(IShell), typeof(IExplorerService), typeof(IDataConnectionService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        var windows = new Mock<IWindowService> { DefaultValue = DefaultValue.Mock };
        windows.Setup(w => w.GetEnumerator()).Returns(() => new List<IWindow>().GetEnumerator());
        ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);
        foreach (Type type in types.Skip(1))
        {
          var service = (Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(type));
          service.DefaultValue = DefaultValue.Mock;
          ServiceManager.AddService(type.GUID, service.Object);
        }
        var module = new DataConnectionModule();
        module.Attach();
        Assert.IsType<SummaryWindowService>(module.GetService(typeof(ISummaryWindowService).GUID));
        var window = module.CreateToolWindowControl(summaryWindow);
        made.Add((IDisposable)window);
        Assert.Equal("SummaryWindow2", window.GetType().Name);
        var toolWindow = new Mock<IToolWindow>();
        windows.Setup(w => w.FindToolWindow(summaryWindow)).Returns(toolWindow.Object);
        var command = new Mock<ICommand>();
        command.SetupGet(c => c.Name).Returns("ShowSummary");
        command.SetupGet(c => c.Group).Returns("SytaTor");
        Assert.Equal(CommandStatus.StatusHandled, module.InvokeCommand(command.Object, null));
        toolWindow.Verify(w => w.Activate());
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    // The host has not made its Solution Explorer yet, so the lookup finds no frame: the package's hierarchy window is
    // told there is none (it asks again later) instead of failing.
    [Fact]
    public void TheSolutionExplorerLookupAnswersNoneBeforeTheHostMakesIt()
    {
      var host = new Mock<IServiceProvider>();
      host.Setup(h => h.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell))).Returns(new Mock<Microsoft.VisualStudio.Shell.Interop.IVsUIShell>().Object);
      Assert.Null(Devart.SytaTor.Vs.VsHelper.GetSolutionExplorer(host.Object));
    }

    // A pane of the package whose GUID names no tool window of the studio: the host's command queries and commands on it
    // find no target and answer "not supported", as for a pane whose window has no control yet.
    [Fact]
    public void APaneWithNoToolWindowAnswersTheHostsCommandsAsNotSupported()
    {
      var types = new[] { typeof(IWindowService), typeof(ICommandService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        var windows = new Mock<IWindowService>();
        windows.Setup(w => w.GetEnumerator()).Returns(() => new List<IWindow>().GetEnumerator());
        ServiceManager.AddService(typeof(IWindowService).GUID, windows.Object);
        var commands = new Mock<ICommandService>();
        commands.As<Devart.Shell.Vs.IVsCommandService>();
        ServiceManager.AddService(typeof(ICommandService).GUID, commands.Object);
        var pane = new Devart.Shell.Vs.VsToolWindowPane();
        ((Microsoft.VisualStudio.Shell.Interop.IVsWindowPane)pane).SetSite(new HostServices());
        var group = Guid.NewGuid();
        var asked = new[] { new Microsoft.VisualStudio.OLE.Interop.OLECMD { cmdID = 12 } };
        const int notSupported = unchecked((int)0x80040004);
        Assert.Equal(notSupported, pane.QueryStatus(ref group, 1, asked, IntPtr.Zero));
        Assert.Equal(notSupported, pane.Exec(ref group, 12, 0, IntPtr.Zero, IntPtr.Zero));
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    // A project's configuration provider (078's VsProjCfgProvider) tells its listeners of a deleted platform by the name
    // they were told of when it was added, whatever the casing the host deletes it by.
    [Fact]
    public void ADeletedPlatformIsReportedUnderItsOwnName()
    {
      var provider = new Devart.Shell.Vs.VsProjCfgProvider(null);
      provider.AddCfgsOfPlatformName("Win32", null);
      var listener = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsCfgProviderEvents>();
      uint cookie;
      provider.AdviseCfgProviderEvents(listener.Object, out cookie);
      Assert.Equal(0, provider.DeleteCfgsOfPlatformName("Win32"));
      listener.Verify(l => l.OnPlatformNameDeleted("Win32"));
    }

    delegate void ShowMenu(uint flags, ref Guid menu, int id, Microsoft.VisualStudio.Shell.Interop.POINTS[] at, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget target);

    // The package's command bars (078's BroadcastingCommandBarManager, the command bar service VsShell makes): a
    // context menu loaded from the shell's cache shows the host's own menu where it is asked, and the host's
    // commands on it go to the studio's command service with the window that asked first.
    [Fact]
    public void AContextMenuOfThePackageShowsTheHostsMenuAndRoutesItsCommandsToTheWindowThatAsked()
    {
      var types = new[] { typeof(IGlobalsService), typeof(ICommandService), typeof(ICommandBarService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        var globals = new Mock<IGlobalsService>();
        globals.Setup(g => g.GetVariableExists("BarManager")).Returns(true);
        globals.SetupGet(g => g["BarManager"]).Returns(new DevExpress.XtraBars.BarManager());
        ServiceManager.AddService(typeof(IGlobalsService).GUID, globals.Object);
        var commands = new Mock<ICommandService>();
        var vsCommands = commands.As<Devart.Shell.Vs.IVsCommandService>();
        ServiceManager.AddService(typeof(ICommandService).GUID, commands.Object);
        var host = new Mock<Devart.Shell.Vs.IVsServiceProvider>();
        uint cookie = 5;
        var vsShell = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsShell>();
        vsShell.Setup(v => v.AdviseBroadcastMessages(It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsBroadcastMessageEvents>(), out cookie)).Returns(0);
        host.Setup(h => h.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShell).GUID)).Returns(vsShell.Object);
        var uiShell = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsUIShell>();
        host.Setup(h => h.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell))).Returns(uiShell.Object);
        Guid shownMenu = Guid.Empty;
        short shownX = 0;
        Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget hostTarget = null;
        uiShell.Setup(u => u.ShowContextMenu(It.IsAny<uint>(), ref It.Ref<Guid>.IsAny, It.IsAny<int>(), It.IsAny<Microsoft.VisualStudio.Shell.Interop.POINTS[]>(), It.IsAny<Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget>()))
          .Callback(new ShowMenu((uint flags, ref Guid menu, int id, Microsoft.VisualStudio.Shell.Interop.POINTS[] at, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget target) => { shownMenu = menu; shownX = at[0].x; hostTarget = target; }))
          .Returns(0);

        var manager = (ICommandBarService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.Vs.BroadcastingCommandBarManager", true), host.Object);
        ServiceManager.AddService(typeof(ICommandBarService).GUID, manager);
        var menuId = new Guid("3B5D6B1A-1E58-4D8C-9F2A-5C1E7B0A9D44");
        manager.AddCommandBar(CommandBarType.MenuBar, "QueryContext", "Query", null, 0, true, id: menuId);
        var cache = new System.IO.MemoryStream();
        ((ICacheable)manager).SaveToCache(cache);
        cache.Position = 0;
        ((ICacheable)manager).LoadFromCache(cache);
        var window = new Mock<ICommandTarget>().Object;
        manager.ShowPopup("QueryContext", new System.Drawing.Point(40, 60), window);
        Assert.Equal(menuId, shownMenu);
        Assert.Equal(40, shownX);

        var group = Guid.NewGuid();
        hostTarget.Exec(ref group, 12, 0, IntPtr.Zero, IntPtr.Zero);
        vsCommands.Verify(c => c.Exec(ref group, 12u, 0u, IntPtr.Zero, IntPtr.Zero, window, null));
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    // The package's debugger service (078's VsShell registers DebuggerServiceWrapper as the shell's IDebuggerService):
    // it answers through the host's debugger (IVsDebuggerService) and hands on its events as its own. Once a session
    // has ended with the debugger idle, the next start is held back (cancelled and its target kept for the relaunch).
    [Fact]
    public void TheShellsDebuggerInTheHostAnswersThroughTheHostsDebuggerAndHoldsBackAStartAfterAnEnd()
    {
      var types = new[] { typeof(IGlobalsService), typeof(IOptionService), typeof(Devart.Shell.Vs.IVsDebuggerService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        ServiceManager.AddService(typeof(IGlobalsService).GUID, new GlobalsService());
        ServiceManager.AddService(typeof(IOptionService).GUID, new Mock<IOptionService> { DefaultValue = DefaultValue.Mock }.Object);
        var host = new Mock<Devart.Shell.Vs.IVsDebuggerService>();
        host.Setup(d => d.IsStarted()).Returns(true);
        host.SetupGet(d => d.Status).Returns(Devart.Shell.Debugger.DebugStatus.None);
        ServiceManager.AddService(typeof(Devart.Shell.Vs.IVsDebuggerService).GUID, host.Object);
        var debugger = (Devart.Shell.Debugger.IDebuggerService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("DebuggerServiceWrapper", true), new Mock<Devart.Shell.Vs.IVsServiceProvider>().Object);
        Assert.True(debugger.IsStarted());
        object sender = null;
        debugger.Started += (s, e) => sender = s;
        host.Raise(d => d.Started += null, new Devart.Shell.Debugger.DebugEventArgs(null));
        Assert.Same(debugger, sender);

        int starts = 0;
        debugger.GetType().GetEvent("Starting").AddEventHandler(debugger, new EventHandler<Devart.Shell.Debugger.DebugStartingEventArgs>((s, e) => starts++));
        var first = new Devart.Shell.Debugger.DebugStartingEventArgs(null);
        host.Raise(d => d.Starting += null, first);
        Assert.Equal(1, starts);
        Assert.False(first.Cancel);
        host.Raise(d => d.AfterTerminate += null, EventArgs.Empty);
        var next = new Devart.Shell.Debugger.DebugStartingEventArgs(null);
        host.Raise(d => d.Starting += null, next);
        Assert.True(next.Cancel);
        Assert.Equal(1, starts);
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    // The package's document service (078's VsDocumentService) gives a new document a free numbered name in its
    // folder, looking its extension up in the name whatever its case: "Query1.SQL" is tried as "Query1.SQL" and its file
    // made when the host holds no document of that name.
    [Fact]
    public void ANewPackageDocumentWithAnUpperCaseExtensionGetsAFreeNumberedName()
    {
      string home = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vsdocs-" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        var host = new Mock<Devart.Shell.Vs.IVsServiceProvider>();
        host.Setup(h => h.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable))).Returns(new Mock<Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable>().Object);
        var documents = (IDocumentService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VsDocumentService", true), host.Object);
        documents.CreateDocument(System.IO.Path.Combine(home, "Query1.SQL"), null, Guid.NewGuid(), true, null, null, null);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(home, "Query1.SQL")));
      }
      finally
      {
        System.IO.Directory.Delete(home, true);
      }
    }

    // The hidden project of the package's document chain (078's VsInvisibleProject) adopts a document the host asks it
    // about, under the casing of the last debugged document's moniker when the two differ only in case
    // (DebuggerServiceWrapper.RestoreGlobalString), so the debugger's document and the open one are the same item.
    [Fact]
    public void TheHiddenProjectAdoptsADocumentUnderTheCasingOfTheLastDebuggedMoniker()
    {
      var types = new[] { typeof(IGlobalsService), typeof(IDocumentService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        var globals = new GlobalsService();
        globals["LastDebugDocumentMoniker"] = @"C:\Work\Sales.sql";
        ServiceManager.AddService(typeof(IGlobalsService).GUID, globals);
        ServiceManager.AddService(typeof(IDocumentService).GUID, new Mock<IDocumentService>().Object);
        var host = new Mock<Devart.Shell.Vs.IVsServiceProvider>();
        host.Setup(h => h.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection))).Returns(new Mock<Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection>().Object);
        var solution = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsSolution>();
        object open = false;
        solution.Setup(v => v.GetProperty(It.IsAny<int>(), out open)).Returns(0);
        host.Setup(h => h.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution))).Returns(solution.Object);
        var project = new Devart.Shell.Vs.VsInvisibleProject(host.Object);

        int found;
        uint item;
        var priority = new Microsoft.VisualStudio.Shell.Interop.VSDOCUMENTPRIORITY[1];
        Assert.Equal(0, project.IsDocumentInProject(@"c:\work\sales.sql", out found, priority, out item));
        Assert.Equal(1, found);
        Assert.Equal(@"C:\Work\Sales.sql", project.GetItem(@"C:\Work\Sales.sql").Name);
        project.IsDocumentInProject(@"C:\Work\Orders.sql", out found, priority, out item);
        Assert.Equal(@"C:\Work\Orders.sql", project.GetItem(@"C:\Work\Orders.sql").Name);
      }
      finally
      {
        foreach (var service in saved.Where(service => service.Value != null))
          ServiceManager.AddService(service.Key.GUID, service.Value);
      }
    }

    // 054's package commands (SytaTorCommands, whose handlers the package's module registers on its command target):
    // New Report opens a report under the first number no open document has, and the two comparisons show only with
    // exactly one provider (their handlers take provider 0).
    [Fact]
    public void ThePackagesNewReportTakesTheFirstFreeNumberAndTheComparisonsShowOnlyWithOneProvider()
    {
      var types = new[] { typeof(IDatabaseProviderService), typeof(IDocumentService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        var handlers = new Dictionary<string, CommandHandler[]>();
        var target = new Mock<ICommandTarget>();
        target.Setup(t => t.RegisterCommandHandlers(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<CommandHandler>(), It.IsAny<CommandHandler>()))
          .Callback((string name, string group, CommandHandler invoke, CommandHandler update) => handlers[name] = new[] { invoke, update });
        typeof(DocumentUtils).Assembly.GetType("Devart.SytaTor.Vs.SytaTorCommands").GetMethod("RegisterHandlers").Invoke(null, new object[] { target.Object });
        int providerCount = 1;
        var providers = new Mock<IDatabaseProviderService>();
        providers.SetupGet(p => p.Count).Returns(() => providerCount);
        ServiceManager.AddService(typeof(IDatabaseProviderService).GUID, providers.Object);
        var documents = new Mock<IDocumentService>();
        documents.Setup(d => d.FindDocument("Document1.rdb")).Returns(new Mock<IDocument>().Object);
        var opened = new List<string>();
        documents.Setup(d => d.CreateDocument(It.IsAny<string>(), It.IsAny<string>(), Guid.Empty, true, null, null, null))
          .Callback((string moniker, string view, Guid factory, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item) => opened.Add(moniker + " " + view));
        ServiceManager.AddService(typeof(IDocumentService).GUID, documents.Object);
        var status = CommandStatus.StatusNotHandled;
        handlers["NewReport"][0](new Mock<ICommand>().Object, ref status, null);
        Assert.Equal(new[] { "Document2.rdb Code" }, opened);

        foreach (int count in new[] { 1, 2 })
        {
          providerCount = count;
          var command = new Mock<ICommand>();
          command.SetupProperty(c => c.Visible);
          command.SetupProperty(c => c.Enabled);
          handlers["SchemaComparison"][1](command.Object, ref status, null);
          Assert.Equal(count == 1, command.Object.Visible);
          Assert.Equal(count == 1, command.Object.Enabled);
        }
      }
      finally
      {
        // A service that was not there before answers none again.
        foreach (var service in saved)
          if (service.Value != null)
            ServiceManager.AddService(service.Key.GUID, service.Value);
          else
            ServiceManager.RegisterService(service.Key.GUID, id => null);
      }
    }

    // A project of scripts whose scope provider gives each script's declarations.
    class ScriptProject : Devart.SytaTor.Projects.DbProject
    {
      public IScriptScopeProvider Scopes;
      public ScriptProject(string path) : base(path, true) { }
      public override IScriptScopeProvider ScopeProvider { get { return Scopes; } }
    }

    static IScope Scope(params string[] names)
    {
      var scope = new Mock<IScope>();
      scope.Setup(s => s.GetAllDeclarations()).Returns(names.Select(n => Mock.Of<IDeclaration>(d => d.Name == n)).ToList());
      return scope.Object;
    }

    // 054's object view on the current project: it shows the declarations of the project's scripts, a search shows
    // those whose name holds the phrase (the phrase goes to the search list), the clear entry brings the full view back,
    // and a reparse of the project refreshes the shown view.
    [Fact]
    public void TheObjectViewShowsTheProjectsDeclarationsSearchesThemAndRefreshesOnAReparse()
    {
      var types = new[] { typeof(IProjectService), typeof(IImageRepository), typeof(IMessageService), typeof(IShell), typeof(IVisualStyleService), typeof(IWindowService) };
      var saved = types.ToDictionary(t => t, t => ServiceManager.GetService(t.GUID));
      try
      {
        foreach (Type type in types.Skip(1))
        {
          var service = (Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(type));
          service.DefaultValue = DefaultValue.Mock;
          ServiceManager.AddService(type.GUID, service.Object);
        }
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "x19objectview");
        var project = new ScriptProject(System.IO.Path.Combine(dir, "p.sdp"));
        project.AddFileItem(null, System.IO.Path.Combine(dir, "a.sql"), false, false, 0);
        var scopes = new Mock<IScriptScopeProvider>();
        scopes.Setup(p => p.GetScope(It.IsAny<string>())).Returns(() => Scope("Orders", "Customers", "OrderLines"));
        project.Scopes = scopes.Object;
        var projects = new Mock<IProjectService> { DefaultValue = DefaultValue.Mock };
        projects.Setup(p => p.CurrentProject).Returns(project);
        ServiceManager.AddService(typeof(IProjectService).GUID, projects.Object);
        using (var form = new System.Windows.Forms.Form())
        using (var control = new ObjectViewControl())
        {
          form.Controls.Add(control);
          form.Show();
          Func<string, object> field = name => typeof(ObjectViewControl).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);
          var tree = (System.Windows.Forms.TreeView)field("tvMainView");
          Func<string> shown = () => string.Join(",", tree.Nodes.Cast<System.Windows.Forms.TreeNode>().Select(n => n.Text));
          Assert.Equal("Orders,Customers,OrderLines", shown());

          var search = (DevExpress.XtraBars.BarEditItem)field("cbSearch");
          search.EditValue = "order";
          Assert.Equal("Orders,OrderLines", shown());
          var items = ((DevExpress.XtraEditors.Repository.RepositoryItemComboBox)field("riSearch")).Items;
          Assert.Equal("order", items[1]);

          search.EditValue = items[0];
          Assert.Equal("Orders,Customers,OrderLines", shown());

          scopes.Setup(p => p.GetScope(It.IsAny<string>())).Returns(() => Scope("Orders", "Invoices"));
          project.OnReparsed();
          Assert.Equal("Orders,Invoices", shown());
        }
      }
      finally
      {
        foreach (var service in saved)
          if (service.Value != null)
            ServiceManager.AddService(service.Key.GUID, service.Value);
          else
            ServiceManager.RegisterService(service.Key.GUID, id => null);
      }
    }

    // The host's part for the package itself: Visual Studio's SDK sites SytaTorPackage with the host's own service
    // provider (its command line, IDE, activity log, registry and command routing) and runs its Initialize. In a
    // domain of its own: the package starts a whole shell, which would stay in this process's ServiceManager.
    public class PackageHost : MarshalByRefObject, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
      readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();
      readonly List<Guid> asked = new List<Guid>();

      public int QueryService(ref Guid service, ref Guid riid, out IntPtr ppvObject)
      {
        object found;
        asked.Add(service);
        // Once the package's shell has its error service, this host takes the reports (it shows no dialog).
        if (ServiceManager.HandleExceptionDelegate != null && ServiceManager.HandleExceptionDelegate != (ExceptionHandler)Report)
        {
          shellHandler = ServiceManager.HandleExceptionDelegate;
          ServiceManager.HandleExceptionDelegate = Report;
        }
        ppvObject = services.TryGetValue(service, out found) ? System.Runtime.InteropServices.Marshal.GetIUnknownForObject(found) : IntPtr.Zero;
        return found == null ? unchecked((int)0x80004002) : 0;
      }

      // Runs a command of the package before its shell, then sites it on an IDE whose program is the file given;
      // gives what the command answered, what the load threw and the services the package asked the host for.
      public string[] Run(string ideProgram)
      {
        var package = Serve(ideProgram);
        Guid group = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
        string exec = ((Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)package).Exec(ref group, 1, 0, IntPtr.Zero, IntPtr.Zero).ToString("X");
        string thrown = null, inShell = null;
        try
        {
          ((Microsoft.VisualStudio.Shell.Interop.IVsPackage)package).SetSite(this);
        }
        catch (Exception e)
        {
          thrown = e.InnerException.GetType().Name + ": " + e.Message;
          inShell = e.InnerException.StackTrace.Contains("Devart.Shell.Vs.VsShell..ctor").ToString();
        }
        return new[] { exec, thrown, string.Join(",", asked), inShell };
      }

      delegate int FindTool(uint flags, ref Guid slot, out Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame frame);
      delegate int CreateTool(uint flags, uint id, object pane, ref Guid type, ref Guid slot, ref Guid activate, Microsoft.VisualStudio.OLE.Interop.IServiceProvider site, string caption, int[] position, out Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame frame);
      protected readonly List<string> reported = new List<string>();
      ExceptionHandler shellHandler;

      void Report(object sender, Exception e)
      {
        reported.Add(e.Message);
      }

      // Sites the package on a host that serves what its shell asks at the start, then runs the package's Summary
      // command through the shell's commands and asks the package's command target. Gives what the load threw,
      // whether the package module loaded, what the commands answered, the tool windows the shell asked the host's
      // window shell for (with what the package's CreateTool answered), the errors reported, and the pane and its window.
      public string[] StartShell(string ideProgram)
      {
        var package = Serve(ideProgram);
        string root = @"Software\Microsoft\VisualStudio\14.0";
        var registry = new Mock<Microsoft.VisualStudio.Shell.Interop.ILocalRegistry2>();
        registry.Setup(r => r.GetLocalRegistryRoot(out root)).Returns(0);
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SLocalRegistry).GUID] = registry.Object;
        services[typeof(EnvDTE.IVsExtensibility).GUID] = new Mock<EnvDTE.IVsExtensibility>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection>().Object;
        services[typeof(Microsoft.VisualStudio.OLE.Interop.SOleComponentManager).GUID] = new Mock<Microsoft.VisualStudio.OLE.Interop.IOleComponentManager>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.IProfferService).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IProfferService>().Object;
        services[typeof(Microsoft.VisualStudio.TextManager.Interop.SVsTextManager).GUID] = new Mock<Microsoft.VisualStudio.TextManager.Interop.IVsTextManager>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsSolution>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsRegisterEditors).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsRegisterEditors>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsRegisterPriorityCommandTarget).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsRegisterPriorityCommandTarget>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsRegisterProjectTypes).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsRegisterProjectTypes>().Object;
        // The IDE's task context, which its task scheduler gives the SDK (the analyzer speaks to packages).
        var tasks = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsTaskSchedulerService2>();
#pragma warning disable VSSDK005
        tasks.Setup(t => t.GetAsyncTaskContext()).Returns(new Microsoft.VisualStudio.Threading.JoinableTaskContext());
#pragma warning restore VSSDK005
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsTaskSchedulerService).GUID] = tasks.As<Microsoft.VisualStudio.Shell.Interop.IVsTaskSchedulerService>().Object;
        // The window shell holds no frames yet: a tool window asked for is made by the package (CreateTool), whose
        // pane gets a frame (docked), and the frame sites the pane when it is shown.
        object pane = null;
        var frame = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame>();
        frame.As<Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame2>();
        object docked = 0, caption = "Summary";
        frame.Setup(f => f.GetProperty(It.IsAny<int>(), out caption)).Returns(0);
        frame.Setup(f => f.GetProperty(-3008, out docked)).Returns(0);
        frame.Setup(f => f.Show()).Callback(() => ((Microsoft.VisualStudio.Shell.Interop.IVsWindowPane)pane).SetSite(this)).Returns(0);
        var ui = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsUIShell>();
        var noFrames = new Mock<Microsoft.VisualStudio.Shell.Interop.IEnumWindowFrames>().Object;
        ui.Setup(u => u.GetToolWindowEnum(out noFrames)).Returns(0);
        var toolWindows = new List<string>();
        Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame made;
        ui.Setup(u => u.FindToolWindow(It.IsAny<uint>(), ref It.Ref<Guid>.IsAny, out made)).Returns(new FindTool((uint flags, ref Guid slot, out Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame found) =>
        {
          toolWindows.Add(flags + " " + slot.ToString().ToUpperInvariant() + " " + ((Microsoft.VisualStudio.Shell.Interop.IVsPackage)package).CreateTool(ref slot).ToString("X"));
          found = pane == null ? null : frame.Object;
          return 0;
        }));
        ui.Setup(u => u.CreateToolWindow(It.IsAny<uint>(), It.IsAny<uint>(), It.IsAny<object>(), ref It.Ref<Guid>.IsAny, ref It.Ref<Guid>.IsAny, ref It.Ref<Guid>.IsAny, It.IsAny<Microsoft.VisualStudio.OLE.Interop.IServiceProvider>(), It.IsAny<string>(), It.IsAny<int[]>(), out made))
          .Returns(new CreateTool((uint flags, uint id, object toolPane, ref Guid type, ref Guid slot, ref Guid activate, Microsoft.VisualStudio.OLE.Interop.IServiceProvider site, string caption, int[] position, out Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame created) =>
          {
            pane = toolPane;
            created = frame.Object;
            return 0;
          }));
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell).GUID] = ui.Object;
        // The IDE's main window, which the shell finds by EnumWindows on Windows only.
        var ide = new System.Windows.Forms.Form();
        ide.Show();
        ServiceManager.MainWindow = ide;
        string thrown = null, loaded = null, status = null, window = null;
        try
        {
          ((Microsoft.VisualStudio.Shell.Interop.IVsPackage)package).SetSite(this);
          loaded = ServiceManager.Modules.IsModuleLoaded(new Guid("B0CDE516-2603-4918-BB43-E00DABDC5F40")).ToString();
          status = ServiceManager.Commands.InvokeCommand("ShowSummary", "SytaTor", null).ToString();
          // The host asks the package about its File > Save (the shell's Standard Save under the host's id) and
          // about a command group it has none of.
          Guid group = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97, other = Guid.NewGuid();
          var save = new[] { new Microsoft.VisualStudio.OLE.Interop.OLECMD { cmdID = 331 } };
          var target = (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)package;
          status += " " + target.QueryStatus(ref group, 1, save, IntPtr.Zero).ToString("X") + " " + save[0].cmdf + " " + target.QueryStatus(ref other, 1, save, IntPtr.Zero).ToString("X");
          window = pane == null ? null : pane.GetType().Name + " " + ((Microsoft.VisualStudio.Shell.ToolWindowPane)pane).Window.GetType().Name;
        }
        catch (Exception e)
        {
          thrown = e.ToString();
        }
        finally
        {
          // The frame closes its pane (which disposes the pane's window) before the domain is left; the IDE's
          // window stays for the hosts that go on with the shell (ProjectHost).
          if (pane != null)
            ((Microsoft.VisualStudio.Shell.Interop.IVsWindowPane)pane).ClosePane();
          if (shellHandler != null)
            ServiceManager.HandleExceptionDelegate = shellHandler;
        }
        return new[] { thrown, loaded, status, string.Join(",", toolWindows), string.Join(" | ", reported), window };
      }

      Devart.SytaTor.Vs.SytaTorPackage Serve(string ideProgram)
      {
        var commandLine = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsAppCommandLine>();
        int present = 0;
        string value = null;
        commandLine.Setup(c => c.GetOption(It.IsAny<string>(), out present, out value)).Returns(0);
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsAppCommandLine).GUID] = commandLine.Object;
        var dte = new Mock<EnvDTE.DTE> { DefaultValue = DefaultValue.Mock };
        dte.SetupGet(d => d.FileName).Returns(ideProgram);
        services[typeof(EnvDTE.DTE).GUID] = dte.Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsActivityLog).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsActivityLog>().Object;
        services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsShell).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsShell>().Object;
        return new Devart.SytaTor.Vs.SytaTorPackage();
      }
    }

    static string[] SitePackage(string ideProgram)
    {
      var domain = AppDomain.CreateDomain("PackageHost", null, AppDomain.CurrentDomain.SetupInformation);
      var host = (PackageHost)domain.CreateInstanceAndUnwrap(typeof(PackageHost).Assembly.FullName, typeof(PackageHost).FullName);
      return host.Run(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(PackageHost).Assembly.Location), ideProgram));
    }

    [Fact]
    public void TheHostSitesThePackageWhichStartsItsShellForTheHostsIdeVersion()
    {
      // A Visual Studio 2015 program (14.0, the version of this interop assembly): the package takes the IDE's
      // version and starts its shell. The shell then stops, and the load fails, reported and rethrown: in a locale
      // with a region at the installer's data of the package (its services under the package's registry root,
      // which this host has not), in a bare one (C.UTF-8) at the region the shell reads before.
      string[] result = SitePackage("Microsoft.VisualStudio.Imaging.Interop.14.0.DesignTime.dll");
      // Before its shell has a command service, a command of the host is refused (OLE_E_NOCONNECTION).
      Assert.Equal("80040104", result[0]);
      Assert.Equal("True", result[3]);
      Assert.Contains(typeof(EnvDTE.DTE).GUID.ToString(), result[2]);
      // An IDE of a version the package does not know (8.0, the version of the project aggregator) is refused before the shell.
      Assert.Equal("InvalidOperationException: Unknown VS version.", SitePackage("Microsoft.VisualStudio.ProjectAggregator.dll")[1]);
    }

    [Fact]
    public void TheStartedShellLoadsThePackageModuleAndTheSummaryCommandShowsItsPaneInTheHostsFrame()
    {
      // The host's locale has a region and the shell reads the package's installer data (Studio/registry) and
      // keeps its settings in a home of the test's own; the process's variables are put back afterwards.
      string bin = System.IO.Path.GetDirectoryName(typeof(PackageHost).Assembly.Location);
      string home = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vshost-" + Guid.NewGuid().ToString("N"))).FullName;
      var variables = new Dictionary<string, string> { { "LANG", "en_US.UTF-8" }, { "MONO_REGISTRY_PATH", System.IO.Path.Combine(bin, "registry") }, { "HOME", home }, { "XDG_CONFIG_HOME", home }, { "XDG_DATA_HOME", home } };
      var saved = variables.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
      try
      {
        foreach (var variable in variables)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        var domain = AppDomain.CreateDomain("PackageShell", null, AppDomain.CurrentDomain.SetupInformation);
        var host = (PackageHost)domain.CreateInstanceAndUnwrap(typeof(PackageHost).Assembly.FullName, typeof(PackageHost).FullName);
        string[] result = host.StartShell(System.IO.Path.Combine(bin, "Microsoft.VisualStudio.Imaging.Interop.14.0.DesignTime.dll"));
        // The shell starts (its UI cache with the package module's commands), the package loads with nothing reported.
        Assert.True(result[0] == null, result[0] + "\nreported: " + result[4]);
        Assert.Equal("", result[4]);
        Assert.Equal("True", result[1]);
        // Show Summary runs through the shell's commands: the package's Summary tool window asks the host to make
        // its frame (FTW_fForceCreate) under the pane's id, the package makes the pane, which is sited on the frame's
        // Show and shows the summary window its module makes. The host's Save is the shell's: supported, not enabled with no document; another group is unknown.
        Assert.Equal("Executed 0 1 80040104", result[2]);
        Assert.Equal("524288 5AA2000E-7B79-405B-BDAC-A42D6C52097F 0", result[3]);
        Assert.Equal("SummaryPane SummaryWindow2", result[5]);
      }
      finally
      {
        foreach (var variable in saved)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        System.IO.Directory.Delete(home, true);
      }
    }

    // The package's shell with project support (its features' default): ProjectUI's commands, the IDE's solution as
    // the project service, and a project opened through the shell goes to the host's solution to create. The host
    // serves the solution and its build manager and notes what the solution is asked; the shell's reports are kept.
    public class ProjectHost : PackageHost, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
      readonly Dictionary<Guid, object> own = new Dictionary<Guid, object>();

      public new int QueryService(ref Guid service, ref Guid riid, out IntPtr ppvObject)
      {
        object found;
        if (!own.TryGetValue(service, out found))
          return base.QueryService(ref service, ref riid, out ppvObject);
        ppvObject = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(found);
        return 0;
      }

      delegate int Create(ref Guid type, string moniker, string location, string name, uint flags, ref Guid iid, out IntPtr project);

      public string[] OpenProject(string ideProgram, string projectPath)
      {
        var solution = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsSolution>();
        object open = false;
        solution.Setup(s => s.GetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSPROPID.VSPROPID_IsSolutionOpen, out open)).Returns(0);
        var created = new List<string>();
        IntPtr none;
        // The host has no project type for the file (the package registers none), so it makes no project.
        solution.Setup(s => s.CreateProject(ref It.Ref<Guid>.IsAny, It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<uint>(), ref It.Ref<Guid>.IsAny, out none)).Returns(new Create((ref Guid type, string moniker, string location, string name, uint flags, ref Guid iid, out IntPtr project) =>
        {
          created.Add(type + " " + moniker + " " + flags);
          project = IntPtr.Zero;
          return unchecked((int)0x80004005);
        }));
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution).GUID] = solution.Object;
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolutionBuildManager).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsSolutionBuildManager2>().Object;
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsExternalFilesManager).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsExternalFilesManager>().Object;
        string[] started = StartShell(ideProgram);
        var reports = new List<string>();
        ExceptionHandler shell = ServiceManager.HandleExceptionDelegate;
        ServiceManager.HandleExceptionDelegate = (sender, e) => reports.Add(e.Message);
        try
        {
          string commands = string.Join(",", new[] { "OpenProject", "ShowProjectManager", "AddFolder", "AddNewFile" }.Where(name => ServiceManager.Commands.FindCommand(name, "Project") != null));
          string service = ServiceManager.Projects.GetType().Name;
          string shown = ServiceManager.Commands.InvokeCommand("ShowProjectManager", "Project", null).ToString();
          string opened = ((IUIShell)ServiceManager.Shell).OpenProject(projectPath).ToString();
          return new[] { started[0], started[4] + string.Join(" | ", reports), commands, service, shown, opened, string.Join(" | ", created) };
        }
        finally
        {
          ServiceManager.HandleExceptionDelegate = shell;
        }
      }
    }

    [Fact]
    public void ThePackagesShellSetsUpItsProjectCommandsAndOpensADbpProjectThroughTheHostsSolution()
    {
      string bin = System.IO.Path.GetDirectoryName(typeof(PackageHost).Assembly.Location);
      string home = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vsproj-" + Guid.NewGuid().ToString("N"))).FullName;
      var variables = new Dictionary<string, string> { { "LANG", "en_US.UTF-8" }, { "MONO_REGISTRY_PATH", System.IO.Path.Combine(bin, "registry") }, { "HOME", home }, { "XDG_CONFIG_HOME", home }, { "XDG_DATA_HOME", home } };
      var saved = variables.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
      try
      {
        foreach (var variable in variables)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        // A .dbp of the test's own, saved by the studio's project service.
        string path = System.IO.Path.Combine(home, "Sales.dbp");
        var studio = new Devart.SytaTor.Projects.StudioProjectService();
        SaveOptions options = SaveOptions.NoPromt;
        string fileName = null;
        Assert.True(studio.SaveProject(studio.CreateProject(Guid.Empty, path, true), ref options, ref fileName));
        var domain = AppDomain.CreateDomain("ProjectShell", null, AppDomain.CurrentDomain.SetupInformation);
        var host = (ProjectHost)domain.CreateInstanceAndUnwrap(typeof(ProjectHost).Assembly.FullName, typeof(ProjectHost).FullName);
        string[] result = host.OpenProject(System.IO.Path.Combine(bin, "Microsoft.VisualStudio.Imaging.Interop.14.0.DesignTime.dll"), path);
        Assert.True(result[0] == null, result[0]);
        Assert.Equal("", result[1]);
        // ProjectUI is set up (its strings, ProjectsSR, are in), the project service is the IDE's solution's, and Show
        // Project Manager runs.
        Assert.Equal("OpenProject,ShowProjectManager,AddFolder,AddNewFile", result[2]);
        Assert.Equal("SolutionProjectService", result[3]);
        Assert.Equal("Executed", result[4]);
        // Opening the project asks the host's solution to create it from the file (CPF_OPENFILE, no project type
        // given); the host has none for .dbp, so nothing opens.
        Assert.Equal("False", result[5]);
        Assert.Equal(Guid.Empty + " " + path + " 2", result[6]);
      }
      finally
      {
        foreach (var variable in saved)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        System.IO.Directory.Delete(home, true);
      }
    }

    // The package's project type in the IDE: the host takes the project factory the package registers, and its solution
    // opens a file through the factory the package's attributes name for the file's extension (as the IDE's registry
    // would), tells the solution's listeners and lists the project; saving a project saves its hierarchy's root.
    public class DbpProjectHost : PackageHost, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
      readonly Dictionary<Guid, object> own = new Dictionary<Guid, object>();

      public new int QueryService(ref Guid service, ref Guid riid, out IntPtr ppvObject)
      {
        object found;
        if (!own.TryGetValue(service, out found))
          return base.QueryService(ref service, ref riid, out ppvObject);
        ppvObject = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(found);
        return 0;
      }

      delegate int Register(ref Guid type, Microsoft.VisualStudio.Shell.Interop.IVsProjectFactory factory, out uint cookie);
      delegate int Advise(Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents sink, out uint cookie);
      delegate int Create(ref Guid type, string moniker, string location, string name, uint flags, ref Guid iid, out IntPtr project);
      delegate int Enumerate(uint flags, ref Guid kind, out Microsoft.VisualStudio.Shell.Interop.IEnumHierarchies found);
      delegate int Next(uint count, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy[] found, out uint fetched);

      // Opens the project, runs the host's Add Folder and Add Existing Item (the script chosen in the host's open
      // dialog) on its root, saves it through the shell and opens it again; gives what was reported, the first
      // project's hierarchy items and nodes, the file saved and the nodes of the project opened again.
      public string[] AddFolderAndScript(string ideProgram, string projectPath, string script)
      {
        var factories = new Dictionary<Guid, Microsoft.VisualStudio.Shell.Interop.IVsProjectFactory>();
        uint none;
        var types = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsRegisterProjectTypes>();
        types.Setup(t => t.RegisterProjectType(ref It.Ref<Guid>.IsAny, It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsProjectFactory>(), out none)).Returns(new Register((ref Guid type, Microsoft.VisualStudio.Shell.Interop.IVsProjectFactory factory, out uint cookie) =>
        {
          factories[type] = factory;
          cookie = 1;
          return 0;
        }));
        var sinks = new List<Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents>();
        var opened = new List<Microsoft.VisualStudio.Shell.Interop.IVsHierarchy>();
        var solution = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsSolution>();
        object open = false;
        solution.Setup(s => s.GetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSPROPID.VSPROPID_IsSolutionOpen, out open)).Returns(0);
        solution.Setup(s => s.AdviseSolutionEvents(It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents>(), out none)).Returns(new Advise((Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents sink, out uint cookie) =>
        {
          sinks.Add(sink);
          cookie = (uint)sinks.Count;
          return 0;
        }));
        IntPtr made;
        solution.Setup(s => s.CreateProject(ref It.Ref<Guid>.IsAny, It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<uint>(), ref It.Ref<Guid>.IsAny, out made)).Returns(new Create((ref Guid type, string moniker, string location, string name, uint flags, ref Guid iid, out IntPtr project) =>
        {
          var kind = typeof(Devart.SytaTor.Vs.SytaTorPackage).GetCustomAttributes(typeof(Microsoft.VisualStudio.Shell.ProvideProjectFactoryAttribute), false).Cast<Microsoft.VisualStudio.Shell.ProvideProjectFactoryAttribute>().Single(a => "." + a.DefaultProjectExtension == System.IO.Path.GetExtension(moniker));
          Guid hierarchyId = typeof(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy).GUID;
          int canceled;
          int hr = factories[kind.FactoryType.GUID].CreateProject(moniker, location, name, flags, ref hierarchyId, out project, out canceled);
          if (project == IntPtr.Zero)
            return hr;
          var hierarchy = (Microsoft.VisualStudio.Shell.Interop.IVsHierarchy)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(project);
          opened.Add(hierarchy);
          sinks.ForEach(sink => sink.OnAfterOpenProject(hierarchy, 1));
          return hr;
        }));
        solution.Setup(s => s.GetProjectEnum(It.IsAny<uint>(), ref It.Ref<Guid>.IsAny, out It.Ref<Microsoft.VisualStudio.Shell.Interop.IEnumHierarchies>.IsAny)).Returns(new Enumerate((uint flags, ref Guid kind, out Microsoft.VisualStudio.Shell.Interop.IEnumHierarchies found) =>
        {
          var all = new Queue<Microsoft.VisualStudio.Shell.Interop.IVsHierarchy>(opened);
          var projects = new Mock<Microsoft.VisualStudio.Shell.Interop.IEnumHierarchies>();
          uint count;
          projects.Setup(p => p.Next(1, It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsHierarchy[]>(), out count)).Returns(new Next((uint wanted, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy[] hierarchies, out uint fetched) =>
          {
            fetched = all.Count > 0 ? 1u : 0u;
            if (fetched == 1)
              hierarchies[0] = all.Dequeue();
            return fetched == 1 ? 0 : 1;
          }));
          found = projects.Object;
          return 0;
        }));
        solution.Setup(s => s.SaveSolutionElement(It.IsAny<uint>(), It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsHierarchy>(), 0)).Returns((uint options, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy, uint document) =>
        {
          int canceled;
          return ((Microsoft.VisualStudio.Shell.Interop.IVsPersistHierarchyItem)hierarchy).SaveItem(Microsoft.VisualStudio.Shell.Interop.VSSAVEFLAGS.VSSAVE_Save, null, Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT, IntPtr.Zero, out canceled);
        });
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsRegisterProjectTypes).GUID] = types.Object;
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution).GUID] = solution.Object;
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolutionBuildManager).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsSolutionBuildManager2>().Object;
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsExternalFilesManager).GUID] = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsExternalFilesManager>().Object;
        string[] started = StartShell(ideProgram);
        // The host's open dialog (asked once the shell runs) chooses the script.
        var ui = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsUIShell>();
        var noFrames = new Mock<Microsoft.VisualStudio.Shell.Interop.IEnumWindowFrames>().Object;
        ui.Setup(u => u.GetToolWindowEnum(out noFrames)).Returns(0);
        ui.Setup(u => u.GetOpenFileNameViaDlg(It.IsAny<Microsoft.VisualStudio.Shell.Interop.VSOPENFILENAMEW[]>())).Returns((Microsoft.VisualStudio.Shell.Interop.VSOPENFILENAMEW[] dialog) =>
        {
          System.Runtime.InteropServices.Marshal.Copy((script + "\0\0").ToCharArray(), 0, dialog[0].pwzFileName, script.Length + 2);
          return 0;
        });
        own[typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell).GUID] = ui.Object;
        var reports = new List<string>();
        ExceptionHandler shell = ServiceManager.HandleExceptionDelegate;
        ServiceManager.HandleExceptionDelegate = (sender, e) => reports.Add(e.ToString());
        try
        {
          var uiShell = (IUIShell)ServiceManager.Shell;
          string first = uiShell.OpenProject(projectPath).ToString();
          var hierarchy = (Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy)opened.Single();
          Guid commands = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
          string added = hierarchy.ExecCommand(Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT, ref commands, (uint)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.NewFolder, 0, IntPtr.Zero, IntPtr.Zero).ToString("X")
            + " " + hierarchy.ExecCommand(Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT, ref commands, (uint)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.AddExistingItem, 0, IntPtr.Zero, IntPtr.Zero).ToString("X");
          IProject project = ServiceManager.Projects.Projects.Single();
          string saved = uiShell.SaveProject(project, SaveOptions.ForceSave) + " " + System.IO.File.ReadAllText(projectPath);
          string again = uiShell.OpenProject(projectPath).ToString();
          return new[] { started[0], string.Join(" | ", reported.Concat(reports)), first + " " + again, Items(hierarchy, Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT), Nodes(project), saved, Nodes(ServiceManager.Projects.Projects.Last()) };
        }
        finally
        {
          ServiceManager.HandleExceptionDelegate = shell;
        }
      }

      // The hierarchy's items as the IDE walks them: each caption, its children in brackets.
      static string Items(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy, uint item)
      {
        object caption, child;
        hierarchy.GetProperty(item, (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Caption, out caption);
        var children = new List<string>();
        for (hierarchy.GetProperty(item, (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_FirstChild, out child); (uint)(int)(IntPtr)child != Microsoft.VisualStudio.VSConstants.VSITEMID_NIL; hierarchy.GetProperty((uint)(int)(IntPtr)child, (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_NextSibling, out child))
          children.Add(Items(hierarchy, (uint)(int)(IntPtr)child));
        return caption + (children.Count > 0 ? "[" + string.Join(",", children) + "]" : "");
      }

      static string Nodes(IProject project)
      {
        return string.Join(",", project.GetChildrenRecursive(null).Cast<INode>().Select(node => node.Text));
      }
    }

    [Fact]
    public void ThePackagesProjectTypeOpensADbpInTheHostsSolutionWhereItsCommandsAddAFolderAndAScriptAndItIsSavedAndOpenedAgain()
    {
      string bin = System.IO.Path.GetDirectoryName(typeof(PackageHost).Assembly.Location);
      string home = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vsdbp-" + Guid.NewGuid().ToString("N"))).FullName;
      var variables = new Dictionary<string, string> { { "LANG", "en_US.UTF-8" }, { "MONO_REGISTRY_PATH", System.IO.Path.Combine(bin, "registry") }, { "HOME", home }, { "XDG_CONFIG_HOME", home }, { "XDG_DATA_HOME", home } };
      var saved = variables.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
      try
      {
        foreach (var variable in variables)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        // A .dbp of the test's own (saved by the studio's project service) and a script beside it.
        string path = System.IO.Path.Combine(home, "Sales.dbp"), script = System.IO.Path.Combine(home, "Orders.sql");
        System.IO.File.WriteAllText(script, "SELECT 1");
        var studio = new Devart.SytaTor.Projects.StudioProjectService();
        SaveOptions options = SaveOptions.NoPromt;
        string fileName = null;
        Assert.True(studio.SaveProject(studio.CreateProject(Guid.Empty, path, true), ref options, ref fileName));
        var domain = AppDomain.CreateDomain("DbpShell", null, AppDomain.CurrentDomain.SetupInformation);
        var host = (DbpProjectHost)domain.CreateInstanceAndUnwrap(typeof(DbpProjectHost).Assembly.FullName, typeof(DbpProjectHost).FullName);
        string[] result = host.AddFolderAndScript(System.IO.Path.Combine(bin, "Microsoft.VisualStudio.Imaging.Interop.14.0.DesignTime.dll"), path, script);
        Assert.True(result[0] == null, result[0]);
        Assert.Equal("", result[1]);
        Assert.Equal("True True", result[2]);
        Assert.Equal("Sales[NewFolder1,Orders.sql]", result[3]);
        Assert.Equal("Sales,NewFolder1,Orders.sql", result[4]);
        Assert.StartsWith("True ", result[5]);
        Assert.Contains("<Folder Name=\"NewFolder1\" />", result[5]);
        Assert.Contains("<File Path=\"Orders.sql\" />", result[5]);
        Assert.Equal(result[4], result[6]);
      }
      finally
      {
        foreach (var variable in saved)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        System.IO.Directory.Delete(home, true);
      }
    }

    // The data compare from the package's start: the shell started by the host lists the IDE's providers
    // (its UI cache) and the package's DataComparison command (054, SytaTorVs) reads the first one's id.
    public class DataCompareHost : PackageHost
    {
      public string[] Compare(string ideProgram)
      {
        string[] started = StartShell(ideProgram);
        var providers = ServiceManager.GetService<IDatabaseProviderService>();
        if (providers == null)
          return started;
        string list = providers.GetType().Name + " " + providers.Count + " " + (providers is ICacheable);
        string status;
        try
        {
          status = string.Join(",", Enumerable.Range(0, providers.Count).Select(i => providers[i].Guid + " " + providers[i].DisplayName + " " + providers[i].ModuleId));
        }
        catch (Exception e)
        {
          status = e.GetType().Name + ": " + e.Message;
        }
        // The IDE of the MySQL edition holds MySQL alone for the package: its command shows, and it opens the
        // wizard of MySQL's comparison container (closed again here once it shows).
        var cache = new System.IO.MemoryStream();
        Devart.Shell.Utils.StreamHelper.WriteInt(cache, 1);
        Devart.Shell.Utils.StreamHelper.WriteGuid(cache, new Guid("c5a0b136-cded-4a8b-a374-957139fdace2"));
        Devart.Shell.Utils.StreamHelper.WriteGuid(cache, new Guid("b7dd02e9-8c39-48cd-bdf1-8bf5bfad50de"));
        Devart.Shell.Utils.StreamHelper.WriteString(cache, "MySQL");
        cache.Position = 0;
        ((ICacheable)providers).DiscardLoadedData();
        ((ICacheable)providers).LoadFromCache(cache);
        string wizard = null;
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
          var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Name == "WizardForm");
          if (form == null)
            return;
          timer.Stop();
          var source = (System.Windows.Forms.ComboBox)form.Controls.Find("sourceConnection", true).FirstOrDefault();
          wizard = form.GetType().Name + " " + (source == null ? "no source" : source.Items.Count.ToString());
          form.Close();
        };
        timer.Start();
        try
        {
          status += " " + ServiceManager.Commands.InvokeCommand("DataComparison", "SytaTorVs", null) + " " + wizard;
        }
        catch (Exception e)
        {
          status += " " + e;
        }
        timer.Dispose();
        return new[] { started[0], started[4] + string.Join(" | ", reported), list, status };
      }
    }

    [Fact]
    public void ThePackagesDataComparisonCommandFindsTheIdesProviderFromTheShellsCache()
    {
      string bin = System.IO.Path.GetDirectoryName(typeof(PackageHost).Assembly.Location);
      string home = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vsdc-" + Guid.NewGuid().ToString("N"))).FullName;
      var variables = new Dictionary<string, string> { { "LANG", "en_US.UTF-8" }, { "MONO_REGISTRY_PATH", System.IO.Path.Combine(bin, "registry") }, { "HOME", home }, { "XDG_CONFIG_HOME", home }, { "XDG_DATA_HOME", home } };
      var saved = variables.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
      try
      {
        foreach (var variable in variables)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        var domain = AppDomain.CreateDomain("DataCompareShell", null, AppDomain.CurrentDomain.SetupInformation);
        var host = (DataCompareHost)domain.CreateInstanceAndUnwrap(typeof(DataCompareHost).Assembly.FullName, typeof(DataCompareHost).FullName);
        string[] result = host.Compare(System.IO.Path.Combine(bin, "Microsoft.VisualStudio.Imaging.Interop.14.0.DesignTime.dll"));
        Assert.True(result[0] == null, result[0] + "\nreported: " + result[1]);
        Assert.Equal("", result[1]);
        // The IDE's providers come from the shell's cache, each with its id, name and module.
        Assert.Equal("DatabaseProviderRegistry 2 True", result[2]);
        Assert.Equal("aa8afe9c-7d62-4564-b477-c12e62e0f440 SQL Server ee080012-cd49-43c9-8c94-a8fafaa1525e,c5a0b136-cded-4a8b-a374-957139fdace2 MySQL b7dd02e9-8c39-48cd-bdf1-8bf5bfad50de Executed WizardForm 0", result[3]);
      }
      finally
      {
        foreach (var variable in saved)
          Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        System.IO.Directory.Delete(home, true);
      }
    }

    // The package's file change watcher (078's FileChangeWatcher, the shell's IFileChangeService in the host): a file a
    // change handler stops watching is not advised again after the handlers, and the files still watched are unadvised
    // when the service manager unloads the watcher.
    [Fact]
    public void ThePackagesFileWatcherLetsGoOfAFileAHandlerRemovesAndOfTheRestOnUnload()
    {
      var changes = new Mock<Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEx>();
      uint cookie = 7;
      changes.Setup(c => c.AdviseFileChange(It.IsAny<string>(), It.IsAny<uint>(), It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEvents>(), out cookie)).Returns(0);
      var provider = new Mock<Devart.Shell.Vs.IVsServiceProvider>();
      provider.Setup(p => p.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsFileChangeEx))).Returns(changes.Object);
      var watcher = (IFileChangeService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("FileChangeWatcher", true), provider.Object);
      watcher.AddFile("/data/a.sql");
      watcher.FileChanged += (s, e) => watcher.RemoveFile(e.FullPath);
      ((Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEvents)watcher).FilesChanged(1, new[] { "/data/a.sql" }, new[] { (uint)Microsoft.VisualStudio.Shell.Interop._VSFILECHANGEFLAGS.VSFILECHG_Time });
      changes.Verify(c => c.AdviseFileChange("/data/a.sql", It.IsAny<uint>(), It.IsAny<Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEvents>(), out cookie), Times.Once());

      watcher.AddFile("/data/b.sql");
      ((IService)watcher).Unload();
      changes.Verify(c => c.UnadviseFileChange(7), Times.Exactly(3));
    }
  }
}
