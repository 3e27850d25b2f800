/*
 * Expands EXEC statements. It supplies the EXEC-specific call descriptor and swaps the search code
 * context for RoutineExpansionContext. It also resolves a synonym found as the first search result
 * to the declaration it points to. It cuts a routine body out of text using a type-specific pair
 * of entries in a positions array.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace ExecStatements
{
	internal class ExecStatementExpander : StatementExpander
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExecStatementExpander(IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environmentDescriptor, IDbLanguageService languageService)
			: base(container, windowHost, environmentDescriptor, languageService)
		{
		}

		protected override string StatementName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "EXEC";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override RoutineCallDescriptor CreateRoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, TextSpan span)
		{
			return new ExecRoutines.ExecRoutineCallDescriptor(nameConverter, span);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override SearchStrategyParameters CreateRoutineSearchParams(RoutineCallDescriptor descriptor)
		{
			SearchStrategyParameters searchStrategyParameters = base.CreateRoutineSearchParams(descriptor);
			// The search parameters built by the base class are kept, but their code context is
			// replaced.
			searchStrategyParameters.CodeContext = new RoutineExpansion.RoutineExpansionContext();
			return searchStrategyParameters;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDeclaration GetRoutineDeclaration(IRepositorySearchResult<IList<IDeclaration>> searchResult)
		{
			// Only the first search result is examined, so the result list needs at least one
			// item. A synonym is resolved to its referenced declaration; anything else goes to the
			// base class.
			IDeclarationReference declarationReference = searchResult.Result[0] as IDeclarationReference;
			if (declarationReference == null || !(declarationReference.Type == DeclarationType.Synonym))
			{
				return base.GetRoutineDeclaration(searchResult);
			}
			return declarationReference.ReferencedDeclaration;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetBodyText(BitSet bitSet, string text, int[] positions)
		{
			int start = -1;
			int end = -1;
			// The comparison is exact equality, so the set must equal Function or Procedure
			// exactly. Any other set, including a combined one, returns null.
			if (bitSet == DeclarationType.Function)
			{
				start = 12;
				end = 13;
			}
			else if (bitSet == DeclarationType.Procedure)
			{
				start = 20;
				end = 21;
			}
			string result = null;
			if (start > -1 && end > -1)
			{
				int startOffset = positions[start];
				int endOffset = positions[end];
				// The result runs from positions[start] up to, but not including, positions[end].
				// For example, with positions[12]=40 and positions[13]=95, a function yields 55
				// characters starting at offset 40.
				result = text.Substring(startOffset, endOffset - startOffset);
			}
			return result;
		}
	}
}
