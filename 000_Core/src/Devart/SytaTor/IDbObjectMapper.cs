namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's IDbObjectMapper, as its callers use it.
    /// </summary>
    public interface IDbObjectMapper
    {
    }
}
