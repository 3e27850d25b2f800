namespace Devart.Shell.LanguageService
{
    /// <summary>
    /// The code completion engine's ICodeToken, as its callers use it.
    /// </summary>
    public interface ICodeToken
    {
        bool IsEof { get; }
    }
}
