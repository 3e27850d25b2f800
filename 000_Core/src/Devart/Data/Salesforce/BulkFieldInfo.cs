// One column of a bulk batch: the field's name, its service type and whether it is the key (written from SalesforceConnection's CreateBatches).
namespace Devart.Data.Salesforce
{
  internal sealed class BulkFieldInfo
  {
    public BulkFieldInfo(string name, string type, bool primary)
    {
      Name = name;
      Type = type;
      Primary = primary;
    }

    public string Name { get; }
    public string Type { get; }
    public bool Primary { get; }
  }
}
