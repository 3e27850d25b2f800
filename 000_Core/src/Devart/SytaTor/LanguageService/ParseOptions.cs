namespace Devart.SytaTor.LanguageService
{
    /// <summary>The options of one parse of a source: what it is asked for.</summary>
    public class ParseOptions
    {
        public ParseOptions(ParseRequest request)
        {
            Request = request;
        }

        public ParseRequest Request { get; set; }

        /// <summary>A new set of options for a full parse, for the caller to change.</summary>
        public static ParseOptions Default => new ParseOptions(ParseRequest.Syntax);

        public System.Threading.CancellationToken CancellationToken { get; set; }

        public ParseMode Mode { get; set; }

        public StartParseRule StartRule { get; set; }
    }
}
