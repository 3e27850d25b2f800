// A Salesforce destination's input column (written from SalesforceDestination's calls): 080's ColumnInfo and how the
// column's relationship is updated, with the referenced object and its field for a lookup by external id.
namespace Devart.SSIS.Salesforce
{
  using Devart.SSIS.SqlShim;

  internal sealed class SalesforceColumnInfo : ColumnInfo
  {
    public RelationshipUpdateType RelType;
    public string ExternalFieldName;
    public string ReferenceObject;
  }
}
