/*
 * Declares an empty profiler shortcut context component, described entirely by its attribute's id,
 * name resource and feature.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace QueryProfiling
{
    [ShortcutContext(Id = "Profiler", Name = "ContextProfiler", Resource = typeof(CommonServicesSR), Feature = "QueryProfilerModule")]
    internal class ProfilerShortcutContext : IShortcutContextComponent
    {
        /// <summary>
        /// The constructor has no body, and the JIT is told never to inline it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProfilerShortcutContext()
        {
        }
    }
}
