namespace Devart.SytaTor.LanguageService
{
    /// <summary>How much a parse builds: everything, or only what declares names.</summary>
    public enum ParseMode
    {
        Full,
        OnlyDeclaration
    }
}
