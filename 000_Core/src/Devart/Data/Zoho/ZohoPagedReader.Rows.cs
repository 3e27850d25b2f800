using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The paged reader over rows already in hand (a column's nested array, SerializeNestedArray):
  /// one page, no request, no paging.
  /// </summary>
  internal partial class ZohoPagedReader
  {
    internal ZohoPagedReader(IDataCommand command, ISchemaProvider table, ColumnInfoCollection fields, JArray rows) : base(fields, 0)
    {
      this.RequestExecutor = (ZohoConnection)command;
      this.Table = table;
      this.directives = Schema.Select(x => (ColumnMetadata)table.GetTable(x.Name)).ToArray();
      this.PagingDisabled = true;
      this._rows = rows;
      this.rowCount = rows.Count;
      this.position = -1;
    }
  }
}
