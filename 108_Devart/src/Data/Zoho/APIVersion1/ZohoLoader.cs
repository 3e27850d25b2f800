/*
 * Collects rows for a Zoho CRM module into an XML payload and sends them in batches for insert and
 * update, or one row at a time for delete. Open resolves the target module and checks the column
 * mappings, then starts the first payload. The caller sets each column with SetValue and ends each
 * row with FinishRow. SetValue writes FL elements into the current row builder, or for delete
 * keeps the row's id. FinishRow closes the row, moves it into the payload and calls SendBatch once
 * the batch is full. Close sends any leftover rows and raises one exception for every failed range
 * not already handled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Data;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Security;
using Devart.Data.Zoho;
using Newtonsoft.Json.Linq;
using System.Text;

using System.Data;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// Writes bulk data from .NET datatable objects to Zoho CRM.
  /// </summary>
  [ToolboxBitmap(typeof(ZohoLoader), "Images.ZohoLoader.bmp")]
  [DesignerSerializer("Devart.Data.Zoho.Design.ZohoLoaderSerializer, Devart.Data.Zoho.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.Zoho.Design.ZohoLoaderDesigner, Devart.Data.Zoho.Design")]
  [Description("DbLoader_Description")]
  internal sealed partial class ZohoLoader : DbLoader
  {
    public ZohoLoader() : this(String.Empty)
    {
    }

    public ZohoLoader(string connectionString)
        : this(connectionString, null)
    {
    }

    public ZohoLoader(string connectionString, ZohoConnection2 connection)
        : base(connectionString, connection)
    {
        // With a batch size of 100, FinishRow sends the payload after the 100th row, because
        // rowCounter then reaches 101.
        BatchSizeValue = 100;
    }

    public ZohoConnection2 Connection
    {
        get { return (ZohoConnection2)base.InternalConnection; }
        set { CheckAndChangeProperty("Connection");
            base.InternalConnection = value; }
    }

    public string TableName
    {
        get { return base.InternalTableName; }
        set { CheckAndChangeProperty("TableName"); base.InternalTableName = value; }
    }

    /// <summary>
    /// Set in Open from the connection, and read later for the entity model and for the time zone
    /// used on date-time values.
    /// </summary>
    private ZohoApi api;
    /// <summary>
    /// Payload for the current batch: the module's opening tag followed by every finished row. It
    /// stays null in delete mode.
    /// </summary>
    private StringBuilder soapXML;
    /// <summary>
    /// Holds the row that is still being filled. It begins with a numbered row tag and only joins
    /// soapXML in FinishRow.
    /// </summary>
    private StringBuilder objStr;

    /// <summary>
    /// Number of the row being built, starting at 1, so a value above 1 means finished rows are
    /// waiting to be sent.
    /// </summary>
    private int rowCounter;
    /// <summary>
    /// Id taken from the primary column in delete mode. FinishRow clears it after each row is sent.
    /// </summary>
    private string currentIDForDelete;

    /// <summary>
    /// Initializes options before bulk copy
    /// </summary>
    public override void Open()
    {
        // Repeated calls are no-ops until Close clears Initialized.
        if (Initialized)
            return;

        CheckRequiredParams();
        CheckTableName();

        api = (ZohoApi)Connection.Apis.APIList;

        base.TargetTable = (ModuleInfo)api.EntitiesModel.GetEntity(TableName);
        InternalMappings = new Mappings(TargetTable, Action);

        // With no mappings, AddFakeColumns is called instead of CheckMappings.
        if (Mappings.Count == 0)
            AddFakeColumns();
        else
            CheckMappings();

        if (Action == LoaderMode.Update || Action == LoaderMode.Delete)
        {
            // The target's single primary field must be one of the mapped columns, because update
            // and delete locate records by id only.
            if (!(TargetTable.Fields.SingleOrDefault(field => field.Primary) != null
            && Mappings.Contains(TargetTable.Fields.SingleOrDefault(field => field.Primary).Name)))
                throw new InvalidOperationException("Id field is required to update, and delete operations.");
        }

        rowCounter = 1;
        FailedRangesOfRows = new List<LoadResult>();

      // Delete sends rows one at a time from the id alone, so it never builds an XML payload.
      if (Action != LoaderMode.Delete)
      {
        soapXML = new StringBuilder(String.Format("<{0}>", ((ModuleInfo)TargetTable).ModuleName));
        objStr = new StringBuilder(String.Format("  <row no=\"{0}\">", rowCounter));
      }
      Initialized = true;
      EnableTypes = true;
    }

    public override void SetValue(int index, object value)
    {
      CheckInitialized();

      if (index < 0 || index >= Mappings.Count)
        throw new IndexOutOfRangeException(
            String.Format(Errors.ColunmWithIndexDoesNotExist, index.ToString()));

      var field = TargetTable.GetField(Mappings[index].TargetColumn);

      // Both null and DBNull count as no value.
      bool isNull = (value == null || value == DBNull.Value);
      switch (Action)
      {
        case LoaderMode.Insert:

            // Insert leaves out the primary key and any null columns, so the server assigns the id
            // and unset fields keep their defaults.
            if (!field.Primary && !isNull)
            {
                if (field.Name == "Product Details")
                    RewriteProductDetails(objStr, value);
                else
                    objStr.AppendLine(string.Format("    <FL val=\"{0}\"><![CDATA[{1}]]></FL>",
                        SecurityElement.Escape(field.Name), ZohoNameEncoder.EscapeForXmlString(GetColumnValue(field, value), false)));
            }
            break;

        case LoaderMode.Update:

            // Update sends the key under the fixed name Id instead of the field's own name. A null
            // key adds nothing to the row.
            if (field.Primary)
            {
                if (isNull)
                    break;
                objStr.AppendLine(String.Format("    <FL val=\"{0}\">{1}</FL>", "Id",
                              ZohoNameEncoder.EscapeForXmlString(GetColumnValue(field, value), false)));
            }
            else if (!isNull)
            {
                if (field.Name == "Product Details")
                    RewriteProductDetails(objStr, value);
                 else
                objStr.AppendLine(string.Format("    <FL val=\"{0}\"><![CDATA[{1}]]></FL>",
                     SecurityElement.Escape(field.Name), ZohoNameEncoder.EscapeForXmlString(GetColumnValue(field, value), false)));
            }
            else
                objStr.AppendLine(string.Format("    <FL val=\"{0}\" xsi:nil=\"true\" />",
                                            SecurityElement.Escape(field.Name)));
            break;

        case LoaderMode.Delete:

            // Delete only records the id. Every other column value is ignored.
            if (field.Primary)
            {
                if (!isNull)
                    currentIDForDelete = GetColumnValue(field, value);
            }
            break;
      }
    }

    /// <summary>
    /// Turns a JSON array of product objects into nested product elements numbered from 1. Only
    /// properties that the InvoiceProductDetails entity defines are written, and each is formatted
    /// by that entity's field type. Anything other than a JSON array ends in a FormatException.
    /// </summary>
    private void RewriteProductDetails(StringBuilder sb, object productDetailsList)
      {
          JArray jsonArray;
          try
          {
              jsonArray= JArray.Parse(productDetailsList.ToString());
          }
          catch
          {
              throw new System.FormatException("The value of the column \"Product Details\" has incorrect JSON format.");
          }

          sb.AppendLine(string.Format("    <FL val=\"Product Details\">", SecurityElement.Escape("Product Details")));

          int counter = 1;

          foreach (JObject pd in jsonArray)
          {
              sb.AppendLine(string.Format("      <product no=\"{0}\">", counter.ToString()));

              var o = api.EntitiesModel.GetEntity("InvoiceProductDetails");

              foreach (JProperty r in pd.Properties())
              {
                  if (o.ContainsField(r.Name) &&
                      r.Value != null)
                  {
                      sb.AppendLine(string.Format("        <FL val=\"{0}\"><![CDATA[{1}]]></FL>",
                          r.Name, ZohoNameEncoder.EscapeForXmlString(GetColumnValue(o.GetField(r.Name), r.Value), false)));
                  }
              }

              sb.AppendLine("      </product>");

              counter++;
          }
          sb.AppendLine("    </FL>");
      }

    public override void FinishRow()
    {
      CheckInitialized();
      switch (Action)
      {
        case LoaderMode.Insert:
        case LoaderMode.Update:

          // For these modules a RELATEDTOID field becomes SEID when SEMODULE is Leads, or
          // CONTACTID when it is Contacts. Both checks look at the original text, so if both
          // match, CONTACTID wins.
          if (TargetTable.Name == "Calls" || TargetTable.Name == "Tasks" || TargetTable.Name == "Events")
          {
              var str = objStr.ToString();
              if (str.Contains(@"<FL val=""RELATEDTOID"""))
              {
                  if (str.IndexOf(@"<FL val=""SEMODULE""><![CDATA[Leads]]>", StringComparison.OrdinalIgnoreCase) > 0)
                      objStr = new StringBuilder(str.Replace(@"<FL val=""RELATEDTOID""", @"<FL val=""SEID"""));
                  if (str.IndexOf(@"<FL val=""SEMODULE""><![CDATA[Contacts]]>", StringComparison.OrdinalIgnoreCase) > 0)
                      objStr = new StringBuilder(str.Replace(@"<FL val=""RELATEDTOID""", @"<FL val=""CONTACTID"""));
              }
          }

          if (Action == LoaderMode.Insert)
          {
              // Inserts into these modules get an empty Product Details list when the row has
              // none.
              if (TargetTable.Name == "PurchaseOrders" || TargetTable.Name == "SalesOrders" || TargetTable.Name == "Quotes" || TargetTable.Name == "Invoices")
                  if (!objStr.ToString().Contains(@"<FL val=""Product Details"">"))
                      objStr.AppendLine(@"    <FL val=""Product Details"">[]</FL>");
          }

          objStr.AppendLine("  </row>");
          soapXML.Append(objStr);

          // The next row tag is numbered before the size check, so the counter here is one more
          // than the number of rows waiting in the payload.
          objStr = new StringBuilder(String.Format("  <row no=\"{0}\">", ++rowCounter));

          if (rowCounter > BatchSize)
          {
            soapXML.AppendLine(string.Format("</{0}>", ((ModuleInfo)TargetTable).ModuleName));
            SendBatch();
            soapXML = new StringBuilder(string.Format("<{0}>", ((ModuleInfo)TargetTable).ModuleName));
            rowCounter = 1;
            objStr = new StringBuilder(String.Format("  <row no=\"{0}\">", rowCounter));
          }
          break;

        // Each delete is sent on its own. The counter is raised first so that it reads 2 for the
        // one row, then reset to 1.
        case LoaderMode.Delete:

            rowCounter++;
            SendBatch();
            rowCounter = 1;
            currentIDForDelete = null;
          break;

        default:
          throw new InvalidOperationException(String.Format("Invalid DataLoaderAction '{0}'", Action.ToString()));
      }
    }

    /// <summary>
    /// Turns a value into the text the payload expects, based on the field's DbType. Date values
    /// become yyyy-MM-dd. DateTime and Time values are parsed from strings when needed, moved from
    /// UTC into the API's time zone when one is set, and written as yyyy-MM-dd HH:mm:ss. Other
    /// values use invariant-culture text.
    /// </summary>
    string GetColumnValue(ColumnDefinition columnInfo, object columnValue)
    {
      string result;
      switch (columnInfo.DbType)
      {
        case System.Data.DbType.Date:
          result = ((DateTime)columnValue).ToString("yyyy-MM-dd");
          break;

        case System.Data.DbType.DateTime:
          if (columnValue is string)
          {
            DateTime value = DateTime.Parse((string)columnValue);
            columnValue = value;
          }
          if (api.TimeZone != null)
              columnValue = TimeZoneInfo.ConvertTimeFromUtc((DateTime)columnValue, api.TimeZone);
          result = ((DateTime)columnValue).ToString("yyyy-MM-dd HH:mm:ss");
          break;

        case System.Data.DbType.Time:
            if (columnValue is string)
            {
                DateTime value = DateTime.Parse((string) columnValue);
                columnValue = value;
            }
            if (api.TimeZone != null)
                columnValue = TimeZoneInfo.ConvertTimeFromUtc((DateTime) columnValue, api.TimeZone);
            result = ((DateTime) columnValue).ToString("yyyy-MM-dd HH:mm:ss");
            break;

        default:
          // For native type 13, spaces around each semicolon-separated item are trimmed. For
          // example, "a; b ;c" becomes "a;b;c". A value with no semicolon is left as it is.
          if (columnInfo.NativeType == 13)
          {
              string strValue = columnValue.ToString();
              string[] array = (strValue).Split(new[] { ';' });
              if (array.Length > 1)
                  columnValue = String.Join(";", array.Select(it => it.Trim(' ')).ToArray());
          }
          
          result = ((IConvertible)columnValue).ToString(CultureInfo.InvariantCulture);
          break;
      }
      return result;
    }

    public override void Close()
    {
      // Initialized is cleared before sending, so a failure here cannot lead to a second send of
      // the same batch.
      if (!Initialized)
        return;

      Initialized = false;

      try
      {
          // Rows are still waiting only when the counter has moved past 1. For delete, FinishRow
          // has already reset it, so nothing more is sent.
          if (rowCounter > 1)
          {
              if (Action != LoaderMode.Delete)
                  soapXML.AppendLine(string.Format("</{0}>", ((ModuleInfo)TargetTable).ModuleName));
              SendBatch();
          }

        // Failed ranges that the provider already handled are counted but not reported. Only the
        // others go into the BatchLoadException.
        LoadResult[] allExceptions = FailedRangesOfRows.Where(it => !it.HandledExceptionInProviders).ToArray();
        if (allExceptions.Length > 0)
          throw new BatchLoadException(FailedRangesOfRows.Count - allExceptions.Length, allExceptions);
      }
      catch (Exception exception)
      {
        // A BatchLoadException passes through unchanged, while any other error is wrapped with a
        // close-failure message.
        if (exception is BatchLoadException)
          throw;
        else
          throw new Exception(Errors.SalesforceLoader_CloseFailed, exception);
      }
    }

  }
}
