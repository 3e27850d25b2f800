namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationRenderer, as its callers use it.
    /// </summary>
    public interface IDeclarationRenderer
    {
    }
}
