namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's ICompositeDeclaration, as its callers use it.
    /// </summary>
    public interface ICompositeDeclaration
    {
    }
}
