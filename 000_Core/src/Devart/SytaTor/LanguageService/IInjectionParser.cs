namespace Devart.SytaTor.LanguageService
{
    /// <summary>The parser of another language's text inside a SQL script, resolved by the language's name.</summary>
    public interface IInjectionParser : ISqlParser
    {
    }
}
