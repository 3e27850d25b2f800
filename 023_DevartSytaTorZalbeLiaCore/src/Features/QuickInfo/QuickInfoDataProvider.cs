/*
 * Builds the declaration list for quick info on top of the base declarations provider. GetList
 * runs the base search, and if that finds nothing it trims the search criteria after the active
 * name part, searches again, then restores the full criteria. When the context marks a possible
 * function, the results are reordered so that function declarations come first.
 * ProcessSearchResult handles a single complete hit specially: a mapped stored routine becomes its
 * referenced declaration, a synonym is resolved before base processing, and a typed declaration is
 * resolved and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	public class QuickInfoDataProvider : DeclarationsDataProvider
	{
		private class QuickInfoDeclarationComparer : IComparer<IDeclaration>
		{
			private readonly IQuickInfoContext _quickInfoContext;

			public QuickInfoDeclarationComparer(IQuickInfoContext quickInfoContext)
			{
				_quickInfoContext = quickInfoContext;
			}

			/// <summary>
			/// Returns -1 when only x is a function, 1 when only y is, and 0 otherwise or when
			/// PossibleFunction is false. For example, x a function and y a table gives c = -1, so
			/// x sorts first.
			/// </summary>
			public int Compare(IDeclaration x, IDeclaration y)
			{
				int c = 0;
				if (_quickInfoContext.PossibleFunction)
				{
					if (DeclarationType.Functions.Contains(x.Type))
					{
						c--;
					}
					if (DeclarationType.Functions.Contains(y.Type))
					{
						c++;
					}
				}
				return c;
			}
		}

		public QuickInfoDataProvider(IIocContainer container)
			: base(container)
		{
		}

		public override IRepositorySearchResult<IList<IDeclaration>> GetList(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			IRepositorySearchResult<IList<IDeclaration>> searchResult = base.GetList(environment, syntaxContext, codeContext);
			IQuickInfoContext quickInfoContext = (IQuickInfoContext)syntaxContext;
			// Index of the first criterion after the active name part. With ActiveNamePartIndex 1
			// and three criteria, the fallback keeps parts 0 and 1 and drops part 2.
			int lastNamePartIndex = quickInfoContext.ActiveNamePartIndex + 1;
			if ((searchResult.Result == null || searchResult.Result.Count == 0) && syntaxContext.SearchCriteria.Count > lastNamePartIndex)
			{
				// The full criteria are copied before the removal, so the finally block can
				// restore the shared syntax context even if the retry throws.
				CriteriaInfo[] partialList = new CriteriaInfo[syntaxContext.SearchCriteria.Count];
				syntaxContext.SearchCriteria.CopyTo(partialList);
				try
				{
					syntaxContext.SearchCriteria.RemoveRange(lastNamePartIndex, syntaxContext.SearchCriteria.Count - lastNamePartIndex);
					searchResult = base.GetList(environment, syntaxContext, codeContext);
				}
				finally
				{
					syntaxContext.SearchCriteria.Clear();
					syntaxContext.SearchCriteria.AddRange(partialList);
				}
			}
			if (searchResult.Result != null)
			{
				Algorithms.SortInPlace(searchResult.Result, new QuickInfoDeclarationComparer(quickInfoContext));
			}
			return searchResult;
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

		protected override IRepositorySearchResult<IList<IDeclaration>> ProcessSearchResult(IRepositorySearchResult<IList<IDeclaration>> searchResult, IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext)
		{
			// Only a single, complete result gets the special handling below; anything else goes
			// straight to the base processing.
			if (searchResult.IncompleteInfo.IsIncomplete || searchResult.Result.Count != 1)
			{
				return base.ProcessSearchResult(searchResult, environment, syntaxContext);
			}
			IDeclaration declaration = searchResult.Result[0];
			if (declaration.Type == DeclarationType.MappedStoredRoutine)
			{
				return new RepositorySearchResult<IList<IDeclaration>>(new List<IDeclaration>
				{
					((IDeclarationReference)declaration).ReferencedDeclaration
				}, searchResult.IncompleteInfo, searchResult.Version);
			}
			if (declaration.Type == DeclarationType.Synonym)
			{
				ReferenceDeclaration referenceDeclaration = declaration as ReferenceDeclaration;
				if (referenceDeclaration != null && referenceDeclaration.ReferencedDeclaration == null)
				{
					// Fills in the synonym's referenced declaration, using the default owners at
					// the syntax start, before base processing sees it.
					Container.Resolve<IDeclarationResolver>(environment).Resolve(referenceDeclaration, environment.GetDefaultOwners(syntaxContext.Start), false, null);
				}
				return base.ProcessSearchResult(searchResult, environment, syntaxContext);
			}
			if (declaration is ITypedDeclaration)
			{
				// Resolves the typed declaration in place and returns the original result,
				// skipping base processing.
				ResolveDeclaration((ITypedDeclaration)declaration, environment, syntaxContext.Start);
				return searchResult;
			}
			return base.ProcessSearchResult(searchResult, environment, syntaxContext);
		}
	}
}
