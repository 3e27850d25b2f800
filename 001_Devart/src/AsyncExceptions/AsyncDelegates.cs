/*
 * Declares two delegate types, one for handling async exception event args and one for receiving a
 * list of loaded data tables.
 */
using System.Data;

namespace AsyncExceptions
{
	internal delegate void AsyncExceptionHandler(Devart.Shell.AsyncExceptionEventArgs e);
}
namespace DataTableEvents
{
    internal delegate void DataTablesLoadedHandler(System.Collections.Generic.IList<DataTable> dataTables);
}
