/*
 * Runs a LINQ query picked from the source around the caret, using Roslyn. PrepareInternal gets
 * the semantic model and document from the adapter in the source-code info's Tag, finds the
 * enclosing method, collects its queries and picks one, then rewrites and formats it into an
 * ExecutionBlock. CompileInternal reuses the semantic model stored by PrepareInternal, so that
 * method must run first on the same instance. It adds the generated code and a reference to the
 * QueryBase assembly to that compilation and emits an executable carrying the embedded resources
 * of the assembly at AssemblyLocation.
 */
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Mono.Cecil;
using System;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis.CSharp;
using System.CodeDom.Compiler;
using Devart.LinqInsight.Implementation;
using Devart.LinqInsight.Proxy;

namespace Devart.LinqInsight.Roslyn
{
    internal sealed class RoslynQueryExecutor : QueryExecutor
    {
        private RoslynAdapter _visualStudioRoslynAdapter;
        private SemanticModel _semanticModel;
        private string _cecilAssemblyLocation;

        internal RoslynQueryExecutor(SourceCodeInfo sourceCodeInfo, IQueryExecutorClient engineClient, IDebuggerIntegration debugger)
            : base(sourceCodeInfo, engineClient, debugger)
        {
            // The cast throws if Tag holds anything other than a RoslynAdapter.
            _visualStudioRoslynAdapter = (RoslynAdapter)sourceCodeInfo.Tag;
            _cecilAssemblyLocation = sourceCodeInfo.AssemblyLocation;
        }

        protected override ExecutionBlock PrepareInternal(SourceCodeInfo sourceCode, CancellationToken cancellationToken, string workingDir)
        {
            Document document;
            this._semanticModel = this._visualStudioRoslynAdapter.GetSemanticModel(cancellationToken, out document);
            if (cancellationToken.IsCancellationRequested)
                return null;

            var tree = _semanticModel.SyntaxTree;
            if (tree == null)
                throw new InvalidOperationException();

            var root = tree.GetRoot();

            var caretPosition = tree.GetText().Lines.GetPosition(new LinePosition(sourceCode.CaretLine - 1, sourceCode.CaretColumn - 1));
            var caretToken = root.FindToken(caretPosition);
            // Only method declarations count, so a caret inside a constructor or property accessor
            // ends with the "Query not found" error.
            var currentMethodSyntaxContext = caretToken.Parent.FirstAncestorOrSelf<MethodDeclarationSyntax>();
            if (currentMethodSyntaxContext == null)
                throw GenerateError(sourceCode.MethodName);

            QueryNodeCollector callSyntaxWalker = new QueryNodeCollector(_semanticModel);
            callSyntaxWalker.Visit(currentMethodSyntaxContext);
            List<SyntaxNode> callSyntaxList = callSyntaxWalker.GetFoundNodes();
            if (callSyntaxList.Count == 0)
                throw GenerateError(sourceCode.MethodName);

            SyntaxNode syntaxNode = null;
            // Nodes are in walk order, and the first whose full span, trivia included, contains
            // the caret is chosen.
            foreach (SyntaxNode ba in callSyntaxList)
            {
                if (ba.FullSpan.Contains(caretPosition))
                {
                    syntaxNode = ba;
                    break;
                }
            }

            if (syntaxNode == null)
            {
                // With no query at the caret, a single query is taken directly; otherwise the
                // client picks one, and an index outside the list ends preparation with null.
                if (callSyntaxList.Count == 1)
                    syntaxNode = callSyntaxList[0];
                else
                {
                    int index = Client.SelectQuery(callSyntaxList.Select(n => n.ToString()).ToList());
                    if (index < 0 || index >= callSyntaxList.Count)
                        return null;
                    syntaxNode = callSyntaxList[index];
                }
            }

            // The rewriter sees the chosen node and the config files; its getters then supply the
            // provider, config path, usings and parameters of the block.
            var callSyntaxTransformer = new LinqQueryInlining.QueryInlineRewriter(this._semanticModel, (SyntaxNode)syntaxNode, sourceCode.ConfigFiles);
            syntaxNode = callSyntaxTransformer.Visit(syntaxNode);
            ExecutionBlock block = new ExecutionBlock();
            // Formatting uses the document's workspace, and the same text serves as both display
            // and main code.
            block.DisplayCode = Microsoft.CodeAnalysis.Formatting.Formatter.Format(syntaxNode, document.Project.Solution.Workspace).ToFullString();
            block.MainCode = block.DisplayCode;
            block.Provider = callSyntaxTransformer.GetQueryProviderInfo();
            block.AppConfigPath = callSyntaxTransformer.GetConfigFilePath();
            block.Usings = callSyntaxTransformer.GetReferencedNamespaces();
            block.Parameters = callSyntaxTransformer.GetQueryParameters().ToList();
            return block;
        }

        protected override string CompileInternal(ExecutionBlock executionBlock, string code, string tempDirPath, CancellationToken cancellationToken, out CompilerErrorCollection errors)
        {
            SyntaxTree tree = CSharpSyntaxTree.ParseText(code, encoding: null);
            Compilation compilation = _semanticModel.Compilation;
            // Roslyn compilations are immutable, so the semantic model's own compilation is left
            // unchanged for later calls.
            compilation = compilation.AddReferences(MetadataReference.CreateFromFile(typeof(QueryBase).Assembly.Location)).AddSyntaxTrees(tree);
            // The output file is named after the compilation's assembly name, for example
            // MyApp.exe in the temp directory.
            string args = Path.Combine(tempDirPath, compilation.AssemblyName + ".exe");
            var emitResult = compilation.Emit(args, manifestResources: GetResources(_cecilAssemblyLocation));

            var success = emitResult.Success;

            // Errors stay null on success; on failure only Error-severity diagnostics are copied,
            // and warnings are dropped.
            errors = null;
            if (!success)
            {
                errors = new CompilerErrorCollection();
                ImmutableArray<Diagnostic>.Enumerator d = emitResult.Diagnostics.GetEnumerator();
                while (d.MoveNext())
                {
                    Diagnostic diagnostic = d.Current;
                    if (diagnostic.Severity == DiagnosticSeverity.Error)
                    {
                        CompilerError error = new CompilerError();
                        error.ErrorText = diagnostic.GetMessage(null);
                        if (diagnostic.Location != null)
                        {
                            FileLinePositionSpan lineSpan = diagnostic.Location.GetLineSpan();
                            // Roslyn positions are 0-based, so one is added to match
                            // CompilerError's 1-based line and column.
                            error.Line = lineSpan.StartLinePosition.Line + 1;
                            error.Column = lineSpan.StartLinePosition.Character + 1;
                        }
                        errors.Add(error);
                    }
                }
            }
            // The output path is returned even when emitting failed.
            return args;
        }


        private IEnumerable<ResourceDescription> GetResources(string assembly)
        {
            IList<ResourceDescription> r = new List<ResourceDescription>();
            // Deferred reading loads metadata lazily; only embedded resources are passed on, and
            // each stream is opened through its GetResourceStream delegate when the emitter asks
            // for it.
            AssemblyDefinition ad = AssemblyDefinition.ReadAssembly(assembly, new ReaderParameters(ReadingMode.Deferred));
            foreach (var res in ad.MainModule.Resources)
            {
                if (res.ResourceType == ResourceType.Embedded)
                {
                    EmbeddedResource er = (EmbeddedResource)res;
                    r.Add(new ResourceDescription(er.Name, er.GetResourceStream, er.IsPublic));
                }
            }
            return r;
        }

        /// <summary>
        /// The exception is returned rather than thrown, so callers write "throw
        /// GenerateError(...)".
        /// </summary>
        private Exception GenerateError(string methodName)
        {
            return new InvalidOperationException(String.Format("Query not found in method '{0}'", methodName));
        }
    }
}
