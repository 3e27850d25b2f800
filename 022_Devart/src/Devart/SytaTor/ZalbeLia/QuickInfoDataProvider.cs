/*
 * Supplies the declarations shown in quick info for the name at the caret, searching by name
 * through DeclarationsByNameSearchStrategy. When the full dotted name finds nothing, GetList
 * searches again with the name cut after the active part. It then sorts functions first when the
 * context may be a function call. ProcessSearchResult replaces or completes a single, complete
 * result so that its details can be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoDataProvider : DeclarationsDataProvider
	{
		public QuickInfoDataProvider( IIocContainer container )
			: base( container )
		{
		}

		protected override ZalbeLiaFeature Feature
		{
			get
			{
				return ZalbeLiaFeature.QuickInfo;
			}
		}

		public override DataProviderResult GetList( IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext )
		{
			var list = base.GetList( environment, syntaxContext, codeContext );
			var context = (IQuickInfoContext)syntaxContext;
			// Example: with criteria a.b.c and the caret on b, the active index is 1, so
			// subMemberIndex is 2. Three criteria exceed it, so the parts from index 2 are removed
			// and the search repeats for a.b.
			var subMemberIndex = context.ActiveNamePartIndex + 1;

			if ( ( list.Declarations == null || list.Declarations.Count == 0 ) && syntaxContext.SearchCriteria.Count > subMemberIndex )
			{
				var criteria = new CriteriaInfo[syntaxContext.SearchCriteria.Count];
				syntaxContext.SearchCriteria.CopyTo( criteria );
				try
				{
					syntaxContext.SearchCriteria.RemoveRange( subMemberIndex, (int)syntaxContext.SearchCriteria.Count - subMemberIndex );
					list = base.GetList( environment, syntaxContext, codeContext );
				}
				finally
				{
					// The criteria belong to the syntax context passed in, so the finally block
					// restores the saved copy even if the second search throws.
					syntaxContext.SearchCriteria.Clear();
					syntaxContext.SearchCriteria.AddRange( criteria );
				}
			}

			if ( list.Declarations != null )
				Algorithms.SortInPlace( list.Declarations, new Comparer( context ) );
			return list;
		}

		protected override IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy( IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext )
		{
			var parameters = new SearchStrategyParameters
			{
				Environment = environment,
				SyntaxContext = syntaxContext,
				CodeContext = codeContext
			};
			return new DeclarationsByNameSearchStrategy( Container, parameters );
		}

		protected override bool UpdateSupportedTypes( ISyntaxContext syntaxContext, ICodeContext codeContext )
		{
			return true;
		}

		protected override DataProviderResult ProcessSearchResult( IRepositorySearchResult<IList<IDeclaration>> searchResult, IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext )
		{
			var result = base.ProcessSearchResult( searchResult, environment, syntaxContext );

			var declarations = searchResult.Result;
			// Only a complete search with exactly one hit is adjusted. Other results pass through
			// as returned, and only the LoadUpTask of the base result is kept.
			if ( !searchResult.IncompleteInfo.IsIncomplete && searchResult.Result.Count == 1 )
			{
				if ( declarations[0].Type == DeclarationType.MappedStoredRoutine )
				{// QuickInfo for MappedStoredRoutines is not taken from the package declaration but from the referenced manual one
					declarations = new List<IDeclaration> { ( (IDeclarationReference)declarations[0] ).ReferencedDeclaration };
				}
				else if ( declarations[0].Type == DeclarationType.Synonym )
				{// Resolve synonyms
					var synonymDeclaration = declarations[0] as ReferenceDeclaration;
					// An unresolved synonym is resolved in place against the default owners at the
					// context start, and the synonym itself stays in the list.
					if ( synonymDeclaration is object && synonymDeclaration.ReferencedDeclaration is null )
					{
						Container.Resolve<IDeclarationResolver>(environment ).Resolve( synonymDeclaration, environment.GetDefaultOwners( syntaxContext.Start ), false, null );
					}
				}
				else
				{
					var typedDeclaration = declarations[0] as ITypedDeclaration;
					if ( typedDeclaration is object )
					{
						ResolveDeclaration( typedDeclaration, environment, syntaxContext.Start );
						UpdateDeclarationMembers( typedDeclaration, environment, syntaxContext.Start );
					}
				}
			}

			return new DataProviderResult( declarations, result.LoadUpTask );
		}

		private class Comparer : Comparer<IDeclaration>
		{
			private IQuickInfoContext context;

			public Comparer( IQuickInfoContext context )
			{
				this.context = context;
			}

			public override int Compare( IDeclaration x, IDeclaration y )
			{
				var num = 0;

				// Functions sort before other declarations only when the context may be a function
				// call. Two functions, or two non-functions, compare as equal.
				if ( context.PossibleFunction )
				{
					if ( DeclarationType.Functions.Contains( x.Type ) )
						num--;
					if ( DeclarationType.Functions.Contains( y.Type ) )
						num++;
				}

				return num;
			}
		}
	}
}
