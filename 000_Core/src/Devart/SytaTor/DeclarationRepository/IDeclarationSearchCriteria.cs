namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>What a step of a declaration search takes: the kinds of declarations, whether a function is called, and the kind of member access.</summary>
    public interface IDeclarationSearchCriteria
    {
        Devart.Shell.Common.BitSet TypeFilter { get; set; }

        bool IsFunction { get; }

        ScriptScopeType ScopeTypeFilter { get; }
    }
}
