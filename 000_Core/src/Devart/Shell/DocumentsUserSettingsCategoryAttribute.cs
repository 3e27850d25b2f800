namespace Devart.Shell
{
  /// <summary>The "Documents" category of the user settings, under "Environment".</summary>
  public class DocumentsUserSettingsCategoryAttribute : UserSettingsCategoryAttribute
  {
    public const string Category = "Documents";

    public DocumentsUserSettingsCategoryAttribute()
      : base(Category)
    {
      Parent = EnvironmentUserSettingsCategoryAttribute.Category;
      Name = "UserSettings_DocumentCategoriesCaption";
      Description = "UserSettings_DocumentCategoriesDescription";
      Resource = typeof(ShellSR);
      Order = 0;
    }
  }
}
