namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>How a reference declaration refers: by name to an object, or as an alias of a table source.</summary>
    public enum ReferenceKind
    {
        Reference,
        AliasReference
    }
}
