using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Devart.Shell;
using Devart.SytaTor;
using Xunit;

namespace Tests
{
  // Part 037: a saved execution plan (.sqlplan) opens in the SQL document as the profiler's result
  // (SqlServerSqlDocument.LoadSqlPlan calls MsSqlProfiler.LoadPlan with the file).
  public class SqlServerDocumentTests
  {
    const string Plan =
      "<ShowPlanXML xmlns='http://schemas.microsoft.com/sqlserver/2004/07/showplan' Version='1.5' Build='13.0.4001.0'><BatchSequence><Batch><Statements>" +
      "<StmtSimple StatementText='SELECT Id FROM dbo.Orders' StatementId='1' StatementType='SELECT' StatementSubTreeCost='0.0032' StatementEstRows='3'>" +
      "<QueryPlan DegreeOfParallelism='1'><RelOp NodeId='0' PhysicalOp='Table Scan' LogicalOp='Table Scan' EstimateRows='3' EstimateIO='0.003' EstimateCPU='0.0001' AvgRowSize='11' EstimatedTotalSubtreeCost='0.0032' Parallel='0' EstimateRebinds='0' EstimateRewinds='0'>" +
      "<TableScan Ordered='0'><Object Database='[Shop]' Schema='[dbo]' Table='[Orders]'/></TableScan></RelOp></QueryPlan></StmtSimple></Statements></Batch></BatchSequence></ShowPlanXML>";

    static object NewProfiler()
    {
      return Activator.CreateInstance(typeof(ProfilerElement).Assembly.GetType("Devart.SytaTor.SqlServer.Profiler.MsSqlProfiler", true), true);
    }

    static bool LoadPlan(object profiler, string file)
    {
      return (bool)profiler.GetType().GetMethod("LoadPlan", BindingFlags.Public | BindingFlags.Instance).Invoke(profiler, new object[] { file });
    }

    [Fact]
    public void ASavedPlanFileLoadsAsTheProfilersResultWithItsStatement()
    {
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlplan");
      File.WriteAllText(file, Plan);
      try
      {
        object profiler = NewProfiler();
        Assert.True(LoadPlan(profiler, file));
        var result = (ProfilerHistoryElement)profiler.GetType().GetProperty("ProfilerResult").GetValue(profiler, null);
        Assert.Equal("SELECT Id FROM dbo.Orders", result.SqlText);
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void AMissingOrForeignFileIsNoPlan()
    {
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlplan");
      Assert.False(LoadPlan(NewProfiler(), file));
      File.WriteAllText(file, "<Other/>");
      try
      {
        Assert.False(LoadPlan(NewProfiler(), file));
      }
      finally
      {
        File.Delete(file);
      }
    }

    // The SQL document's editor source (the provider's language service) colours T-SQL: keywords, strings and
    // comments each in their style, plain names in none; a block comment goes on into the next line.
    [Fact]
    public void TheSqlSourceColoursKeywordsStringsAndCommentsAndCarriesABlockCommentToTheNextLine()
    {
      object colorizer = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource().CodeColorizer;
      MethodInfo scan = colorizer.GetType().GetMethod("ScanStyles");
      string line = "SELECT name FROM t WHERE n = 'it''s' -- note";
      object[] args = { 0, 0, line, new short[line.Length] };
      Assert.Equal(0, scan.Invoke(colorizer, args));
      short[] styles = (short[])args[3];
      short keyword = styles[0], text = styles[line.IndexOf('\'')], comment = styles[line.IndexOf("--")];
      Assert.Equal(new short[] { keyword, keyword, 0, 0 }, new[] { styles[5], styles[line.IndexOf("WHERE")], styles[7], styles[6] });
      Assert.True(keyword > 0 && text > 0 && comment > 0 && keyword != text && text != comment);
      Assert.Equal(text, styles[line.IndexOf("''") + 3]);

      args = new object[] { 0, 1, "GO /* a", new short[7] };
      int state = (int)scan.Invoke(colorizer, args);
      Assert.NotEqual(0, state);
      args = new object[] { state, 2, "b */ GO", new short[7] };
      Assert.Equal(0, scan.Invoke(colorizer, args));
      Assert.Equal(comment, ((short[])args[3])[0]);
      Assert.Equal(keyword, ((short[])args[3])[5]);
    }

    static object Call(object target, string method, params object[] args)
    {
      return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
        Array.ConvertAll(args, a => a.GetType()), null).Invoke(target, args);
    }

    // The SQL document's editor (077's code editor with the SQL Server language service's source, as
    // ConnectedDocument.AddCodeEditorView sets it) loads a .sql file (SqlDocument.Load calls LoadFromFile) into its
    // lines, which the source reads and the source's lexer colours.
    [Fact]
    public void TheSqlEditorLoadsASqlFileIntoItsLinesAndColoursThem()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); // the shared host services
      var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
      editor.EditorSource = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource();
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sql");
      File.WriteAllText(file, "SELECT name\r\nFROM shop -- x\r\nGO");
      var control = (System.Windows.Forms.Control)editor;
      var edit = (System.Windows.Forms.Control)editor.GetType().GetProperty("SyntaxEdit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor, null);
      using (var form = new System.Windows.Forms.Form { Size = new Size(400, 200) }) // closed, it disposes the editor and its source
        try
        {
          control.Dock = System.Windows.Forms.DockStyle.Fill;
          form.Controls.Add(control);
          form.Show();
          Assert.True(editor.LoadFromFile(file));
          Assert.Equal(3, editor.LinesCount);
          Assert.Equal("FROM shop -- x", editor.GetLine(1));
          Assert.Equal("shop", editor.EditorSource.GetWord(new Point(6, 1)));

          Call(Call(edit, "GetDocument"), "ParseToLine", 2); // as the display lines call it when they lay the lines out
          object lines = Call(Call(edit, "GetDocument"), "GetDocument");
          short[] first = (short[])Call(Call(lines, "GetItem", 0), "GetStyles"), second = (short[])Call(Call(lines, "GetItem", 1), "GetStyles");
          Assert.True(first[0] > 0 && first[0] == first[5] && first[0] == second[0] && first[7] == 0);
          Assert.True(second[10] > 0 && second[10] != second[0] && second[6] == 0);
        }
        finally
        {
          File.Delete(file);
        }
    }

    // The display lines parse up to the last line they lay out, the first one included; an edit on the first line
    // (opening a block comment) colours the lines after it anew.
    [Fact]
    public void TheSqlEditorColoursItsFirstLineAndTheLinesAfterAnEditOfIt()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      var editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL);
      editor.EditorSource = new Devart.SytaTor.SqlServer.SqlServerLanguageService().CreateSource();
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sql");
      File.WriteAllText(file, "SELECT name\r\nFROM shop -- x");
      var edit = (System.Windows.Forms.Control)editor.GetType().GetProperty("SyntaxEdit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor, null);
      using (var form = new System.Windows.Forms.Form { Size = new Size(400, 200) })
        try
        {
          ((System.Windows.Forms.Control)editor).Dock = System.Windows.Forms.DockStyle.Fill;
          form.Controls.Add((System.Windows.Forms.Control)editor);
          form.Show();
          Assert.True(editor.LoadFromFile(file));
          Func<int, short[]> parsed = n => { Call(Call(edit, "GetDocument"), "ParseToLine", n); return (short[])Call(Call(Call(Call(edit, "GetDocument"), "GetDocument"), "GetItem", n), "GetStyles"); };
          Assert.True(parsed(0)[0] > 0);
          short[] second = parsed(1);
          Assert.NotEqual(second[0], second[10]);
          Call(edit, "OnKeyDown", new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Home));
          Call(edit, "OnKeyPress", new System.Windows.Forms.KeyPressEventArgs('/'));
          Call(edit, "OnKeyPress", new System.Windows.Forms.KeyPressEventArgs('*'));
          Assert.Equal("/*SELECT name", editor.GetLine(0));
          Assert.Equal(second[10], parsed(1)[0]);
        }
        finally
        {
          File.Delete(file);
        }
    }
}
}
