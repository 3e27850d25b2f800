using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares, on a document factory, an item of the new file dialog: its caption and description
  /// (read from Resource), its icons, the category it stands in, its position there, the view it
  /// opens in, the pattern of the new file's name (read from NamePatternResource when that is
  /// set) and extension, and the feature that must be on for the item to be listed.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public class NewFileDialogItemAttribute : Attribute
  {
    public string Name { get; set; }

    public string Description { get; set; }

    public Type Resource { get; set; }

    public string Category { get; set; }

    public int Order { get; set; }

    /// <summary>The name of the 32-pixel icon in the resource's images.</summary>
    public string IconLarge { get; set; }

    /// <summary>The name of the 16-pixel icon in the resource's images.</summary>
    public string IconSmall { get; set; }

    public string InitialView { get; set; }

    public string NamePattern { get; set; }

    public Type NamePatternResource { get; set; }

    public string ExtensionPattern { get; set; }

    public string Feature { get; set; }
  }
}
