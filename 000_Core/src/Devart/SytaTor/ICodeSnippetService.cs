namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's ICodeSnippetService, as its callers use it.
    /// </summary>
    public interface ICodeSnippetService
    {
    }
}
