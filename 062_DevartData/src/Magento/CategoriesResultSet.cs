/*
 * Turns a query's XML response into a record enumerator by collecting every element named by the
 * query's response tag, at any depth and in document order.
 */
using Devart.Common;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Devart.Data.Magento
{
  internal class CategoriesResultSet : MagentoResultSet
  {
    internal CategoriesResultSet(IMagentoService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MagentoQuery query, IParameters parameters)
      : base(nativeService, mdObject, fields, query, parameters)
    {
    }

    protected override IEnumerator<XElement> ExtractRecords(XDocument queryResponse)
    {
      List<XElement> enumList = new List<XElement>();

      foreach (XElement element in queryResponse.Descendants(XName.Get(this.query.ResponseTag)))
        enumList.Add(element);

      // Adds rather than assigns, so the count grows with each response extracted.
      this.count += enumList.Count;

      return (IEnumerator<XElement>)enumList.GetEnumerator();
    }
  }
}
