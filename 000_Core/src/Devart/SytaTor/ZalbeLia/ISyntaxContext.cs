namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ISyntaxContext, as its callers use it.
    /// </summary>
    public interface ISyntaxContext
    {
    }
}
