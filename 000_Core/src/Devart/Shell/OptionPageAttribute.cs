using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports an options page (IOptionPage) to the MEF service with its id, the id of the category
  /// it stands in, its caption (the key Name in the Resource class), its position among its
  /// siblings, and the feature that must be on for the page to be listed. The categories it needs
  /// are read from the class's OptionPageCategory attributes.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class OptionPageAttribute : ExportAttribute
  {
    public OptionPageAttribute()
      : base(typeof(IOptionPage))
    {
    }

    public string Id { get; set; }

    public string Category { get; set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int Order { get; set; }

    public string Feature { get; set; }
  }
}
