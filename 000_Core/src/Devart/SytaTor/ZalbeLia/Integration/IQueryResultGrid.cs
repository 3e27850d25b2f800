namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's IQueryResultGrid, as its callers use it.
    /// </summary>
    public interface IQueryResultGrid
    {
    }
}
