/*
 * Offers system data types with data-type keywords excluded, but hides six of them by exact name.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using DeclarationRepository;
    using Devart.SytaTor.LanguageService;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    public class SqlSystemDataTypeContextLimited : CodeContext
    {
        public SqlSystemDataTypeContextLimited(CodeContexts id)
            : base(id, SystemDataType, KeywordFilter.ExcludeDataType)
        {
        }

        public override bool DeclarationFilterPredicate(
            IDeclaration declaration,
            ISyntaxContext syntaxContext,
            Point position)
        {
            // The switch is case-sensitive: "XML" is hidden but "xml" is kept. Every other name
            // returns true without consulting the base filter, so the base predicate never runs
            // here.
            switch (declaration.Name)
            {
                case "GEOGRAPHY":
                case "GEOMETRY":
                case "HIERARCHYID":
                case "SYSNAME":
                case "TIMESTAMP":
                case "XML":
                    return false;
                default:
                    return true;
            }
        }
    }
}
