namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IProjectOwnerDeclaration, as its callers use it.
    /// </summary>
    public interface IProjectOwnerDeclaration
    {
    }
}
