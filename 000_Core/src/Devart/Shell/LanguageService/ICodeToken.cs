namespace Devart.Shell.LanguageService
{
    /// <summary>A token of a parsed code tree: its kind, text and span.</summary>
    public interface ICodeToken
    {
        int Type { get; }

        string Text { get; }

        TextSpan TextSpan { get; }

        bool IsEof { get; }

        /// <summary>The kind the parser took the token for (a keyword used as a name...).</summary>
        int RealType { get; }

        bool IsHidden { get; }
    }
}
