/*
 * Turns each fetched page of parent records into one flat set of child line rows. HasMoreRows
 * fetches a page through the base reader. It then copies every parent's nested line elements into
 * a single list and adds the parent's id to each line as a "<prefix>_id" element. When a filter
 * value is set, only the line whose line_id matches is kept. It fetches again while nothing
 * matches, or a page yields no lines, and more pages remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Devart.Data;

namespace Devart.Data.FreshBooksClassic
{
  internal class NestedXmlDataReader : XmlDataReader
  {
    #region Constructor

    internal NestedXmlDataReader(ParameterCollection2 source, IParameterCollection parameters, XmlTableInfo metadata, ClassicConnection client, ColumnInfoCollection set)
      : base(source, parameters, metadata, client, set)
    {
    }
    #endregion

    #region Methods

    protected override bool HasMoreRows()
    {
      bool fetchAgain = true;
      while (fetchAgain)
      {
        if (!base.HasMoreRows())
          break;

        RowsRead = 0;
        fetchAgain = false;
        List<XElement> lines = new List<XElement>();
        string foreignKeyName = table.Prefix.ToLower() + "_id";

        while (Rows.MoveNext())
        {
          XElement parent = Rows.Current.Element(XName.Get(foreignKeyName, xmlNamespace));
          XElement items = Rows.Current.Element(XName.Get(table.TableName, xmlNamespace));
          lines.AddRange(items.Elements().Select(line => {
            line.AddFirst(new XElement(XName.Get(foreignKeyName, xmlNamespace), parent.Value));
            // Outside the Estimate prefix, each line id is made unique per parent. Parent 12 with
            // line_id 3 becomes "12_3", which is also the form a filter value must match.
            if (table.Prefix != "Estimate") {
              XElement lineId = line.Element(XName.Get("line_id", xmlNamespace));
              lineId.Value = parent.Value + "_" + lineId.Value;
            }
            return line;
          }));
        }

        if (!string.IsNullOrEmpty(filterValue))
        {
          XElement match = lines.SingleOrDefault(line => line.Element(XName.Get("line_id", xmlNamespace)).Value == filterValue);
          if (match != null)
          {
            List<XElement> single = new List<XElement>();
            single.Add(match);
            Rows = single.GetEnumerator();
            CanFetchMore = false;
            RowsRead = 1;
          }
          else
            fetchAgain = CanFetchMore;
        }
        else
        {
          Rows = lines.GetEnumerator();
          RowsRead = lines.Count;
          if (RowsRead == 0)
            fetchAgain = CanFetchMore;
        }
      }

      return RowsRead > 0;
    }
    #endregion
  }
}
