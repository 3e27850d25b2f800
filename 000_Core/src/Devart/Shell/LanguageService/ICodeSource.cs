namespace Devart.Shell.LanguageService
{
  /// <summary>The code source of an editor (its text buffer and parse state), as ZalbeLia hosts expose it.</summary>
  public interface ICodeSource
  {
    /// <summary>Whether the text changed since the source parsed it (set: parse it again).</summary>
    bool IsDirty { get; set; }

    /// <summary>The text the source parses (a string in memory or a file).</summary>
    Devart.Shell.ITextBuffer TextBuffer { get; set; }

    /// <summary>Whether the last parse found syntax errors (the rename refuses a script that has them).</summary>
    bool HasSyntaxErrors { get; }
  }
}
