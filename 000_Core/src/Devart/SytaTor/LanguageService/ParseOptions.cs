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
    }
}
