/*
 * Defines an internal callback signature that receives a list of DataTable objects.
 */
using System.Collections.Generic;
using System.Data;

namespace App.DataTables
{
  internal delegate void DataTablesCallback(IList<DataTable> dataTables);
}
