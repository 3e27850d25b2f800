using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides data and description info for completion list declarations.
	/// </summary>
	public abstract class DeclarationsDataProvider : DataProviderBase
	{
		/// <summary>
		/// ZalbeLia factory resolved from the container.
		/// </summary>
		protected IZalbeLiaFactory zalbeLiaFactory;

		// Binding

		/// <summary>
		/// Gets the provider completion feature.
		/// </summary>
		protected abstract ZalbeLiaFeature Feature { get; }


		// Public

		// Constructors

		/// <summary>
		/// Instantiates a new DeclarationsDataProvider instance.
		/// </summary>
		/// <param name="container">Contains IoS components to resolve.</param>
		protected DeclarationsDataProvider(IIocContainer container): base(container)
		{
			// The factory is resolved once at construction and kept for the lifetime of the
			// provider.
			zalbeLiaFactory = container.Resolve<IZalbeLiaFactory>();
		}

		/// <summary>
		/// Gets the list of declarations with names that matches the specified pattern.
		/// </summary>
		/// <param name="environment"><see cref="IZalbeLiaEnvironmentDescriptor"/> instance.</param>
		/// <param name="syntaxContext"><see cref="ISyntaxContext"/> instance.</param>
		/// <param name="codeContext"><see cref="ICodeContext"/> instance.</param>
		/// <returns>List of declarations or null.</returns>
		public virtual DataProviderResult GetList(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			var repository = ServiceManager.GetService<IDeclarationRepository>();
			// Without a registered repository no search is possible, so null is returned instead
			// of an empty result.
			if (repository == null)
			{
				return null;
			}

			// The code context is cloned because UpdateSupportedTypes may change it, and the
			// caller's instance must stay untouched. The context type must implement ICloneable or
			// this cast throws.
			var context = (ICodeContext) ((ICloneable) codeContext).Clone();
			// A false result means the syntax context supports no declaration types, so the search
			// is skipped and null is returned.
			if (!UpdateSupportedTypes(syntaxContext, context))
				return null;

			var strategy = CreateSearchStrategy(environment, syntaxContext, context);
			var searchResult = repository.GetDeclarations(strategy, environment.LegalScopes);
			return ProcessSearchResult(searchResult, environment, syntaxContext);
		}

		/// <summary>
		/// Creates search strategy from specified <see cref="ISyntaxContext"/> and <see cref="ICodeContext"/> instances.
		/// </summary>
		/// <param name="environment"><see cref="IZalbeLiaEnvironmentDescriptor"/> instance.</param>
		/// <param name="syntaxContext">Current <see cref="ISyntaxContext"/> instance</param>
		/// <param name="codeContext">Current <see cref="ICodeContext"/> instance</param>
		/// <returns>Search strategy.</returns>
		protected abstract IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext);

		/// <summary>
		/// Updates supported types.
		/// </summary>
		/// <param name="syntaxContext">Current <see cref="ISyntaxContext"/> instance</param>
		/// <param name="codeContext">Current <see cref="ICodeContext"/> instance</param>
		/// <returns>True is types were updated successfully, false otherwise.</returns>
		protected abstract bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext);

		/// <summary>
		/// Process <see cref="IRepositorySearchResult{T}"/> instance.
		/// </summary>
		/// <param name="searchResult">Search result instance.</param>
		/// <param name="environment"><see cref="IZalbeLiaEnvironmentDescriptor"/> instance.</param>
		/// <param name="syntaxContext"><see cref="ISyntaxContext"/> instance.</param>
		/// <returns>Data provider result.</returns>
		protected virtual DataProviderResult ProcessSearchResult(IRepositorySearchResult<IList<IDeclaration>> searchResult, IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext)
		{
			// Loading of incomplete data starts here and runs in the background; the task travels
			// with the result, so callers can wait on it or check IsIncomplete.
			var incomplete = UpdateIncomplete(searchResult.IncompleteInfo);

			return new DataProviderResult(searchResult.Result, incomplete);
		}
	}
}
