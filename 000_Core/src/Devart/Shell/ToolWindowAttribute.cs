using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a tool window control (IToolWindowControl) to the MEF service with its window id
  /// (a GUID string), its caption (the key Name in the Resource class), its image and the feature
  /// that enables it; ToolWindowInfo reads these under the same names.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ToolWindowAttribute : ExportAttribute
  {
    public ToolWindowAttribute()
      : base(typeof(IToolWindowControl))
    {
      this.ImageId = -1;
    }

    /// <summary>The window id, as a GUID string.</summary>
    public string Id { get; set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int ImageId { get; set; }

    public string Feature { get; set; }

    /// <summary>
    /// How the window is shown. A field, not a property, so that it is not part of the export's
    /// metadata: the MEF service's cache keeps only int, bool and string values.
    /// </summary>
    public ToolWindowStyle Style;
  }
}
