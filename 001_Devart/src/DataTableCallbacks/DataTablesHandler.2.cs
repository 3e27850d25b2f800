/*
 * Declares a callback type that receives a whole list of DataTable objects in one call.
 */
using System.Data;

namespace DataTableCallbacks
{
  internal delegate void DataTablesHandler(System.Collections.Generic.IList<DataTable> dataTables);
}
