using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
    /// <summary>A smart tag search that takes only the columns and table sources its name names.</summary>
    public class SmartTagColumnOrTableSearcher : SmartTagAnySearcher
    {
        public SmartTagColumnOrTableSearcher(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
        }

        protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
        {
            return (declaration.Type & (DeclarationType.Column | DeclarationType.TableSource)) != DbObjectType.Unknown
                && base.IsDeclarationAllowed(declaration, searchCriteria);
        }
    }
}
