/*
 * Code context built from database, sequence and built-in function declaration types, a
 * sequence-only type set and a keyword filter excluding functions.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts;

public class SequenceValueContext : CodeContext
{
    public SequenceValueContext(CodeContexts id) : base(id,
        DeclarationType.Database | DeclarationType.Sequence | DeclarationType.BuiltInFunction,
        DeclarationType.Sequence,
        null,
        KeywordFilter.ExcludeFunction)
    {
        SetProperty("ParameterInfoAllowed", true);
    }
}
