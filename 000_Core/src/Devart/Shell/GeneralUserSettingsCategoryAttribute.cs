namespace Devart.Shell
{
  /// <summary>The top "General" category of the user settings: layouts, toolbars and shortcuts.</summary>
  public class GeneralUserSettingsCategoryAttribute : UserSettingsCategoryAttribute
  {
    public const string Category = "General";

    public GeneralUserSettingsCategoryAttribute()
      : base(Category)
    {
      Name = "UserSettings_GeneralCaption";
      Description = "UserSettings_GeneralDescription";
      Resource = typeof(ShellSR);
      Order = 0;
    }
  }
}
