/*
 * Sets up the context for built-in function declarations, applying the ExcludeFunction keyword
 * predicate and enabling ParameterInfoAllowed on creation.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class BuiltInFunctionContext : CodeContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BuiltInFunctionContext(string name) : base(name, DeclarationType.BuiltInFunction, KeywordFilter.ExcludeFunction)
        {
            SetProperty("ParameterInfoAllowed", (object) true);
        }
    }
}
