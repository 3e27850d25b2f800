namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The code completion engine's ISqlTokenSource, as its callers use it.
    /// </summary>
    public interface ISqlTokenSource
    {
    }
}
