using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares an output window pane: its id, its caption (the key Name in the Resource class), its
  /// image, its position among the panes, whether each line is stamped with the time, and whether
  /// it can hold errors that navigate to their source.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class OutputPaneAttribute : Attribute
  {
    public OutputPaneAttribute()
    {
      this.Image = -1;
    }

    public string Id { get; set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int Order { get; set; }

    public int Image { get; set; }

    public bool ShowTime { get; set; }

    public bool CanContainErrors { get; set; }

    /// <summary>The caption: the Resource class's string of the key Name, or Name itself.</summary>
    public string Caption
    {
      get { return StringResourceAttribute.GetValue(this.Resource, this.Name); }
    }
  }
}
