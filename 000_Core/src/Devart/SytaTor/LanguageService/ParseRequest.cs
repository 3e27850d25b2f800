namespace Devart.SytaTor.LanguageService
{
    /// <summary>What a parse of a source is asked for.</summary>
    public enum ParseRequest
    {
        /// <summary>A full parse raising the syntax actions (the script object builder's request).</summary>
        Syntax,
        /// <summary>A parse from the start rule that the code completion gives, raising its actions up to the caret.</summary>
        IntellisenseRuleStart
    }
}
