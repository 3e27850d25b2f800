namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's ISearchStrategyParameters, as its callers use it.
    /// </summary>
    public interface ISearchStrategyParameters
    {
    }
}
