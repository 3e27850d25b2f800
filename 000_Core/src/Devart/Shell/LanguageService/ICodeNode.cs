namespace Devart.Shell.LanguageService
{
    /// <summary>
    /// The code completion engine's ICodeNode, as its callers use it.
    /// </summary>
    public interface ICodeNode
    {
    }
}
