/*
 * Declares an empty shortcut-context component whose identity is given entirely by its attribute
 * values.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.SytaTor;
namespace QueryProfiling
{
  [ShortcutContext(Id = "Profiler", Name = "ContextProfiler", Resource = typeof(CommonServicesSR), Feature = "QueryProfiler")]
  internal class ProfilerShortcutContext : IShortcutContextComponent
  {
    /// <summary>
    /// NoInlining keeps this empty constructor from being inlined into callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ProfilerShortcutContext()
    {
    }
  }
}
