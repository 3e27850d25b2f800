using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// SQL Server's blocks for the completion's block highlighting and navigation (the SQL provider's
  /// IHighlightBlocksContainer): BEGIN ... END, CASE WHEN ... THEN ... ELSE ... END and IF ... ELSE, by
  /// SqlServerSyntaxSchema's token numbers. Group 0 holds every group's items, which the base searches.
  /// </summary>
  public class SqlServerHighlightBlocksContainer : HighlightBlocksContainer
  {
    private readonly List<HighlightItem> items = new List<HighlightItem>
    {
      Item(1, ItemLocation.NodeStart, "begin"), Item(1, ItemLocation.NodeEnd, "end"),
      Item(2, ItemLocation.NodeStart, "case"), Item(2, ItemLocation.SubNodeStart, "when"), Item(2, ItemLocation.SubNodeStart, "then"),
      Item(2, ItemLocation.SubNodeStart, "else"), Item(2, ItemLocation.NodeEnd, "end"),
      Item(3, ItemLocation.NodeStart, "if"), Item(3, ItemLocation.SubNodeStart, "else")
    };

    private static HighlightItem Item(int groupId, ItemLocation location, string keyword)
    {
      return new HighlightItem(groupId, location, SqlServerSyntaxSchema.Instance.GetTokenNumber(keyword));
    }

    public override IEnumerable<HighlightItem> GetHighlightBlocks(int groupId)
    {
      return groupId == 0 ? this.items : this.items.Where(item => item.GroupId == groupId);
    }
  }
}
