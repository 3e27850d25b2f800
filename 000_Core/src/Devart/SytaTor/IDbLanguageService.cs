using System;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database language's service: it makes the formatter of the language's SQL text and holds
  /// the rules of its object names.
  /// </summary>
  public interface IDbLanguageService
  {
    ICodeFormatter CreateFormatter();

    ISchemaObjectNameConverter NameConverter { get; }
  }
}
