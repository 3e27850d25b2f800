using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using RowComparisonDelegate = Devart.SytaTor.QueryProfiler.RowComparisonDelegate;
using ProfilerElement = Devart.SytaTor.QueryProfiler.ProfilerElement;
using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement;
using SqlProfiler = Devart.SytaTor.QueryProfiler.SqlProfiler;
using SqlProfilerHistory = Devart.SytaTor.QueryProfiler.SqlProfilerHistory;
using Xunit;

namespace Tests
{
  // Issue 20: the query profiler keeps its results in a history with a capacity (the oldest go first), and compares
  // two profiling results by merging their tables on a key column, one value column per result and the differences.
  public class QueryProfilerTests
  {
    private static ProfilerHistoryElement Result(string sql, int minute, float duration)
    {
      return new ProfilerHistoryElement(sql, new DateTime(2026, 12, 13, 22, minute, 0), duration, null,
        new IQueryProfilerElement[] { new ProfilerElement(ProfilerElementType.Plan, sql) });
    }

    private static DataTable StatusTable(params object[] namesAndValues)
    {
      DataTable table = new DataTable();
      table.Columns.Add(SqlProfiler.ColumnNameStatusName, typeof(string));
      table.Columns.Add(SqlProfiler.ColumnNameStatusValue, typeof(int));
      for (int i = 0; i < namesAndValues.Length; i += 2)
        table.Rows.Add(namesAndValues[i], namesAndValues[i + 1]);
      return table;
    }

    [Fact]
    public void History_KeepsTheNewestResultsUpToItsCapacity_AndTellsOfEachChange()
    {
      SqlProfilerHistory history = new SqlProfilerHistory(null) { Capacity = 2 };
      int changes = 0;
      history.Changed += (s, e) => changes++;
      ProfilerHistoryElement first = Result("select 1", 1, 0.5f), second = Result("select 2", 2, 0.25f), third = Result("select 3", 3, 1f);

      history.Add(first);
      history.Add(second);
      history.Add(third);

      Assert.Equal(new IQueryProfilerElement[] { second, third }, history);
      Assert.Equal(3, changes);
      Assert.Same(third, third.Elements[0].Parent);
      Assert.Equal(-1, ProfilerHistoryElement.CompareByDateAscending(second, third));
    }

    [Fact]
    public void History_LoweredCapacityTrimsOnce_ClearOfAnEmptyHistoryTellsNothing()
    {
      SqlProfilerHistory history = new SqlProfilerHistory(null);
      history.AddRange(new IQueryProfilerElement[] { Result("a", 1, 1), Result("b", 2, 1), Result("c", 3, 1) });
      int changes = 0;
      history.Changed += (s, e) => changes++;

      history.Capacity = 1;
      Assert.Equal(1, history.Count);
      Assert.Equal(1, changes);

      history.Clear();
      history.Clear();
      Assert.Equal(0, history.Count);
      Assert.Equal(2, changes);
    }

    [Fact]
    public void Compare_MergesTwoResultsOnTheKey_OneValueColumnEach_DifferencesAgainstTheFirst()
    {
      DataTable before = StatusTable("Handler_read_next", 10, "Select_scan", 1);
      DataTable after = StatusTable("Handler_read_next", 4, "Sort_rows", 7);
      RowComparisonDelegate compare = (key, x, y) =>
        x == null || y == null || x is DBNull || y is DBNull ? ProfilerDifference.Nonsignificant
        : (int)x > (int)y ? ProfilerDifference.Greater : (int)x < (int)y ? ProfilerDifference.Lesser : ProfilerDifference.Nonsignificant;

      DataTable merged = SqlProfiler.MergeTablesForComparison(new[] { before, after }, new[] { "value" }, 0, compare);

      Assert.Equal(new[] { "variable_name", "value1", "value2", SqlProfiler.ColumnNameIsDifferent },
        new[] { merged.Columns[0].ColumnName, merged.Columns[1].ColumnName, merged.Columns[2].ColumnName, merged.Columns[3].ColumnName });
      Assert.Equal(3, merged.Rows.Count);
      DataRow reads = merged.Select("variable_name = 'Handler_read_next'")[0];
      Assert.Equal(10, reads["value1"]);
      Assert.Equal(4, reads["value2"]);
      Assert.Equal(ProfilerDifference.Greater, ((IDictionary<int, ProfilerDifference>)reads[SqlProfiler.ColumnNameIsDifferent])[2]);
      DataRow sort = merged.Select("variable_name = 'Sort_rows'")[0];
      Assert.Equal(DBNull.Value, sort["value1"]);
      Assert.Equal(7, sort["value2"]);
      Assert.Throws<ArgumentException>(() => SqlProfiler.MergeTablesForComparison(new DataTable[0], new[] { "value" }, 0, compare));
    }
  }
}
