/*
 * Under the QueryProfilerModule feature, registers the MySQL history reader, profiler control and
 * profiler with the container builder, each paired with the abstraction listed next to it, so the
 * shared profiler code can resolve MySQL versions.
 */
using System.Runtime.CompilerServices;
using App.MySqlProfiler.Controls;
using App.MySqlProfiler.History;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.MySql
{
	[IocRegistration(Feature = "QueryProfilerModule")]
	public class IocModuleRegistration : IIocModuleRegistration
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Register(IIocContainerBuilder builder)
		{
			builder.Register<MySqlProfilerHistoryReader, SqlProfilerHistorySerializer>();
			builder.Register<MySqlQueryProfilerControl, IQueryProfilerControl>();
			builder.Register<App.MySqlProfiler.QueryProfiler, IQueryProfiler>();
		}
	}
}
