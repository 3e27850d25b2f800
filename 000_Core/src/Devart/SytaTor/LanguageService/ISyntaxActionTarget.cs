namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The code completion engine's ISyntaxActionTarget, as its callers use it.
    /// </summary>
    public interface ISyntaxActionTarget
    {
    }
}
