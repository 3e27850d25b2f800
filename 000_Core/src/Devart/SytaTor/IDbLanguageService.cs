using System;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database language's service: it makes the formatter of the language's SQL text.
  /// </summary>
  public interface IDbLanguageService
  {
    ICodeFormatter CreateFormatter();
  }
}
