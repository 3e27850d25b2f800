/*
 * Wraps a QueryStatistics instance for display, exposing its elapsed time, total logical reads and
 * one row per I/O report.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.SqlServer.Profiler.Statistics;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
	class QueryStatisticsViewModel
	{
		#region Public props

		public QueryStatistics Statistics { get; private set; }

		public Int32 ElapsedTime { get { return this.Statistics.ExecutionTimeStatistic.ElapsedTime; } }

		public Int32 TotalLogicalReads {
			get {
				// Sums logical reads over every I/O report: reports with 10 and 5 give 15, and an
				// empty list gives 0.
				var val = 0;
				foreach (var ioReport in this.Statistics.InputOutputStatistics) {
					val += ioReport.LogicalReads;
				}

				return val;
			}
		}

		public IEnumerable<Object[]> IoRows {
			get {
				// Builds a new list on each get; columns follow the order listed below.
				var rows = new List<Object[]>();
				foreach (var ioReport in this.Statistics.InputOutputStatistics) {
					rows.Add(new Object[]
						{
							ioReport.TableName,
							ioReport.ScanCount,
							ioReport.LogicalReads,
							ioReport.PhysicalReads,
							ioReport.ReadAheadReads,
							ioReport.LobLogicalReads,
							ioReport.LobPhysicalReads,
							ioReport.LobReadAheadReads
						});
				}

				return rows;
			}
		}

		#endregion

		#region Constructor

		public QueryStatisticsViewModel(QueryStatistics queryStatistics) {
			this.Statistics = queryStatistics;
		}

		#endregion
	}
}
