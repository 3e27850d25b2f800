namespace Devart.SytaTor.LanguageService
{
    /// <summary>Hands its target the actions of the parses made for its request, and of no other.</summary>
    public class SyntaxTargetProvider : ISyntaxTargetProvider
    {
        private readonly ISyntaxActionTarget target;
        private readonly ParseRequest request;

        public SyntaxTargetProvider(ISyntaxActionTarget target, ParseRequest request)
        {
            this.target = target;
            this.request = request;
        }

        public ISyntaxActionTarget BeforeParse(ParseOptions options)
        {
            return options != null && options.Request == request ? target : null;
        }

        public void AfterParse(ISyntaxActionTarget target)
        {
        }
    }
}
