using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The "MySqlOptions" option group (Studio/registry: options/groups/MySqlOptions): the MySQL security manager keeps
  /// its Group by Host toggle here, read as a bool when its window opens and written when the toggle is clicked.
  /// </summary>
  public class MySqlOptionGroup : SimpleOptionGroup
  {
    public MySqlOptionGroup()
    {
      AddOption("GroupByHost", false);
    }
  }
}
