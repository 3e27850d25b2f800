using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Devart.Shell;
using Devart.SytaTor;
using Xunit;

namespace Tests
{
  // Part 006: the MySQL profiler's history is saved to a file and loaded again through its serializer
  // (on the studio's SqlProfilerHistorySerializer): results oldest first, with their SQL, duration, status
  // properties and plan rows, the MySQL columns read back as bool and decimal.
  public class QueryProfilerHistoryFileTests
  {
    static ProfilerHistoryElement Result(string sql, int minute, float duration, decimal rowTime)
    {
      var properties = new DataTable("Properties");
      properties.Columns.Add("Name");
      properties.Columns.Add("Value");
      properties.Columns.Add("StatusGlobal", typeof(bool));
      properties.Rows.Add("Handler_read_rnd_next", "42", true);
      var plan = new DataTable("ExecutionPlan");
      plan.Columns.Add("Status");
      plan.Columns.Add("duration", typeof(decimal));
      plan.Columns.Add("percentage", typeof(decimal));
      plan.Rows.Add("executing", rowTime, 100m);
      return new ProfilerHistoryElement(sql, new DateTime(2026, 12, 15, 4, minute, 0), duration, properties,
        new[] { new ProfilerElement("ExecutionPlan", plan), new ProfilerElement("Comment", plan.Copy()) });
    }

    [Fact]
    public void MySqlHistory_SavedAndLoaded_KeepsEachResultOldestFirst_WithTypedStatusAndTimingColumns()
    {
      var serializer = (SqlProfilerHistorySerializer)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType(
        "Devart.SytaTor.QueryProfiler.MySql.MySqlProfilerHistorySerializer", true), true);
      var text = new StringWriter();
      using (XmlWriter writer = XmlWriter.Create(text))
        serializer.Save(new[] { Result("select * from emp", 30, 0.25f, 0.000125m), Result("select 1", 10, 0.5f, 0.5m) }, writer);

      List<ProfilerHistoryElement> loaded = serializer.Load(XmlReader.Create(new StringReader(text.ToString()))).ToList();

      Assert.Equal(new[] { "select 1", "select * from emp" }, loaded.Select(r => r.SqlText));
      Assert.Equal(new DateTime(2026, 12, 15, 4, 30, 0), loaded[1].Date);
      Assert.Equal(0.25f, loaded[1].Duration);
      Assert.Equal(true, loaded[1].Properties.Rows[0]["StatusGlobal"]);
      Assert.Equal("42", loaded[1].Properties.Rows[0]["Value"]);
      Assert.Equal(new[] { "ExecutionPlan", "Comment" }, loaded[1].Elements.Select(e => e.Name)); // each table is restored (a JSON plan is not)
      ProfilerElement plan = loaded[1].Elements[0];
      Assert.Equal(0.000125m, ((DataTable)plan.Data).Rows[0]["duration"]);
      Assert.Equal("executing", ((DataTable)plan.Data).Rows[0]["Status"]);
    }
  }
}
