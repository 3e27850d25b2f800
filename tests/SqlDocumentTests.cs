using System;
using System.Reflection;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The SQL document's statement history (002 Devart.SytaTor.SqlHistory), as SqlDocument keeps it: the text in the
  // editor is the editing item, a finished execution flushes it into the history (newest first), and Previous/Next
  // walk the history.
  public class SqlDocumentTests
  {
    static readonly Assembly Studio = typeof(IOptionGroup).Assembly;
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    static object NewHistory()
    {
      return Activator.CreateInstance(Studio.GetType("Devart.SytaTor.SqlHistory", true), true);
    }

    static object Get(object target, string name)
    {
      return target.GetType().GetProperty(name, All).GetValue(target, null);
    }

    static object Call(object target, string name, params object[] args)
    {
      return target.GetType().GetMethod(name, All).Invoke(target, args);
    }

    static void Execute(object history, string sql, bool success)
    {
      history.GetType().GetProperty("EditingItem", All).SetValue(history, sql, null);
      Call(history, "Flush", success, null);
    }

    static string Statement(object item)
    {
      return item == null ? null : (string)Get(item, "SqlStatement");
    }

    [Fact]
    public void ExecutedStatementsAreKeptNewestFirstAndWalkedWithPreviousAndNext()
    {
      object history = NewHistory();
      Execute(history, "select 1", true);
      Execute(history, "select 2", false);
      Execute(history, "select 1  \r\n", true);

      Assert.Equal(2, Get(history, "Count"));
      object first = history.GetType().GetProperty("Item", All).GetValue(history, new object[] { 0 });
      Assert.Equal("select 1", Statement(first));
      Assert.Equal(2, Get(first, "ExecutionTimes"));
      Assert.False((bool)Get(first, "IsWrong"));

      Assert.True((bool)Get(history, "HasPrev"));
      object previous = Call(history, "MovePrev");
      Assert.Equal("select 2", Statement(previous));
      Assert.True((bool)Get(previous, "IsWrong"));
      Assert.False((bool)Get(history, "HasPrev"));
      Assert.Null(Call(history, "MovePrev"));
      Assert.Equal("select 1", Statement(Call(history, "MoveNext")));
      Assert.Null(Call(history, "MoveNext"));
    }

    [Fact]
    public void HistoryDropsItsOldestStatementsPastItsSizeAndAViewedOneStaysInTheEditorWhenCleared()
    {
      object history = NewHistory();
      string big = new string('x', 300 * 1024);
      Execute(history, "select 'old'", true);
      Execute(history, big, true);
      Execute(history, "select 'new'", true);
      Execute(history, big.Replace('x', 'y'), true);

      Assert.Equal(2, Get(history, "Count"));
      Assert.Equal("select 'new'", Statement(Call(history, "MovePrev")));

      Call(history, "Clear");
      Assert.Equal(0, Get(history, "Count"));
      Assert.Equal("select 'new'", Get(history, "EditingItem"));
    }
  }
}
