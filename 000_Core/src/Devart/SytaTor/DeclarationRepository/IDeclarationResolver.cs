namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationResolver, as its callers use it.
    /// </summary>
    public interface IDeclarationResolver
    {
    }
}
