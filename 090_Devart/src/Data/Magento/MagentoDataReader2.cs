/*
 * Reads rows from an XML reply to a request sent through the command's connection. The constructor
 * pairs each schema column with its entity column by name, then loads the first reply.
 * SelectElements narrows the document along the dot-separated item path to the row elements.
 * ReadFieldValue then pulls each column's text from the current row element, with special handling
 * for booleans, string arrays and enums.
 */
namespace Devart.Data.Magento
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
	using System.Linq;
  using System.Xml.Linq;

	internal class MagentoDataReader2 : LoaderBase, IDataRecord
	{
    protected IDataCommand xmlSource;
    private ISchemaProvider table;
    protected MagentoXmlWriter pathProvider;
    protected IParameterCollection requestParameters;
    protected EntityColumn[] fields2;

    internal MagentoDataReader2(IDataCommand connection, ISchemaProvider table, ColumnInfoCollection columns, MagentoXmlWriter pathProvider, IParameterCollection requestParameters)
      : base(columns, 0)
    {
      xmlSource = connection;
      this.table = table;
      this.pathProvider = pathProvider;
      this.requestParameters = requestParameters;
      fields2 = new EntityColumn[columns.Count];
      for (int i = 0; i < columns.Count; i++)
        fields2[i] = (EntityColumn)table.GetTable(Schema[i].Name);
      LoadDocument();
    }

    protected override bool LoadDocument()
    {
      XDocument response = ((MagentoConnection2)xmlSource).SendRequest(pathProvider, requestParameters);
      // Each load replaces the row enumerator, while rowCount grows by the number of items found.
      rows = SelectElements(response);
      return rowCount > 0;
    }

    protected virtual IEnumerator<XElement> SelectElements(XDocument doc)
    {
      List<XElement> items = new List<XElement>();

      IEnumerable<XNode> nodes = doc.Nodes();
      // For a path such as "a.b.row", the loop keeps the a elements, then the b elements found
      // within them, and the last step collects the row elements under those.
      string[] path = pathProvider.ItemName.Split('.');
      for (int i = 0; i < path.Length - 1; i++)
      {
        List<XElement> list = new List<XElement>();
        FindElements(path[i], nodes, list);
        nodes = list.ToArray();
      }
      FindElements(path.Last(), nodes, items);

      rowCount += items.Count;
      return items.GetEnumerator();
    }

    internal static bool FindElements(string name, IEnumerable<XNode> nodes, List<XElement> items)
    {
      bool found = false;
      // Matching elements are collected but not searched further. A non-matching element is
      // searched only while no match has been seen at this level, and a match found inside it ends
      // the scan of its later siblings.
      foreach (var el in nodes.OfType<XElement>())
      {
        if (el.Name == name)
        {
          items.Add(el);
          found = true;
        }
        else if (!found && FindElements(name, el.Nodes(), items))
          return true;
      }
      return found;
    }

    protected override void DisposeCore(bool disposing)
    {
      xmlSource = null;
      base.DisposeCore(disposing);
    }

    protected override string ReadFieldValue(int ordinal)
    {
      EntityColumn map = fields2[ordinal];
      XElement node = rows.Current;
      if (map.HasParent())
      {
        // A column with a parent name is nested one level down, and a missing parent yields null.
        node = node.Element(XName.Get(map.ParentName()));
        if (node == null)
          return null;
      }
      XElement el = node.Element(XName.Get(map.ElementName()));
      if (el == null || el.IsEmpty)
      {
        // An absent or empty boolean element reads as false rather than null.
        if (map.DbType == DbType.Boolean)
          return "false";
        return null;
      }

      if (map.NativeType == (int)MagentoNativeType.ArrayOfString)
      {
        List<string> items = new List<string>();
        foreach (XElement item in el.Elements(XName.Get("item")))
          items.Add(item.Value);
        // No items give null and one item gives its text. Several give a bracketed list, such as
        // ["x","y"].
        if (items.Count == 0)
          return (null);
        else if (items.Count == 1)
          return items[0];
        else
          return "[" + String.Join(",", items.Select(e => "\"" + e + "\"").ToArray()) + "]";
      }

      string val = el.Value;
      if (map.NativeType == (int)MagentoNativeType.Enum)
        return ResolveEnumName(map, val);
      return val;
    }

    /// <summary>
    /// Runs from the base constructor before this constructor assigns its fields, so it may use
    /// only Schema.
    /// </summary>
    protected override void InitConverters()
    {
      // One converter instance serves every boolean column.
      LenientBooleanConverter booleanConverter = new LenientBooleanConverter();
      converters = new ValueConverter[FieldCount];
      for (int i = 0; i < FieldCount; i++)
      {
        if (Schema[i].DbType == DbType.Boolean)
          converters[i] = booleanConverter;
        else
          converters[i] = ConverterRegistry.GetConverter(Schema[i].DbType);
      }
    }
  }
}
