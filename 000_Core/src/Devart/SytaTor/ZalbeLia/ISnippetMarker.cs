namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ISnippetMarker, as its callers use it.
    /// </summary>
    public interface ISnippetMarker
    {
    }
}
