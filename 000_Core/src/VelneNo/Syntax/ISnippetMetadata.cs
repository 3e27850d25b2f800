using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A snippet's metadata (SnippetMetadata implements it): language, shortcut, tooltip and hint.
  /// </summary>
  internal interface ISnippetMetadata
  {
    string Language();

    void Language(string value);

    string Shortcut();

    void Shortcut(string value);

    string Tooltip();

    void Tooltip(string value);

    string Hint();

    void Hint(string value);
  }
}
