namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>Why the repository is asked to load a declaration's members or properties.</summary>
    public enum DeclarationUpdateReason
    {
        Update,
        LoadUp,
        InFastLoad,
        Expanding,
        Completion,
        MembersNeeded,
        OnDemand
    }
}
