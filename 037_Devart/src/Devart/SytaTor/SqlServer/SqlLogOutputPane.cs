/*
 * Declares the SQL log output pane, with ShowTime enabled, through its attribute alone.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
	[OutputPaneAttribute(Id = "SqlLog", Order = 1, Name = "OutputPaneSQLLog", Resource = typeof(CommonServicesSR), Image = 904, ShowTime = true)]
	class SqlLogOutputPane
	{
	}
}
