namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IQuickInfoContext, as its callers use it.
    /// </summary>
    public interface IQuickInfoContext
    {
    }
}
