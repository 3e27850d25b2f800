/*
 * Declares a callback that receives several data tables in one list.
 */
using System.Collections.Generic;
using System.Data;

namespace DataCallbacks
{
   internal delegate void DataTablesHandler(IList<DataTable> dataTables);
}
