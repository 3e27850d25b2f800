using System;

namespace Devart.Shell
{
  /// <summary>
  /// Marks a class as a provider of user settings (an IUserSettings); Feature names the product
  /// feature it belongs to, so that it takes part only where the feature is available.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class UserSettingsProviderAttribute : Attribute
  {
    public UserSettingsProviderAttribute()
    {
    }

    public string Feature { get; set; }
  }
}
