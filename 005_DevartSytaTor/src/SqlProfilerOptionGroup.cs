/*
 * Profiler option group that starts with no options and then adds three defaults: history size 10,
 * difference delta 0.001 and query printing on.
 */
using System.Collections.Generic;

using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
	public class SqlProfilerOptionGroup : SimpleOptionGroup
	{
		public SqlProfilerOptionGroup() : base(new KeyValuePair<string, object>[]{})
		{
			AddOption("MaxProfilerHistorySize", 10);
			AddOption("ProfilerDifferenceDelta", 0.001M);
			AddOption("ProfilerPrintSqlQuery", true);
		}
	}
}
