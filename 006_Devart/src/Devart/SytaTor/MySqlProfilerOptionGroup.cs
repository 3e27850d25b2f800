using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor
{
  /// <summary>
  /// Represents a group that holds options which define a general behavior of the MySql profiler.
  /// </summary>
  [OptionGroup(Name = "MySqlProfiler", Feature = "QueryProfilerModule")]
  public class MySqlProfilerOptionGroup : SqlProfilerOptionGroup
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MySqlProfilerOptionGroup"/> class.
    /// </summary>
    public MySqlProfilerOptionGroup()
    {
      // Registers the "NoQueryCache" option with a default of true, so profiling runs with it
      // enabled unless the user clears it.
      AddOption("NoQueryCache", true);
    }
  }
}
