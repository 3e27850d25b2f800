/*
 * Supplies quick-info declarations for the name under the cursor. It runs the base search first,
 * and if that finds nothing while the search criteria run past the active name part, it searches
 * again with the criteria cut back to that part. It then restores the criteria and sorts the
 * result so functions come first. Search results are post-processed: a single complete hit is
 * swapped for its referenced routine, has its synonym target resolved, or is resolved with its
 * members updated.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using QuickInfoSearch;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoDataProvider : DeclarationsDataProvider
	{
		public QuickInfoDataProvider(IIocContainer container)
			: base(container)
		{
		}

		protected override ZalbeLiaFeature Feature
		{
			get
			{
				return ZalbeLiaFeature.QuickInfo;
			}
		}

		public override DataProviderResult GetList(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			DataProviderResult result = base.GetList(environment, syntaxContext, codeContext);

			// The cast means every syntax context passed here must be an IQuickInfoContext, or
			// this throws InvalidCastException.
			IQuickInfoContext context = (IQuickInfoContext)syntaxContext;
			// cnt counts the name parts up to and including the active one: for criteria a.b.c
			// with active index 1, cnt is 2, so a retry searches for a.b only.
			int cnt = context.ActiveNamePartIndex + 1;
			if (result.Declarations == null || result.Declarations.Count == 0)
			{
				if (syntaxContext.SearchCriteria.Count > cnt)
				{
					// The full criteria list is copied before trimming so it can be put back
					// afterwards.
					CriteriaInfo[] tmp = new CriteriaInfo[syntaxContext.SearchCriteria.Count];
					syntaxContext.SearchCriteria.CopyTo(tmp);
					try
					{
						syntaxContext.SearchCriteria.RemoveRange(cnt, syntaxContext.SearchCriteria.Count - cnt);
						result = base.GetList(environment, syntaxContext, codeContext);
					}
					finally
					{
						// The finally block restores the caller's criteria even when the retried
						// search throws, because the same syntax context object is shared with the
						// caller.
						syntaxContext.SearchCriteria.Clear();
						syntaxContext.SearchCriteria.AddRange(tmp);
					}
				}
			}

			// Runs on every result list, including the one from the retry, so function declarations
			// come first when a call is likely.
			if (result.Declarations != null)
				Algorithms.SortInPlace(result.Declarations, new PossibleFunctionComparer(context));

			return result;
		}

		class PossibleFunctionComparer : IComparer<IDeclaration>
		{
			private IQuickInfoContext _context;
			public PossibleFunctionComparer(IQuickInfoContext context)
			{
				_context = context;
			}

			public int Compare(IDeclaration x, IDeclaration y)
			{
				int cmp = 0;
				// A function argument scores -1 on its side, so x sorts earlier when it alone is a
				// function. Pairs where both or neither are functions compare as 0, as do all
				// pairs when PossibleFunction is false.
				if (_context.PossibleFunction)
				{
					if (DeclarationType.Functions.Contains(x.Type)) cmp--;
					if (DeclarationType.Functions.Contains(y.Type)) cmp++;
				}
				return cmp;
			}
		}

		protected override IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			SearchStrategyParameters searchParameters = new SearchStrategyParameters
			{
				Environment = environment,
				SyntaxContext = syntaxContext,
				CodeContext = codeContext
			};

			return new QuickInfoSearchStrategy(Container, searchParameters);
		}

		protected override bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			return true;
		}

		protected override DataProviderResult ProcessSearchResult(IRepositorySearchResult<IList<IDeclaration>> searchResult, IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext)
		{
			base.ProcessSearchResult(searchResult, environment, syntaxContext);

			IList<IDeclaration> declarations = searchResult.Result;
			// Post-processing runs only when the search is complete and found exactly one
			// declaration.
			if (!searchResult.IncompleteInfo.IsIncomplete && searchResult.Result.Count == 1)
			{
				// A mapped stored routine is replaced by its referenced declaration in a new
				// one-item list. The cast assumes this kind always implements
				// IDeclarationReference.
				if (declarations[0].Type == DeclarationType.MappedStoredRoutine)
					declarations = new List<IDeclaration>() {((IDeclarationReference)declarations[0]).ReferencedDeclaration};
				else if (declarations[0].Type == DeclarationType.Synonym)
				{
					ReferenceDeclaration synonym = declarations[0] as ReferenceDeclaration;
					// An unresolved synonym is resolved in place against the default owners at the
					// context start. The list still holds the synonym itself.
					if (synonym != null && synonym.ReferencedDeclaration == null)
					{
						IDeclarationResolver resolver = Container.Resolve<IDeclarationResolver>(environment);
						resolver.Resolve(synonym, environment.GetDefaultOwners(syntaxContext.Start), false, null);
					}
				}
				else
				{
					ITypedDeclaration typedDecl = declarations[0] as ITypedDeclaration;
					if (typedDecl != null)
					{
						ResolveDeclaration(typedDecl, environment, syntaxContext.Start);
						UpdateDeclarationMembers(typedDecl, environment, syntaxContext.Start);
					}
				}
			}
			// The incomplete flag is passed through unchanged, so callers can tell a partial
			// result.
			return new DataProviderResult(declarations, searchResult.IncompleteInfo.IsIncomplete);
		}
	}
}
