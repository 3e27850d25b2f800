/*
 * Reads FreshBooks Classic XML responses as rows. The main result set formats the query with the
 * current page and calls the service. The response root (an error, a single object or a paged
 * list) sets the row iterator, row count and whether more pages follow. Column values come from
 * the current element through the field's parent-node path. Array fields are expanded by a nested
 * stub result set over the same XML and returned as JSON. Date-time columns are converted to UTC
 * from the service time zone, or from Eastern time for "Updated". The lines subclass flattens line
 * elements across parents and can narrow them to one line id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Devart.Data.FreshBooksClassic
{
  class FreshBooksResultSet : XmlResultSetBase, IDataRecord
  {
    /// <summary>
    /// Enumerates the child elements of an already-loaded element as rows. It makes no request, and
    /// its Retrieve only reports success.
    /// </summary>
    internal class FreshBooksStubResultSet : FreshBooksResultSet
    {
      internal FreshBooksStubResultSet( FreshBooksMetadataObject mdObject, XElement xVal)
        : base( mdObject, SqlShimUtils.CreateFieldInfoCollection(mdObject.Fields))
      {
        // The namespace is kept so element lookups in GetValueInternal resolve against it.
        this.ns = xVal.GetDefaultNamespace().NamespaceName;

        this.iterator = xVal.Elements().GetEnumerator();
        this.count = xVal.Elements().Count();
        this.moreResults = false;
      }

      protected override bool Retrieve()
      {
        return true;
      }
    }


    /// <summary>
    /// Column index to metadata field, resolved once from the column names; the cast throws if a
    /// field is not a FreshBooksMetadataField.
    /// </summary>
    private Dictionary<int, FreshBooksMetadataField> mdFields;

    protected FreshBooksMetadataObject mdObject;

    protected FreshBooksService service = null;
    protected string ns = null;

    protected FreshBooksQuery query;
    protected IParameters parameters;

    /// <summary>
    /// Next page to request; it starts at 1 and is advanced by Retrieve.
    /// </summary>
    protected int page;
    /// <summary>
    /// Line id the lines result set narrows to; a literal FilterId on the query wins over the
    /// parameter at FilterIdParamIndex.
    /// </summary>
    protected string filterId;


    /// <summary>
    /// Treats the raw value as local time in TimeZone and returns UTC; TimeZone comes from the
    /// service and is copied into nested stub result sets.
    /// </summary>
    private class FreshbooksDateTimeConverter : ConverterBase
    {
      internal FreshbooksDateTimeConverter():base(DbType.DateTime)
      {
      }

      public TimeZoneInfo TimeZone { get; set; }

      internal override DateTime GetDateTime(object value)
      {
        return TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(value), TimeZone);
      }

      protected override object GetNotNullValue(object value)
      {
        return GetDateTime(value);
      }
    }

    private class FreshbooksESTDateTimeConverter : ConverterBase
    {
      private TimeZoneInfo easternZone;
      internal FreshbooksESTDateTimeConverter() : base(DbType.DateTime)
      {
          // FindSystemTimeZoneById throws if this zone id is not present on the machine.
          easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
      }

      internal override DateTime GetDateTime(object value)
      {
          return TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(value), easternZone);
      }

      protected override object GetNotNullValue(object value)
      {
          return GetDateTime(value);
      }
    }

    /// <summary>
    /// One instance shared by every DateTime column except "Updated".
    /// </summary>
    private FreshbooksDateTimeConverter freshbooksDateTimeConverter = new FreshbooksDateTimeConverter();

    internal FreshBooksResultSet(Query query, IParameters parameters, FreshBooksMetadataObject mdObject, FreshBooksService service, FieldInfoCollection fields)
      : base(fields, 0)
    {
      this.service = service;
      this.query = (FreshBooksQuery)query;
      this.parameters = parameters;
      this.mdObject = mdObject;
      this.page = 1;

      mdFields = new Dictionary<int, FreshBooksMetadataField>(fields.Count);
      for (int i = 0; i < fields.Count; i++)
        mdFields.Add(i, (FreshBooksMetadataField)this.mdObject.GetField(FieldsInfo[i].Name));

      freshbooksDateTimeConverter.TimeZone = service.TimeZone;

      if (!String.IsNullOrEmpty(this.query.FilterId))
        filterId = this.query.FilterId;
      else if (this.query.FilterIdParamIndex > -1)
        filterId = Convert.ToString(parameters[this.query.FilterIdParamIndex].Value);

      // The first page is fetched here, so count and moreResults are set before any Read; in the
      // lines subclass this runs the overriding Retrieve.
      this.Retrieve();//get MoreResults for fields info
    }

    /// <summary>
    /// Used by the stub: no service, query or parameters, so the base Retrieve must never run on
    /// such an instance.
    /// </summary>
    internal FreshBooksResultSet(FreshBooksMetadataObject mdObject, FieldInfoCollection fields)
      : base(fields, -1)
    {
      this.mdObject = mdObject;
      mdFields = new Dictionary<int, FreshBooksMetadataField>(fields.Count);
      for (int i = 0; i < fields.Count; i++)
        mdFields.Add(i, (FreshBooksMetadataField)this.mdObject.GetField(FieldsInfo[i].Name));
    }

    protected override void Dispose(bool disposing)
    {
      this.service = null;
      this.query = null;

      base.Dispose(disposing);
    }

    protected override bool Retrieve()
    {
      XDocument xDocument = null;
      // The page number is written only when the query has a ":page" parameter; otherwise every
      // call sends the same request.
      if (parameters.Contains(":page"))
        parameters[":page"].Value = page;

      xDocument = service.Retrieve((string)query.Format(parameters));

      // process error
      XElement topElement = ((XElement)xDocument.FirstNode);
      this.ns = topElement.GetDefaultNamespace().NamespaceName;
      // The root's first node and that node's first node must both be elements, or the casts
      // throw.
      XElement mainElement = (XElement)topElement.FirstNode;

      // An error response ends reading with no rows instead of throwing.
      if (mainElement.Name.LocalName == "error")
      {
        moreResults = false;
        count = 0;
        eof = true;
      }
      //looking for specific object
      else if (mainElement.Name.LocalName == mdObject.ApiName)
      {
        // A single-object response yields one row with no paging.
        iterator = topElement.Nodes().OfType<XElement>().GetEnumerator();
        page++;
        moreResults = false;
        count = 1;
      }
      else
      {
        // This local page is the page the server returned and shadows the field set below.
        var page = Int32.Parse(mainElement.Attribute(XName.Get("page")).Value);
        var pages = Int32.Parse(mainElement.Attribute(XName.Get("pages")).Value);
        var total = Int32.Parse(mainElement.Attribute(XName.Get("total")).Value);
        var per_page = Int32.Parse(mainElement.Attribute(XName.Get("per_page")).Value);

        this.page = page + 1;
        this.moreResults = pages - page > 0;

        iterator = mainElement.Nodes().OfType<XElement>().GetEnumerator();
        
        var countOnPage = per_page * page;

        // For example, per_page 25, total 60: page 3 gives 75 > 60, so 25 - 15 = 10 rows; page 2
        // gives 50, so 25 rows.
        this.count = countOnPage > total ? (per_page - (countOnPage - total)) : per_page;
      }

      return count > 0;
    }

    protected override string GetValueInternal(int index)
    {
      string result = null;

      FreshBooksMetadataField mdField = this.mdFields[index];
      XElement mdElement = iterator.Current;

      if (mdField.IsComplexType)
      {
        // Walks nested parent elements; a missing level makes the value null.
        foreach (var nodeName in mdField.ParentNodes)
        {
          mdElement = mdElement.Element(XName.Get(nodeName, ns));
          if (mdElement == null)
            return null;
        }

        if (mdElement != null)
        {
          XElement val = mdElement.Element(XName.Get(mdField.ApiName, ns));
          result = ConvertToStr(val, mdField);
        }
      }
      else
      {
        if (this.mdObject.ApiName == "client" && mdField.ApiName == "credit@currency")
        {
          // this is incorrect name, just to show correct credit currency.

          //if element doesn't exist
          mdElement = mdElement.Element(XName.Get("credit", ns));
          if (mdElement == null)
            return null;

          // Client credit currency is the currency attribute of the credit element; a missing or
          // empty attribute gives null.
          var attr = mdElement.Attribute(XName.Get("currency"));
          result = attr != null && !String.IsNullOrEmpty(attr.Value) ? attr.Value : null;
        }
        else if (mdField.NativeType == ClrTypeCode.Array)
        {
          XElement val = mdElement.Element(XName.Get(mdField.ApiName, ns));
          result = GetArrayFieldValue(mdField, val);
        }
        else
        {
          XElement val = mdElement.Element(XName.Get(mdField.ApiName, ns));
          result = ConvertToStr(val, mdField);
        }
      }

      return result;
    }

    protected override void InitializeConverters()
    {
      // "Updated" DateTime columns read Eastern time, other DateTime columns use the service zone,
      // and the rest get the factory converter for their type.
      converters = new ConverterBase[FieldCount];

      for (int i = 0; i < FieldCount; i++)
      {
        if (FieldsInfo[i].DbType == DbType.DateTime)
        {
          if (FieldsInfo[i].Name == "Updated")
          {
            converters[i] = new FreshbooksESTDateTimeConverter();
          }
          else
          {
            converters[i] = freshbooksDateTimeConverter;
          }
          
        }
          
        else
          converters[i] = ConverterFactory.GetConverter(FieldsInfo[i].DbType);
      }
    }

    #region Private methods

    private string ConvertToStr(XElement val, FreshBooksMetadataField mdField)
    {
      if (val != null && !String.IsNullOrEmpty(val.Value))
      {
        string strVal = val.Value;

        if (mdField.Identifier)
        {
          // An identifier of "0" becomes null; shorter ones are zero-padded to 11 characters, for
          // example "42" becomes "00000000042".
          if (strVal == "0")
            strVal = null;
          else if (strVal.Length < 11)// to sort by indentifier currectly
            strVal = strVal.PadLeft(11, '0');
        }

        return strVal;
      }

      return null;
    }

    private string GetArrayFieldValue(FreshBooksMetadataField mdField, XElement xVal)
    {
      if (xVal == null || !xVal.HasElements)
        return null;

      var type = 16;
      // When ArrayObject is empty or parses as an integer, the element's XML text is returned as
      // is.
      if (String.IsNullOrEmpty(mdField.ArrayObject) || Int32.TryParse(mdField.ArrayObject, out type))
        return xVal.ToString();

      var result = new Newtonsoft.Json.Linq.JArray();

      FreshBooksMetadataObject mdObject = null;
      // The element type is a known metadata object if one exists, otherwise a virtual object with
      // that name.
      if (mdField.Parent.Metadata.ObjectExists(mdField.ArrayObject))
        mdObject = (FreshBooksMetadataObject)mdField.Parent.Metadata.GetObject(mdField.ArrayObject);
      else
        mdObject = ((FreshBooksMetadata)mdField.Parent.Metadata).GetVirtualObject(mdField.ArrayObject);

      // The stub reads the same XML; its time zone is copied so nested dates convert like the
      // outer ones.
      using (var rs = new FreshBooksStubResultSet(mdObject, xVal))
      {
        ((FreshBooksResultSet)rs).freshbooksDateTimeConverter.TimeZone = freshbooksDateTimeConverter.TimeZone;
        while (rs.Read())
        {
          var jObject = new Newtonsoft.Json.Linq.JObject();
          var isRowEmpty = true;

          for (int i = 0; i < rs.FieldCount; i++)
          {
            if (!rs.IsDBNull(i))
            {
              jObject.Add(rs.GetName(i), new Newtonsoft.Json.Linq.JValue(rs.GetValue(i)));
              isRowEmpty = false;
            }
          }

          // Only non-null columns are written, and rows with none are skipped, giving compact JSON
          // such as [{"Name":"x"}].
          if (isRowEmpty)
            continue;

          result.Add(jObject);
        }
      }

      return result.ToString(Newtonsoft.Json.Formatting.None);
    }

    #endregion
  }

  class FreshBooksLinesResultSet : FreshBooksResultSet
  {
    internal FreshBooksLinesResultSet(Query query, IParameters parameters, FreshBooksMetadataObject mdObject, FreshBooksService service, FieldInfoCollection fields)
      : base(query, parameters, mdObject, service, fields)
    {
    }

    protected override bool Retrieve()
    {
      // Keeps fetching pages until lines, or the filtered line, are found, or no pages remain.
      bool moreLines = true;

      while (moreLines)
      {
        if (!base.Retrieve())
          break;

        count = 0;
        moreLines = false;

        List<XElement> allLines = new List<XElement>();

        // For example, parent "Invoice" gives "invoice_id".
        string parentIdName = this.mdObject.Parent.ToLower() + "_id";
        while (iterator.MoveNext())
        {
          XElement parentId = iterator.Current.Element(XName.Get(parentIdName, ns));
          XElement lines = iterator.Current.Element(XName.Get(this.mdObject.AggregateField, ns));
          var curLines = lines.Elements()
            .Select(x =>
            {
              // The Select is lazy; these edits to the XML run when AddRange enumerates it.
              x.AddFirst(new XElement(XName.Get(parentIdName, ns), parentId.Value));

              if (this.mdObject.Parent != "Estimate")
              {
                var line_id = x.Element(XName.Get("line_id", ns));
                line_id.Value = parentId.Value + "_" + line_id.Value;
              }

              return x;
            });

          allLines.AddRange(curLines);
        }

        if (!String.IsNullOrEmpty(this.filterId))
        {
          // SingleOrDefault throws if two lines share the id.
          var filteredLine = allLines.SingleOrDefault(x => x.Element(XName.Get("line_id", ns)).Value == this.filterId);
          if (filteredLine != null)
          {
            var filteredLines = new List<XElement>();
            filteredLines.Add(filteredLine);
            iterator = filteredLines.GetEnumerator();
            moreResults = false;
            count = 1;
          }
          else if (moreResults)
            moreLines = true;
        }
        else
        {
          iterator = allLines.GetEnumerator();
          count = allLines.Count;
          // An empty page with more pages still to come triggers another request.
          if (count == 0 && moreResults)
            moreLines = true;
        }
      }

      return count > 0;
    }
  }
}
