using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares an option of the user settings tree on a settings provider: the option id passed to
  /// IUserSettings as the category to export, import or reset, the category it is shown under, and
  /// its caption and description, read from Resource by name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public class UserSettingsOptionAttribute : Attribute
  {
    public UserSettingsOptionAttribute(string option)
    {
      Option = option;
    }

    public string Option { get; private set; }

    /// <summary>The id of the category the option is shown under; none puts it under the root.</summary>
    public string Category { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public Type Resource { get; set; }

    /// <summary>The position among sibling options.</summary>
    public int Order { get; set; }

    /// <summary>Former ids of the option, separated by commas, still accepted when importing.</summary>
    public string ObsoleteOptions { get; set; }
  }
}
