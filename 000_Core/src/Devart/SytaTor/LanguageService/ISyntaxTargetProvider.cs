namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The code completion engine's ISyntaxTargetProvider, as its callers use it.
    /// </summary>
    public interface ISyntaxTargetProvider
    {
    }
}
