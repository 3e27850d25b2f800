namespace Devart.SytaTor.LanguageService
{
    /// <summary>A SQL parser over a token stream: it parses a script and calls its action targets on the way.</summary>
    public interface ISqlParser
    {
        void AddActionTarget(ISyntaxActionTarget target);

        void RemoveActionTarget(ISyntaxActionTarget target);

        void Parse(ISqlScriptState scriptState);

        void Parse(ISqlScriptState scriptState, ParseOptions options);

        /// <summary>The tokens the next parse reads.</summary>
        Devart.SytaTor.ZalbeLia.ITokenStreamEx TokenStream { get; set; }

        ISqlScriptState ScriptState { get; }

        IServerInformation ServerInformation { get; }

        /// <summary>The injected language this parser reads (null: the server's SQL).</summary>
        string LanguageName { get; }
    }
}
