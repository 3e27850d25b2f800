using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Moq;
using Xunit;

namespace Tests
{
  // Parts 037/038: the SQL Server profiler's plan model. A saved execution plan of our own is read as the profiler reads
  // the server's plans (MsSqlProfiler.LoadPlan) and made into the profiler's elements, whose diagram and plan tree
  // hold the statement and its operators with their costs, rows and objects.
  public class ExecutionPlanTests
  {
    const string Ns = "http://schemas.microsoft.com/sqlserver/2004/07/showplan";

    const string SeekPlan =
      "<ShowPlanXML xmlns='" + Ns + "' Version='1.5' Build='13.0.4001.0'><BatchSequence><Batch><Statements>" +
      "<StmtSimple StatementText='SELECT o.Id FROM dbo.Orders o WHERE o.CustomerId = 7' StatementId='1' StatementType='SELECT' StatementSubTreeCost='0.0065704' StatementEstRows='3'>" +
      "<QueryPlan DegreeOfParallelism='1' CachedPlanSize='16'>" +
      "<MissingIndexes><MissingIndexGroup Impact='81.5'><MissingIndex Database='[Shop]' Schema='[dbo]' Table='[Orders]'>" +
      "<ColumnGroup Usage='EQUALITY'><Column Name='[CustomerId]' ColumnId='2'/></ColumnGroup></MissingIndex></MissingIndexGroup></MissingIndexes>" +
      "<RelOp NodeId='0' PhysicalOp='Nested Loops' LogicalOp='Inner Join' EstimateRows='3' EstimateIO='0' EstimateCPU='0.0000020' AvgRowSize='11' EstimatedTotalSubtreeCost='0.0065704' Parallel='0' EstimateRebinds='0' EstimateRewinds='0'>" +
      "<OutputList><ColumnReference Database='[Shop]' Schema='[dbo]' Table='[Orders]' Alias='[o]' Column='Id'/></OutputList>" +
      "<RunTimeInformation><RunTimeCountersPerThread Thread='0' ActualRows='2' ActualEndOfScans='1' ActualExecutions='1'/></RunTimeInformation>" +
      "<NestedLoops Optimized='0'>" +
      "<RelOp NodeId='1' PhysicalOp='Index Seek' LogicalOp='Index Seek' EstimateRows='3' EstimateIO='0.003125' EstimateCPU='0.0001603' AvgRowSize='15' EstimatedTotalSubtreeCost='0.0032853' Parallel='0' EstimateRebinds='0' EstimateRewinds='0'>" +
      "<RunTimeInformation><RunTimeCountersPerThread Thread='0' ActualRows='2' ActualEndOfScans='1' ActualExecutions='1'/></RunTimeInformation>" +
      "<IndexScan Ordered='1' ScanDirection='FORWARD'><Object Database='[Shop]' Schema='[dbo]' Table='[Orders]' Index='[IX_Orders_Customer]' Alias='[o]' IndexKind='NonClustered'/></IndexScan></RelOp>" +
      "<RelOp NodeId='2' PhysicalOp='Clustered Index Seek' LogicalOp='Clustered Index Seek' EstimateRows='1' EstimateIO='0.003125' EstimateCPU='0.0001581' AvgRowSize='11' EstimatedTotalSubtreeCost='0.0032831' Parallel='0' EstimateRebinds='2' EstimateRewinds='0'>" +
      "<IndexScan Lookup='1' Ordered='1' ScanDirection='FORWARD'><Object Database='[Shop]' Schema='[dbo]' Table='[Orders]' Index='[PK_Orders]' Alias='[o]' IndexKind='Clustered'/></IndexScan></RelOp>" +
      "</NestedLoops></RelOp></QueryPlan></StmtSimple></Statements></Batch></BatchSequence></ShowPlanXML>";

    static readonly Assembly Studio = typeof(ProfilerElement).Assembly;

    static object Call(string type, string method, params object[] args)
    {
      return Studio.GetType(type, true).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }

    static object Get(object target, string property)
    {
      return target.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target, null);
    }

    static IList Children(object viewModel)
    {
      return (IList)viewModel.GetType().GetMethod("GetChildNodes").Invoke(viewModel, null);
    }

    static object LoadPlan(string xml)
    {
      return Call("Devart.SytaTor.SqlServer.Profiler.MsSqlProfiler", "ReadPlan", xml);
    }

    static ProfilerElement StatementElement(object plan, int statementId)
    {
      object statement = plan.GetType().GetMethod("GetStatement").Invoke(plan, new object[] { statementId });
      return (ProfilerElement)Call("Devart.SytaTor.SqlServer.Profiler.MsSqlProfiler", "CreateProfilerElement", plan, statement, null);
    }

    [Fact]
    public void SavedPlan_BecomesTheProfilersElements_WithTheStatementsOperatorsCostsAndObjects()
    {
      ProfilerElement element = StatementElement(LoadPlan(SeekPlan), 1);

      Assert.Equal("SELECT o.Id FROM dbo.Orders o WHERE o.CustomerId = 7", element.Name);
      Assert.True(element.HasWarning); // the missing index
      Assert.Equal(new[] { "Diagram", "Plan Tree", "Top Operations", "Plan XML" }, new[] { element.Elements[0].Name, element.Elements[1].Name, element.Elements[2].Name, element.Elements[3].Name });
      object statement = Get(element.FindElement("Diagram").Data, "RootModel");
      Assert.Same(statement, element.FindElement("Plan Tree").Data);
      Assert.Equal(0.0065704, (double)Get(statement, "SubtreeCost"));

      object join = Children(statement)[0];
      Assert.Equal("Nested Loops", Get(join, "StatementValue"));
      Assert.True((bool)Get(join, "HasActualRows"));
      Assert.Equal(2UL, (ulong)Get(join, "ActualRows"));
      IList inputs = Children(join);
      Assert.Equal(2, inputs.Count);
      Assert.Equal("Index Seek (NonClustered)", Get(inputs[0], "StatementValue"));
      Assert.Equal("[Shop].[dbo].[Orders].[IX_Orders_Customer] [o]", Get(inputs[0], "ObjectValue"));
      Assert.Equal("Clustered Index Seek (Clustered)", Get(inputs[1], "StatementValue"));
      Assert.Equal(10267, (int)Get(inputs[1], "ImageIndex")); // a key lookup's image
      Assert.Equal(3UL, (ulong)Get(inputs[1], "EstRows")); // one row a run, three runs
      // the plan tree's totals (as its view takes them): each operator's own cost is its subtree's less its inputs'
      IList operators = (IList)Call("Devart.SytaTor.SqlServer.Profiler.ProfilerUtils", "GetUpdatedModelsList", statement);
      Assert.Equal(3, operators.Count);
      Assert.Equal(0.0065704 - 0.0032853 - 0.0032831, (double)Get(join, "EstOperatorCostValue"), 9);
      Assert.Equal(0.0032831 / 0.0065704, (double)Get(inputs[1], "EstOperatorPercentCostValue"), 9);

      Assert.Contains("<RelOp NodeId='2'", (string)element.FindElement("Plan XML").Data);
    }

    // Plans merged into one diagram (the model made from several plans): it stands on the first plan's first statement,
    // its warnings and operators.
    [Fact]
    public void MergedPlans_AreShownFromTheFirstPlansStatement()
    {
      object seek = LoadPlan(SeekPlan);
      Array plans = Array.CreateInstance(seek.GetType(), 2);
      plans.SetValue(seek, 0);
      plans.SetValue(LoadPlan(SeekPlan), 1);
      object model = Activator.CreateInstance(Studio.GetType("Devart.SytaTor.SqlServer.Profiler.Models.ShowPlanXmlViewModel", true), new object[] { plans });
      Assert.True((bool)Get(model, "HasWarnings")); // the missing index
      Assert.Equal("Nested Loops", Get(Children(model)[0], "StatementValue"));
    }

    const string ScanPlan =
      "<ShowPlanXML xmlns='" + Ns + "' Version='1.5' Build='13.0.4001.0'><BatchSequence><Batch><Statements>" +
      "<StmtSimple StatementText='SELECT * FROM dbo.Log' StatementId='1' StatementType='SELECT' StatementSubTreeCost='0.0032831' StatementEstRows='1'><QueryPlan>" +
      "<RelOp NodeId='0' PhysicalOp='Table Scan' LogicalOp='Table Scan' EstimateRows='1' EstimateIO='0.003125' EstimateCPU='0.0001581' AvgRowSize='11' EstimatedTotalSubtreeCost='0.0032831' Parallel='0' EstimateRebinds='0' EstimateRewinds='0'>" +
      "<TableScan Ordered='0'><Object Database='[Shop]' Schema='[dbo]' Table='[Log]' IndexKind='Heap'/></TableScan></RelOp>" +
      "</QueryPlan></StmtSimple></Statements></Batch></BatchSequence></ShowPlanXML>";

    [Fact]
    public void DiagramNode_OfATableWithoutIndex_IsCaptionedWithItsSchemaAndTable()
    {
      object scan = Children(Get(StatementElement(LoadPlan(ScanPlan), 1).FindElement("Diagram").Data, "RootModel"))[0];
      object node = Activator.CreateInstance(Studio.GetType("Devart.SytaTor.SqlServer.Profiler.OperationModel", true),
        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { scan, false, false, false }, null);
      var captions = new System.Collections.Generic.List<string>();
      foreach (object comment in (IEnumerable)node.GetType().GetMethod("GetComments").Invoke(node, null))
        if (comment.GetType().Name == "ObjectTypeCommentModel")
          captions.Add((string)Get(comment, "Text"));
      Assert.Equal(new[] { "[dbo].[Log]" }, captions);
    }

    const string CondPlan =
      "<ShowPlanXML xmlns='" + Ns + "' Version='1.5' Build='13.0.4001.0'><BatchSequence><Batch><Statements>" +
      "<StmtCond StatementText='IF @a = 1' StatementId='1' StatementType='COND'><Condition/>" +
      "<Then><Statements><StmtSimple StatementText='SELECT 1' StatementId='2' StatementType='SELECT WITHOUT QUERY'/></Statements></Then>" +
      "<Else><Statements><StmtSimple StatementText='SELECT 2' StatementId='3' StatementType='SELECT WITHOUT QUERY'/></Statements></Else>" +
      "</StmtCond></Statements></Batch></BatchSequence></ShowPlanXML>";

    [Fact]
    public void Statements_AreFoundInsideAConditionsBranches_AndAnUnknownIdFindsNone()
    {
      object plan = LoadPlan(CondPlan);
      MethodInfo getStatement = plan.GetType().GetMethod("GetStatement");
      Assert.Equal("SELECT 2", Get(getStatement.Invoke(plan, new object[] { 3 }), "StatementText"));
      Assert.Null(getStatement.Invoke(plan, new object[] { 9 }));

      ProfilerElement element = StatementElement(plan, 1);
      Assert.False(element.HasWarning);
      IList branches = Children(element.FindElement("Plan Tree").Data);
      Assert.Equal(2, branches.Count); // THEN and ELSE; the condition has no plan of its own
      Assert.Equal("SELECT 1", Get(Children(branches[0])[0], "StatementValue"));
      Assert.True(double.IsNaN((double)Get(element.FindElement("Plan Tree").Data, "SubtreeCost")));
    }

    // The top operations grid shown for an element that holds no statement: an empty grid.
    [Fact]
    public void TopOperations_OfAnElementWithoutAStatement_AreAnEmptyGrid()
    {
      if (!(ServiceManager.Images is IMocked<IImageRepository>))
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Mock<IImageRepository>().Object);
      using (var control = (ProfilerPropertiesControl)Activator.CreateInstance(Studio.GetType("Devart.SytaTor.SqlServer.Profiler.TopOperationsControl", true), new object[] { null }))
      {
        var result = new ProfilerHistoryElement("SELECT 1", DateTime.Now, 0f, null, new ProfilerElement[0]);
        control.ShowInfo(result, new ProfilerElement("Plan XML", "<ShowPlanXML/>"), "");
      }
    }

    // The profiling job through 037's own profiler control (the control the SQL document shows its profiling in): a saved
    // plan's statement, as a profiling result, is shown as the control shows a
    // node chosen in its history: its diagram element draws the plan's operators on the diagram view.
    [Fact]
    public void ProfilingResult_IsShownByTheSqlServerProfilerControl_OnItsDiagram()
    {
      typeof(TextCompareTests).GetMethod("Service", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); // the shared host services
      if (ServiceManager.TryGetService<IDocumentService>() == null) // another test's host may have registered none that answers
      {
        IDocumentService documents = new Mock<IDocumentService> { DefaultValue = DefaultValue.Mock }.Object;
        ServiceManager.RegisterService(typeof(IDocumentService).GUID, id => documents);
      }
      var profilerOptions = new SqlProfilerOptionGroup();
      var options = ServiceManager.Options as IMocked<IOptionService>; // the host's, as the shared host mocks it
      if (options != null)
      {
        options.Mock.Setup(o => o.GetOptionGroup("SqlProfiler")).Returns(profilerOptions);
        options.Mock.Setup(o => o.GetValue("SqlProfiler", It.IsAny<string>())).Returns((string group, string name) => profilerOptions.GetValue(name));
      }
      if (!(ServiceManager.Images is IMocked<IImageRepository>)) // a real repository that another class leaves behind holds none of the profiler's images
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Mock<IImageRepository>().Object);
      var images = ServiceManager.Images as IMocked<IImageRepository>; // blank images: the mock can't make one
      if (images != null)
      {
        images.Mock.Setup(i => i.GetImage(It.IsAny<int>())).Returns(() => new System.Drawing.Bitmap(16, 16));
        images.Mock.Setup(i => i.GetImage(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>(), It.IsAny<SkinColors>())).Returns(() => new System.Drawing.Bitmap(16, 16));
      }
      object plan = LoadPlan(SeekPlan);
      ProfilerElement statement = StatementElement(plan, 1);
      var result = new ProfilerHistoryElement(statement.Name, DateTime.Now, 12f, null, new[] { statement });
      using (var form = new Form())
      {
        var control = (SqlProfilerControl)Activator.CreateInstance(Studio.GetType("Devart.SytaTor.SqlServer.Profiler.MsSqlProfilerControl", true), true);
        control.Dock = DockStyle.Fill;
        form.Controls.Add(control);
        form.Show();
        // the SQL viewer's language source, which the SQL language service gives it
        var viewer = (ICodeEditor)typeof(SqlProfilerControl).GetField("sqlViewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        var source = new Mock<Devart.Shell.LanguageService.IEditorSource> { DefaultValue = DefaultValue.Mock };
        source.As<IDisposable>(); // the editor disposes its source
        viewer.Source = source.Object;
        // as the control shows the element of a node chosen in its history: the statement's diagram
        control.GetType().GetMethod("ShowInfo", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(ProfilerHistoryElement), typeof(ProfilerElement) }, null)
          .Invoke(control, new object[] { result, statement.FindElement("Diagram") });
        object view = null;
        for (int i = 0; i < 100 && (view == null || Get(view, "ViewModel") == null); i++)
        {
          Application.DoEvents();
          System.Threading.Thread.Sleep(20);
          view = typeof(SqlProfilerControl).GetField("currentElementView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        Assert.Equal("ProfilerDiagramView", view.GetType().Name);
        Assert.Same(Get(statement.FindElement("Diagram").Data, "RootModel"), Get(view, "ViewModel"));
        object diagram = view.GetType().GetField("diagram", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        IList shapes = (IList)Get(Get(Get(diagram, "ModelService"), "RootModel"), "Children");
        Assert.True(shapes.Count >= 5, "the statement, its three operators and their links"); // links join each operator to its parent
        Assert.Same(result, Get(view, "ProfilerResult"));
      }
    }
  }
}
