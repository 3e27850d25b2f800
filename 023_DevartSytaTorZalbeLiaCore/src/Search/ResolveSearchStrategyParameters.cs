/*
 * Narrows the base parameters for resolution by clearing SelectListAlias from the allowed result,
 * owner and local-owner type sets. As a result, select-list aliases are neither returned as
 * matches nor used as owners during resolve searches.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    internal class ResolveSearchStrategyParameters : SearchStrategyParameters
    {
        protected override BitSet GetAllowedResultTypes(BitSet resultTypes)
        {
            return base.GetAllowedResultTypes(resultTypes) & ~DeclarationType.SelectListAlias;
        }

        protected override BitSet GetAllowedOwnersTypes(BitSet ownersTypes)
        {
            return base.GetAllowedOwnersTypes(ownersTypes) & ~DeclarationType.SelectListAlias;
        }

        protected override BitSet GetAllowedLocalOwnersTypes(BitSet localOwnersTypes)
        {
            return base.GetAllowedLocalOwnersTypes(localOwnersTypes) & ~DeclarationType.SelectListAlias;
        }
    }
}
