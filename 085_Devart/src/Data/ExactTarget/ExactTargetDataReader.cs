/*
 * Reads the rows of a SOAP retrieve call page by page and serves each column value as a string
 * taken from the response XML. The constructor fetches the first page through HasMoreRows.
 * GetResult then stores the request id, so each later HasMoreRows asks the connection for a
 * continuation of that request instead of resending the envelope. ReadNextRow caps the rows handed
 * out at the request's Ordinal, when set. GetRawValue finds a column's element in the current
 * Results element and normalizes date and time text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Devart.Data.ExactTarget
{
    sealed class ExactTargetDataReader : RowReaderBase
    {
        #region Fields

        /// <summary>
        /// Every element name read from responses is qualified with this namespace through
        /// PartnerName.
        /// </summary>
        private const string PartnerApiNamespace = "http://exacttarget.com/wsdl/partnerAPI";

        ExactTargetConnection connection;
        ISchemaProvider table;
        string requestId;
        XmlPropertyFormatter request;
        IParameterCollection parameters;
        int curCount;
        /// <summary>
        /// Latest instant that can still have SessionLifetime added without passing
        /// DateTime.MaxValue.
        /// </summary>
        DateTime maxValue;
        #endregion

        #region Constructors

        internal ExactTargetDataReader(ExactTargetConnection Connection, ISchemaProvider Table, ColumnInfoCollection viewColumns, XmlPropertyFormatter Request, IParameterCollection Parameters) : base(viewColumns, 0)
        {
            this.connection = Connection;
            this.table = Table;
            this.requestId = String.Empty;
            this.request = Request;
            this.parameters = Parameters;
            // The first page is fetched here, so a query with no rows is at its end before the
            // first read.
            if (!HasMoreRows())
                EndOfData = true;
            maxValue = DateTime.MaxValue.Subtract(ExactTargetConnection.SessionLifetime);
            curCount = 0;
        }
        #endregion

        #region SOAP
        protected override bool HasMoreRows()
        {
            XDocument response;
            // An empty request id means no page has been fetched yet; after the first response it
            // holds the id used for continuations.
            if (String.IsNullOrEmpty(this.requestId))
                response = this.connection.SendEnvelope(this.request, this.parameters, false);
            else
                response = this.connection.RetrieveContinuation(this.requestId, false);

            return GetResult(response);
        }
        #endregion

        protected override bool ReadNextRow()
        {
            // Ordinal acts as a row cap. With Ordinal 10, curCount goes from 0 to 10 over ten
            // rows, and the eleventh call returns false without touching the base reader.
            if (this.request.Ordinal.HasValue)
                if (this.curCount >= this.request.Ordinal.Value)
                    return false;
            this.curCount++;
            return base.ReadNextRow();
        }

        private static XName PartnerName(string localName)
        {
            return XName.Get(localName, PartnerApiNamespace);
        }

        private bool GetResult(XDocument response)
        {
            // CanFetchMore is reset first, so it ends true only when the status is
            // MoreDataAvailable and the cap, if any, is not yet met.
            this.CanFetchMore = false;
            string overallStatus = response.Descendants(PartnerName("OverallStatus")).Single().Value;
            if (overallStatus != "OK" && overallStatus != "MoreDataAvailable")
            {
                // This particular error status is treated as an empty result with no rows read,
                // not as a failure. Any status other than OK or MoreDataAvailable throws.
                if (overallStatus.StartsWith("Error: Invalid enumeration value", StringComparison.InvariantCulture))
                {
                    this.CanFetchMore = false;
                    this.RowsRead = 0;
                    return false;
                }
                else
                {
                    throw new Exception("Status: " + overallStatus);
                }
            }
            requestId = response.Descendants(PartnerName("RequestID")).Single().Value;
            var results = response.Descendants(PartnerName("Results"));
            int newRows = results.Count();
            this.RowsRead += newRows;
            // Rows becomes an enumerator over this page's Results elements, while RowsRead keeps
            // the total across pages for the cap check below. For example, with Ordinal 250 and
            // pages of 200, RowsRead is 200 after the first page, so more is fetched. After the
            // second it is 400, so no third page is requested.
            this.Rows = results.GetEnumerator();
            if (overallStatus == "MoreDataAvailable")
                this.CanFetchMore = !this.request.Ordinal.HasValue || this.RowsRead < this.request.Ordinal.Value;
            // Returns false for a page with no Results elements, whatever the status said.
            return newRows > 0;
        }

        protected override void DisposeCore(bool disposing)
        {
            if (disposing)
                this.connection = null;
            base.DisposeCore(disposing);
        }

        protected override string GetRawValue(int i)
        {
            ExactTargetColumn column = (ExactTargetColumn)this.table.GetTable(Schema[i].Name);
            XElement element = Rows.Current;
            XElement value = null;

            if (column.IsUserDefinedProperty)
            {
                // Custom objects keep user-defined values as Name/Value pairs under
                // Properties/Property, and other objects keep them under Attributes; the match is
                // on the column's ApiName.
                if (table.Custom)
                {// Definition: Objects/Properties/Property
                    foreach (XElement properties in element.Elements(PartnerName("Properties")))
                    {
                        foreach (XElement property in properties.Elements(PartnerName("Property")))
                        {
                            XElement name = property.Element(PartnerName("Name"));
                            if (name != null && !name.IsEmpty)
                                if (name.Value == column.ApiName)
                                {
                                    value = property.Element(PartnerName("Value"));
                                    break;
                                }
                        }
                    }
                }
                else
                {// Definition: Objects/Attributes
                    foreach (XElement attribute in element.Elements(PartnerName("Attributes")))
                    {
                        XElement name = attribute.Element(PartnerName("Name"));
                        if (name != null && !name.IsEmpty)
                            if (name.Value == column.ApiName)
                            {
                                value = attribute.Element(PartnerName("Value"));
                                break;
                            }
                    }
                }
            }
            else
            {
                // For a complex type, ParentFields is walked downward from the row element; if any
                // step is missing, the value is null.
                if (column.IsComplexType)
                {
                    foreach (string parent in column.ParentFields)
                    {
                        element = element.Element(PartnerName(parent));
                        if (element == null)
                            return null;
                    }
                }
                value = element.Element(PartnerName(column.ApiName));
                // A field that is not a direct child may still come as a Name/Value pair under
                // PartnerProperties.
                if (value == null)
                {
                    foreach (XElement properties in element.Elements(PartnerName("PartnerProperties")))
                    {
                        XElement name = properties.Element(PartnerName("Name"));
                        if (name != null && !name.IsEmpty)
                            if (name.Value == column.ApiName)
                            {
                                value = properties.Element(PartnerName("Value"));
                                break;
                            }
                    }
                }
            }

            if (value == null || value.IsEmpty || String.IsNullOrEmpty(value.Value))
                return null;
            string strValue = (string)value.Value;
            // Date and time text is parsed as UTC, clamped to maxValue, shifted forward by
            // SessionLifetime and reformatted to whole seconds. The clamp keeps the Add from
            // overflowing DateTime.MaxValue. Any fraction of a second is dropped from the output
            // text, and the text carries no offset.
            if (column.DbType == System.Data.DbType.DateTime || column.DbType == System.Data.DbType.DateTimeOffset || column.DbType == System.Data.DbType.Time)
            {
                DateTimeStyles style = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
                DateTime time = DateTime.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture, style);
                if (time > maxValue)
                    time = maxValue;
                time = time.Add(ExactTargetConnection.SessionLifetime);
                strValue = time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            return strValue;
        }
    }
}
