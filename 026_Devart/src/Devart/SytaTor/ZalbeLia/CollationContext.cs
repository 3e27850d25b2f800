/*
 * Code context offering collation declarations, with the NeedSortItems property switched off.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class CollationContext : CodeContext
    {
        public CollationContext(string name) : base(name, DeclarationType.Collation)
        {
            SetProperty("NeedSortItems", false);
        }
    }
}
