using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Studio;
using Devart.SytaTor;
using Moq;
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

    // SQL > CreateDataReport (SqlDocument.ReportCreating_Invoke): the installer's registry data names the shell's
    // module for IDataReportService, the shell makes the report, and it shows the rows of the document's Data view as
    // a table in the print preview: a caption row and four rows, each cell boxed (six lines across the page).
    [Fact]
    public void TheDataReportShowsTheRowsOfTheDataViewInThePrintPreview()
    {
      string services = Path.Combine(Path.GetDirectoryName(typeof(SqlDocumentTests).Assembly.Location), "registry", "LocalMachine", "software", "devart", "sytator studio", "services");
      Assert.Contains(typeof(ShellBase).GUID.ToString("B").ToUpperInvariant(), File.ReadAllText(Path.Combine(services, typeof(IDataReportService).GUID.ToString("B"), "values.xml")));
      var shell = (StudioShell)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(StudioShell));
      typeof(ShellBase).GetField("initParameters_", All).SetValue(shell, new StudioInitParameters((IProductInfo)Activator.CreateInstance(typeof(StudioShell).Assembly.GetType("ProductInfo", true), true)));
      var report = (IDataReportService)shell.GetService(typeof(IDataReportService).GUID);

      var table = new DataTable();
      table.Columns.Add("id", typeof(int));
      table.Columns.Add("name");
      for (int i = 1; i <= 4; i++)
        table.Rows.Add(i, "row " + i);
      var control = new Mock<IDocumentViewControl>();
      control.As<IDataView>().Setup(d => d.DataTable).Returns(table);
      var document = new Mock<IDocument>();
      document.Setup(d => d.Views["Data"].Control).Returns(control.Object);
      int lines = -1;
      using (var timer = new Timer { Interval = 200 })
      {
        timer.Tick += (sender, e) =>
        {
          Form preview = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
          if (preview == null)
            return;
          timer.Stop();
          var page = (Bitmap)preview.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<PictureBox>().First().Image;
          bool[] line = Enumerable.Range(0, page.Height).Select(y => Enumerable.Range(0, page.Width).Count(x => page.GetPixel(x, y).GetBrightness() < 0.5f) > page.Width / 2).ToArray();
          lines = Enumerable.Range(0, page.Height).Count(y => line[y] && (y == 0 || !line[y - 1]));
          preview.Close();
        };
        timer.Start();
        report.CreateReport(document.Object);
      }
      Assert.Equal(6, lines);
    }

    // Saving a SQL document (ConnectedDocument.SaveText writes a temporary file, then puts it in place): when the text
    // writer fails part way, the file keeps its old text.
    [Fact]
    public void ASaveThatFailsPartWayKeepsTheFileAsItWas()
    {
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sql");
      File.WriteAllText(file, "select 1");
      try
      {
        object document = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SqlDocument));
        Action<TextWriter> write = w => { w.Write("sel"); throw new IOException("disk full"); };
        var error = Assert.Throws<TargetInvocationException>(() => typeof(ConnectedDocument).GetMethod("SaveText", All).Invoke(document, new object[] { file, write, System.Text.Encoding.UTF8 }));
        Assert.IsType<IOException>(error.InnerException);
        Assert.Equal("select 1", File.ReadAllText(file));
      }
      finally
      {
        File.Delete(file);
      }
    }
  }
}
