/*
 * Builds attribute rows from three rounds of SOAP calls: one call lists the attribute sets, one
 * call per set lists its attribute ids, and one call per distinct attribute id fetches that
 * attribute's details. Each detail element becomes a row with a set_id child added, so an
 * attribute shared by several sets yields one row per set, while its details are fetched only
 * once. With S sets and A distinct attributes, a load costs 1 + S + A requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  internal class AttributeRecord : MagentoDataReader2
  {
    internal AttributeRecord(IDataCommand conn, ISchemaProvider table, ColumnInfoCollection fields, IParameterCollection context)
      : base(conn, table, fields, null, context)
    { }

    protected override bool LoadDocument()
    {
      List<XElement> enumerator = new List<XElement>();
      Dictionary<string, List<string>> setAttributes = new Dictionary<string, List<string>>();
      List<string> setNames = new List<string>();

      MagentoXmlWriter cmdSetList = new MagentoXmlWriter();
      // The session element refers to the :apiSessionId parameter by its index; SendRequest writes
      // the current session id into that parameter before each send.
      cmdSetList.WriteSessionElement("catalogProductAttributeSetList", requestParameters.IndexOf(":apiSessionId"), "q1");
      cmdSetList.EndTag();
      XDocument doc = ((MagentoConnection2)xmlSource).SendRequest(cmdSetList, requestParameters);

      // Single() requires exactly one set_id under each item; a missing or repeated set_id throws
      // InvalidOperationException.
      foreach (XElement el in doc.Descendants(XName.Get("item")))
        setNames.Add(el.Descendants(XName.Get("set_id")).Single().Value);

      foreach (string name in setNames)
      {
        // A set id returned twice makes Add throw ArgumentException.
        setAttributes.Add(name, new List<string>());

        MagentoXmlWriter cmdAttributeList = new MagentoXmlWriter();
        cmdAttributeList.WriteSessionElement("catalogProductAttributeList", requestParameters.IndexOf(":apiSessionId"), "q1");
        cmdAttributeList.StartInlineElement("setId", "");
        cmdAttributeList.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
        cmdAttributeList.CloseTagHeader();
        cmdAttributeList.WriteValue(name, DbType.String, null);
        cmdAttributeList.EndTag();
        // The two EndTag calls close the setId element first and then the session element.
        cmdAttributeList.EndTag();
        
        doc = ((MagentoConnection2)xmlSource).SendRequest(cmdAttributeList, requestParameters);
        foreach (XElement el in doc.Descendants(XName.Get("item")))
        {
          string attrId = el.Descendants(XName.Get("attribute_id")).Single().Value;
          setAttributes[name].Add(attrId);
        }
      }

      Dictionary<string, XElement> attributes = new Dictionary<string, XElement>();
      foreach (var pair in setAttributes)
      {
        foreach (string attrId in pair.Value)
        {
          // Example: attribute 7, listed in sets 4 and 9, is fetched for whichever set is visited
          // first (say 4) and gets set_id 4. For set 9, a parsed copy of the cached details gets
          // set_id 9, which leaves the cache and the first row untouched.
          if (attributes.ContainsKey(attrId))
          {
            XElement newParsedEl = XElement.Parse(attributes[attrId].ToString());
            newParsedEl.Add(new XElement("set_id", pair.Key));
            enumerator.Add(newParsedEl);
          }
          else
          {
            MagentoXmlWriter cmdAttributeList = new MagentoXmlWriter();
            cmdAttributeList.WriteSessionElement("catalogProductAttributeInfo", requestParameters.IndexOf(":apiSessionId"), "q1");
            cmdAttributeList.StartInlineElement("attribute", "");
            cmdAttributeList.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
            cmdAttributeList.CloseTagHeader();
            cmdAttributeList.WriteValue(attrId, DbType.String, null);
            cmdAttributeList.EndTag();
            cmdAttributeList.EndTag();

            doc = ((MagentoConnection2)xmlSource).SendRequest(cmdAttributeList, requestParameters);
            foreach (XElement el in doc.Descendants(XName.Get("result")))
            {
              // The cache keeps a copy made before set_id is added, so later copies start from the
              // bare details. A second result element for the same id makes Add throw. If no
              // result comes back, nothing is cached and no row is added for that set.
              attributes.Add(attrId, XElement.Parse(el.ToString()));

              el.Add(new XElement("set_id", pair.Key));
              enumerator.Add(el);
            }            
          }
        }
      }

      rowCount += enumerator.Count;
      // The new enumerator starts before its first element, so the consumer must advance it before
      // reading a row.
      this.rows = enumerator.GetEnumerator();
      // Because rowCount accumulates, a later call can return true even when this call found no
      // rows.
      return rowCount > 0;
    }
  }
}
