namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IReference (a name in a script that refers to a declaration), as its callers use it.
    /// </summary>
    public interface IReference
    {
    }
}
