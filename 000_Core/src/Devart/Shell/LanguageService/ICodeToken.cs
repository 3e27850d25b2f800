namespace Devart.Shell.LanguageService
{
    /// <summary>A token of a parsed code tree: its kind, text and span.</summary>
    public interface ICodeToken
    {
        int Type { get; }

        string Text { get; }

        TextSpan TextSpan { get; }

        bool IsEof { get; }
    }
}
