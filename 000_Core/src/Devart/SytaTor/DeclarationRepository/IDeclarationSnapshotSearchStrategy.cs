namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationSnapshotSearchStrategy, as its callers use it.
    /// </summary>
    public interface IDeclarationSnapshotSearchStrategy
    {
    }
}
