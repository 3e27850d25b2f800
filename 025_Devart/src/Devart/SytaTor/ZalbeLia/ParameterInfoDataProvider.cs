/*
 * Narrows the declaration lookup for parameter info to stored routines. UpdateSupportedTypes keeps
 * only the StoredRoutine bits of the code context's type filter. It removes every other type and
 * re-adds these bits with the original owner filter, then returns true. If the filter holds no
 * stored routine types it changes nothing and returns false.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Parsing;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoDataProvider : DeclarationsDataProvider
    {
        #region .ctor & overrides

        public ParameterInfoDataProvider(IIocContainer container)
            : base(container)
        { }

        protected override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.ParameterInfo; }
        }

        protected override bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            // The owner filter is read before the context is modified and then passed to AddType.
            BitSet ownersTypeFilter = codeContext.OwnersTypeFilter;
            BitSet predefinedTypeFilter = codeContext.TypeFilter & DeclarationType.StoredRoutine;
            if (predefinedTypeFilter != DeclarationType.None)
            {
                codeContext.RemoveTypes(~predefinedTypeFilter);
                codeContext.AddType(predefinedTypeFilter, ownersTypeFilter);
                return true;
            }
            return false;
        }

        #endregion
    }
}
