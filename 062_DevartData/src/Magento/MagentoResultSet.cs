/*
 * Turns SOAP XML responses from the Magento API into rows of a result set. MagentoResultSet runs a
 * query through the service when it is constructed and gathers the record elements named by the
 * query's response tag. On each read it pulls a field's text out of the current record, shaping
 * lists, enums and missing values along the way. ProductAttributesResultSet builds its rows from a
 * chain of calls (attribute sets, then attributes per set, then details per attribute), while
 * StaticMagentoXmlResultSet serves records it is handed. Boolean columns are read through
 * MagentoBooleanConverter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Devart.Data.Magento
{
  internal class MagentoResultSet : XmlResultSetBase, IDataRecord
  {
    protected IMagentoService nativeService;
    IMetadataObject mdObject;
    protected MagentoQuery query;
    protected IParameters parameters;

    protected MagentoMetadataField[] mdFields;

    internal MagentoResultSet(IMagentoService nativeService, IMetadataObject mdObject, FieldInfoCollection fields,
      MagentoQuery query, IParameters parameters)
      : base(fields, 0)
    {
      this.nativeService = nativeService;
      this.mdObject = mdObject;
      this.query = query;
      this.parameters = parameters;

      // Each column is matched to its metadata by name; the cast throws if the metadata object
      // returns a field of another type.
      this.mdFields = new MagentoMetadataField[fields.Count];
      for (int i = 0; i < fields.Count; i++)
        this.mdFields[i] = (MagentoMetadataField)mdObject.GetField(this.FieldsInfo[i].Name);

      // Retrieve is virtual, so a subclass's override runs here, before the subclass constructor
      // body.
      Retrieve();
    }

    protected override bool Retrieve()
    {
      XDocument document = nativeService.Execute(this.query, this.parameters);

      this.iterator = ExtractRecords(document);
      return count > 0;
    }

    protected virtual IEnumerator<XElement> ExtractRecords(XDocument queryResponse)
    {
      List<XElement> records = new List<XElement>();

      SearchItems(query.ResponseTag, queryResponse.Nodes(), records);
      this.count += records.Count;

      return records.GetEnumerator();
    }

    /// <summary>
    /// Collects the elements called name from the shallowest level where one appears, without
    /// looking inside a matched element. Every match at a level is added, and once one is found,
    /// the non-matching siblings at that level are not searched. If nothing at a level matches,
    /// each child is searched in turn, and the first child that yields matches ends the scan with
    /// true. For example, two item elements under one response element are both returned, but an
    /// item nested inside an item is not.
    /// </summary>
    internal static bool SearchItems(string name, IEnumerable<XNode> nodes, List<XElement> result)
    {
      bool findItem = false;

      foreach (XElement node in nodes.OfType<XElement>())
      {
        if (node.Name == name)
        {
          result.Add(node);

          // Find more than one occurrence
          findItem = true;
          continue;
        }
        
        // Condition added to block nested results
        if (!findItem && SearchItems(name, node.Nodes(), result))
          return true;
      }

      return findItem;
    }

    protected override void Dispose(bool disposing)
    {
      this.nativeService = null;
      base.Dispose(disposing);
    }

    protected override string GetValueInternal(int index)
    {
      MagentoMetadataField mdField = this.mdFields[index];

      XElement currentRecord = this.iterator.Current;

      // For a field of a complex type, the value sits under the element named by ParentFieldName;
      // a missing parent element gives null.
      if (mdField.IsComplexType)
      {
        currentRecord = currentRecord.Element(XName.Get(mdField.ParentFieldName));

        if (currentRecord == null)
          return null;
      }

      XElement current = currentRecord.Element(XName.Get(mdField.ApiName));

      // A missing or empty element reads as "false" for a Boolean column and as null for any other
      // column.
      if (current == null || current.IsEmpty)
        return mdField.DbType == DbType.Boolean ? "false" : null;

      switch (mdField.NativeType)
      {
        case MagentoNativeType.ArrayList:
          var letters = new List<string>();
          foreach (var item in current.Elements(XName.Get("item")))
            letters.Add(item.Value);

          // Item lists map to null when empty, to the bare value when there is one item, and
          // otherwise to a bracketed list of quoted values: items a and b give ["a","b"].
          if (letters.Count == 0)
            return null;
          if (letters.Count == 1)
            return letters[0];

          return "[" + String.Join(",", letters.Select(v => "\"" + v + "\"")) + "]";
        default:
          var result = current.Value;
          // Enum text goes through FindEnumValue before it is returned.
          if (mdField.NativeType == MagentoNativeType.Enum)
            return FindEnumValue(mdField, result);
          return result;
      }
    }

    protected override void InitializeConverters()
    {
      MagentoBooleanConverter converter = new MagentoBooleanConverter();
      // One converter instance serves every Boolean column; each other column takes the factory's
      // converter for its DbType.
      this.converters = new ConverterBase[FieldCount];
      for (int i = 0; i < FieldCount; i++)
      {
        if (FieldsInfo[i].DbType == DbType.Boolean)
          converters[i] = converter;
        else
          converters[i] = ConverterFactory.GetConverter(FieldsInfo[i].DbType);
      }
    }
  }

  internal class ProductAttributesResultSet : MagentoResultSet
  {
    internal ProductAttributesResultSet(IMagentoService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, IParameters parameters)
      : base(nativeService, mdObject, fields, null, parameters)
    {
    }

    /// <summary>
    /// Builds rows from a chain of calls that share the :apiSessionId parameter. One call lists the
    /// attribute sets, one call per set lists its attribute ids, and one call per distinct
    /// attribute fetches its details. Each row is a result element with a set_id child added, so an
    /// attribute in two sets gives two rows.
    /// </summary>
    protected override bool Retrieve()
    {
      List<XElement> result = new List<XElement>();

      #region Produce request to Magento

      Dictionary<string, List<string>> arrtibuteSets = new Dictionary<string, List<string>>();
      List<string> keys = new List<string>();
      MagentoQuery query = new MagentoQuery();

      query.AppendMainMagentoHeader("catalogProductAttributeSetList", this.parameters.GetOrdinal(":apiSessionId"), "q1");
      query.EndTag();

      XDocument document = nativeService.Execute(query, this.parameters);

      // Each item must carry exactly one set_id descendant, or Single throws.
      foreach (XElement current in document.Descendants(XName.Get("item")))
        keys.Add(current.Descendants(XName.Get("set_id")).Single().Value);

      foreach (string set_id in keys)
      {
        arrtibuteSets.Add(set_id, new List<string>());

        query = new MagentoQuery();
        query.AppendMainMagentoHeader("catalogProductAttributeList", this.parameters.GetOrdinal(":apiSessionId"), "q1");
        query.BeginTagValue("setId", "");
        query.AppendAttributeValue("xsi:type", "xsd:string", DbType.String, null);
        query.StartTagBody();
        query.AppendValue(set_id, DbType.String, null);
        query.EndTag();
        query.EndTag();

        document = nativeService.Execute(query, this.parameters);

        foreach (XElement current in document.Descendants(XName.Get("item")))
        {
          string attribute_id = current.Descendants(XName.Get("attribute_id")).Single().Value;

          arrtibuteSets[set_id].Add(attribute_id);
        }
      }

      Dictionary<string, XElement> cachedAttributeInformation = new Dictionary<string, XElement>();

      foreach (var set in arrtibuteSets)
      {
        foreach (string attributeId in set.Value)
        {
          // An attribute in several sets is fetched only once; each later set adds its own set_id
          // element to a new copy of the cached info and reports it again.
          if (cachedAttributeInformation.ContainsKey(attributeId))
          {
            XElement current = new XElement(cachedAttributeInformation[attributeId]);
            current.Add(new XElement("set_id", set.Key));

            result.Add(current);
            continue;
          }
          
          query = new MagentoQuery();

          query.AppendMainMagentoHeader("catalogProductAttributeInfo", this.parameters.GetOrdinal(":apiSessionId"), "q1");
          query.BeginTagValue("attribute", "");
          query.AppendAttributeValue("xsi:type", "xsd:int", DbType.String, null);
          query.StartTagBody();
          query.AppendValue(attributeId, DbType.String, null);
          query.EndTag();
          query.EndTag();

          document = nativeService.Execute(query, this.parameters);

          foreach (XElement current in document.Descendants(XName.Get("result")))
          {
            // A detached copy is cached before set_id is added, so the cache holds the plain
            // attribute info; a later set adds its set_id to a new copy of it.
            cachedAttributeInformation.Add(attributeId, XElement.Parse(current.ToString()));
            current.Add(new XElement("set_id", set.Key));

            result.Add(current);
          }
        }
      }

      this.count += result.Count;
      this.iterator = result.GetEnumerator();

      return count > 0;
    }
    #endregion
  }

  // Use to retrieve information from saved XDocuments
  // Now it is used to cache Options (Attributes.Options(1/2) = Categories.AnchorCategories)
  internal class StaticMagentoXmlResultSet : MagentoResultSet
  {
    /// <summary>
    /// The base constructor has already called Retrieve, which here only checks count and makes no
    /// service call, so the null service and query are never used. The iterator and count are set
    /// afterwards.
    /// </summary>
    internal StaticMagentoXmlResultSet(IMetadataObject mdObject, List<XElement> records, FieldInfoCollection fields)
      : base(null, mdObject, fields, null, null)
    {
      this.iterator = records.GetEnumerator();
      this.count = records.Count;
      this.moreResults = false;
    }

    protected override bool Retrieve()
    {
      return count > 0;
    }
  }

  internal class MagentoBooleanConverter : BooleanConverter
  {
    internal MagentoBooleanConverter()
    {
    }

    internal override bool GetBoolean(object value)
    {
      // Strings are compared case-insensitively: "0", "false" and the empty string give false, and
      // any other text, such as "1" or "no", gives true. Other values go through
      // Convert.ToBoolean.
      if (value is string)
      {
        string s = value.ToString().ToLowerInvariant();
        if (s != "0" && s != "false" && s != string.Empty)
          return true;
        else
          return false;
      }
      else
        return System.Convert.ToBoolean(value);
    }
  }
}
