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

    string GetWord(Point position);
  }
}
