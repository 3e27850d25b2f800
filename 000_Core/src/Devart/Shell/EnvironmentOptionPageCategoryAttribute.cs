namespace Devart.Shell
{
  /// <summary>The "Environment" category of the options tree, a top category.</summary>
  public class EnvironmentOptionPageCategoryAttribute : OptionPageCategoryAttribute
  {
    public const string Category = "Environment";

    public EnvironmentOptionPageCategoryAttribute()
      : base(Category)
    {
      Name = "OptionsForm_Environment";
      Resource = typeof(ShellSR);
      Order = 0;
    }
  }
}
