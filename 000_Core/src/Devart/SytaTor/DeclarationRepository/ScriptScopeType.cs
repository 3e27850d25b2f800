namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The kinds of a script scope, as flags (a scope may be a query and a union...).</summary>
    [System.Flags]
    public enum ScriptScopeType
    {
        None = 0,
        CTE = 0x1,
        CompoundScope = 0x2,
        ComputedScope = 0x4,
        CorrelatedSubquery = 0x8,
        Correlation = 0x10,
        DegenerateRecursiveCte = 0x20,
        File = 0x40,
        Instance = 0x80,
        Modifications = 0x100,
        Project = 0x200,
        Query = 0x400,
        STATIC = 0x800,
        Script = 0x1000,
        Static = 0x2000,
        Type = 0x4000,
        Undefined = 0x8000,
        Union = 0x10000,
        ValuesQuery = 0x20000,
        WhereQuery = 0x40000,
        WithBodyFinisher = 0x80000,
        WithExpressionBody = 0x100000
    }
}
