// The value of one column for the row that a Salesforce loader is setting: set by SetParameterValue, sent by the batch
// processor and reset for the next row (written from SalesforceLoader's calls).
namespace Devart.Data.Salesforce
{
  internal struct BulkFieldValue
  {
    public object Value;
    public bool IsSet;

    public void Reset()
    {
      Value = null;
      IsSet = false;
    }
  }
}
