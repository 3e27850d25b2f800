namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationReference, as its callers use it.
    /// </summary>
    public interface IDeclarationReference
    {
    }
}
