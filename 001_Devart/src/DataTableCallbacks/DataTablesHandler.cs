/*
 * Declares a callback type that receives a whole list of DataTable objects.
 */
using System.Collections.Generic;
using System.Data;

namespace DataTableCallbacks
{
	internal delegate void DataTablesHandler(IList<DataTable> dataTables);
}
