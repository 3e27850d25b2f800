/*
 * Builds the SQL Server list of keyword groups for the shared highlight controller. Each
 * HighlightItem carries a group number, a position of Left, Mid or Right, and the token ids that
 * may fill that position. Items that share a group number form one pair or triple.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Devart.Shell.TextEditor;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.SqlServer {
  internal class SqlHighlightController : HighlightController {
    public SqlHighlightController(IZalbeLiaWindowHost host,
      IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager)
      : base(host, environment, hostManager) {
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
      Justification = "Cannot be less, considering the nature of the method."), 
    SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
      Justification = "Cannot be less, considering the nature of the method.")]
    protected override IList<HighlightItem> GetHighlightBlocks() {
      // Items are added in group order 1 to 4, and WHEN and THEN appear in groups 1, 3 and 4, each
      // time with a different token set.
      List<HighlightItem> result = new List<HighlightItem>();
      result.Add(new HighlightItem(1, ItemLocation.Left, new int[] { (int)TokenID.WHEN }));
      result.Add(new HighlightItem(1, ItemLocation.Right, new int[] { (int)TokenID.THEN }));

      // CASE is paired with ELSE and END in group 2, whereas WHEN...THEN has its own group 1.
      result.Add(new HighlightItem(2, ItemLocation.Left, new int[] { (int)TokenID.CASE }));
      result.Add(new HighlightItem(2, ItemLocation.Mid, new int[] { (int)TokenID.ELSE }));
      result.Add(new HighlightItem(2, ItemLocation.Right, new int[] { (int)TokenID.END }));
      // Groups 3 and 4 list two token ids per position: WHEN or ELSEIF on the left against THEN or
      // ELSEIF on the right, and WHEN or IF against THEN or IF.
      result.Add(new HighlightItem(3, ItemLocation.Left, new int[] { (int)TokenID.WHEN, (int)TokenID.ELSEIF }));
      result.Add(new HighlightItem(3, ItemLocation.Right, new int[] { (int)TokenID.THEN, (int)TokenID.ELSEIF }));
      result.Add(new HighlightItem(4, ItemLocation.Left, new int[] { (int)TokenID.WHEN, (int)TokenID.IF }));
      result.Add(new HighlightItem(4, ItemLocation.Right, new int[] { (int)TokenID.THEN, (int)TokenID.IF }));
      return result;
    }
  }
}
