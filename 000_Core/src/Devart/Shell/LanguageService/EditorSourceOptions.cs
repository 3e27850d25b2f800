using System;

namespace Devart.Shell.LanguageService
{
  [Flags]
  public enum EditorSourceOptions
  {
    None = 0,
    HighlightContours = 1
  }
}
