namespace Devart.SytaTor.LanguageService
{
    /// <summary>A SQL parser over a token stream: it parses a script and calls its action targets on the way.</summary>
    public interface ISqlParser
    {
        void AddActionTarget(ISyntaxActionTarget target);

        void Parse(ISqlScriptState scriptState);
    }
}
