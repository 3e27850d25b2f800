using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a built-in shortcut scheme component (IShortcutSchemeComponent) with its scheme id,
  /// its display name (the key Name in the Resource class) and its position among the schemes.
  /// An export with no Name and no Resource adds default bindings to the scheme of its Id.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ShortcutSchemeAttribute : ExportAttribute
  {
    public ShortcutSchemeAttribute(string id)
      : base(typeof(IShortcutSchemeComponent))
    {
      this.Id = id;
    }

    public string Id { get; private set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int Order { get; set; }
  }
}
