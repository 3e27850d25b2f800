using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// The API 1 Users reader's other half: all users in one page, each user's attributes handed out
  /// under the Users table's columns (its id as USERID, its text as Name).
  /// </summary>
  partial class ZohoRecordReader
  {
    protected override bool LoadNextPage()
    {
      JToken answer = options.Request(options.BaseUrl + "/crm/private/json/Users/getUsers?type=AllUsers&scope=crmapi");
      JToken[] users = ZohoMetadataLoader.Rows(answer["users"]?["user"]).ToArray();
      _rows = new JArray(users.Select(ToRecord));
      rowCount = users.Length;
      position = -1;
      hasMorePages = false;
      return users.Length > 0;
    }

    private JObject ToRecord(JToken user)
    {
      JObject record = new JObject();
      foreach (JProperty property in ((JObject)user).Properties())
      {
        string name = property.Name == "id" ? "USERID" : property.Name == "content" ? "Name" : Schema.Select(f => f.Name).FirstOrDefault(f => string.Equals(f, property.Name, System.StringComparison.OrdinalIgnoreCase));
        if (name != null)
          record[name] = property.Value;
      }
      return record;
    }
  }
}
