/*
 * Supplies the declarations shown in quick info. It runs the base declaration search, and if
 * nothing is found it searches again using only the name parts up to the active one. It then puts
 * function declarations first when the context may be a function call. When the search yields
 * exactly one complete result, it resolves that result further before returning it.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoDataProvider : DeclarationsDataProvider
	{
		public QuickInfoDataProvider(IIocContainer container) : base(container) { }

		protected override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.QuickInfo; } }

		/// <summary>
		/// If the full search is empty, the criteria list is truncated just after the active part,
		/// searched again, and always restored. For example, with criteria a.b.c and
		/// ActiveNamePartIndex 0, the two trailing parts are removed and only "a" is searched.
		/// </summary>
		public override DataProviderResult GetList(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			DataProviderResult result = base.GetList(environment, syntaxContext, codeContext);
			IQuickInfoContext qiContext = (IQuickInfoContext)syntaxContext;
			int activeNamePartIndex = qiContext.ActiveNamePartIndex + 1;
			if (result.Declarations == null || result.Declarations.Count == 0)
				if (syntaxContext.SearchCriteria.Count > activeNamePartIndex)
				{
					// The snapshot is needed because the finally block restores the shared
					// criteria list from it, even if the retry throws.
					CriteriaInfo[] criterias = new CriteriaInfo[syntaxContext.SearchCriteria.Count];
					syntaxContext.SearchCriteria.CopyTo(criterias);
					try
					{
						syntaxContext.SearchCriteria.RemoveRange(activeNamePartIndex, syntaxContext.SearchCriteria.Count - activeNamePartIndex);
						result = base.GetList(environment, syntaxContext, codeContext);
					}
					finally
					{
						syntaxContext.SearchCriteria.Clear();
						syntaxContext.SearchCriteria.AddRange(criterias);
					}
				}

			// This sorts the results when the search returned a list.
			if (result.Declarations != null)
				Algorithms.SortInPlace(result.Declarations, new QuickInfoDeclarationComparer(qiContext));

			return result;
		}

		#region QuickInfo Comparer
		/// <summary>
		/// Orders functions ahead of other declarations, but only while the context says a function
		/// call is possible; otherwise every pair compares equal.
		/// </summary>
		private class QuickInfoDeclarationComparer : IComparer<IDeclaration>
		{
			private IQuickInfoContext syntaxContext;

			public QuickInfoDeclarationComparer(IQuickInfoContext syntaxContext)
			{
				this.syntaxContext = syntaxContext;
			}

			public int Compare(IDeclaration x, IDeclaration y)
			{
				int result = 0;
				// If x is a function and y is not, the result is -1, so x sorts first. If both or
				// neither are functions, the result is 0.
				if (syntaxContext.PossibleFunction)
				{
					if (DeclarationType.Functions.Contains(x.Type)) result--;
					if (DeclarationType.Functions.Contains(y.Type)) result++;
				}
				return result;
			}
		}
		#endregion QuickInfo Comparer

		#region SearchStrategy

		protected override IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			SearchStrategyParameters parameters = new SearchStrategyParameters
			{
				Environment = environment,
				SyntaxContext = syntaxContext,
				CodeContext = codeContext
			};
			return new QuickInfoSearchStrategy(Container, parameters);
		}

		/// <summary>
		/// Always reports true, whatever the context.
		/// </summary>
		protected override bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			return true;
		}

		/// <summary>
		/// Extra resolution happens only when the search is complete and returned exactly one item.
		/// Otherwise the list passes through unchanged.
		/// </summary>
		protected override DataProviderResult ProcessSearchResult(IRepositorySearchResult<IList<IDeclaration>> searchResult, IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext)
		{
			base.ProcessSearchResult(searchResult, environment, syntaxContext);
			IList<IDeclaration> items = searchResult.Result;

			if ((!searchResult.IncompleteInfo.IsIncomplete) && searchResult.Result.Count == 1)
			{
				if (items[0].Type == DeclarationType.MappedStoredRoutine)
				{
					// A mapped stored routine is swapped for the declaration it points to, so
					// quick info describes the target. The cast assumes every item of this type
					// implements IDeclarationReference.
					items = new List<IDeclaration>() { ((IDeclarationReference)items[0]).ReferencedDeclaration };
				}
				else if (items[0].Type == DeclarationType.Synonym)
				{
					ReferenceDeclaration refDeclaration = items[0] as ReferenceDeclaration;
					if (refDeclaration != null && refDeclaration.ReferencedDeclaration == null)
					{
						// An unresolved synonym is resolved against the default owners at the
						// context start. The item itself stays in the list.
						Container.Resolve<IDeclarationResolver>(environment).Resolve(refDeclaration, environment.GetDefaultOwners(syntaxContext.Start), false, null);
					}
				}
				else
				{
					ITypedDeclaration typedDeclaration = items[0] as ITypedDeclaration;
					if (typedDeclaration != null)
					{
						ResolveDeclaration(typedDeclaration, environment, syntaxContext.Start);
						UpdateDeclarationMembers(typedDeclaration, environment, syntaxContext.Start);
					}
				}
			}

			return new DataProviderResult(items, searchResult.IncompleteInfo.IsIncomplete);
		}
		#endregion SearchStrategy
	}
}
