/*
 * Runs declaration-repository searches for smart tags. GetList picks a join or a general list
 * strategy from the context's allowed type, and UpdateDeclaration looks up the original
 * declaration for a given one. Both query the repository registered with ServiceManager over the
 * environment's legal scopes, and both report through isUpdating whether the result is still
 * incomplete.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides information from a data source using smart tag lists.
    /// </summary>
    public class SmartTagDataProvider : DataProviderBase
    {
        /// <summary>
        /// Kept so it can be handed to the search strategies built in GetList.
        /// </summary>
        private IIocContainer container;

        public SmartTagDataProvider(IIocContainer container)
            : base(container)
        {
            this.container = container;
        }

        #region GetList, Update, Cancel
        public IRepositorySearchResult<IList<IDeclaration>> GetList(IZalbeLiaEnvironmentDescriptor environment, ISmartTagContext smartTagContext, ICodeContext codeContext, out bool isUpdating)
        {
            isUpdating = false;

            IDeclarationRepository declarationRepository = ServiceManager.GetService<IDeclarationRepository>();

            // Without a registered repository the method returns null and isUpdating stays false.
            if (declarationRepository == null)
                return null;

            SmartTagListSearchStrategy searchStrategy = null;
            SearchStrategyParameters searchStrategyParameters = new SearchStrategyParameters()
            {
                SyntaxContext = smartTagContext,
                CodeContext = codeContext,
                Environment = environment
            };

            // Contexts that allow a join get the join strategy; all others use the general list
            // strategy.
            if (smartTagContext.AllowedType == AllowedType.join)
                searchStrategy = new JoinSmartTagListSearchStrategy(container, searchStrategyParameters);
            else
                searchStrategy = new SmartTagListSearchStrategy(container, searchStrategyParameters);

            IRepositorySearchResult<IList<IDeclaration>> result = declarationRepository.GetDeclarations(searchStrategy, environment.LegalScopes);
            // True only when UpdateIncomplete returns non-null and the result is marked
            // incomplete.
            isUpdating = UpdateIncomplete(result.IncompleteInfo) != null && result.IncompleteInfo.IsIncomplete;

            return result;
        }

        public IDeclaration UpdateDeclaration(IZalbeLiaEnvironmentDescriptor environment, IDeclaration declaration, out bool isUpdating)
        {
            isUpdating = false;

            DeclarationRepository.IDeclarationRepository declarationRepository = ServiceManager.GetService<DeclarationRepository.IDeclarationRepository>();
            if (declarationRepository == null)
                return null;

            // Default owners are taken at the origin point, not at a caret position.
            IDefaultNameMap defaultOwners = environment.GetDefaultOwners(new System.Drawing.Point());

            OriginalDeclarationSearchStrategy searchStrategy =
                new OriginalDeclarationSearchStrategy(declaration, defaultOwners);

            DeclarationRepository.IRepositorySearchResult<DeclarationRepository.IDeclaration> result = declarationRepository.GetDeclarations(searchStrategy, environment.LegalScopes);
            isUpdating = UpdateIncomplete(result.IncompleteInfo) != null && result.IncompleteInfo.IsIncomplete;

            // Only the found declaration is returned; the incomplete info is used only to set
            // isUpdating.
            return result.Result;
        }
        #endregion
    }
}
