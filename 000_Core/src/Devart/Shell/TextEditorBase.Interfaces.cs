using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Members of 077's TextEditorBase (077_Devart/src/Devart/Shell/TextEditorBase.cs) in the form its
  /// interfaces declare them: the editor's lines as ITextEditor's string list, and the document view
  /// control's change notice, raised when the editor's modified state changes.
  /// </summary>
  internal partial class TextEditorBase
  {
    IList<string> ITextEditor.Lines
    {
      get { return Lines; }
    }

    /// <summary>The view of the editor's document whose control is this editor, or null.</summary>
    public IDocumentView DocumentView
    {
      get
      {
        IDocumentViewProvider provider = Document as IDocumentViewProvider;
        if (provider == null || provider.Views == null)
          return null;
        foreach (IDocumentView view in provider.Views)
        {
          if (view != null && view.Control == this)
            return view;
        }
        return null;
      }
    }

    event EventHandler IDocumentViewControl.Changed
    {
      add { ModifiedChanged += value; }
      remove { ModifiedChanged -= value; }
    }
  }
}
