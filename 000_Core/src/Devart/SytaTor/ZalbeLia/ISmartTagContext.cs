namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ISmartTagContext, as its callers use it.
    /// </summary>
    public interface ISmartTagContext : ISyntaxContext
    {
    }
}
