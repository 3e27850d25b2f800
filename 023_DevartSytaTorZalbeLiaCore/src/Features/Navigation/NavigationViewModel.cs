/*
 * Holds the result of a navigation lookup: the first found declaration, or null, together with the
 * search's incompleteness info.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Navigation
{
    public class NavigationViewModel
    {
        public IIncompletesStorage IncompleteInfo { get; set; }

        public IDeclaration Declaration { get; set; }
    }
}
