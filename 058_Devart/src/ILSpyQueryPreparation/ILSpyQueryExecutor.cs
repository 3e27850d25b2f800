/*
 * Prepares a query for execution. It rebuilds a C# syntax tree for the method described by the
 * source info and picks the query node that the caret or the client points to. It then expands
 * that node into an execution block and fills in the block's used type names and the assembly
 * paths it depends on. The cancellation token is checked after each costly step. A null result
 * means the work was cancelled or no valid query was chosen.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ICSharpCode.Decompiler;
using ICSharpCode.Decompiler.ILAst;
using ICSharpCode.NRefactory.CSharp;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;
using Devart.LinqInsight;
using Devart.LinqInsight.Implementation;

namespace ILSpyQueryPreparation
{
	internal sealed class ILSpyQueryExecutor : Devart.LinqInsight.Implementation.QueryExecutor
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal ILSpyQueryExecutor(Devart.LinqInsight.SourceCodeInfo sourceCode, Devart.LinqInsight.IQueryExecutorClient client, Devart.LinqInsight.IDebuggerIntegration debugger) : base(sourceCode, client, debugger)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override Devart.LinqInsight.Implementation.ExecutionBlock PrepareInternal(Devart.LinqInsight.SourceCodeInfo sourceCode, System.Threading.CancellationToken cancellationToken, string workingDirectory)
		{
			Devart.LinqInsight.Implementation.ExecutionBlock block = null;
			nbYRelinb4orcfGc1E.MethodDecompiler decompiler = new nbYRelinb4orcfGc1E.MethodDecompiler(sourceCode);
			ICSharpCode.NRefactory.CSharp.SyntaxTree syntaxTree = decompiler.DecompileToSyntaxTree();
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			ICSharpCode.NRefactory.CSharp.AstNode queryNode;
			// A false result means several candidates existed and the client returned no valid
			// choice; the caller gets null rather than an error.
			if (!QueryNodeSelection.QueryNodeSelector.TrySelectNode(sourceCode.Language, decompiler.GetMethodSymbols(), syntaxTree, sourceCode, this.Client, out queryNode) || cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			// A true result with no node means the tree held no query candidates at all, which is
			// reported as an error naming the target method.
			if (queryNode == null)
			{
				throw new System.InvalidOperationException(string.Format(eNNmfDMNt4tvp2nCre.Messages.GetString(2044), decompiler.GetTargetMethod().Name));
			}
			List<TypeReference> usedTypes;
			List<MemberReference> usedMembers;
			block = QueryExpansion.QueryExpander.CreateExecutionBlock(base.Debugger, sourceCode.Language, syntaxTree, queryNode, decompiler.GetTargetAssembly().MainModule.TypeSystem, sourceCode.ConfigFiles, out usedTypes, out usedMembers);
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			block.UsedTypes = CollectUsedTypeNames(usedTypes, usedMembers);
			if (block.Provider != null)
			{
				// The provider's possible connection string is copied onto the executor whenever
				// the block has a provider.
				base.ConnectionString = block.Provider.PossibleConnectionString;
			}
			block.References = AssemblyRewriting.AssemblyRewriteHelper.GetDependencyPaths(decompiler.GetTargetAssembly(), usedTypes, usedMembers, workingDirectory);
			return block;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static HashSet<string> CollectUsedTypeNames(List<TypeReference> types, List<MemberReference> members)
		{
			HashSet<string> names = new HashSet<string>();
			foreach (TypeReference type in types)
			{
				AddTypeNames(type, names);
			}
			foreach (MemberReference member in members)
			{
				AddTypeNames(member.DeclaringType, names);
			}
			return names;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void AddTypeNames(TypeReference type, HashSet<string> names)
		{
			// Array types add nothing. For a nested type, the names of all enclosing types are
			// added too, so Outer.Inner yields both Inner and Outer.
			if (!type.IsArray)
			{
				names.Add(type.Name);
				while (type.IsNested)
				{
					type = type.DeclaringType;
					names.Add(type.Name);
				}
			}
		}
	}
}
