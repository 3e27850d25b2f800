namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ICodeContextsFactory, as its callers use it.
    /// </summary>
    public interface ICodeContextsFactory
    {
    }
}
