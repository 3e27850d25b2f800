namespace Devart.Shell
{
  /// <summary>The "Documents" category of the options tree, under "Environment".</summary>
  public class DocumentsOptionPageCategoryAttribute : OptionPageCategoryAttribute
  {
    public const string Category = "Documents";

    public DocumentsOptionPageCategoryAttribute()
      : base(Category)
    {
      Parent = EnvironmentOptionPageCategoryAttribute.Category;
      Name = "UserSettings_DocumentCategoriesCaption";
      Resource = typeof(ShellSR);
      Order = 0;
    }
  }
}
