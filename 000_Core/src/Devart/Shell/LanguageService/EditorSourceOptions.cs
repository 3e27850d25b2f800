using System;

namespace Devart.Shell.LanguageService
{
  [Flags]
  public enum EditorSourceOptions
  {
    None = 0,
    HighlightContours = 1,
    /// <summary>The source parses the fragment of the text that is being run.</summary>
    FragmentParsing = 2
  }
}
