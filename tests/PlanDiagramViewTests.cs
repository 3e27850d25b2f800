using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Moq;
using Xunit;
using ProfilerElement = Devart.SytaTor.QueryProfiler.ProfilerElement;

namespace Tests
{
  // Part 005: the query profiler's own plan diagram view (the one 006's MySQL profiler control shows) draws a
  // profiling result's plan: MariaDB's ANALYZE JSON plan of my own, read by the plan model, becomes one operation box
  // for each node, linked to the node it feeds.
  public class PlanDiagramViewTests
  {
    const string Plan = "{\"query_block\":{\"select_id\":1,\"r_loops\":1,\"r_total_time_ms\":0.05,\"table\":{\"table_name\":\"prof_x\"," +
      "\"access_type\":\"ALL\",\"r_loops\":1,\"rows\":3,\"r_rows\":3,\"r_table_time_ms\":0.01,\"filtered\":100,\"r_filtered\":66.67," +
      "\"attached_condition\":\"prof_x.`name` > 'a'\"}}}";

    [Fact]
    public void ProfilingResultsPlan_IsDrawnAsLinkedOperationBoxes()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); // the shared host services
      var parser = typeof(ProfilerElement).Assembly.GetType("Devart.SytaTor.QueryProfiler.MySql.Internal.MariaDbJsonPlanParser", true);
      var plan = (IPlanViewModel)parser.GetMethod("Parse").Invoke(System.Activator.CreateInstance(parser), new object[] { Plan });
      using (var form = new Form())
      {
        var view = new PlanDiagramView(new Mock<IQueryProfilerControl>().Object, null) { Dock = DockStyle.Fill };
        form.Controls.Add(view);
        form.Show();
        view.ShowInfo(null, new ProfilerElement(ProfilerElementType.ExecutionPlan, plan), "SELECT name FROM prof_x");

        Assert.Same(plan, view.PlanViewModel);
        var diagram = (Devart.Diagram.Diagram)typeof(PlanDiagramView).GetField("_diagram", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        var models = ((IEnumerable)diagram.ModelService.RootModel.Children).Cast<object>().ToList();
        var boxes = models.OfType<PlanOperationModel>().ToList();
        Assert.Equal(3, boxes.Count); // the statement, its query block and the table scan
        Assert.Equal(2, models.OfType<PlanOperationLinkModel>().Count());
        Assert.Equal("prof_x", boxes.Select(b => b.BaseModel).Single(n => n.HasProperty("table_name")).GetProperty<string>("table_name"));
        Assert.IsType<PlanOperationModelController>(diagram.ControllerService.GetControllerForModel(boxes[0]));
      }
    }

    // A hint value word wider than the hint is split by characters, and each line takes every character that fits.
    [Fact]
    public void HintWordWiderThanTheLine_FillsEachLine()
    {
      var parserType = typeof(PlanOperationModel).Assembly.GetType("Devart.SytaTor.QueryProfiler.Diagram.Hints.TextLineParser", true);
      System.Func<string, int, int[]> lengths = (text, width) =>
      {
        var parser = System.Activator.CreateInstance(parserType, 15, new System.Drawing.Rectangle(0, 0, width + 2, 100));
        return ((IEnumerable)parserType.GetMethod("Parse").Invoke(parser, new object[] { text, Enumerable.Repeat(10, text.Length).ToArray() }))
          .Cast<object>().Select(l => (int)l.GetType().GetProperty("Length").GetValue(l)).ToArray();
      };
      Assert.Equal(new[] { 3, 3, 2 }, lengths("abcdefgh", 30)); // three characters of 10 pixels fit
      Assert.Equal(new[] { 1, 1, 1 }, lengths("abc", 10)); // one fits: the line still moves on
    }
  }
}
