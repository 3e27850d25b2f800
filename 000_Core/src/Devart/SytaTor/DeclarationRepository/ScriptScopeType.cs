namespace Devart.SytaTor.DeclarationRepository
{
    public enum ScriptScopeType
    {
        CTE,
        CompoundScope,
        ComputedScope,
        CorrelatedSubquery,
        Correlation,
        DegenerateRecursiveCte,
        File,
        Instance,
        Modifications,
        None,
        Project,
        Query,
        STATIC,
        Script,
        Static,
        Type,
        Undefined,
        Union,
        ValuesQuery,
        WhereQuery,
        WithBodyFinisher,
        WithExpressionBody
    }
}
