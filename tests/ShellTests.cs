using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The shell's own classes as the program joins them (options, services), without a window.
  public class ShellTests
  {
    static object Create(string typeName)
    {
      return Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType(typeName, true), true);
    }

    static void Set(object o, string property, object value)
    {
      o.GetType().GetProperty(property).SetValue(o, value);
    }

    static object Get(object o, string property)
    {
      return o.GetType().GetProperty(property).GetValue(o);
    }

    [Fact]
    public void AChangedOptionIsKeptAcrossSaveAndLoadAndThePasswordIsNotStoredAsItIs()
    {
      // The option service resets a group to its defaults before it reads stored values (OptionsService.LoadGroup).
      var mail = (IOptionGroup)Create("Devart.Shell.MailOptionGroup");
      mail.SetDefaults();
      Set(mail, "SmtpServer", "smtp.example.test");
      Set(mail, "SmtpPort", 587);
      Set(mail, "SmtpAuthenticationPassword", "secret word");

      var text = new StringBuilder();
      using (XmlWriter writer = XmlWriter.Create(text))
        mail.Save(writer);

      var restored = (IOptionGroup)Create("Devart.Shell.MailOptionGroup");
      restored.SetDefaults();
      Assert.Equal(25, Get(restored, "SmtpPort"));
      using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
      {
        reader.MoveToContent();
        restored.Load(reader);
      }

      Assert.Equal("smtp.example.test", Get(restored, "SmtpServer"));
      Assert.Equal(587, Get(restored, "SmtpPort"));
      Assert.Equal("secret word", Get(restored, "SmtpAuthenticationPassword"));
      Assert.DoesNotContain("secret word", text.ToString());
    }

    [Fact]
    public void TurningSslOnInTheMailOptionsSuggestsTheSmtpSslPort()
    {
      // MailOptionsControl.chkEnableSsl_CheckedChanged: while the port is still a default, SSL on suggests 465, off 25.
      var page = (System.Windows.Forms.Control)Create("Devart.Shell.OptionPages.MailOptionsControl");
      Func<string, object> field = name => page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
      var ssl = (DevExpress.XtraEditors.CheckEdit)field("chkEnableSsl");
      var port = (DevExpress.XtraEditors.SpinEdit)field("edPort");
      ssl.Checked = true;
      Assert.Equal(465m, port.Value);
      ssl.Checked = false;
      Assert.Equal(25m, port.Value);
      page.Dispose();
    }

    [Fact]
    public void AServiceRegisteredAsTheShellDoesIsCreatedOnceAndFoundByItsInterface()
    {
      // ShellBase.RegisterCoreServices: ServiceManager.RegisterService<IFeaturesService, FeaturesService>().
      Type features = typeof(IOptionGroup).Assembly.GetType("Devart.Shell.FeaturesService", true);
      typeof(ServiceManager).GetMethod("RegisterService", Type.EmptyTypes).MakeGenericMethod(typeof(IFeaturesService), features).Invoke(null, null);

      IFeaturesService first = ServiceManager.GetService<IFeaturesService>();
      Assert.IsType(features, first);
      Assert.Same(first, ServiceManager.GetService<IFeaturesService>());
    }

    [Fact]
    public void TheStartsFeatureSwitchesFillTheFeatureList()
    {
      // ShellBase.RegisterCoreServices hands the new feature list to InitializeFeatures: a name for each switch of the start that is on.
      var parameters = new ShellInitParameters();
      parameters.Features.SmtpOptions = true;
      parameters.Features.OutputWindow = false;
      var shell = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Devart.Shell.Studio.StudioShell));
      // 049's test accessor of the shell reaches the start's non-public members.
      Devart.Shell.UnitTests.Accessor.Set(shell, "initParameters_", parameters);
      var features = (IFeaturesService)Create("Devart.Shell.FeaturesService");
      Devart.Shell.UnitTests.Accessor.InvokeVoid(shell, "InitializeFeatures", features);

      Assert.True(features.IsAvailable("SmtpOptions"));
      Assert.True(features.IsAvailable("ErrorList"));
      Assert.False(features.IsAvailable("Output"));
      Assert.False(features.IsAvailable("SaveDialogFilterLikeVS"));
    }

    [Fact]
    public void AnExportWhoseFeatureIsOffIsLeftOut()
    {
      // MefService.GetExports reads the feature list: 006's MySQL profiler option page (Feature "QueryProfilerModule",
      // which the product's shell adds at the start) is listed only while its feature is on.
      string config = Path.Combine(Path.GetDirectoryName(typeof(ShellTests).Assembly.Location), "Studio.exe.config");
      var mef = (IMefService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.MefService", true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { config }, null);
      ((ICacheable)mef).SaveToCache(new MemoryStream());
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Shell.FeaturesService", true);
      typeof(ServiceManager).GetMethod("RegisterService", Type.EmptyTypes).MakeGenericMethod(typeof(IFeaturesService), type).Invoke(null, null);
      var features = (IFeaturesContainer)ServiceManager.GetService<IFeaturesService>();
      Func<bool> listed = () => System.Linq.Enumerable.Any(mef.GetExports<IOptionPage>(), e => e.Type.Contains("MySqlProfilerOptionsControl"));
      try
      {
        Assert.False(listed());
        features.AddFeature("QueryProfilerModule");
        Assert.True(listed());
      }
      finally
      {
        features.Clear();
      }
    }

    [Fact]
    public void TheErrorReportShowsTheExceptionsMessage()
    {
      // ShellBase adds the shell's error handler to the error report service; the report asks it for each of its sections.
      Guid[] ids = { typeof(IErrorReportService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      try
      {
        var reports = new Devart.Shell.ErrorReport.UnhandledExceptionBaseHelper();
        var shell = Moq.Mock.Of<IShell>(s => s.ProductInfo == Moq.Mock.Of<IProductInfo>());
        reports.AddErrorHandler((IErrorHandler)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ErrorReport.ShellErrorHandler", true),
          BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { shell }, null));
        ServiceManager.AddService(typeof(IErrorReportService).GUID, reports);
        var report = new Devart.Shell.ErrorReport.UnexpectedError(new InvalidOperationException("The file is a folder."), reports, false, false, 2);
        Assert.Contains("Message: The file is a folder.", report.GetReportText());
      }
      finally
      {
        ServiceRegistrations.Restore(ids, saved);
      }
    }

    [Fact]
    public void TheErrorReportIsMadeWhenAFolderStandsWhereItsFileGoes()
    {
      // Writing the report file over a folder is refused with an access error; the report is made all the same.
      Guid[] ids = { typeof(IErrorReportService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      string folder = (string)typeof(Devart.Shell.ErrorReport.UnexpectedError).GetField("reportFilePath", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
      try
      {
        File.Delete(folder);
        Directory.CreateDirectory(folder);
        var reports = new Devart.Shell.ErrorReport.UnhandledExceptionBaseHelper();
        var shell = Moq.Mock.Of<IShell>(s => s.ProductInfo == Moq.Mock.Of<IProductInfo>());
        reports.AddErrorHandler((IErrorHandler)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ErrorReport.ShellErrorHandler", true),
          BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { shell }, null));
        ServiceManager.AddService(typeof(IErrorReportService).GUID, reports);
        var report = new Devart.Shell.ErrorReport.UnexpectedError(new InvalidOperationException("The file is a folder."), reports, false, false, 2);
        Assert.Contains("Message: The file is a folder.", report.GetReportText());
      }
      finally
      {
        Directory.Delete(folder);
        ServiceRegistrations.Restore(ids, saved);
      }
    }

    [Fact]
    public void TheErrorReportListsAnAssemblyMadeInMemoryAmongTheLoadedOnes()
    {
      // An assembly made in memory has no code base; the report's list of loaded assemblies names it all the same.
      AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("MadeInMemory"), System.Reflection.Emit.AssemblyBuilderAccess.Run);
      var text = new StringBuilder();
      typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ErrorReport.ShellErrorHandler", true)
        .GetMethod("GenerateLoadedAssembliesInfo", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { text });
      Assert.Contains("MadeInMemory, Version=0.0.0.0", text.ToString());
    }

    // An encoding with a code page that no system encoding has.
    class UnlistedEncoding : UTF8Encoding
    {
      public override int CodePage { get { return 64999; } }
    }

    [Fact]
    public void OkInTheEncodingDialogKeepsAnEncodingThatNoEntryMatches()
    {
      // The file dialog hands its encoding to the encoding dialog; when no entry matches, none is selected, and OK keeps it.
      var encoding = new UnlistedEncoding();
      using (var dialog = (System.Windows.Forms.Form)Create("Devart.Shell.Forms.ChooseFileEncodingDialog"))
      {
        Set(dialog, "Encoding", encoding);
        typeof(System.Windows.Forms.Form).GetMethod("OnShown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { EventArgs.Empty });
        dialog.DialogResult = System.Windows.Forms.DialogResult.OK;
        dialog.GetType().GetMethod("OnClosed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { EventArgs.Empty });
        Assert.Same(encoding, Get(dialog, "Encoding"));
      }
    }

    [Fact]
    public void TheFindWindowsFileTypesOfferTheAnyFileMaskWhenItIsTheOnlyFilter()
    {
      // With no document kind for searching, the document service's filter is the any-file pair alone
      // (AbstractDocumentService.GetOpenDialogFilter); the Find and Replace window fills its file types from it.
      Guid[] ids = { typeof(IDocumentService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      try
      {
        ServiceManager.AddService(ids[0], Moq.Mock.Of<IDocumentService>(d => d.GetOpenDialogFilter(FilterUsages.Search) == "All Files (*.*)|*.*"));
        var masks = (System.Collections.Generic.IList<string>)Get(Create("Devart.Shell.FindReplaceParameters"), "RecentFileMasks");
        Assert.Contains("*.*", masks);
      }
      finally
      {
        ServiceRegistrations.Restore(ids, saved);
      }
    }

    [Fact]
    public void FindingInAnActiveEditorThatCannotBeSearchedFindsNothing()
    {
      // The Find window asks the text editor service for its search target and item count
      // (TextEditorService.SearchTarget, ItemCount); an active editor need not be searchable.
      using (var editors = new TextEditorService())
      {
        editors.ActiveEditor = Moq.Mock.Of<ITextEditor>();
        Assert.Null(editors.SearchTarget);
        Assert.Equal(0, editors.ItemCount);
      }
    }

    [Fact]
    public void ADockPanelInADocumentContainerWithNoEscapeHandlerLetsTheFocusGo()
    {
      // A dock panel joined to its window (RP.pEy) in a document container that no escape handler holds: focus enters and leaves it.
      using (var form = new System.Windows.Forms.Form())
      {
        var container = new DevExpress.XtraBars.Docking2010.DocumentContainer(new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document());
        var panel = new System.Windows.Forms.Panel();
        var inside = new System.Windows.Forms.TextBox();
        var outside = new System.Windows.Forms.TextBox { Dock = System.Windows.Forms.DockStyle.Top };
        panel.Controls.Add(inside);
        container.Controls.Add(panel);
        form.Controls.Add(container);
        form.Controls.Add(outside);
        var joined = (IDisposable)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("RP.pEy", true),
          BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { panel, null }, null);
        form.Show();
        form.ActiveControl = inside;
        form.ActiveControl = outside;
        Assert.Same(outside, form.ActiveControl);
        joined.Dispose();
      }
    }

    [Fact]
    public void AModuleWithTwoDependentModulesKeepsBothThroughTheCache()
    {
      // ModuleManagerBase.LoadFromCache reads a count of guid pairs, then a parent and a child guid for each pair.
      Guid parent = Guid.NewGuid();
      var cache = new MemoryStream();
      Devart.Shell.Common.StreamHelper.WriteInt(cache, 2);
      foreach (Guid child in new[] { Guid.NewGuid(), Guid.NewGuid() })
      {
        Devart.Shell.Common.StreamHelper.WriteGuid(cache, parent);
        Devart.Shell.Common.StreamHelper.WriteGuid(cache, child);
      }
      var modules = (ICacheable)Create("Devart.Shell.ModuleManager");
      try
      {
        cache.Position = 0;
        modules.LoadFromCache(cache);
        var saved = new MemoryStream();
        modules.SaveToCache(saved);
        Assert.Equal(cache.ToArray(), saved.ToArray());
      }
      finally
      {
        ((IService)modules).Unload();
      }
    }

    // Nested waits (WaitService): when an inner wait ends and another inner wait starts and ends, the outer wait's cursor is back.
    [Fact]
    public void AWaitStartedAfterAnInnerWaitEndedGivesBackTheOuterWaitsCursor()
    {
      var wait = (IWaitService)Create("Devart.Shell.WaitService");
      wait.Start(System.Windows.Forms.Cursors.Hand);
      wait.Start(System.Windows.Forms.Cursors.IBeam);
      wait.Stop();
      wait.Start(System.Windows.Forms.Cursors.Cross);
      wait.Stop();
      Assert.Equal(System.Windows.Forms.Cursors.Hand, System.Windows.Forms.Cursor.Current);
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }

    // A server that refuses the download token answers with an error; its message is raised and no installer is written.
    [Fact]
    public void AnUpdateDownloadThatTheServerRefusesFailsWithItsMessageAndWritesNoFile()
    {
      int port = Ports.Next();
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
      using (var listener = new HttpListener())
      {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        listener.BeginGetContext(result =>
        {
          HttpListenerContext context = listener.EndGetContext(result);
          byte[] body = Encoding.UTF8.GetBytes("{ 'errorMessage': 'The download token has expired.' }");
          context.Response.StatusCode = 403;
          context.Response.ContentLength64 = body.Length;
          context.Response.OutputStream.Write(body, 0, body.Length);
          context.Response.Close();
        }, null);
        Type type = typeof(IOptionGroup).Assembly.GetType("RP.UpdateDownloadTask", true);
        object task = Activator.CreateInstance(type, "http://127.0.0.1:" + port + "/", file, "token");
        var download = (Task)type.GetMethod("DownloadFile").Invoke(task, new object[] { CancellationToken.None });
        Exception error = Assert.Throws<AggregateException>(() => download.Wait()).InnerException;
        Assert.Equal("The download token has expired.", error.Message);
        Assert.False(File.Exists(file));
      }
    }

    // The undo list shows two rows for a single step; a click on the blank second row is reported as a click and throws nothing.
    [Fact]
    public void AClickOnTheBlankRowUnderTheOnlyUndoStepIsReportedWithoutAnError()
    {
      using (var list = new ListBoxInfoControl { Undo = true, Width = 200 })
      {
        list.Items.Add("Typing");
        list.Height = list.VisibleHeight;
        list.CreateControl();
        var box = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<DevExpress.XtraEditors.ListBoxControl>(list.Controls));
        int clicks = 0;
        list.ItemClick += (sender, e) => clicks++;
        var below = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 5, box.ItemHeight * 3 / 2, 0);
        foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
          typeof(System.Windows.Forms.Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { below });
        Assert.Equal(1, clicks);
      }
    }
  }
}
