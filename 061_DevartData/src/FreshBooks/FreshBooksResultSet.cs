/*
 * FreshBooksResultSet turns FreshBooks XML responses into rows for XmlResultSetBase. The main
 * constructor maps each output column to its metadata field, sets the time zone and the filter id,
 * then calls Retrieve at once. Retrieve sends the formatted query and classifies the reply: an
 * error, a single object, or one page of a list. It then sets the element iterator, the row count
 * and the next page number. GetValueInternal reads each column from the current element as a
 * string. The converters from InitializeConverters then turn those strings into typed values,
 * moving dates to UTC.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Devart.Data.FreshBooks
{
  internal class FreshBooksResultSet : XmlResultSetBase, IDataRecord
  {
    /// <summary>
    /// Keyed by column position; each entry holds the metadata field found by that column's name,
    /// so value reads never look the field up again.
    /// </summary>
    private Dictionary<int, FreshBooksMetadataField> mdFields;
    protected FreshBooksMetadataObject mdObject;

    protected FreshBooksService service = null;
    protected string ns = null;
    protected FreshBooksQuery query;
    protected IParameters parameters;
    protected int page;
    protected string filterId;
    /// <summary>
    /// A single instance serves every DateTime column except "Updated", so the TimeZone set in the
    /// constructor applies to all of them.
    /// </summary>
    private FreshBooksResultSet.FreshbooksDateTimeConverter freshbooksDateTimeConverter = new FreshBooksResultSet.FreshbooksDateTimeConverter();

    internal FreshBooksResultSet(Query query, IParameters parameters, FreshBooksMetadataObject mdObject, FreshBooksService service, FieldInfoCollection fields)
      : base(fields, 0)
    {
      this.service = service;
      this.query = (FreshBooksQuery) query;
      this.parameters = parameters;
      this.mdObject = mdObject;
      this.page = 1;
      this.mdFields = new Dictionary<int, FreshBooksMetadataField>(fields.Count);
      for (int index = 0; index < fields.Count; ++index)
        this.mdFields.Add(index, (FreshBooksMetadataField) mdObject.GetField(this.FieldsInfo[index].Name));
      this.freshbooksDateTimeConverter.TimeZone = service.TimeZone;
      // A literal filter id in the query wins; only when it is empty is the value of the parameter
      // at FilterIdParamIndex used, and only when that index is not negative.
      if (!string.IsNullOrEmpty(this.query.FilterId))
        this.filterId = this.query.FilterId;
      else if (this.query.FilterIdParamIndex > -1)
        this.filterId = Convert.ToString((object) parameters[this.query.FilterIdParamIndex].Value);
      // The first page is fetched during construction, so the service must answer before the
      // object exists.
      this.Retrieve();
    }

    /// <summary>
    /// This constructor takes no service, query or parameters and fetches nothing. The caller
    /// supplies the iterator, the count and the namespace, as FreshBooksStubResultSet does.
    /// </summary>
    internal FreshBooksResultSet(FreshBooksMetadataObject mdObject, FieldInfoCollection fields)
      : base(fields, -1)
    {
      this.mdObject = mdObject;
      this.mdFields = new Dictionary<int, FreshBooksMetadataField>(fields.Count);
      for (int index = 0; index < fields.Count; ++index)
        this.mdFields.Add(index, (FreshBooksMetadataField) mdObject.GetField(this.FieldsInfo[index].Name));
    }

    protected override void Dispose(bool disposing)
    {
      this.service = (FreshBooksService)null;
      this.query = (FreshBooksQuery)null;
      base.Dispose(disposing);
    }

    protected override bool Retrieve()
    {
      XDocument xDocument = (XDocument) null;
      // The current page number is written into the ":page" parameter, if the query has one,
      // before the query text is formatted.
      if (this.parameters.Contains(":page"))
        this.parameters[":page"].Value = (object) this.page;
      xDocument = this.service.Retrieve((string) this.query.Format(this.parameters));
      XNode firstNode = xDocument.FirstNode;
      XElement xelement1 = (XElement) firstNode;
      this.ns = xelement1.GetDefaultNamespace().NamespaceName;
      XElement xelement2 = (XElement) xelement1.FirstNode;
      // An error element yields an empty, finished result: count is 0, eof is set and no iterator
      // is assigned.
      if (xelement2.Name.LocalName == "error")
      {
        this.moreResults = false;
        this.count = 0;
        this.eof = true;
      }
      else if (xelement2.Name.LocalName == this.mdObject.ApiName)
      {
        this.iterator = xelement1.Nodes().OfType<XElement>().GetEnumerator();
        ++this.page;
        this.moreResults = false;
        this.count = 1;
      }
      else
      {
        // Example: page=3, pages=3, total=45, per_page=20. Then num5=60 is over 45, so
        // count=20-(60-45)=5, moreResults is false and page becomes 4. On page 2 of that list,
        // num5=40, so count=20 and moreResults is true.
        int num1 = int.Parse(xelement2.Attribute(XName.Get("page")).Value);
        int num2 = int.Parse(xelement2.Attribute(XName.Get("pages")).Value);
        int num3 = int.Parse(xelement2.Attribute(XName.Get("total")).Value);
        int num4 = int.Parse(xelement2.Attribute(XName.Get("per_page")).Value);
        this.page = num1 + 1;
        this.moreResults = num2 - num1 > 0;
        this.iterator = xelement2.Nodes().OfType<XElement>().GetEnumerator();
        int num5 = num4 * num1;
        this.count = num5 > num3 ? num4 - (num5 - num3) : num4;
      }
      return this.count > 0;
    }

    /// <summary>
    /// Elements are looked up in the default namespace captured by Retrieve, or by the stub
    /// constructor. A missing element gives null at any step.
    /// </summary>
    protected override string GetValueInternal(int index)
    {
      string str = (string)null;
      FreshBooksMetadataField freshBooksMetadataField = this.mdFields[index];
      XElement xelement1 = this.iterator.Current;
      if (freshBooksMetadataField.IsComplexType)
      {
        // For a nested field, each name in ParentNodes is followed in order from the current
        // element before the field's own element is read.
        foreach (string name in freshBooksMetadataField.ParentNodes)
        {
          xelement1 = xelement1.Element(XName.Get(name, this.ns));
          if (xelement1 == null)
            return (string) null;
        }
        if (xelement1 != null)
        {
          XElement xVal = xelement1.Element(XName.Get(freshBooksMetadataField.ApiName, this.ns));
          str = this.ConvertToStr(xVal, freshBooksMetadataField);
        }
      }
      else if (this.mdObject.ApiName == "client" && freshBooksMetadataField.ApiName == "credit@currency")
      {
        xelement1 = xelement1.Element(XName.Get("credit", this.ns));
        if (xelement1 == null)
          return (string) null;
        XAttribute xattribute = xelement1.Attribute(XName.Get("currency"));
        if (xattribute != null && !string.IsNullOrEmpty(xattribute.Value))
          str = xattribute.Value;
      }
      else
      {
        if (freshBooksMetadataField.NativeType == FreshBooksTypeCode.Array)
        {
          XElement xVal = xelement1.Element(XName.Get(freshBooksMetadataField.ApiName, this.ns));
          str = this.GetArrayFieldValue(freshBooksMetadataField, xVal);
        }
        else
        {
          XElement xVal = xelement1.Element(XName.Get(freshBooksMetadataField.ApiName, this.ns));
          str = this.ConvertToStr(xVal, freshBooksMetadataField);
        }
      }
      return str;
    }

    protected override void InitializeConverters()
    {
      this.converters = new ConverterBase[this.FieldCount];
      for (int index = 0; index < this.FieldCount; ++index)
      {
        if (this.FieldsInfo[index].DbType == DbType.DateTime)
        {
          // Only a column named exactly "Updated" is read as Eastern time; every other DateTime
          // column uses the service time zone.
          if (this.FieldsInfo[index].Name == "Updated")
            this.converters[index] = (ConverterBase)new FreshBooksResultSet.FreshbooksESTDateTimeConverter();
          else
            this.converters[index] = (ConverterBase) this.freshbooksDateTimeConverter;
        }
        else
          this.converters[index] = ConverterFactory.GetConverter(this.FieldsInfo[index].DbType);
      }
    }

    private string ConvertToStr(XElement val, FreshBooksMetadataField mdField)
    {
      if (val != null && !string.IsNullOrEmpty(val.Value))
      {
        string str = val.Value;
        // For identifier fields, "0" becomes null and shorter values are left-padded with zeros to
        // 11 characters, so "42" becomes "00000000042". Longer values are kept as they are.
        if (mdField.Identifier)
        {
          if (str == "0")
            str = (string) null;
          else if (str.Length < 11)
            str = str.PadLeft(11, '0');
        }
        return str;
      }
      else
        return (string) null;
    }

    private string GetArrayFieldValue(FreshBooksMetadataField mdField, XElement xVal)
    {
      if (xVal == null || !xVal.HasElements)
        return (string) null;
      int result = 16;
      // If the field has no array object name, or that name parses as an integer, the element's
      // raw XML text is returned instead of JSON.
      if (string.IsNullOrEmpty(mdField.ArrayObject) || int.TryParse(mdField.ArrayObject, out result))
        return xVal.ToString();
      JArray jarray = new JArray();
      FreshBooksMetadataObject mdObject;
      // The element type is looked up first among the metadata's objects, and otherwise as a
      // virtual object from FreshBooksMetadata.
      if (mdField.Parent.Metadata.ObjectExists(mdField.ArrayObject))
      {
        mdObject = (FreshBooksMetadataObject) mdField.Parent.Metadata.GetObject(mdField.ArrayObject);
      }
      else
      {
        mdObject = ((FreshBooksMetadata) (mdField.Parent.Metadata)).GetVirtualObject(mdField.ArrayObject);
      }
      FreshBooksResultSet.FreshBooksStubResultSet booksStubResultSet = new FreshBooksResultSet.FreshBooksStubResultSet(mdObject, xVal);
      ((FreshBooksResultSet) booksStubResultSet).freshbooksDateTimeConverter.TimeZone = this.freshbooksDateTimeConverter.TimeZone;
      try
      {
        while (booksStubResultSet.Read())
        {
          JObject jobject = new JObject();
          bool flag = false;
          for (int i = 0; i < booksStubResultSet.FieldCount; ++i)
          {
            if (!booksStubResultSet.IsDBNull(i))
            {
              jobject.Add(booksStubResultSet.GetName(i), (JToken) new JValue(booksStubResultSet.GetValue(i)));
              flag = true;
            }
          }
          // Each child element becomes one JSON object that holds only its non-null columns. An
          // item with no non-null columns is left out, and the array is serialized without
          // indentation.
          if (flag)
            jarray.Add((JToken) jobject);
        }
      }
      finally
      {
        if (booksStubResultSet != null)
          ((IDisposable) booksStubResultSet).Dispose();
      }
      return jarray.ToString(Formatting.None, new JsonConverter[0]);
    }

    internal class FreshBooksStubResultSet : FreshBooksResultSet
    {
      /// <summary>
      /// The child elements of the array element are the rows; their count is known up front and no
      /// further page is ever reported.
      /// </summary>
      internal FreshBooksStubResultSet(FreshBooksMetadataObject mdObject, XElement xVal)
        : base(mdObject, SqlShimUtils.CreateFieldInfoCollection(mdObject.Fields))
      {
        this.ns = xVal.GetDefaultNamespace().NamespaceName;
        this.iterator = xVal.Elements().GetEnumerator();
        this.count = xVal.Elements().Count<XElement>();
        this.moreResults = false;
      }

      /// <summary>
      /// All rows are already in memory, so this returns true without contacting the service.
      /// </summary>
      protected override bool Retrieve()
      {
        return true;
      }
    }

    private class FreshbooksDateTimeConverter : ConverterBase
    {
      private TimeZoneInfo timeZone;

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

      internal FreshbooksDateTimeConverter()
        : base(DbType.DateTime)
      {
      }

      internal override DateTime GetDateTime(object value)
      {
        // The parsed value is treated as local time in the configured zone and shifted to UTC.
        return TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(value), this.TimeZone);
      }

      protected override object GetNotNullValue(object value)
      {
        return (object) this.GetDateTime(value);
      }
    }

    private class FreshbooksESTDateTimeConverter : ConverterBase
    {
      private TimeZoneInfo easternZone;

      internal FreshbooksESTDateTimeConverter() : base(DbType.DateTime)
      {
        // Looks up the system zone id "Eastern Standard Time"; in winter a time of 10:00 becomes
        // 15:00 UTC.
        this.easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
      }

      internal override DateTime GetDateTime(object value)
      {
        return TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(value), this.easternZone);
      }

      protected override object GetNotNullValue(object value)
      {
        return (object) this.GetDateTime(value);
      }
    }
  }
}
