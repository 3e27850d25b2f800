// A column of a Salesforce loader (written from SalesforceLoader's and ColumnMappingCollection's calls): the field it
// loads, its service type, whether it is the upsert key, or, for a lookup, the object and field that find the parent.
namespace Devart.Data.Salesforce
{
  using Devart.Common;

  internal sealed class ColumnMapping : ColumnBase
  {
    public ColumnMapping(string name, SalesforceType type)
      : this(name, type, false)
    {
    }

    public ColumnMapping(string name, SalesforceType type, bool externalId)
    {
      ParameterName = name;
      DataType = type;
      ExternalId = externalId;
    }

    public ColumnMapping(string name, string lookupObject, string lookupField)
      : this(name, SalesforceType.String)
    {
      LookupObject = lookupObject;
      LookupField = lookupField;
    }

    public string Name => ParameterName;
    public SalesforceType DataType { get; }
    public bool ExternalId { get; }
    public string LookupObject { get; }
    public string LookupField { get; }
    public bool IsLookup => !string.IsNullOrEmpty(LookupObject);
  }
}
