using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.QueryProfiler;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Xunit;
using ProfilerElement = Devart.SytaTor.QueryProfiler.ProfilerElement;
using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement;
using SqlProfilerStatusControl = Devart.SytaTor.QueryProfiler.SqlProfilerStatusControl;
using SqlProfilerControl = Devart.SytaTor.QueryProfiler.SqlProfilerControl;

namespace Tests
{
  // Part 005: the query profiler's own control (the base of 006's MySQL profiler controls) keeps the runs added
  // to it in its history tree and shows a run's status variables in its status view; with two results to compare, the
  // latest two runs' values stand side by side, each column named by its run.
  public class QueryProfilerControlTests
  {
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static ProfilerHistoryElement Run(int minute, string selects, string cost = null)
    {
      var status = new DataTable("Status");
      status.Columns.Add("variable_name");
      status.Columns.Add("value");
      status.Rows.Add("Com_select", selects);
      status.Rows.Add("Handler_read_rnd_next", "4");
      if (cost != null)
        status.Rows.Add("Last_query_cost", cost);
      return new ProfilerHistoryElement("SELECT name FROM prof_x", new DateTime(2026, 12, 15, 15, minute, 0), 0.25f, null,
        new[] { new ProfilerElement(ProfilerElementType.Status, status) });
    }

    [Fact]
    public void AddedRuns_AreShownInTheStatusView_AndTheLatestTwoCompared()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); // the shared host services
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Moq.Mock<IAnalyticsService>().Object);
      using (var form = new Form())
      {
        var control = new SqlProfilerControl(new IocContainer()) { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        control.AddItem(Run(1, "1"));
        var view = (SqlProfilerStatusControl)typeof(SqlProfilerControl).GetProperty("CurrentElementView", Private).GetValue(control);
        var grid = (ColumnView)typeof(Devart.SytaTor.SqlProfilerStatusControl).GetField("dgVariablesView", Private).GetValue(view);
        Assert.Equal(2, ((DataTable)grid.GridControl.DataSource).Rows.Count);

        typeof(SqlProfilerControl).GetField("historyAmount", Private).SetValue(control, 2);
        ProfilerHistoryElement second = Run(2, "2");
        control.AddItem(second);
        GridColumn[] values = grid.Columns.Cast<GridColumn>().Where(c => c.Visible && c.FieldName.StartsWith("value")).ToArray();
        Assert.Equal(2, values.Length);
        Assert.Contains(values, c => c.Tag == second && c.Caption == control.GetHistoryElementName(second));
        DataRow selects = ((DataTable)grid.GridControl.DataSource).Select("variable_name = 'Com_select'").Single();
        Assert.Equal(new object[] { "1", "2" }, values.Select(c => selects[c.FieldName]).OrderBy(v => v).ToArray());
      }
    }

    // A status value that differs between two runs and is no integer (MariaDB's Last_query_cost) is compared and
    // marked as different, instead of failing the comparison.
    [Fact]
    public void TwoRunsWhoseStatusHoldsADecimalValue_AreComparedWithThatRowMarkedDifferent()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Moq.Mock<IAnalyticsService>().Object);
      using (var form = new Form())
      {
        var control = new SqlProfilerControl(new IocContainer()) { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        typeof(SqlProfilerControl).GetField("historyAmount", Private).SetValue(control, 2);
        control.AddItem(Run(1, "1", "1.399000"));
        control.AddItem(Run(2, "1", "2.599000"));
        var view = (SqlProfilerStatusControl)typeof(SqlProfilerControl).GetProperty("CurrentElementView", Private).GetValue(control);
        var grid = (ColumnView)typeof(Devart.SytaTor.SqlProfilerStatusControl).GetField("dgVariablesView", Private).GetValue(view);
        DataRow cost = ((DataTable)grid.GridControl.DataSource).Select("variable_name = 'Last_query_cost'").Single();
        Assert.Equal(new object[] { "1.399000", "2.599000" }, new[] { cost["value1"], cost["value2"] }.OrderBy(v => v).ToArray());
        Assert.Contains(ProfilerDifference.Any, ((System.Collections.Generic.IDictionary<int, ProfilerDifference>)cost["IsDifferent"]).Values);
      }
    }

    // The print preview of a run (File > Print with the profiler view active) closes on Escape and on its Close button,
    // and gives the window back.
    [Fact]
    public void ThePrintPreviewOfARun_ClosesOnEscapeAndOnItsCloseButton()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      if (ServiceManager.TryGetService<IAnalyticsService>() == null)
        ServiceManager.RegisterService(typeof(IAnalyticsService).GUID, id => new Moq.Mock<IAnalyticsService>().Object);
      Moq.Mock.Get(ServiceManager.Options).Setup(o => o.GetValue("Text", "TabSize")).Returns(4);
      using (var form = new Form())
      using (var timer = new Timer { Interval = 1000 })
      {
        var control = new SqlProfilerControl(new IocContainer()) { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        control.AddItem(Run(1, "1"));
        var view = (SqlProfilerStatusControl)typeof(SqlProfilerControl).GetProperty("CurrentElementView", Private).GetValue(control);
        bool escape = true;
        int presses = 0;
        timer.Tick += delegate
        {
          Form preview = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Print preview");
          if (preview == null)
            return;
          if (++presses > 3)
            preview.Close(); // not closed by the key or the button: the test fails below
          else if (escape) // with no window manager the key goes to the window under the pointer
            using (var xdotool = System.Diagnostics.Process.Start("xdotool", $"mousemove {preview.Left + preview.Width / 2} {preview.Top + preview.Height / 2} key Escape"))
              xdotool.WaitForExit();
          else
            ((Button)preview.CancelButton).PerformClick();
        };
        timer.Start();
        view.Print();
        Assert.InRange(presses, 1, 3); // the preview may be shown only after the first press
        escape = false;
        presses = 0;
        view.Print();
        Assert.Equal(1, presses);
      }
    }
  }
}
