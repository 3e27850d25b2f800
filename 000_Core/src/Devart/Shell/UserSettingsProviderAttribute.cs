using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a provider of user settings (IUserSettings) to the MEF service; Feature names the
  /// product feature it belongs to, so that the MEF service lists it only where the feature is
  /// available. Its categories and options are read from the class's UserSettingsCategory and
  /// UserSettingsOption attributes.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class UserSettingsProviderAttribute : ExportAttribute
  {
    public UserSettingsProviderAttribute()
      : base(typeof(IUserSettings))
    {
    }

    public string Feature { get; set; }
  }
}
