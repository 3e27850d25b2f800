/*
 * Registers a shortcut context with id Profiler, tied to the QueryProfilerModule feature; the
 * class declares no members.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.Provider
{
    [ShortcutContext(Id = "Profiler", Name = "ContextProfiler", Resource = typeof(CommonServicesSR), Feature = "QueryProfilerModule")]
    internal class ProfilerShortcutContext : IShortcutContextComponent
    {
    }
}
