using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Listens to the changes of a text buffer (IEditorSettings.AddListener) or a highlighter
  /// (HighlighterBase.AddStateChanged): OnDocumentChanged is hooked as an EventHandler.
  /// </summary>
  internal interface IChangeListener
  {
    void OnDocumentChanged(object sender, EventArgs e);
  }
}
