using System;

namespace Devart.Shell
{
  /// <summary>
  /// Registers a tool window control: its window id, its caption (the key Name in the Resource
  /// class), its image, the feature that enables it and its first placement.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ToolWindowAttribute : Attribute
  {
    private Guid id;

    public ToolWindowAttribute()
    {
      this.ImageId = -1;
    }

    /// <summary>The window id, as a GUID string.</summary>
    public string Id
    {
      get { return this.id.ToString(); }
      set { this.id = new Guid(value); }
    }

    public Guid WindowId
    {
      get { return this.id; }
    }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int ImageId { get; set; }

    public string Feature { get; set; }

    public ToolWindowStyle Style { get; set; }

    /// <summary>The caption: the Resource class's static property Name, or Name itself.</summary>
    public string Caption
    {
      get
      {
        if (this.Resource != null && !string.IsNullOrEmpty(this.Name))
        {
          System.Reflection.PropertyInfo property = this.Resource.GetProperty(this.Name,
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
          if (property != null)
            return property.GetValue(null, null) as string;
        }
        return this.Name;
      }
    }
  }
}
