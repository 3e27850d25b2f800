using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    /// <summary>
    /// Keeps a declaration of the kinds given that its "TextSpan" property places in the script only
    /// where the search's place is not before that span (a name is seen from where it is declared
    /// on); declarations of other kinds, or with no span, pass.
    /// </summary>
    public class PropertyLocationPredicate : IDeclarationFilter
    {
        private readonly SearchStrategyParameters parameters;
        private readonly BitSet types;

        public PropertyLocationPredicate(SearchStrategyParameters parameters, BitSet types)
        {
            this.parameters = parameters;
            this.types = types;
        }

        public bool IsSingleScopeFilter => true;

        public void Init(IEnumerable<IDeclaration> wholeList)
        {
        }

        public bool IsAllowed(IDeclaration declaration)
        {
            if (declaration == null || types == null || (declaration.Type & types) == DeclarationType.None
                || declaration.Properties == null || !declaration.Properties.IsPropertySupported("TextSpan"))
                return true;
            return declaration.Properties.GetProperty<TextSpan>("TextSpan").Contains(parameters.Location) >= 0;
        }
    }
}
