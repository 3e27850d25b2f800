namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IIncompletesStorage, as its callers use it.
    /// </summary>
    public interface IIncompletesStorage
    {
    }
}
