namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's ITypedDeclaration, as its callers use it.
    /// </summary>
    public interface ITypedDeclaration
    {
    }
}
