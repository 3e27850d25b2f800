using Newtonsoft.Json.Linq;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Reads the custom fields of customers or of their addresses (080 VirtualQuery, tables CustomerCustomFields and
  /// CustomerAddressCustomFields): pages the parent rows and hands out one row a field of each parent's "form_fields",
  /// with the parent's keys and the id "{parent id}-{field name}" that FieldParameter.SplitOnDash splits again.
  /// A name taken from such an id (the request's DefaultValue) keeps only that field.
  /// </summary>
  internal class CustomerAddressPager : RestDataReader
  {
    public CustomerAddressPager(FieldParameter request, IParameterCollection parameters, BigcommerceTable table, BigcommerceConnection connection, ColumnInfoCollection columns)
      : base(request, parameters, table, connection, columns)
    {
    }

    protected override JArray ReadPage()
    {
      JArray rows = new JArray();
      string name = request.DefaultValue as string;
      bool ofAddress = table.Name == "CustomerAddressCustomFields";
      foreach (JToken parent in ReadRows())
      {
        JArray fields = parent["form_fields"] as JArray;
        if (fields == null)
          continue;
        foreach (JToken field in fields)
        {
          if (!string.IsNullOrEmpty(name) && (string)field["name"] != name)
            continue;
          JObject row = new JObject();
          row["id"] = (string)parent["id"] + "-" + (string)field["name"];
          row["customer_id"] = ofAddress ? parent["customer_id"] : parent["id"];
          if (ofAddress)
            row["customer_address_id"] = parent["id"];
          row["name"] = field["name"];
          row["value"] = field["value"];
          rows.Add(row);
        }
      }
      return rows;
    }
  }
}
