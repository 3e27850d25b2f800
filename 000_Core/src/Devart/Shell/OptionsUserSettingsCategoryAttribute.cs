namespace Devart.Shell
{
  /// <summary>The top "Options" category of the user settings: the settings of the options pages.</summary>
  public class OptionsUserSettingsCategoryAttribute : UserSettingsCategoryAttribute
  {
    public const string Category = "Options";

    public OptionsUserSettingsCategoryAttribute()
      : base(Category)
    {
      Name = "UserSettings_OptionsCaption";
      Description = "UserSettings_OptionsDescription";
      Resource = typeof(ShellSR);
      Order = 1;
    }
  }
}
