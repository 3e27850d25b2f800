namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's IDocumentContext, as its callers use it.
    /// </summary>
    public interface IDocumentContext
    {
    }
}
