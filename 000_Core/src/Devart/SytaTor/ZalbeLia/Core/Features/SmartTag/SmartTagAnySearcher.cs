using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
    /// <summary>
    /// Finds the declarations that a smart tag's name (its search criteria, as "t" of "t.*") names.
    /// </summary>
    public class SmartTagAnySearcher : DeclarationsByNameSearchStrategy
    {
        public SmartTagAnySearcher(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
        }
    }
}
