using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares a category of the user settings tree on a settings provider: its id, the id of its
  /// parent category (null for a top category), and its caption and description, read from
  /// Resource by name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public class UserSettingsCategoryAttribute : Attribute
  {
    public UserSettingsCategoryAttribute(string id)
    {
      Id = id;
    }

    public string Id { get; private set; }

    public string Parent { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public Type Resource { get; set; }

    /// <summary>The position among sibling categories.</summary>
    public int Order { get; set; }
  }
}
