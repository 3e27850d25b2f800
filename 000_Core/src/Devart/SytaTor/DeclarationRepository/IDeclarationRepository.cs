namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationRepository, as its callers use it.
    /// </summary>
    public interface IDeclarationRepository
    {
    }
}
