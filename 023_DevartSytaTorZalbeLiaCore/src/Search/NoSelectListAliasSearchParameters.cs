/*
 * Search parameters that behave like the base ones except that select-list aliases are removed
 * from the allowed result types, owner types and local owner types. Each override clears that one
 * bit from the set the base computes.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    internal class NoSelectListAliasSearchParameters : SearchStrategyParameters
    {
        protected override BitSet GetAllowedResultTypes(BitSet inputRangeAllowedResultTypes)
        {
            return base.GetAllowedResultTypes(inputRangeAllowedResultTypes) & ~DeclarationType.SelectListAlias;
        }

        protected override BitSet GetAllowedOwnersTypes(BitSet inputRangeAllowedOwnerTypes)
        {
            return base.GetAllowedOwnersTypes(inputRangeAllowedOwnerTypes) & ~DeclarationType.SelectListAlias;
        }

        protected override BitSet GetAllowedLocalOwnersTypes(BitSet inputRangeAllowedOwnerTypes)
        {
            return base.GetAllowedLocalOwnersTypes(inputRangeAllowedOwnerTypes) & ~DeclarationType.SelectListAlias;
        }
    }
}
