using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a shortcut context (IShortcutContextComponent) with its id, its display name (the key
  /// Name in the Resource class) and the context it inherits its bindings from.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ShortcutContextAttribute : ExportAttribute
  {
    public ShortcutContextAttribute()
      : base(typeof(IShortcutContextComponent))
    {
    }

    public string Id { get; set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public string Inherits { get; set; }

    public string Feature { get; set; }
  }
}
