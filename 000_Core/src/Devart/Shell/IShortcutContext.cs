namespace Devart.Shell
{
  /// <summary>
  /// A named scope of key bindings, such as a document or tool window kind. A context inherits
  /// the bindings of its inherited context where it has none of its own.
  /// </summary>
  public interface IShortcutContext
  {
    string Name { get; }

    string DisplayName { get; }

    IShortcutContext InheritedContext { get; set; }
  }
}
