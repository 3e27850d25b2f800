namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IForeignKey, as its callers use it.
    /// </summary>
    public interface IForeignKey
    {
    }
}
