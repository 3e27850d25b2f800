/*
 * Finds the query candidates in a rebuilt method body and picks the one to run. A depth-first
 * visitor collects three kinds of outermost node: query-syntax expressions, member accesses whose
 * inferred type is enumerable, and calls on methods of three types named in the message table.
 * Shared flags keep it from collecting anything nested inside a node it has already taken. With
 * one candidate, that candidate is used. With several, the caret position is mapped through
 * sequence points to an IL offset range and matched against each candidate's IL ranges; if that
 * fails, the client chooses from printed forms of the candidates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.Decompiler;
using ICSharpCode.Decompiler.ILAst;
using ICSharpCode.NRefactory.CSharp;
using Mono.Cecil.Cil;
using Devart.LinqInsight;
using Devart.LinqInsight.Implementation;

namespace QueryNodeSelection
{
	internal static class QueryNodeSelector
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TrySelectNode(Devart.LinqInsight.KnownLanguages language, Mono.Cecil.Cil.MethodSymbols symbols, ICSharpCode.NRefactory.CSharp.SyntaxTree syntaxTree, Devart.LinqInsight.SourceCodeInfo sourceCode, Devart.LinqInsight.IQueryExecutorClient client, out ICSharpCode.NRefactory.CSharp.AstNode node)
		{
			node = null;
			System.Collections.Generic.List<ICSharpCode.NRefactory.CSharp.AstNode> queries = new QueryNodeSelector.QueryExpressionCollector().Collect(syntaxTree);
			// An empty tree still returns success with a null node; the caller turns that case
			// into an error.
			if (queries.Count == 0)
			{
				return true;
			}
			if (queries.Count == 1)
			{
				node = queries[0];
				return true;
			}
			// Caret matching needs symbols with at least one instruction; without them the client
			// is asked straight away.
			if (symbols != null && symbols.Instructions.Count > 0)
			{
				node = FindNodeAtCaret(queries, symbols, sourceCode.CaretLine, sourceCode.CaretColumn);
				if (node != null)
				{
					return true;
				}
			}
			System.Collections.Generic.List<string> queryTexts;
			// For C# the candidates are printed as C# source; any other language gets the display
			// form.
			if (language == Devart.LinqInsight.KnownLanguages.CSharp)
			{
				queryTexts = queries.ConvertAll<string>(query => CodeRendering.AstPrinter.ToCSharpString(query));
			}
			else
			{
				queryTexts = queries.ConvertAll<string>(query => CodeRendering.AstPrinter.ToDisplayString(query));
			}
			int selectedIndex = client.SelectQuery(queryTexts);
			// An index outside the list, such as -1, counts as no choice and makes the method
			// return false.
			if (selectedIndex < 0 || selectedIndex >= queries.Count)
			{
				return false;
			}
			node = queries[selectedIndex];
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static ICSharpCode.NRefactory.CSharp.AstNode FindNodeAtCaret(System.Collections.Generic.List<ICSharpCode.NRefactory.CSharp.AstNode> nodes, Mono.Cecil.Cil.MethodSymbols symbols, int line, int column)
		{
			int startOffset = 0;
			int endOffset = 0;
			bool found = false;
			for (int index = 0; index < symbols.Instructions.Count; index++)
			{
				Mono.Cecil.Cil.InstructionSymbol instruction = symbols.Instructions[index];
				Mono.Cecil.Cil.SequencePoint sequencePoint = instruction.SequencePoint;
				if (sequencePoint.StartLine <= line && sequencePoint.EndLine >= line && (sequencePoint.StartLine != line || sequencePoint.StartColumn <= column) && (sequencePoint.EndLine != line || sequencePoint.EndColumn >= column))
				{
					found = true;
					startOffset = instruction.Offset;
					endOffset = startOffset;
					if (index >= symbols.Instructions.Count - 1)
					{
						break;
					}
					endOffset = symbols.Instructions[index + 1].Offset;
					break;
				}
			}
			if (found)
			{
				foreach (AstNode candidate in nodes)
				{
					// A candidate without its own IL ranges borrows its parent's ranges, unless
					// the parent is a block statement.
					System.Collections.Generic.List<ICSharpCode.Decompiler.ILAst.ILRange> ranges = ((ICSharpCode.NRefactory.AbstractAnnotatable)candidate).Annotation<System.Collections.Generic.List<ICSharpCode.Decompiler.ILAst.ILRange>>();
					if (ranges == null && !(candidate.Parent is ICSharpCode.NRefactory.CSharp.BlockStatement))
					{
						ranges = ((ICSharpCode.NRefactory.AbstractAnnotatable)candidate.Parent).Annotation<System.Collections.Generic.List<ICSharpCode.Decompiler.ILAst.ILRange>>();
					}
					if (ranges != null && ranges.Count != 0)
					{
						// The span runs from the first range's start to one past the last range's
						// end. It matches when it contains the start offset and reaches the end
						// offset. For example, ranges 0x10–0x1F and 0x30–0x3A give 0x10..0x3B,
						// which matches the caret range 0x12..0x18. Candidates are tested in
						// collection order, so the first match wins.
						int from = ranges[0].From;
						int to = ranges[ranges.Count - 1].To + 1;
						if (from <= startOffset && to >= startOffset && to >= endOffset)
						{
							return candidate;
						}
					}
				}
			}
			return null;
		}

		private sealed class QueryExpressionCollector : DepthFirstAstVisitor
		{
			/// <summary>
			/// These flags mark whether the walk is inside an already collected query, method chain
			/// or queryable member. Each flag is saved and restored around the recursive visit, so
			/// leaving a nested node brings back the outer state.
			/// </summary>
			private bool insideMethodChain;
			private bool insideQueryableMember;
			private bool insideQueryExpression;
			private List<AstNode> queries;
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal QueryExpressionCollector()
			{
				queries = new List<AstNode>();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal System.Collections.Generic.List<ICSharpCode.NRefactory.CSharp.AstNode> Collect(ICSharpCode.NRefactory.CSharp.SyntaxTree syntaxTree)
			{
				((AstNode)syntaxTree).AcceptVisitor(this);
				// The list is the collector's own field, so calling Collect again on the same
				// instance would append to the earlier results.
				return queries;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void VisitQueryExpression(ICSharpCode.NRefactory.CSharp.QueryExpression queryExpression)
			{
				// Only an outermost query is collected, but its children are still visited with
				// the flag set, so nothing inside it gets added.
				if (!insideQueryExpression && !insideMethodChain && !insideQueryableMember)
				{
					queries.Add(queryExpression);
				}
				bool previous = insideQueryExpression;
				insideQueryExpression = true;
				base.VisitQueryExpression(queryExpression);
				insideQueryExpression = previous;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void VisitMemberReferenceExpression(ICSharpCode.NRefactory.CSharp.MemberReferenceExpression memberReferenceExpression)
			{
				if (!insideQueryExpression && !insideMethodChain && !insideQueryableMember)
				{
					ICSharpCode.Decompiler.Ast.TypeInformation typeInformation = ((ICSharpCode.NRefactory.AbstractAnnotatable)memberReferenceExpression).Annotation<ICSharpCode.Decompiler.Ast.TypeInformation>();
					// A member access is kept only when it carries type information with an
					// inferred type that the helper reports as enumerable.
					if (typeInformation != null && typeInformation.InferredType != null && CecilTypeUtilities.TypeReferenceHelper.ImplementsEnumerable(typeInformation.InferredType))
					{
						queries.Add(memberReferenceExpression);
						bool previous = insideQueryableMember;
						insideQueryableMember = true;
						base.VisitMemberReferenceExpression(memberReferenceExpression);
						insideQueryableMember = previous;
						return;
					}
				}
				base.VisitMemberReferenceExpression(memberReferenceExpression);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void VisitInvocationExpression(ICSharpCode.NRefactory.CSharp.InvocationExpression invocationExpression)
			{
				if (!insideQueryExpression && !insideMethodChain && !insideQueryableMember)
				{
					// A call is collected when its resolved method's declaring type matches one of
					// three full names from the message table; any other call, or one with no
					// method annotation, is only walked into.
					Mono.Cecil.MethodReference method = ((ICSharpCode.NRefactory.AbstractAnnotatable)invocationExpression).Annotation<Mono.Cecil.MethodReference>();
					if (method != null)
					{
						if (method.DeclaringType.FullName == eNNmfDMNt4tvp2nCre.Messages.GetString(2350) || method.DeclaringType.FullName == eNNmfDMNt4tvp2nCre.Messages.GetString(2398) || method.DeclaringType.FullName == eNNmfDMNt4tvp2nCre.Messages.GetString(2444))
						{
							queries.Add(invocationExpression);
							bool previous = insideMethodChain;
							insideMethodChain = true;
							base.VisitInvocationExpression(invocationExpression);
							insideMethodChain = previous;
							return;
						}
					}
				}
				base.VisitInvocationExpression(invocationExpression);
			}
		}
	}
}
