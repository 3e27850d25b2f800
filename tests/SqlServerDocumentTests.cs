using System;
using System.IO;
using System.Reflection;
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
}
}
