/*
 * Narrows built-in function completion to aggregates. A function declaration whose Category is not
 * "Aggregate" (compared case-insensitively, culture-invariant) is rejected, and every other
 * declaration goes on to the inherited BuiltInFunctionContext filter.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.LanguageService;
    using Devart.Shell;
    using Devart.Shell.Common;

    /// <summary>
    /// Represents the SQL Server specific aggregate functions context.
    /// </summary>
    public class AggregateFunctionContext : BuiltInFunctionContext
    {
        public AggregateFunctionContext(CodeContexts id)
            : base(id)
        {
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            FunctionDeclaration functionDeclaration = declaration as FunctionDeclaration;

            // Declarations that are not FunctionDeclaration instances skip this check entirely, so
            // the base filter alone decides them.
            if (functionDeclaration != null && !string.Equals(functionDeclaration.Category, "Aggregate", System.StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
