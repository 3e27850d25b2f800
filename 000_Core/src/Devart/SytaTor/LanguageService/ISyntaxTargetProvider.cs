namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The code completion engine's ISyntaxTargetProvider, as its callers use it: before a parse the
    /// source asks it for the target of that parse's actions (none: the provider sits this parse out),
    /// and hands the target back after it.
    /// </summary>
    public interface ISyntaxTargetProvider
    {
        ISyntaxActionTarget BeforeParse(ParseOptions options);

        void AfterParse(ISyntaxActionTarget target);
    }
}
