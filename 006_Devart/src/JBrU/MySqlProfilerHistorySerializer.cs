/*
 * Registers the MySQL profiler history columns on top of the base serializer, so StatusGlobal is
 * typed as bool and duration and percentage as decimal.
 */
namespace JBrU;

using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;

using IContainer = Devart.Shell.IIocContainer;

internal class MySqlProfilerHistorySerializer: SqlProfilerHistorySerializer
{	
	public MySqlProfilerHistorySerializer(IContainer container) : base(container)
	{
		columnTypesByName.Add("StatusGlobal", typeof(bool));
        columnTypesByName.Add("duration", typeof(decimal));
        columnTypesByName.Add("percentage", typeof(decimal));
	}
}
