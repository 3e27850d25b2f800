/*
 * Defines an empty shortcut context component whose identity comes only from its attribute values.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace QueryProfiling
{
#region Class QueryProfilerShortcutContext
	[ShortcutContext(Id="Profiler", Name="ContextProfiler", Resource=typeof(CommonServicesSR), Feature="QueryProfiler")]
	internal class QueryProfilerShortcutContext : IShortcutContextComponent
	{
		/// <summary>
		/// NoInlining keeps this empty constructor from being inlined into its callers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QueryProfilerShortcutContext()
		{
		}
	}
#endregion
}
