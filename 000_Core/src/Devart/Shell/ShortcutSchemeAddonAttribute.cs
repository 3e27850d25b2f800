using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a shortcut scheme component (IShortcutSchemeComponent) that adds bindings to the
  /// scheme of its Id. It carries no Name and no Resource, so the shortcut manager attaches it to
  /// the named scheme of the same Id instead of listing it as a scheme of its own. Feature names the
  /// part whose bindings it adds.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ShortcutSchemeAddonAttribute : ExportAttribute
  {
    public ShortcutSchemeAddonAttribute(string id)
      : base(typeof(IShortcutSchemeComponent))
    {
      this.Id = id;
    }

    public string Id { get; private set; }

    public string Feature { get; set; }
  }
}
