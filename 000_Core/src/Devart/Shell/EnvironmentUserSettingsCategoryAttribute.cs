namespace Devart.Shell
{
  /// <summary>The "Environment" category of the user settings, under "Options".</summary>
  public class EnvironmentUserSettingsCategoryAttribute : UserSettingsCategoryAttribute
  {
    public const string Category = "Environment";

    public EnvironmentUserSettingsCategoryAttribute()
      : base(Category)
    {
      Parent = OptionsUserSettingsCategoryAttribute.Category;
      Name = "UserSettings_AppShellCaption";
      Description = "UserSettings_AppShellDescription";
      Resource = typeof(ShellSR);
      Order = 0;
    }
  }
}
