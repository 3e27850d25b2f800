/*
 * Renders parameter values as XML row elements for a module's write calls. The full constructor
 * records the module name and pairs each target column with the name of the parameter holding its
 * value. For an UPDATE, it also records the parameter that holds the record id from the WHERE
 * clause. WriteIndexedRow emits one FL element per column. It handles related-record columns, a
 * JSON product list and ';'-separated values as special cases. FormatLiteral converts date-time
 * values from UTC to the configured time zone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Data.Expressions;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Devart.Data.Zoho.APIVersion1
{
  internal sealed class XmlRowWriter : SqlLiteralFormatter
  {
    private System.TimeZoneInfo timeZone;
    private string moduleName;
    private List<KeyValuePair<ColumnDefinition, string>> columns;
    private string idParameter;

    /// <summary>
    /// This constructor sets only the time zone, leaving the module name, columns and id parameter
    /// unset.
    /// </summary>
    internal XmlRowWriter(System.TimeZoneInfo timeZone, IParameterCollection
parameters)
      : base(parameters)
    {
      this.timeZone = timeZone;
    }

    internal XmlRowWriter(System.TimeZoneInfo timeZone, IParameterCollection parameters, ISchemaProvider
table, Devart.Data.Expressions.SqlUpdateStatementBase statement)
      : base(parameters)
    {
      if (statement == null)
        throw new System.ArgumentNullException();

      this.timeZone = timeZone;

      if (statement.Type == SqlNodeType.Update)
      {
        // Requires the WHERE to be a binary node whose right operand is a parameter. Any other
        // shape fails a cast with InvalidCastException.
        string key = ((SqlParameter)((SqlBinary)((SqlUpdate)statement).Where).Right).Name;
        this.idParameter = parameters[key].Name;
      }

      moduleName = ((ModuleInfo)table).ModuleName;
      this.columns = new List<KeyValuePair<ColumnDefinition, string>>();

      // Columns and Values are paired by position, and every value must be a parameter node.
      for (int i = 0; i < statement.Columns.Count; ++i)
      {
        ColumnDefinition key = (ColumnDefinition)table.GetTable(statement.Columns[i].Name);
        string val = ((SqlParameter)statement.Values[i]).Name;
        this.columns.Add(new KeyValuePair<ColumnDefinition, string>(key, val));
      }
    }

    internal override string DateTimeFormat() { return "yyyy-MM-dd HH:mm:ss"; }
    /// <summary>
    /// An empty quote mark writes literals unquoted, since they are placed inside CDATA or element
    /// text.
    /// </summary>
    internal override string QuoteMark() { return string.Empty; }

    internal string WriteRow(IParameterCollection row)
    {
      return "<" + moduleName + ">" + WriteIndexedRow(row, 1) + "</" + moduleName + ">";
    }

    internal string WriteIndexedRow(IParameterCollection row, int rowNumber)
    {
      IParameter v = null;

      StringBuilder sb = new StringBuilder();

      sb.AppendLine(string.Format(
          @"  <row no=""{0}"">", rowNumber.ToString()));

      // The record id is written first, and only for updates.
      if (idParameter != null)
        sb.AppendLine(string.Format(
            @"    <FL val=""{0}"">{1}</FL>"
            , "Id"
            , DataUtilities.ToXmlSafeString((string)row[this.idParameter].Value, false)));

      bool hasProductDetails = false;
      foreach (KeyValuePair<ColumnDefinition, string> nm in this.columns)
      {
        string name = nm.Key.Name;

        v = row[nm.Value];

        object value = v.Value;

        // For updates, a null is sent as xsi:nil so the field is cleared. For inserts, null
        // columns are simply omitted.
        if (value == null)
        {
          if (idParameter != null)
            sb.AppendLine(string.Format(@"    <FL val=""{0}"" xsi:nil=""true"" />", SecurityElement.Escape(name)));
        }
        else
        {
          // For these three modules, RELATEDTOID is renamed according to the SEMODULE column's
          // value in the same row: "Contacts" gives CONTACTID and any other value gives SEID. The
          // rename happens only when SEMODULE is one of the updated columns.
          if ((moduleName == "Calls" || moduleName == "Tasks" || moduleName == "Events") && name == "RELATEDTOID" && this.columns.Exists(x => x.Key.Name == "SEMODULE"))
          {
            object mod = row[this.columns.First(x => x.Key.Name == "SEMODULE").Value].Value;
            if (Object.Equals(mod, "Contacts"))
              name = "CONTACTID";
            else
              name = "SEID";
          }

          if (name == "Product Details")
          {
            JArray arr = null;
            try
            {
              // Any parse failure is rethrown as FormatException naming the column. Array elements
              // that are not objects fail the cast in the foreach below.
              arr = JArray.Parse(value.ToString());
            }
            catch
            {
              throw new System.FormatException(string.Format("The value of the column {0} has incorrect JSON format.", nm.Key.Name));
            }
            sb.AppendLine(string.Format(@"    <FL val=""Product Details"">"));
            int i = 1;
            foreach (JObject jObject in arr)
            {
              sb.AppendLine(string.Format(@"      <product no=""{0}"">", i.ToString()));
              // Product properties are written only if the product-details metadata knows them and
              // they are non-null. Each is formatted by that metadata column's DbType.
              ISchemaProvider productDetailsTable = nm.Key.Table.Metadata.GetColumn("InvoiceProductDetails");
              foreach (JProperty prop in jObject.Properties())
                if (productDetailsTable.HasTable(prop.Name) && prop.Value != null)
                  sb.AppendLine(string.Format(@"        <FL val=""{0}""><![CDATA[{1}]]></FL>", SecurityElement.Escape(prop.Name), DataUtilities.ToXmlSafeString(FormatLiteral(productDetailsTable.GetTable(prop.Name).DbType, prop.Value), false)));
              sb.AppendLine(@"      </product>");
              i++;
            }
            sb.AppendLine(@"    </FL>");
            hasProductDetails = true;
          }
          else
          {
            // For the column at ordinal 13, the pieces between ';' are trimmed of spaces. For
            // example, "a ; b" becomes "a;b", while a value without ';' is left as is.
            if (value != null && nm.Key.Ordinal == 13)
            {
              string[] arr = value.ToString().Split(new char[] { ';' });
              if (arr.Length > 1)
              {
                value = string.Join(";", arr.Select(s => s.Trim(new char[] { ' ' })).ToArray());
              }
            }
            sb.AppendLine(string.Format(
            @"    <FL val=""{0}""><![CDATA[{1}]]></FL>"
            , SecurityElement.Escape(name)
            , DataUtilities.ToXmlSafeString(FormatLiteral(v.DbType, value), false)));
          }
        }
      }
      // Inserts into these four modules that supply no product list get an empty "[]" list.
      if (idParameter == null && !hasProductDetails)
      {
        if (this.moduleName == "PurchaseOrders" || this.moduleName == "SalesOrders" || this.moduleName == "Quotes" || this.moduleName == "Invoices")
          sb.AppendLine(string.Format(@"    <FL val=""{0}"">{1}</FL>", "Product Details", "[]"));
      }
      sb.AppendLine("  </row>");

      return sb.ToString();
    }

    /// <summary>
    /// A null formats as an empty string. String values are parsed with DateTime.Parse. DateTime
    /// and Time values are shifted from UTC when a time zone is set, while Date values are not.
    /// Example: with a zone at UTC+3, 10:00 UTC is written as 13:00.
    /// </summary>
    internal override string FormatLiteral(DbType dbType, object value)
    {
      if (value == null)
        return string.Empty;

      switch (dbType)
      {
        case DbType.Date:
          if (value is string)
            value = DateTime.Parse((string)value);
          return ((DateTime)value).ToString(DateFormat());
        case DbType.DateTime:
        case DbType.DateTime2:
          if (value is string)
            value = DateTime.Parse((string)value);
          if (timeZone != null)
            value = System.TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, timeZone);
          return ((DateTime)value).ToString(DateTimeFormat());
        case DbType.Time:
          if (value is string)
            value = DateTime.Parse((string)value);
          if (timeZone != null)
            value = System.TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, timeZone);
          return ((DateTime)value).ToString(TimeFormat());
        default:
          return base.FormatLiteral(dbType, value);
      }
    }
  }
}
