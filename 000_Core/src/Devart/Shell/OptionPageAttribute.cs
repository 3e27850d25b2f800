using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares an options page class: its id, the id of the category it stands in, its caption
  /// (Name, read from Resource), its position among its siblings, and the feature that must be on
  /// for the page to be shown.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class OptionPageAttribute : Attribute
  {
    public string Id { get; set; }

    public string Category { get; set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int Order { get; set; }

    public string Feature { get; set; }

  }
}
