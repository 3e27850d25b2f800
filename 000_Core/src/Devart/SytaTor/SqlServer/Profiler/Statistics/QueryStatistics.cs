using System.Collections.Generic;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Statistics
{
    /// <summary>A profiled statement's time and per-table reads (kept in the profiler's history as XML), written from 038's QueryStatisticsViewModel and 037's history serializer.</summary>
    public class QueryStatistics
    {
        public ExecutionTimeStatistic ExecutionTimeStatistic { get; set; } = new ExecutionTimeStatistic();

        [XmlArrayItem("Table")]
        public List<InputOutputStatistic> InputOutputStatistics { get; set; } = new List<InputOutputStatistic>();
    }
}
