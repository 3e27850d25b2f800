using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using Devart.SytaTor;
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;
using Xunit;

namespace Tests
{
  // Parts 037/038: the plan diagram's hint. The hint of an operator of a saved plan of our own is built as
  // the diagram builds it (HintBuilder) and shown through the diagram's own tool tip controller, which lays its rows
  // out (stacked, all stretched to the widest) and places it at the cursor; its text wraps by measured widths.
  public class ProfilerHintTests
  {
    static readonly Assembly Studio = typeof(ProfilerElement).Assembly;
    const string Profiler = "Devart.SytaTor.SqlServer.Profiler.";

    const string Plan =
      "<ShowPlanXML xmlns='http://schemas.microsoft.com/sqlserver/2004/07/showplan' Version='1.5' Build='13.0.4001.0'><BatchSequence><Batch><Statements>" +
      "<StmtSimple StatementText='SELECT Id FROM dbo.Orders' StatementId='1' StatementType='SELECT' StatementSubTreeCost='0.0032853' StatementEstRows='3'>" +
      "<QueryPlan DegreeOfParallelism='1' CachedPlanSize='16'>" +
      "<RelOp NodeId='0' PhysicalOp='Index Scan' LogicalOp='Index Scan' EstimateRows='3' EstimateIO='0.003125' EstimateCPU='0.0001603' AvgRowSize='15' EstimatedTotalSubtreeCost='0.0032853' Parallel='0' EstimateRebinds='0' EstimateRewinds='0'>" +
      "<RunTimeInformation><RunTimeCountersPerThread Thread='0' ActualRows='2' ActualEndOfScans='1' ActualExecutions='1'/></RunTimeInformation>" +
      "<IndexScan Ordered='0'><Object Database='[Shop]' Schema='[dbo]' Table='[Orders]' Index='[IX_Orders_Customer]' IndexKind='NonClustered'/></IndexScan></RelOp>" +
      "</QueryPlan></StmtSimple></Statements></Batch></BatchSequence></ShowPlanXML>";

    static object Call(string type, string method, params object[] args)
    {
      return Studio.GetType(Profiler + type, true).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }

    static object Operator()
    {
      object plan = Call("MsSqlProfiler", "ReadPlan", Plan);
      object statement = plan.GetType().GetMethod("GetStatement").Invoke(plan, new object[] { 1 });
      ProfilerElement element = (ProfilerElement)Call("MsSqlProfiler", "CreateProfilerElement", plan, statement, null);
      object root = element.FindElement("Plan Tree").Data;
      return ((IList)root.GetType().GetMethod("GetChildNodes").Invoke(root, null))[0];
    }

    [Fact]
    public void OperatorHint_IsShownByTheDiagramsController_WithItsRowsStackedAndStretchedToTheWidest()
    {
      object scan = Operator();
      Assert.True((bool)Call("HintBuilder", "CanBuild", scan));
      SuperToolTip hint = (SuperToolTip)Call("HintBuilder", "Build", scan);
      ToolTipController controller = (ToolTipController)Activator.CreateInstance(Studio.GetType(Profiler + "ToolTipControllerDiagram", true), true);
      controller.ShowHint(new ToolTipControlInfo { Object = scan, SuperTip = hint, ToolTipType = ToolTipType.SuperTip, Interval = 500 });

      Assert.Same(scan, controller.ActiveObject);
      SuperToolTip shown = ((ToolTipViewInfoSuperTip)controller.ViewInfo).SuperTip;
      Assert.NotSame(hint, shown); // the controller's own diagram tip, a copy
      Assert.Equal("SuperToolTipDiagram", shown.GetType().Name);
      string[] kinds = Array.ConvertAll(shown.Items.ToArray(), i => i.GetType().Name);
      Assert.Equal("ToolTipTitleDiagram", kinds[0]);
      Assert.Equal("Index Scan (NonClustered)", ((ToolTipItem)shown.Items[0]).Text);
      Assert.Contains("ToolTipEmptyItem", kinds);
      int firstProperty = Array.IndexOf(kinds, "ToolTipPropertyItem");
      Assert.Equal(3, kinds.Length - firstProperty); // actual rows, estimated rows, subtree cost; the plan gives no operator cost
      Assert.EndsWith(" 2", ((ToolTipItem)shown.Items[firstProperty]).Text); // the actual rows
      Assert.EndsWith(" 3", ((ToolTipItem)shown.Items[firstProperty + 1]).Text); // the estimated rows

      int width = 0, bottom = -1;
      foreach (BaseToolTipItem item in shown.Items)
      {
        Rectangle bounds = item.ViewInfo.Bounds;
        Assert.True(bounds.Top > bottom, "rows overlap");
        bottom = bounds.Bottom;
        width = Math.Max(width, bounds.Width);
      }
      foreach (BaseToolTipItem item in shown.Items)
        Assert.Equal(width, item.ViewInfo.Bounds.Width);
      Assert.InRange(width, 1, 400); // the diagram tip's widest
      Rectangle window = controller.ViewInfo.Bounds;
      Assert.True(window.Width > width && window.Height > bottom);
      Assert.False(window.Contains(Cursor()), "the hint covers the cursor");

      controller.HideHint();
      Assert.Null(controller.ActiveObject);
    }

    static Point Cursor()
    {
      return System.Windows.Forms.Cursor.Position;
    }

    static IList Lines(string text, int width, int charWidth)
    {
      object builder = Activator.CreateInstance(Studio.GetType(Profiler + "TextLineBuilder", true), 10, new Rectangle(0, 0, width + 2, int.MaxValue));
      int[] widths = new int[text.Length];
      for (int i = 0; i < widths.Length; i++)
        widths[i] = charWidth;
      return new ArrayList((ICollection)builder.GetType().GetMethod("CreateLines").Invoke(builder, new object[] { text, widths }));
    }

    static string Text(string text, IList lines)
    {
      var parts = new System.Collections.Generic.List<string>();
      foreach (object line in lines)
      {
        var l = (DevExpress.Utils.Text.TextLine)line;
        parts.Add(text.Substring(l.Position, l.Length));
      }
      return string.Join("|", parts);
    }

    [Fact]
    public void HintText_WrapsAtWordsByTheMeasuredWidths_CutsAWordWiderThanTheLine_AndBreaksAtNewLines()
    {
      const string words = "aaa bbb ccc";
      Assert.Equal("aaa|bbb|ccc", Text(words, Lines(words, 42, 7))); // "aaa bbb" is 49 wide
      Assert.Equal("aaa bbb ccc", Text(words, Lines(words, 77, 7)));
      const string longWord = "abcdefghij";
      Assert.Equal("abcdef|ghij", Text(longWord, Lines(longWord, 42, 7))); // six fit
      const string breaks = "ab\ncd";
      Assert.Equal("ab|cd", Text(breaks, Lines(breaks, 100, 7)));
    }
  }
}
