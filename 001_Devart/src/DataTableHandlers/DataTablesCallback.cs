using System.Collections.Generic;
using System.Data;

namespace DataTableHandlers
{
	/// <summary>
	/// Receives a list of data tables.
	/// </summary>
	/// <param name="dataTables">The data tables.</param>
	internal delegate void DataTablesCallback(IList<DataTable> dataTables);
}
