/*
 * Declares a callback that receives result tables, plus choices for showing several tables and for
 * editing history.
 */
#region Using Directives

using System.Collections.Generic;
using System.Data;
#endregion

namespace Devart.SytaTor
{
	internal delegate void ShowResultDataDelegate(IList<DataTable> dataTables);

	internal enum MultiTablesMode
	{
		Ask,
		Fill,
		Paginal
	}

	internal enum EditHistoryResult
	{
		Append,
		Replace,
		Cancel
	}
}
