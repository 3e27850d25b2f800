// One column of a load: the field's name, its service type and whether it is the key; a lookup column names the
// parent relation, the referenced object and the field that finds the parent (written from SalesforceLoader's and
// SalesforceConnection's calls).
namespace Devart.Data.Salesforce
{
  internal sealed class BulkFieldInfo
  {
    public BulkFieldInfo(string name, SalesforceType dataType, bool isPrimary)
    {
      Name = name;
      DataType = dataType;
      IsPrimary = isPrimary;
    }

    public BulkFieldInfo(string name, string relationName, SalesforceType dataType, string lookupObject, string lookupField, bool polymorphic)
      : this(name, dataType, false)
    {
      RelationName = relationName;
      LookupObject = lookupObject;
      LookupField = lookupField;
      Polymorphic = polymorphic;
    }

    public string Name { get; }
    public SalesforceType DataType { get; }
    public bool IsPrimary { get; }
    public string RelationName { get; }
    public string LookupObject { get; }
    public string LookupField { get; }
    public bool Polymorphic { get; }
  }
}
