using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Shell.Interop;
using Ole = Microsoft.VisualStudio.OLE.Interop;

// Visual Studio's part for the two packages: it sites them with its own service provider and runs their commands.
static class Program
{
  [STAThread]
  static void Main(string[] args)
  {
    // A failure of a package is printed (the shell's error report would wait for a click).
    AppDomain.CurrentDomain.UnhandledException += (s, e) => { Console.Error.WriteLine(e.ExceptionObject); Environment.Exit(3); };
    var ide = new Ide();
    Console.WriteLine(ide.RunSytaTor(args[0], args[1]));
    Console.WriteLine(ide.RunLinqInsight(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "Program.cs"), 9, 30));
  }
}

// A COM object of the IDE: its calls go to the answer given by the method's name; a call not answered (or answered
// with what the call does not return) gives nothing.
sealed class IdeObject : RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
{
  readonly Func<string, object[], object> answer;
  readonly Type[] types;
  IdeObject(Func<string, object[], object> answer, Type[] types) : base(types[0]) { this.answer = answer; this.types = types; }
  public string TypeName { get; set; }
  public bool CanCastTo(Type type, object o) => types.Any(type.IsAssignableFrom);

  public static T Of<T>(Func<string, object[], object> answer = null, params Type[] more) =>
    (T)new IdeObject(answer ?? ((m, a) => null), new[] { typeof(T) }.Concat(more).ToArray()).GetTransparentProxy();

  public override IMessage Invoke(IMessage message)
  {
    var call = (IMethodCallMessage)message;
    object[] args = call.Args;
    object result = answer(call.MethodName, args);
    Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
    if (result != null && !type.IsInstanceOfType(result) && type != typeof(void))
      result = null;
    if (result == null && type.IsValueType && type != typeof(void))
      result = Activator.CreateInstance(type);
    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
  }
}

sealed class Ide : Ole.IServiceProvider
{
  readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();
  readonly Dictionary<Guid, object> panes = new Dictionary<Guid, object>();
  readonly List<IVsPackage> packages = new List<IVsPackage>();
  readonly List<string> reported = new List<string>();
  readonly List<string> output = new List<string>();
  EnvDTE.Document activeDocument;
  readonly List<IVsUpdateSolutionEvents> buildListeners = new List<IVsUpdateSolutionEvents>();
  Func<bool> build;

  public Ide()
  {
    EnvDTE.DTE dte = null;
    dte = IdeObject.Of<EnvDTE.DTE>((m, a) => m switch
    {
      "get_FileName" => typeof(Ide).Assembly.Location, // the IDE's program (its version is the IDE's)
      "get_ActiveDocument" => activeDocument,
      "get_ActiveWindow" => IdeObject.Of<EnvDTE.Window>((n, b) => n == "get_Document" ? activeDocument : null),
      "get_Debugger" => IdeObject.Of<EnvDTE.Debugger>((n, b) => n == "get_CurrentMode" ? EnvDTE.dbgDebugMode.dbgDesignMode : (object)null),
      "get_Solution" => IdeObject.Of<EnvDTE.Solution>((n, b) => n switch
      {
        "get_IsOpen" => activeDocument != null,
        "get_Projects" => IdeObject.Of<EnvDTE.Projects>((o, c) => o == "GetEnumerator" ? new[] { activeDocument.ProjectItem.ContainingProject }.GetEnumerator() : null),
        "get_SolutionBuild" => IdeObject.Of<EnvDTE.SolutionBuild>(Build),
        _ => null
      }),
      _ => null
    });
    Add<SDTE>(dte);
    Add<EnvDTE.DTE>(dte);
    Add<SVsAppCommandLine>(IdeObject.Of<IVsAppCommandLine>());
    Add<SVsActivityLog>(IdeObject.Of<IVsActivityLog>());
    Add<SVsShell>(IdeObject.Of<IVsShell>());
    string root = @"Software\Microsoft\VisualStudio\14.0";
    Add<SLocalRegistry>(IdeObject.Of<ILocalRegistry2>((m, a) => { a[0] = root; return 0; }));
    Add<EnvDTE.IVsExtensibility>(IdeObject.Of<EnvDTE.IVsExtensibility>());
    Add<SVsShellMonitorSelection>(IdeObject.Of<IVsMonitorSelection>());
    Add<Ole.SOleComponentManager>(IdeObject.Of<Ole.IOleComponentManager>());
    Add<IProfferService>(IdeObject.Of<IProfferService>());
    Add<Microsoft.VisualStudio.TextManager.Interop.SVsTextManager>(IdeObject.Of<Microsoft.VisualStudio.TextManager.Interop.IVsTextManager>());
    Add<SVsSolution>(IdeObject.Of<IVsSolution>());
    Add<SVsRegisterEditors>(IdeObject.Of<IVsRegisterEditors>());
    Add<SVsRegisterPriorityCommandTarget>(IdeObject.Of<IVsRegisterPriorityCommandTarget>());
    Add<SVsRegisterProjectTypes>(IdeObject.Of<IVsRegisterProjectTypes>());
    Add<SVsSolutionBuildManager>(IdeObject.Of<IVsSolutionBuildManager>((m, a) =>
    {
      if (m == "AdviseUpdateSolutionEvents")
        buildListeners.Add((IVsUpdateSolutionEvents)a[0]);
      return 0;
    }));
    var tasks = new Microsoft.VisualStudio.Threading.JoinableTaskContext();
    Add<SVsTaskSchedulerService>(IdeObject.Of<IVsTaskSchedulerService>((m, a) => m == "GetAsyncTaskContext" ? tasks : null, typeof(IVsTaskSchedulerService2)));
    Add<SVsUIShell>(IdeObject.Of<IVsUIShell>(UIShell));
    Add<SVsOutputWindow>(IdeObject.Of<IVsOutputWindow>((m, a) =>
    {
      if (m == "GetPane")
        a[1] = IdeObject.Of<IVsOutputWindowPane>((n, b) => { if (n.StartsWith("OutputString")) output.Add(((string)b[0]).TrimEnd()); return 0; });
      return 0;
    }));
    Add<SVsStatusbar>(IdeObject.Of<IVsStatusbar>((m, a) => { if (m == "SetText") reported.Add("status bar: " + a[0]); return 0; }));
  }

  // The IDE builds the solution and tells the listeners when it is done.
  object Build(string method, object[] args)
  {
    if (method == "Build")
    {
      int built = build() ? 1 : 0;
      buildListeners.ForEach(listener => listener.UpdateSolution_Done(built, 0, 0));
    }
    return null;
  }

  void Add<T>(object service) => services[typeof(T).GUID] = service;

  public int QueryService(ref Guid service, ref Guid riid, out IntPtr ppvObject)
  {
    // The studio's shell reports its errors to the IDE, which notes them (it shows no dialog).
    if (ServiceManager.HandleExceptionDelegate != null && ServiceManager.HandleExceptionDelegate != (ExceptionHandler)Report)
      ServiceManager.HandleExceptionDelegate = Report;
    ppvObject = services.TryGetValue(service, out object found) ? Marshal.GetIUnknownForObject(found) : IntPtr.Zero;
    return found == null ? unchecked((int)0x80004002) : 0;
  }

  void Report(object sender, Exception e) => reported.Add(e.Message);

  // The IDE's window shell: a tool window asked for is made by the package that provides it, in a frame that sites
  // its pane when shown.
  object UIShell(string method, object[] args)
  {
    if (method == "FindToolWindow")
    {
      var slot = (Guid)args[1];
      if (!panes.ContainsKey(slot))
        packages.Select(p => p.CreateTool(ref slot)).ToList();
      args[2] = panes.ContainsKey(slot) ? Frame(panes[slot]) : null;
    }
    else if (method == "GetToolWindowEnum")
      args[0] = IdeObject.Of<IEnumWindowFrames>((m, a) => { if (m == "Next") a[2] = 0u; return 0; });
    else if (method == "CreateToolWindow")
    {
      panes[(Guid)args[4]] = args[2];
      args[9] = Frame(args[2]);
    }
    else
      return null;
    return 0;
  }

  // A frame is docked (its mode, property -3008) and captioned with the pane's caption.
  IVsWindowFrame Frame(object pane) => IdeObject.Of<IVsWindowFrame>((m, a) =>
  {
    if (m == "GetProperty")
      a[1] = (int)a[0] == -3008 ? 0 : (object)((Microsoft.VisualStudio.Shell.ToolWindowPane)pane).Caption;
    return m == "Show" ? ((IVsWindowPane)pane).SetSite(this) : 0;
  }, typeof(IVsWindowFrame2));

  T Site<T>() where T : IVsPackage, new()
  {
    var package = new T();
    packages.Add(package);
    package.SetSite(this);
    return package;
  }

  // 054's package: its shell starts for this IDE, then its Show Summary and data comparison commands run.
  public string RunSytaTor(string source, string target)
  {
    var mainWindow = new Form { Text = "Visual Studio" };
    mainWindow.Show();
    ServiceManager.MainWindow = mainWindow;
    Site<Devart.SytaTor.Vs.SytaTorPackage>();
    string text = "SytaTorPackage: shell started for Visual Studio " + ServiceManager.Shell.IdeVersion
      + ", package module loaded: " + ServiceManager.Modules.IsModuleLoaded(new Guid("B0CDE516-2603-4918-BB43-E00DABDC5F40"));
    text += "\nShow Summary: " + ServiceManager.Commands.InvokeCommand("ShowSummary", "SytaTor", null);
    foreach (var pane in panes)
      text += "; tool window " + pane.Key + ": " + pane.Value.GetType().Name + " showing " + ((Microsoft.VisualStudio.Shell.ToolWindowPane)pane.Value).Window.GetType().Name;
    return text + "\nData Comparison: " + Compare(source, target) + (reported.Count > 0 ? "\nreported: " + string.Join(" | ", reported) : "")
      + (output.Count > 0 ? "\noutput window: " + string.Join(" | ", output) : "");
  }

  // The user's two connections of the Database Explorer (MySQL, the local MariaDB), then the package's Data Comparison,
  // whose wizard compares the two databases and shows each table's counts and the script.
  string Compare(string source, string target)
  {
    var mySql = new Guid("C5A0B136-CDED-4A8B-A374-957139FDACE2");
    // The IDE of the MySQL edition holds MySQL alone in its provider cache (the command shows with one provider).
    var cache = new MemoryStream();
    Devart.Shell.Utils.StreamHelper.WriteInt(cache, 1);
    Devart.Shell.Utils.StreamHelper.WriteGuid(cache, mySql);
    Devart.Shell.Utils.StreamHelper.WriteGuid(cache, new Guid("B7DD02E9-8C39-48CD-BDF1-8BF5BFAD50DE"));
    Devart.Shell.Utils.StreamHelper.WriteString(cache, "MySQL");
    cache.Position = 0;
    var providers = (ICacheable)ServiceManager.GetService<IDatabaseProviderService>();
    providers.DiscardLoadedData();
    providers.LoadFromCache(cache);
    string made;
    try
    {
      // In Visual Studio the provider's own package proffers its object factory under the provider's id; the IDE
      // answers it here with the factory of the package's MySQL provider module.
      services[mySql] = ServiceManager.Modules.LoadModule(new Guid("B7DD02E9-8C39-48CD-BDF1-8BF5BFAD50DE")).GetService(mySql);
      foreach (string database in new[] { source, target })
        ServiceManager.GetService<IDataConnectionService>().CreateConnection(mySql, "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=" + database, database, false);
      made = "connections " + source + ", " + target;
    }
    catch (Exception e)
    {
      made = "no connections (" + (e.InnerException ?? e).Message + ")";
    }
    string shown = "no wizard";
    int page = 0;
    var timer = new Timer { Interval = 300 };
    timer.Tick += (s, e) =>
    {
      Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "WizardForm");
      if (form == null)
        return;
      Func<string, Control> find = name => form.Controls.Find(name, true).FirstOrDefault();
      try
      {
        // The first page takes the two connections and all four kinds of rows, the options page stays as it is,
        // and the finish page shows each table's counts and the script.
        if (page == 0)
        {
          foreach (var pick in new[] { ("sourceConnection", source), ("targetConnection", target) })
          {
            var box = (ComboBox)find(pick.Item1);
            box.SelectedItem = box.Items.Cast<object>().First(c => box.GetItemText(c) == pick.Item2);
          }
          foreach (string kind in new[] { "chkIdentical", "chkDifference", "chkNew", "chkMissing" })
            ((CheckBox)find(kind)).Checked = true;
          shown = "its wizard compared " + find("sourceConnection").Text + " (" + find("sourceSchema").Text + ") with " + find("targetConnection").Text + " (" + find("targetSchema").Text + ")";
        }
        else if (page == 2)
        {
          shown += ":\n" + find("tbResult").Text.Replace("\r\n", "\n").TrimEnd();
          timer.Stop();
          ((IButtonControl)find("btFinish")).PerformClick();
          return;
        }
        page++;
        ((IButtonControl)find("btNext")).PerformClick();
      }
      catch (Exception ex)
      {
        shown += " (" + ex.Message + ")";
        timer.Stop();
        form.Close();
      }
    };
    timer.Start();
    string status = ServiceManager.Commands.InvokeCommand("DataComparison", "SytaTorVs", null).ToString();
    timer.Dispose();
    return made + "; " + status + ": " + shown;
  }

  // 060's package: the IDE's solution holds one C# project (the file given), whose document is active with the
  // caret at the line and column given; the package's Run Query builds the solution and runs the query there.
  public string RunLinqInsight(string file, int line, int column)
  {
    var references = new[] { typeof(object), typeof(Enumerable) }.Select(t => MetadataReference.CreateFromFile(t.Assembly.Location));
    var workspace = new Workspace(file, references);
    Add<Microsoft.VisualStudio.ComponentModelHost.SComponentModel>(IdeObject.Of<Microsoft.VisualStudio.ComponentModelHost.IComponentModel>((m, a) => m == "GetService" ? workspace : null));
    string folder = Path.GetDirectoryName(file), output = Path.Combine(folder, "bin", "Sample.dll");
    Directory.CreateDirectory(Path.GetDirectoryName(output));
    build = () => workspace.CurrentSolution.Projects.Single().GetCompilationAsync().Result.Emit(output).Success;
    EnvDTE.Project project = IdeObject.Of<EnvDTE.Project>((m, a) => m switch
    {
      "get_FullName" => Path.Combine(folder, "Sample.csproj"),
      "get_DTE" => services[typeof(SDTE).GUID],
      "get_ConfigurationManager" => IdeObject.Of<EnvDTE.ConfigurationManager>((n, b) => IdeObject.Of<EnvDTE.Configuration>((o, c) => Properties("bin"))),
      "get_Properties" => Properties("Sample.dll"),
      _ => null
    });
    EnvDTE.ProjectItem item = null;
    var caret = IdeObject.Of<EnvDTE.VirtualPoint>((m, a) => m == "get_Line" ? line : m == "get_LineCharOffset" ? column : (object)null);
    var function = IdeObject.Of<EnvDTE.CodeFunction>((m, a) => m switch
    {
      "get_Name" => "Main", "get_Language" => EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp, "get_ProjectItem" => item, _ => null
    }, typeof(EnvDTE.CodeElement));
    item = IdeObject.Of<EnvDTE.ProjectItem>((m, a) => m switch
    {
      "get_FileNames" => file,
      "get_ContainingProject" => project,
      "get_Document" => activeDocument,
      "get_FileCodeModel" => IdeObject.Of<EnvDTE.FileCodeModel>((n, b) => n == "CodeElementFromPoint" ? function : null),
      _ => null
    });
    activeDocument = IdeObject.Of<EnvDTE.Document>((m, a) => m == "get_ProjectItem" ? item : m == "get_Selection" ? IdeObject.Of<EnvDTE.TextSelection>((n, b) => n == "get_ActivePoint" ? caret : null) : null);

    var package = Site<Devart.LinqInsight.VSPackage.LinqInsightPackage>();
    Guid commands = new Guid("5E1A6D2C-3B61-4C8E-9E51-7C1A0A2F4B01");
    int hr = ((Ole.IOleCommandTarget)package).Exec(ref commands, 0x100, 0, IntPtr.Zero, IntPtr.Zero);
    string text = "LinqInsightPackage: Run Query at " + Path.GetFileName(file) + " line " + line + ", column " + column + ": " + hr.ToString("X") + ", built " + File.Exists(output);
    foreach (var pane in panes.Values.OfType<Devart.LinqInsight.VSPackage.UI.LINQInteractiveWindowPane>())
    {
      var view = (Control)pane.Window;
      text += "\n" + pane.Caption + " code: " + view.Controls.OfType<TextBox>().Single().Text
        + "\n" + pane.Caption + " rows: " + string.Join(", ", view.Controls.OfType<ListBox>().Single().Items.Cast<object>())
        + view.Controls.OfType<Label>().Select(l => l.Text).FirstOrDefault(t => t != "");
    }
    return text + (reported.Count > 0 ? "\nreported: " + string.Join(" | ", reported) : "");
  }

  // A project's properties as the IDE answers them: OutputPath (the configuration's) or OutputFileName.
  static EnvDTE.Properties Properties(string value) =>
    IdeObject.Of<EnvDTE.Properties>((m, a) => m == "Item" ? IdeObject.Of<EnvDTE.Property>((n, b) => n == "get_Value" ? value : null) : null);

  // The IDE's Roslyn workspace with the project's one document.
  sealed class Workspace : Microsoft.VisualStudio.LanguageServices.VisualStudioWorkspace
  {
    public Workspace(string file, IEnumerable<MetadataReference> references) : base(Microsoft.CodeAnalysis.Host.Mef.MefHostServices.DefaultHost)
    {
      var id = ProjectId.CreateNewId();
      OnProjectAdded(ProjectInfo.Create(id, VersionStamp.Create(), "Sample", "Sample", LanguageNames.CSharp,
        compilationOptions: new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary),
        metadataReferences: references,
        documents: new[] { DocumentInfo.Create(DocumentId.CreateNewId(id), Path.GetFileName(file), filePath: file,
          loader: TextLoader.From(TextAndVersion.Create(Microsoft.CodeAnalysis.Text.SourceText.From(File.ReadAllText(file)), VersionStamp.Create()))) }));
    }
  }
}
