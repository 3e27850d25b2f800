using System.Windows.Forms;
using VelneNo.Editor.Dialogs;

namespace VelneNo.Editor
{
  /// <summary>
  /// The search dialog as an editor uses it (PopupController): shows it for an editor, keeps
  /// the shared search settings (State) and toggles their options from the keyboard
  /// (CommandTable.RunPluginOne..Five, Alt+F3 followed by H, C, R, B or W).
  /// </summary>
  internal interface b
  {
    DialogResult Show(ISearchTextSource editor, bool modal, bool option);

    WordListDialog State { get; }

    /// <summary>Toggles LineEndingKind.h (Alt+F3, H).</summary>
    void azf();

    /// <summary>Toggles LineEndingKind.b, the case-sensitive match (Alt+F3, C).</summary>
    void azg();

    /// <summary>Toggles LineEndingKind.d, the regular expression (Alt+F3, R).</summary>
    void azh();

    /// <summary>Toggles LineEndingKind.e, the backward search (Alt+F3, B).</summary>
    void azi();

    /// <summary>Toggles LineEndingKind.c, the whole-word match (Alt+F3, W).</summary>
    void azj();
  }
}
