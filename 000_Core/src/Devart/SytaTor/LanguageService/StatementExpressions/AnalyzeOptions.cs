using System;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The passes of the statement analyzer: describe the items, resolve their references, record the links
  /// (joins) between them, clear their text; General resolves the references and records the links, Optimize tidies the ORDER BY list.
  /// </summary>
  [Flags]
  public enum AnalyzeOptions
  {
    None = 0,
    Describe = 1,
    References = 2,
    Links = 4,
    ClearText = 8,
    Optimize = 16,
    General = References | Links
  }
}
