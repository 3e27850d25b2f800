/*
 * Declares a callback that receives a list of DataTable objects.
 */
using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor.Provider
{
    internal delegate void DataTablesHandler(IList<DataTable> dataTables);
}
