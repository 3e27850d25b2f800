using System;

namespace Devart.SytaTor.DeclarationRepository
{
  /// <summary>How the text of a completion item is made when it is inserted.</summary>
  [Flags]
  public enum CompletionTextOptions
  {
    None = 0,
    PlainText = 1,
    ForInteractiveOnly = 2,
    Verbatim = 4,
    ReconvertIdentifier = 8,
    NonFormatting = 16,
    IsCodeScriptWithoutName = 32,
    ExcludeParentName = 64,
    FilterByServerContext = 128
  }
}
