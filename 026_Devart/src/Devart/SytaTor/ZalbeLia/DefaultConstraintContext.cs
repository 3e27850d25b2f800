/*
 * Code context offering built-in functions and system variables. It passes
 * KeywordFilter.ExcludeFunction as its keyword filter and allows parameter info.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class DefaultConstraintContext : CodeContext
    {
        public DefaultConstraintContext(string name) : base(name,
            DeclarationType.BuiltInFunction |
                                                            DeclarationType.SystemVariable, KeywordFilter.ExcludeFunction)
        {
            SetProperty("ParameterInfoAllowed", true);
        }
    }
}
