using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>The MySQL query profiler's category of the options tree (a top category), as its user settings category names it.</summary>
  public class MySqlProfilerOptionPageCategoryAttribute : OptionPageCategoryAttribute
  {
    public const string Category = "MySqlProfiler";

    public MySqlProfilerOptionPageCategoryAttribute()
      : base(Category)
    {
      Name = "OptionsForm_Profiler";
      Resource = typeof(ProviderSR);
      Order = 180;
    }
  }
}
