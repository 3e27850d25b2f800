/*
 * Looks up declarations for a smart tag through the declaration repository that ServiceManager
 * returns. GetList picks a search strategy from the smart tag context, runs it over the
 * environment's legal scopes and returns the whole search result. UpdateDeclaration searches the
 * repository for one given declaration and returns only the object it finds. Both return null when
 * no repository service is registered. Both also set isUpdating to what the base class's
 * UpdateIncomplete returns for the result's IncompleteInfo.
 */
using System.Collections.Generic;
using System.Drawing;

using App.DeclarationSearch;
using ckp1VslwuC3SodlKnd9;
using Devart.SytaTor.CodeInsightHelpers;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public class SmartTagDataProvider : DataProviderBase
	{
		#region Fields

		/// <summary>
		/// Kept so that the search strategies built in GetList get the same container that was
		/// passed to the base constructor.
		/// </summary>
		private IIocContainer _container;
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SmartTagDataProvider(IIocContainer container)
			: base(container)
		{
			_container = container;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IRepositorySearchResult<IList<IDeclaration>> GetList(IZalbeLiaEnvironmentDescriptor environment, ISmartTagContext smartTagContext, ICodeContext codeContext,
			out bool isUpdating)
		{
			// Set before the early return, so the out parameter is false when no repository is
			// available.
			isUpdating = false;
			IDeclarationRepository declarationRepository = ServiceManager.GetService<IDeclarationRepository>();

			// With no repository the caller gets null rather than an empty result.
			if (declarationRepository == null)
				return null;

			DeclarationScopeSearch searchStrategy;
			SearchStrategyParameters parameters = new SearchStrategyParameters
			{
				SyntaxContext = smartTagContext,
				CodeContext = codeContext,
				Environment = environment,
			};


			// An AllowedType of 1 selects TableColumnSearch, and every other value selects the
			// general DeclarationScopeSearch. Both get the same parameters, and TableColumnSearch
			// fits the DeclarationScopeSearch variable.
			if (smartTagContext.AllowedType == 1)
			{
				searchStrategy = new TableColumnSearch(_container, parameters);
			}
			else
			{
				searchStrategy = new DeclarationScopeSearch(_container, parameters);
			}

			IRepositorySearchResult<IList<IDeclaration>> searchResult = declarationRepository.GetDeclarations<IList<IDeclaration>>((IDeclarationSearchStrategy<IList<IDeclaration>>)searchStrategy, environment.LegalScopes);
			isUpdating = UpdateIncomplete(searchResult.IncompleteInfo);

			return searchResult;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDeclaration UpdateDeclaration(IZalbeLiaEnvironmentDescriptor environment, IDeclaration declaration,
			out bool isUpdating)
		{
			isUpdating = false;
			IDeclarationRepository declarationRepository = ServiceManager.GetService<IDeclarationRepository>();

			if (declarationRepository == null)
				return null;

			// Point.Empty is passed as the position, so default owners are not asked for at any
			// caret location.
			IDefaultNameMap defOwner = environment.GetDefaultOwners(Point.Empty);
			OriginalDeclarationSearchStrategy searchStrategy = new OriginalDeclarationSearchStrategy(declaration, defOwner);

			IRepositorySearchResult<IDeclaration> searchResult = declarationRepository.GetDeclarations<IDeclaration>((IDeclarationSearchStrategy<IDeclaration>)searchStrategy, environment.LegalScopes);
			isUpdating = UpdateIncomplete(searchResult.IncompleteInfo);

			// Unlike GetList, only the found declaration is returned, not the search result
			// wrapper.
			return searchResult.Result;
		}
	}
}
