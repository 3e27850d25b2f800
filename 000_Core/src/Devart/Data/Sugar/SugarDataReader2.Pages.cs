using Newtonsoft.Json.Linq;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The paging half of 105's SugarDataReader2 that no file holds: the reader starts before its first page,
  /// and each page is the service's answer to the select's request from the current offset (LoadPage):
  /// its "records", and "next_offset" where the next page starts (-1 after the last).
  /// </summary>
  internal partial class SugarDataReader2
  {
    private void Initialize()
    {
      position = -1;
      rowCount = 0;
      hasMorePages = true;
    }

    protected override bool LoadNextPage()
    {
      JObject page = LoadPage(offset, pageSize);
      JArray records = page == null ? null : page["records"] as JArray;
      _rows = records ?? new JArray();
      rowCount = _rows.Count;
      position = -1;
      JToken next = page == null ? null : page["next_offset"];
      offset = next == null || next.Type != JTokenType.Integer ? -1 : (int)next;
      hasMorePages = offset >= 0 && rowCount > 0;
      return rowCount > 0;
    }
  }
}
