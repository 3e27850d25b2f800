using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The SyntaxEdit's key bindings (edit.KeyList): 080's ShortcutRegistry, which
  /// <see cref="InitShortcuts"/> sets back to the editor's default bindings.
  /// </summary>
  internal class KeyList : ShortcutRegistry
  {
    private readonly SyntaxEditor editor;

    public KeyList(SyntaxEditor editor)
      : base(editor)
    {
      this.editor = editor;
    }

    /// <summary>Drops every binding made since and binds the editor's default keys again.</summary>
    public void InitShortcuts()
    {
      CommandBinding[] defaults = new ShortcutRegistry(editor).GetAllEntries();
      ClearBindings();
      foreach (CommandBinding binding in defaults)
        AddBinding(binding.Key, binding.CommandHandler, binding.ActionHandler, binding.Argument, binding.Priority, binding.Order);
    }
  }
}
