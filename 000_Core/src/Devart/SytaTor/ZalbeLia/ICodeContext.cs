namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ICodeContext, as its callers use it.
    /// </summary>
    public interface ICodeContext
    {
    }
}
