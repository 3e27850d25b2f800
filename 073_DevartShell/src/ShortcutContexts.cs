/*
 * Contexts in which keyboard shortcuts apply: the text editor, or globally.
 */
namespace Devart.Shell {
  internal static partial class ShortcutContexts {
    public const string TextEditor = "TextEditor";
    public const string Global = "Global";
  }
}
