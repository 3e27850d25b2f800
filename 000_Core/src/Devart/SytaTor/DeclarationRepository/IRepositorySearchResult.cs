namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IRepositorySearchResult, as its callers use it.
    /// </summary>
    public interface IRepositorySearchResult<T>
    {
    }
}
