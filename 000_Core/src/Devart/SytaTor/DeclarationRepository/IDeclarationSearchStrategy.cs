namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationSearchStrategy, as its callers use it.
    /// </summary>
    public interface IDeclarationSearchStrategy<T>
    {
    }
}
