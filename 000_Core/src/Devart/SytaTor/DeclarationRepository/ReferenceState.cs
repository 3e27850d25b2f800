namespace Devart.SytaTor.DeclarationRepository
{
    public enum ReferenceState
    {
        Bound,
        Completed,
        Final,
        ForChoice,
        Incomplete,
        Loaded,
        Macros,
        MemoryDatabase,
        NotResolved,
        Partial,
        Pending,
        PreResolved,
        ReadyToCreateVirtual,
        Resolved,
        StatementResolver,
        Undefined,
        Unresolved
    }
}
