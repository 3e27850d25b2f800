using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Devart.LinqInsight;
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

    static IQueryExecutor Executor(string source, int line, int column, Client client)
    {
      var workspace = new AdhocWorkspace();
      var project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "Sample", "Sample", LanguageNames.CSharp,
        compilationOptions: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary),
        metadataReferences: new[] { typeof(object), typeof(Enumerable) }.Select(t => MetadataReference.CreateFromFile(t.Assembly.Location))));
      var document = workspace.AddDocument(project.Id, "Program.cs", Microsoft.CodeAnalysis.Text.SourceText.From(source));
      // The built project, whose resources the query's assembly takes.
      string built = Path.Combine(Path.GetTempPath(), "Sample" + Guid.NewGuid().ToString("N") + ".dll");
      Assert.True(document.Project.GetCompilationAsync().Result.Emit(built).Success);
      var info = new SourceCodeInfo { FilePath = "Program.cs", CaretLine = line, CaretColumn = column, MethodName = "Main", AssemblyLocation = built, Tag = new Adapter { Document = document } };
      return RoslynQueryExecutorFactory.Instance.CreateQueryExecutor(client, null, info);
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
  }
}
