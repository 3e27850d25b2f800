/*
 * Chooses how parameter-info declarations are searched. InsertValues contexts look columns up by
 * name under a fresh column-list code context. Other contexts use ParameterInfoSearchStrategy with
 * the code context they were given, after UpdateSupportedTypes narrows its type filter to stored
 * routines.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public class ParameterInfoDataProvider : DeclarationsDataProvider
	{
		public ParameterInfoDataProvider(IIocContainer container) : base(container) { }

		protected override IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			return ((ParameterInfoContext)syntaxContext).InfoType == ParameterInfoType.InsertValues ? CreateInsertValueSearchStrategy(environment, syntaxContext) : CreateDeclarationSearchStrategy(environment, syntaxContext, codeContext);
		}

		protected override bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			if (((ParameterInfoContext)syntaxContext).InfoType == ParameterInfoType.InsertValues)
				return true;

			// Intersects the filter with StoredRoutine; if nothing remains, returning false
			// reports that there are no routine types to search.
			BitSet types = codeContext.TypeFilter & DeclarationType.StoredRoutine;
			if (types != DeclarationType.None)
			{
				BitSet ownerTypes = codeContext.OwnersTypeFilter;
				// Removing the complement before re-adding keeps only routine types. The owner
				// filter is read beforehand, so the re-added types get the owner types as they
				// stood before removal.
				codeContext.RemoveTypes(~types);
				codeContext.AddType(types, ownerTypes);
				return true;
			}
			return false;
		}

		IDeclarationSearchStrategy<IList<IDeclaration>> CreateInsertValueSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext)
		{
			// The incoming code context is not used here; a new ColumnList context is created in
			// the injection language found at the context position.
			var parameters = new Search.SearchStrategyParameters { Environment = environment, SyntaxContext = syntaxContext, CodeContext = Container.Resolve<ICodeContextsFactory>().CreateContext(CodeContexts.ColumnList, environment.GetScriptState(syntaxContext.Position).InjectionLanguage) };
			return new Search.DeclarationsByNameSearchStrategy(Container, parameters);
		}

		IDeclarationSearchStrategy<IList<IDeclaration>> CreateDeclarationSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			var parameters = new Search.SearchStrategyParameters { Environment = environment, SyntaxContext = syntaxContext, CodeContext = codeContext };
			return new ParameterInfoSearchStrategy(Container, parameters);
		}
	}
}
