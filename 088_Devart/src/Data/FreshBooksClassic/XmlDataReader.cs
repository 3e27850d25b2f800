/*
 * Reads rows out of the XML replies to requests built as JsonToXmlConverter templates. Each fetch
 * renders the request with the current parameter values, sends it through the connection, and
 * exposes the reply's row elements through Rows, while RowsRead and CanFetchMore steer paging.
 * Column values are found per ordinal through cached node metadata. They can be plain or nested
 * elements, one attribute case, or JSON arrays built by reading child elements with an in-memory
 * ElementDataReader. DateTime columns are converted to UTC from the connection's time zone, or
 * from Eastern time for the Updated column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Xml.Linq;
using Devart.Data;
using Devart.Data.FreshBooksClassic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooksClassic
{
  internal class XmlDataReader : RowReaderBase, System.Data.IDataRecord
  {
    #region Types

    /// <summary>
    /// Reads a DateTime value as local time in TimeZone and converts it to UTC. The reader shares
    /// one instance across its DateTime columns and sets TimeZone from the connection.
    /// </summary>
    private class LocalDateTimeHandler : ValueConverter
    {
      private TimeZoneInfo timeZone;

      internal LocalDateTimeHandler()
        : base(System.Data.DbType.DateTime)
      {
      }

      #region Properties

      public TimeZoneInfo TimeZone
      {
        get
        {
          return this.timeZone;
        }
        set
        {
          this.timeZone = value;
        }
      }

      #endregion

      #region Methods

      internal override DateTime ToDateTime(object value)
      {
        TimeZoneInfo timeZoneInfo = TimeZone;

        return TimeZoneInfo.ConvertTimeToUtc(System.Convert.ToDateTime(value), timeZoneInfo);
      }

      protected override object ParseValue(object value)
      {
        return ToDateTime(value);
      }

      #endregion
    }

    /// <summary>
    /// Does the same conversion as LocalDateTimeHandler, but with a fixed zone looked up once per
    /// instance by its system id. FindSystemTimeZoneById throws if the machine does not know that
    /// id.
    /// </summary>
    private class EasternDateTimeHandler : ValueConverter
    {
      private TimeZoneInfo easternZone;

      internal EasternDateTimeHandler()
        : base(System.Data.DbType.DateTime)
      {
        easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
      }

      #region Methods

      internal override DateTime ToDateTime(object value)
      {
        TimeZoneInfo timeZoneInfo = easternZone;
        DateTime dateTime;

        dateTime = TimeZoneInfo.ConvertTimeToUtc(System.Convert.ToDateTime(value), timeZoneInfo);

        return dateTime;
      }

      protected override object ParseValue(object value)
      {
        return ToDateTime(value);
      }

      #endregion
    }

    #endregion

    #region Fields

    /// <summary>
    /// Maps each result column ordinal to its node metadata, resolved once by column name in the
    /// constructors.
    /// </summary>
    private Dictionary<int, XmlNodeInfo> _FieldsCache;

    protected XmlTableInfo table;

    protected JsonToXmlConverter request;

    protected ClassicConnection transport;

    protected IParameterCollection command;

    protected int pageNumber;

    protected string xmlNamespace;

    /// <summary>
    /// The id that a row must match, taken from the request's RootName or from the parameter at its
    /// ColumnIndex. It stays null when neither is set.
    /// </summary>
    protected string filterValue;

    private LocalDateTimeHandler DateTimeConverter = new LocalDateTimeHandler();
    #endregion

    #region Constructor

    internal XmlDataReader(ParameterCollection2 source, IParameterCollection parameters, XmlTableInfo metadata, ClassicConnection client, ColumnInfoCollection set)
      : base(set, 0)
    {
      transport = client;

      request = (JsonToXmlConverter)source;
      command = parameters;
      table = metadata;
      pageNumber = 1;

      _FieldsCache = new Dictionary<int, XmlNodeInfo>(set.Count);
      for (int i = 0; i < set.Count; i++)
        _FieldsCache.Add(i, (XmlNodeInfo)metadata.GetTable(Schema[i].Name));

      DateTimeConverter.TimeZone = client.TimeZone;

      if (!String.IsNullOrEmpty(request.RootName))
        filterValue = request.RootName;
      else if (request.ColumnIndex > -1)
        filterValue = Convert.ToString(parameters[request.ColumnIndex].Value);

      // The first page is fetched during construction. Because HasMoreRows is virtual, a derived
      // reader's override runs here, before its own constructor body.
      HasMoreRows();
    }

    /// <summary>
    /// Builds a reader with no request or connection. The derived ElementDataReader sets Rows,
    /// RowsRead and the namespace itself.
    /// </summary>
    internal XmlDataReader(XmlTableInfo metadata, ColumnInfoCollection set)
      : base(set, -1)
    {
      table = metadata;

      _FieldsCache = new Dictionary<int, XmlNodeInfo>(set.Count);
      for (int i = 0; i < set.Count; i++)
        _FieldsCache.Add(i, (XmlNodeInfo)metadata.GetTable(Schema[i].Name));
    }
    #endregion

    #region Methods

    protected override void DisposeCore(bool disposing) {
      transport = null;
      request = null;
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// Sends the request for pageNumber and sets CanFetchMore and Count from the reply's first
    /// child element.
    /// </summary>
    protected override bool HasMoreRows()
    {
      XDocument doc = null;
      if (command.Contains(":page"))
        command[":page"].Value = pageNumber;

      doc = transport.SendRawRequest((string)request.GetValue(command));

      // The first child of the reply's root is inspected: an error element, a single row named
      // after the table's row, or a list element carrying paging attributes.
      XElement responce = (XElement)doc.FirstNode;
      xmlNamespace = responce.GetDefaultNamespace().NamespaceName;
      XElement envelope = (XElement)responce.FirstNode;

      // An error reply yields no rows and stops paging; RowsRead = 0 makes the method return false.
      if(envelope.Name.LocalName == "error") {
        CanFetchMore = false;
        RowsRead = 0;
        EndOfData = true;
      } else if (envelope.Name.LocalName == table.RowName) {
        // For a get reply the rows are the root's child elements, so the row element itself is the
        // single row.
        Rows = ((IEnumerable)responce.Nodes()).OfType<XElement>().GetEnumerator();
        ++pageNumber;
        CanFetchMore = false;
        RowsRead = 1;
      }
      else
      { //lists
        int page = int.Parse(envelope.Attribute(XName.Get("page")).Value);
        int pages = int.Parse(envelope.Attribute(XName.Get("pages")).Value);
        int total = int.Parse(envelope.Attribute(XName.Get("total")).Value);
        int per_page = int.Parse(envelope.Attribute(XName.Get("per_page")).Value);
        pageNumber = page + 1;

        // More pages remain while page < pages; for example, page 3 of 3 gives false.
        CanFetchMore = pages - page > 0;

        Rows = ((IEnumerable)envelope.Nodes()).OfType<XElement>().GetEnumerator();
        // Count for the last page is the remainder: per_page 100, page 3, total 250 gives nodes
        // 300, so RowsRead = 100 - 50 = 50.
        int nodes = per_page * page;
        RowsRead = nodes > total ? per_page - (nodes - total) : per_page;
      }

      return RowsRead > 0;
    }

    /// <summary>
    /// Returns the text of the column's value in the current row, or null when an element on the
    /// path is missing or empty.
    /// </summary>
    protected override string GetRawValue(int ordinal)
    {
      string value = null;
      XmlNodeInfo metadata = _FieldsCache[ordinal];
      XElement current = Rows.Current;

      // Nested columns walk ChildNames down from the row element, then read ElementName under the
      // last one; for example, ChildNames ["a","b"] reads row/a/b/ElementName.
      if(metadata.HasChildNames) {
        foreach(var  node in metadata.ChildNames) {
          current = current.Element(XName.Get(node, xmlNamespace));
          if(current == null)
            return null;
        }
        if (current != null)
        {
          XElement element = current.Element(XName.Get(metadata.ElementName, xmlNamespace));
          value = GetElementValue(element, metadata);
        }
      } else if (table.RowName == "client" && metadata.ElementName == "credit@currency") {
        current = current.Element(XName.Get("credit", xmlNamespace));
        if (current == null)
          return null;

        // The client credit@currency column reads the currency attribute of the credit element,
        // and an empty attribute is treated as null.
        XAttribute att = current.Attribute(XName.Get("currency"));
        value = att != null && !string.IsNullOrEmpty(att.Value) ? att.Value : null;
      }
      else if (metadata.Ordinal == 7)
      {
        // Columns whose Ordinal is 7 are returned as JSON or raw XML built by GetElementJson.
        XElement element = current.Element(XName.Get(metadata.ElementName, xmlNamespace));
        value = GetElementJson(metadata, element);
      }
      else
      {
        XElement element = current.Element(XName.Get(metadata.ElementName, xmlNamespace));
        value = GetElementValue(element, metadata);
      }

      return value;
    }

    /// <summary>
    /// Assigns one converter per column. DateTime columns named Updated each get their own Eastern
    /// converter, other DateTime columns share the time-zone converter, and all other types use the
    /// registry converter for their DbType.
    /// </summary>
    protected override void InitializeConverters()
    {
      Converters = new ValueConverter[FieldCount];
      for (int i = 0; i < FieldCount; i++)
      {
        if (Schema[i].DbType == DbType.DateTime)
        {
          if (Schema[i].Name == "Updated")
            Converters[i] = new EasternDateTimeHandler();
          else
            Converters[i] = DateTimeConverter;
        }
        else
          Converters[i] = ConverterRegistry.GetConverter(Schema[i].DbType);
      }
    }

    private string GetElementValue(XElement element, XmlNodeInfo metadata)
    {
      if (element != null && !String.IsNullOrEmpty(element.Value))
      {
        string value = element.Value;
        // Values of collection columns are normalized: "0" becomes null, and shorter values are
        // left-padded with zeros to 11 characters, so "42" becomes "00000000042".
        if (metadata.IsCollection)
          if (value == "0")
            value = null;
          else if (value.Length < 11)
            value = value.PadLeft(11, '0');

        return value;
      }
      return null;
    }

    /// <summary>
    /// Returns null for an element with no child elements. With an empty or integer LookupKey, the
    /// element's XML is returned as is. Otherwise LookupKey names the table used to read each child
    /// element as a row, and the result is a compact JSON array of objects holding the non-null
    /// fields; rows with none are left out.
    /// </summary>
    private string GetElementJson(XmlNodeInfo mc, XElement element)
    {
      if (element == null || element.HasElements == false)
        return null;

      int length = 16;
      if (String.IsNullOrEmpty(mc.LookupKey) || int.TryParse(mc.LookupKey, out length))
        return element.ToString();

      JArray jArray = new JArray();

      XmlTableInfo metadata = null;
      // The lookup table comes from the column's own table metadata when it lists the key, and
      // otherwise from the model's tables.
      if (mc.Table.Metadata.Contains(mc.LookupKey))
        metadata = (XmlTableInfo)mc.Table.Metadata.GetColumn(mc.LookupKey);
      else
        metadata = ((FreshBooksModel)mc.Table.Metadata).GetTable(mc.LookupKey);

      ElementDataReader elementReader = new ElementDataReader(metadata, element);
      // The nested reader gets the same time zone, so its DateTime fields are converted the same
      // way as the outer ones.
      elementReader.DateTimeConverter.TimeZone = DateTimeConverter.TimeZone;
      using (ElementDataReader reader = elementReader)
      while (reader.NextResult())
      {
        JObject o = new JObject();
        bool hasData = false;
        for (int i = 0; i < reader.FieldCount; i++)
          if ((reader.IsDBNull(i) == false))
          {
            o.Add(reader.GetName(i), new JValue(reader.GetValue(i)));
            hasData = true;
          }
        if(hasData)
          jArray.Add(o);
      }

      return jArray.ToString(Newtonsoft.Json.Formatting.None);
    }
    #endregion

    #region Nested types

    /// <summary>
    /// Reads the child elements of one element as its rows. All rows are set up in the constructor,
    /// and CanFetchMore is false.
    /// </summary>
    internal class ElementDataReader : XmlDataReader
    {
      internal ElementDataReader(XmlTableInfo metadata, XElement element) :
        base(metadata, DataUtilities.BuildColumnDefinitions(metadata.Fields))
      {
        xmlNamespace = element.GetDefaultNamespace().NamespaceName;
        Rows = element.Elements().GetEnumerator();
        RowsRead = element.Elements().Count();
        CanFetchMore = false;
      }

      /// <summary>
      /// Sends no request, replacing the fetch that XmlDataReader.HasMoreRows would make.
      /// </summary>
      protected override bool HasMoreRows()
      {
        return true;
      }
    }
    #endregion
  }
}
