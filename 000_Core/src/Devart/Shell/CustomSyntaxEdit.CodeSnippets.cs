using System;
using System.Drawing;
using VelneNo.Syntax.CodeCompletion;

namespace Devart.Shell
{
  /// <summary>Code snippets of the edit (077 CodeEditor.InsertCodeSnippet).</summary>
  internal partial class CustomSyntaxEdit
  {
    /// <summary>
    /// Raised by CodeSnippets: the edit asks its host to offer the list of code snippets to pick
    /// one from (the studio's snippet list lives outside the edit).
    /// </summary>
    public event EventHandler CodeSnippetsRequested;

    /// <summary>Asks for the list of code snippets at the caret (CodeSnippetsRequested).</summary>
    public void CodeSnippets()
    {
      EventHandler handler = CodeSnippetsRequested;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Puts the snippet's code in place of the text from start to end, in one update; the
    /// inserted code is selected when select is true, else the caret stands after it. False when
    /// there is no snippet or the edit is read-only.
    /// </summary>
    public bool InsertCodeSnippet(ICodeSnippet snippet, Point start, Point end, bool select)
    {
      if (snippet == null || ReadOnly)
        return false;
      ReplaceText(start, end, snippet.Code ?? string.Empty);
      if (select)
        Selection.SetSelection(VelneNo.Editor.SelectionType.Stream, start, Position);
      return true;
    }
  }
}
