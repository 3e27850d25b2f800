using Devart.Shell.LanguageService;

namespace Devart.Shell
{
  /// <summary>
  /// The text editor of program code (the editor service's code editor kinds): a text editor that
  /// the code dialogs and documents ask for by this type.
  /// </summary>
  public interface ICodeEditor : ITextEditor
  {
    /// <summary>The language source that parses the editor's text; null while none is attached.</summary>
    IEditorSource EditorSource { get; set; }

    /// <summary>The language source of the text (EditorSource under the name the database documents use).</summary>
    IEditorSource Source { get; set; }

    /// <summary>The help topics of the editor (F1 and the dynamic help).</summary>
    IHelpContext HelpContext { get; }

    /// <summary>Replaces the whole text without change notifications (the text a document loads).</summary>
    void InitializeText(string text);
  }
}
