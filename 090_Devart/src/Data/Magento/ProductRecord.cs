/*
 * Reads product rows by collecting every element named by the path provider's ItemName from each
 * response. A default_sort_by value of "position" is reported as null when the row offers no sort
 * options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  internal class ProductRecord : MagentoDataReader2
  {
    internal ProductRecord(IDataCommand conn, ISchemaProvider table, ColumnInfoCollection fields, MagentoXmlWriter request, IParameterCollection context)
      : base(conn, table, fields, request, context)
    { }

    /// <summary>
    /// Reads every element named after the request's ItemName, at any depth, into memory.
    /// rowCount accumulates across calls rather than being reset.
    /// </summary>
    protected override IEnumerator<XElement> SelectElements(XDocument doc)
    {
      List<XElement> res = new List<XElement>();
      foreach (XElement el in doc.Descendants(XName.Get(pathProvider.ItemName)))
        res.Add(el);
      rowCount += res.Count;

      return res.GetEnumerator() as IEnumerator<XElement>;
    }

    public override bool IsDBNull(int i)
    {
      string val = ReadFieldValue(i);
      EntityColumn field = fields2[i];
      // Example: a row whose default_sort_by is "position" reads as DBNull when its
      // available_sort_by element is absent, empty, or has no item children; with at least one
      // item it is not null. The match on "position" is ordinal and case-sensitive.
      if (field.Name == "default_sort_by" && String.Equals(val, "position"))
      {
        XElement row = rows.Current;
        var res = row.Element(XName.Get("available_sort_by"));
        if (res == null || res.IsEmpty || res.Elements(XName.Get("item")).Count() == 0)
          return true;
      }

      return val == null;
    }
  }
}
