/*
 * Supplies parameter-info declarations by narrowing the code context's type filter to stored
 * routines before the base provider does its lookup.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoDataProvider : DeclarationsDataProvider
    {
        public ParameterInfoDataProvider(IIocContainer container)
            : base(container)
        {
        }

        protected override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.ParameterInfo; }
        }

        /// <summary>
        /// E.g. if the filter holds several declaration types including stored routines, all other
        /// types are removed and the routine bits are re-added with the owner filter. With no
        /// routine bits, it returns false and leaves the context unchanged.
        /// </summary>
        protected override bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            BitSet ownersTypeFilter = codeContext.OwnersTypeFilter;
            BitSet typeFilter = codeContext.TypeFilter & DeclarationType.StoredRoutine;
            if (typeFilter != DeclarationType.None)
            {
                codeContext.RemoveTypes(~typeFilter);
                codeContext.AddType(typeFilter, ownersTypeFilter);
                return true;
            }
            return false;
        }
    }
}
