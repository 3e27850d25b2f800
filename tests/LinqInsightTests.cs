using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Devart.LinqInsight;
using Devart.LinqInsight.VSPackage;
using Devart.LinqInsight.Implementation;
using Devart.LinqInsight.Roslyn;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace Tests
{
  // The LINQ analysis (058-060): a query of a source of our own, found at the caret, shown, compiled
  // and run as the package's tool window would run it.
  public class LinqInsightTests
  {
    const string Source = @"using System.Linq;
class Program
{
    static void Main()
    {
        var numbers = new[] { 5, 1, 8, 3 };
        int limit = 2;
        var query = numbers.Where(n => n > limit).OrderBy(n => n).Select(n => n * 10);
        var other = numbers.Count();
    }
}";

    // The editor's side: the document of an ad hoc workspace, as Visual Studio's workspace gives it.
    sealed class Adapter : RoslynAdapter
    {
      public Document Document;

      public override SemanticModel GetSemanticModel(CancellationToken cancellationToken, out Document document)
      {
        document = Document;
        return Document.GetSemanticModelAsync(cancellationToken).Result;
      }
    }

    sealed class Client : IQueryExecutorClient
    {
      public List<string> Offered;
      public int Choice = -1;

      public int SelectQuery(List<string> queries)
      {
        Offered = queries;
        return Choice;
      }
    }

    // A project of its own name (each query's assembly is named after it and loaded once), built.
    static SourceCodeInfo Info(string source, int line, int column, string assemblyName = null)
    {
      assemblyName = assemblyName ?? "Sample" + Guid.NewGuid().ToString("N");
      var workspace = new AdhocWorkspace();
      var project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), assemblyName, assemblyName, LanguageNames.CSharp,
        compilationOptions: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary),
        metadataReferences: new[] { typeof(object), typeof(Enumerable) }.Select(t => MetadataReference.CreateFromFile(t.Assembly.Location))));
      var document = workspace.AddDocument(project.Id, "Program.cs", Microsoft.CodeAnalysis.Text.SourceText.From(source));
      // The built project, whose resources the query's assembly takes.
      string built = Path.Combine(Path.GetTempPath(), assemblyName + ".dll");
      Assert.True(document.Project.GetCompilationAsync().Result.Emit(built).Success);
      return new SourceCodeInfo { FilePath = "Program.cs", CaretLine = line, CaretColumn = column, MethodName = "Main", AssemblyLocation = built, Tag = new Adapter { Document = document } };
    }

    static IQueryExecutor Executor(string source, int line, int column, Client client)
    {
      return RoslynQueryExecutorFactory.Instance.CreateQueryExecutor(client, null, Info(source, line, column));
    }

    [Fact]
    public void QueryAtTheCaretIsShownCompiledAndRun()
    {
      var executor = Executor(Source, 8, 30, new Client());
      ExecutionBlock block = executor.Prepare(CancellationToken.None);

      // The array is inlined, the simple local becomes a parameter with its literal value.
      Assert.Contains("(new[] { 5, 1, 8, 3 }).Where(n => n > limit)", block.DisplayCode);
      var limit = Assert.Single(block.Parameters);
      Assert.Equal("limit", limit.Name);
      Assert.Equal(typeof(int), limit.Type);
      Assert.Equal(2, limit.Value);

      CompilerErrorCollection errors;
      string assembly = executor.Compile(block, CancellationToken.None, out errors);
      Assert.Null(errors);
      Assert.Equal(new object[] { 30, 50, 80 }, (IEnumerable<object>)executor.Execute(assembly, block));
    }

    [Fact]
    public void DateLocalBecomesAParameterAsItsNullableFormDoes()
    {
      const string source = @"using System.Linq;
class Program
{
    static void Main()
    {
        var dates = new[] { new System.DateTime(2020, 1, 1) };
        System.DateTime since = System.DateTime.MinValue;
        var query = dates.Where(d => d > since);
    }
}";
      ExecutionBlock block = Executor(source, 8, 30, new Client()).Prepare(CancellationToken.None);
      var since = Assert.Single(block.Parameters);
      Assert.Equal("since", since.Name);
      Assert.Equal(typeof(DateTime), since.Type);
    }

    [Fact]
    public void CaretOnNoQueryAsksTheClientWhichOne()
    {
      var client = new Client();
      var executor = Executor(Source, 7, 9, client);
      // A cancelled choice prepares nothing.
      Assert.Null(executor.Prepare(CancellationToken.None));
      Assert.Equal(2, client.Offered.Count);

      client.Choice = 1;
      Assert.Contains("Count()", executor.Prepare(CancellationToken.None).DisplayCode);
    }

    [Fact]
    public void DataContextVariableGivesTheProviderAndTheConnectionOfTheConfigFile()
    {
      const string source = @"using System.Linq;
namespace System.Data.Linq { public class DataContext { public DataContext(string connection) { } } }
class Northwind : System.Data.Linq.DataContext
{
    public Northwind() : base(""Northwind"") { }
    public IQueryable<int> Orders { get { return null; } }
}
class Program
{
    static void Main()
    {
        var db = new Northwind();
        var query = db.Orders.Where(o => o > 1);
    }
}";
      string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
      File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><connectionStrings><add name=\"Northwind\" connectionString=\"Data Source=orders\" /></connectionStrings></configuration>");
      var info = Info(source, 13, 25, "Orders");
      info.ConfigFiles["Orders"] = config;
      var executor = RoslynQueryExecutorFactory.Instance.CreateQueryExecutor(new Client(), null, info);

      ExecutionBlock block = executor.Prepare(CancellationToken.None);
      Assert.Equal(KnownQueryProviders.LinqToSql, block.Provider.Kind);
      Assert.Equal("Data Source=orders", block.Provider.PossibleConnectionString);
      Assert.Equal(config, block.AppConfigPath);
      // The context has no constructor that takes the connection: the program makes it as the source does.
      Assert.Contains("var db = new Northwind();", ((Devart.LinqInsight.Implementation.QueryExecutor)executor).GenerateCode(block));
    }

    // The host's part (Visual Studio here): a COM object of any interfaces, whose calls the host answers.
    sealed class HostObject : RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
    {
      readonly Func<string, object[], object> answer;

      HostObject(Type type, Func<string, object[], object> answer) : base(type)
      {
        this.answer = answer;
      }

      public string TypeName { get; set; }

      public bool CanCastTo(Type type, object o)
      {
        return type.IsInterface;
      }

      public static T Create<T>(Func<string, object[], object> answer)
      {
        return (T)new HostObject(typeof(T), answer).GetTransparentProxy();
      }

      public override IMessage Invoke(IMessage message)
      {
        var call = (IMethodCallMessage)message;
        object[] args = call.Args;
        object result = answer(call.MethodName, args);
        var method = (System.Reflection.MethodInfo)call.MethodBase;
        if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
          result = Activator.CreateInstance(method.ReturnType);
        return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
      }
    }

    // Visual Studio's shell as far as the package's windows need it: it creates a tool window
    // through the package that provides it and shows its frame.
    sealed class Host : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
      public readonly Dictionary<Guid, object> Services = new Dictionary<Guid, object>();
      public readonly Dictionary<Guid, object> Panes = new Dictionary<Guid, object>();
      public readonly List<string> Shown = new List<string>();
      readonly Dictionary<Guid, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame> frames = new Dictionary<Guid, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame>();
      public Microsoft.VisualStudio.Shell.Interop.IVsPackage Package;

      public Host()
      {
        Services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell).GUID] = HostObject.Create<Microsoft.VisualStudio.Shell.Interop.IVsUIShell>(Shell);
        Services[typeof(Microsoft.VisualStudio.Shell.Interop.SVsActivityLog).GUID] = HostObject.Create<Microsoft.VisualStudio.Shell.Interop.IVsActivityLog>((m, a) => 0);
      }

      object Shell(string method, object[] args)
      {
        if (method == "FindToolWindow")
        {
          var slot = (Guid)args[1];
          if (!frames.ContainsKey(slot) && ((uint)args[0] & (uint)Microsoft.VisualStudio.Shell.Interop.__VSFINDTOOLWIN.FTW_fForceCreate) != 0)
            Assert.Equal(0, Package.CreateTool(ref slot));
          Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame frame;
          frames.TryGetValue(slot, out frame);
          args[2] = frame;
          return 0;
        }
        if (method == "CreateToolWindow")
        {
          var slot = (Guid)args[4];
          string caption = (string)args[7];
          Panes[slot] = args[2];
          var frame = HostObject.Create<Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame2>((m, a) =>
          {
            if (m == "Show")
              Shown.Add(caption);
            return 0;
          });
          frames[slot] = (Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame)frame;
          args[9] = frame;
          return 0;
        }
        return 0;
      }

      public int QueryService(ref Guid service, ref Guid iid, out IntPtr obj)
      {
        object value;
        obj = Services.TryGetValue(service, out value) ? Marshal.GetIUnknownForObject(value) : IntPtr.Zero;
        return value == null ? unchecked((int)0x80004002) : 0;
      }
    }

    [Fact]
    public void PackageOpensItsWindowsAndRunsItsCommands()
    {
      // Visual Studio names its UI thread and its task context to the SDK: this thread's.
      var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
      typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetField("uiThreadDispatcher", flags).SetValue(null, System.Windows.Threading.Dispatcher.CurrentDispatcher);
#pragma warning disable VSSDK005 // the host's own context: there is no Visual Studio to give one
      typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetField("_joinableTaskContextCache", flags).SetValue(null, new Microsoft.VisualStudio.Threading.JoinableTaskContext());
#pragma warning restore VSSDK005
      var host = new Host();
      var package = new LinqInsightPackage();
      host.Package = package;
      Assert.Equal(0, ((Microsoft.VisualStudio.Shell.Interop.IVsPackage)package).SetSite(host));

      var commands = (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)package;
      Guid set = new Guid("5E1A6D2C-3B61-4C8E-9E51-7C1A0A2F4B01");
      var status = new[] { new Microsoft.VisualStudio.OLE.Interop.OLECMD { cmdID = 0x100 } };
      Assert.Equal(0, commands.QueryStatus(ref set, 1, status, IntPtr.Zero));
      // No solution is open: the run command is there but disabled.
      Assert.Equal((uint)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED, status[0].cmdf & 3);

      Assert.Equal(0, commands.Exec(ref set, 0x101, 0, IntPtr.Zero, IntPtr.Zero));
      Assert.Equal(0, commands.Exec(ref set, 0x102, 0, IntPtr.Zero, IntPtr.Zero));
      Assert.Equal(new[] { "LINQ Interactive", "LINQ Profiler" }, host.Shown);
      var pane = Assert.IsType<Devart.LinqInsight.VSPackage.UI.LINQInteractiveWindowPane>(host.Panes[typeof(Devart.LinqInsight.VSPackage.UI.LINQInteractiveWindowPane).GUID]);

      // The run that the build listener hands to the window once the solution is built.
      pane.GetType().GetMethod("jLnlEJapBd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(pane, new object[] { Info(Source, 8, 30) });
      var view = (System.Windows.Forms.Control)pane.Window;
      Assert.Contains(".Where(n => n > limit)", view.Controls.OfType<System.Windows.Forms.TextBox>().Single().Text);
      Assert.Equal(new object[] { 30, 50, 80 }, view.Controls.OfType<System.Windows.Forms.ListBox>().Single().Items.Cast<object>());
    }
  }
}
