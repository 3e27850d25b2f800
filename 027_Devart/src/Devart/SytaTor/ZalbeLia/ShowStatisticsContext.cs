/*
 * Offers tables and views, passing schemas and databases as the second type set to the CodeContext
 * base, and asks for full names to be quoted.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.LanguageService;

    public class ShowStatisticsContext : CodeContext
    {
        public ShowStatisticsContext(CodeContexts id)
            : base(id, DeclarationType.Table | DeclarationType.View, DeclarationType.Schema | DeclarationType.Database)
        {
            this.SetProperty("QuoteFullName", true);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // Once search criteria are present, schemas are dropped outright; with null or empty
            // criteria they still reach the base filter.
            if (declaration.Type == DeclarationType.Schema && syntaxContext.SearchCriteria != null && syntaxContext.SearchCriteria.Count != 0)
            {
                return false;
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
