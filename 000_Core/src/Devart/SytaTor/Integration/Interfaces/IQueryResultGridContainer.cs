namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>
    /// The code completion engine's IQueryResultGridContainer, as its callers use it.
    /// </summary>
    public interface IQueryResultGridContainer
    {
    }
}
