using System.Collections.Generic;
using System.Xml.Linq;

namespace Devart.Data.Magento
{
  /// <summary>
  /// The SOAP reader over rows already fetched (the insert and update statements hand it the
  /// customer addresses read back through customerAddressInfo): each element is a row, read as
  /// MagentoDataReader2 reads a response's rows, and no request is sent.
  /// </summary>
  internal sealed class LoaderColumnCollection : MagentoDataReader2
  {
    internal LoaderColumnCollection(ISchemaProvider table, List<XElement> records, ColumnInfoCollection columns)
      : base(null, table, columns, null, null)
    {
      rows = records.GetEnumerator();
      rowCount = records.Count;
    }

    // Runs from the base constructor, before the rows are set: there is nothing to load.
    protected override bool LoadDocument()
    {
      return rowCount > 0;
    }
  }
}
