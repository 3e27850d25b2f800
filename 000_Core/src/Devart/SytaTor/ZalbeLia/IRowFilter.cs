namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IRowFilter, as its callers use it.
    /// </summary>
    public interface IRowFilter
    {
    }
}
