/*
 * Feature-name constants for data reports, their charts, command line and data source window.
 */
namespace Devart.SytaTor.Features
{
	public static class DataReport
	{
		public const string Module = "DataReport";

		public const string Charts = "DataReportCharts";

		public const string CommandLine = "DataReportCmd";

		public const string DataSourceWindow = "DataSourceWindow";
	}
}
