using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares, on an options page class, a category of the options tree that the page needs: its
  /// id, the id of its parent category (null for a top category), its caption (Name, read from
  /// Resource) and its position among its siblings.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public class OptionPageCategoryAttribute : Attribute
  {
    public OptionPageCategoryAttribute(string id)
    {
      Id = id;
    }

    public string Id { get; private set; }

    public string Parent { get; set; }

    public string Name { get; set; }

    public Type Resource { get; set; }

    public int Order { get; set; }

    /// <summary>The category's caption.</summary>
    public string GetValue()
    {
      return StringResourceAttribute.GetValue(Resource, Name);
    }
  }
}
