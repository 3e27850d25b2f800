using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell.LanguageService
{
  /// <summary>
  /// The language source behind a code editor: it parses the text, colours it through its
  /// colorizer, tells the statement contours and whether the text changed since the last parse.
  /// </summary>
  public interface IEditorSource
  {
    event EventHandler Parsed;

    object CodeColorizer { get; }

    EditorSourceOptions Options { get; }

    object Container { get; }

    IList<TextSpan> Contours { get; }

    bool IsDirty { get; set; }

    void Parse();

    /// <summary>Parses the text on a worker thread; Parsed is raised when it is done.</summary>
    void ParseAsync();

    /// <summary>The moniker of the document whose text the source parses.</summary>
    string Moniker { get; set; }

    string GetWord(Point position);
  }
}
