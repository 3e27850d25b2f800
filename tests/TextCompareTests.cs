using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.SytaTor;
using Moq;
using Xunit;

namespace Tests
{
  // The text compare engine (074) on two texts of our own, as the compare control's engine compares
  // them: blocks of lines (source lines / target lines, end excluded) and their states.
  public class TextCompareTests
  {
    const string Left = "select a\nfrom t\nwhere x = 1\norder by a\nlimit 5";
    const string Right = "select a\nfrom t\nwhere x = 2\norder by a\ngroup by b\nlimit 5";

    static string Blocks(ITextCompareResults results)
    {
      return string.Join(" ", results.Select(b => string.Format("{0}:{1}-{2}/{3}-{4}", Name(b.State), b.SourceStartLine, b.SourceEndLine, b.TargetStartLine, b.TargetEndLine)));
    }

    static string Name(ComparisonState state)
    {
      return state == ComparisonState.Identical ? "same" : state == ComparisonState.Changed ? "changed"
        : state == ComparisonState.Added ? "added" : state == ComparisonState.Deleted ? "deleted" : state.ToString();
    }

    [Fact]
    public void EngineFindsChangedAndAddedLines()
    {
      ITextCompareResults results = new DefaultTextCompareEngine().CompareTexts(Left, Right);
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 added:4-4/4-5 same:4-5/5-6", Blocks(results));
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 deleted:4-5/4-4 same:5-6/4-5", Blocks(new DefaultTextCompareEngine().CompareTexts(Right, Left)));
    }

    [Fact]
    public void OptionsIgnoreCaseAndWhiteSpace()
    {
      var engine = new DefaultTextCompareEngine();
      Assert.Equal("same:0-1/0-1 changed:1-2/1-2", Blocks(engine.CompareTexts("a\nSelect  X", "a\nselect x")));
      engine.IgnoreCase = true;
      Assert.Equal("same:0-1/0-1 changed:1-2/1-2", Blocks(engine.CompareTexts("a\nSelect  X", "a\nselect x")));
      engine.IgnoreSpaces = true;
      Assert.Equal("same:0-2/0-2", Blocks(engine.CompareTexts("a\nSelect  X", "a\nselect x")));
    }

    [Fact]
    public void SymbolPrecisionMarksChangedSymbols()
    {
      var engine = new DefaultTextCompareEngine { SymbolComparison = SymbolComparisonType.Symbols };
      var block = engine.CompareTexts(Left, Right).OfType<IModifiedTextBlock>().Single();
      string states = new string(Enumerable.Range(0, 11).Select(i => block.GetTargetSymbolState(2, i) == ComparisonState.Identical ? '.' : '#').ToArray());
      Assert.Equal("..........#", states);
    }

    // What the compare units' next/previous difference and change marks rest on: the blocks of each
    // side, the block under a line, and which lines a change touches.
    [Fact]
    public void BlocksOfEachSideAnswerLinesAndChanges()
    {
      ComparedBlocks source, target;
      CompareEngineUtils.ConvertResults(new DefaultTextCompareEngine().CompareTexts(Left, Right), false, out source, out target);
      Assert.Equal(new[] { 0, 0, 1, 2, 4 }, Enumerable.Range(0, 5).Select(source.GetBlockIndexByLine));
      Assert.Equal(new[] { 0, 0, 1, 2, 3, 4 }, Enumerable.Range(0, 6).Select(target.GetBlockIndexByLine));
      Assert.Same(target[3].Result, source[3].Result);
      Assert.Equal(ComparisonState.Added, source.GetBlockByResult(target[3].Result).Result.State);
      Assert.Equal(new[] { LineChangeType.None, LineChangeType.None, LineChangeType.Inside, LineChangeType.Bottom, LineChangeType.Line, LineChangeType.None }, source.GetChangeMap());
    }

    // The fast engine runs the same compare through the native route library (stubs/TextCompareNative).
    [Fact]
    public void FastEngineFindsChangedAndAddedLines()
    {
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 added:4-4/4-5 same:4-5/5-6", Blocks(new FastTextCompareEngine().CompareTexts(Left, Right)));
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 added:4-4/4-5 same:4-5/5-6", Blocks(new FastTextCompareEngine { FindSimilarLines = true }.CompareTexts(Left, Right)));
    }
  
    // The studio's text compare as its hosts take it: the service of TextComparerModule (registered
    // under Studio/registry's Modules and Services), a compare view of two files in a window, with the
    // shell's code editor service; options and command bars stand for the host's.
    static IOptionService optionHost;

    static ITextCompareService Service()
    {
      if (!ServiceManager.IsServiceRegistered<ITextEditorService>() || ServiceManager.Options == null || ServiceManager.Options != optionHost) // another class may have left an option service of its own
      {
        object editors = Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.Studio.StudioTextEditorService", true), true);
        ServiceManager.RegisterService(typeof(ITextEditorService).GUID, id => editors);
        Host<ICommandBarService>();
        Host<IImageRepository>();
        Host<IShell>();
        Host<IGlobalsService>();
        Host<ICommandService>();
        Host<IVisualStyleService>();
        ServiceManager.GetService<IVisualStyleService>();
        IOptionGroup group = new TextComparerModule().CreateOptionGroup("TextCompare");
        var host = new Mock<IOptionService> { DefaultValue = DefaultValue.Mock };
        host.Setup(o => o.GetOptionGroup("TextCompare")).Returns(group);
        var text = (IOptionGroup)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.TextOptionGroup", true), true);
        text.SetDefaults();
        host.Setup(o => o.GetOptionGroup("Text")).Returns(text);
        ServiceManager.RegisterService(typeof(IOptionService).GUID, id => host.Object);
        optionHost = host.Object;
      }
      return (ITextCompareService)new TextComparerModule().GetService(typeof(ITextCompareService).GUID);
    }

    static TextCompareControl OpenView(Form form, string left, string right, IOptionGroup options)
    {
      ITextCompareService service = Service();
      ITextCompareControl view = service.CreateControl(null, Guid.Empty);
      view.Create(form);
      form.Show();
      view.SetTexts(File.ReadAllText(left), File.ReadAllText(right), options);
      var control = (TextCompareControl)view;
      for (int i = 0; i < 200 && (control.InProgress || control.UnitsContainer.First().LeftResultsContainer.Results.Count + control.UnitsContainer.First().RightResultsContainer.Results.Count == 0); i++)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(20);
      }
      return control;
    }

    static void Host<T>() where T : class
    {
      T service = new Mock<T> { DefaultValue = DefaultValue.Mock }.Object;
      ServiceManager.RegisterService(typeof(T).GUID, id => service);
    }

    static string Lf(string text)
    {
      return text.Replace("\r\n", "\n");
    }

    static string Temp(string name, string text)
    {
      string path = Path.Combine(Path.GetTempPath(), "compare-" + Guid.NewGuid().ToString("N") + "-" + name);
      File.WriteAllText(path, text);
      return path;
    }

    [Fact]
    public void TwoFilesSideBySideNavigateMergeABlockAndSave()
    {
      string left = Temp("left.sql", Left), right = Temp("right.sql", Right);
      using (var form = new Form { Size = new System.Drawing.Size(800, 400) })
      {
        TextCompareControl view = OpenView(form, left, right, null);
        CompareUnit first = view.UnitsContainer[UnitIndex.First], second = view.UnitsContainer[UnitIndex.Second];
        Assert.Equal(Left, Lf(first.Editor.Text));
        Assert.Equal(Right, Lf(second.Editor.Text));
        // The view opens on the first difference (line 2, changed); next goes to the added line, previous back.
        Assert.Equal(2, view.ActiveUnit.Editor.CaretPosition.Y);
        view.ActionService.ExecuteAction<NavigateToNextAction>();
        Assert.Equal(4, view.ActiveUnit.Editor.CaretPosition.Y);
        Assert.False(view.IsNextDifferenceAvailable);
        view.ActionService.ExecuteAction<NavigateToPreviousAction>();
        Assert.Equal(2, view.ActiveUnit.Editor.CaretPosition.Y);
        view.ActionService.ExecuteAction<MergeReplaceToRightAction>();
        Assert.Equal("select a\nfrom t\nwhere x = 1\norder by a\ngroup by b\nlimit 5", Lf(second.Editor.Text));
        File.WriteAllText(right, second.Editor.Text);
      }
      Assert.Contains("where x = 1", File.ReadAllText(right));
    }

    // A line added at the very top of the right text: with the caret on line 0, merging to the right
    // takes the empty block there, not the identical lines that follow it, and removes the line.
    [Fact]
    public void MergingAtTheFirstLineTakesALineAddedAtTheTop()
    {
      string left = Temp("left.sql", "select a\nfrom t"), right = Temp("right.sql", "-- new\nselect a\nfrom t");
      using (var form = new Form { Size = new System.Drawing.Size(800, 400) })
      {
        TextCompareControl view = OpenView(form, left, right, null);
        CompareUnit second = view.UnitsContainer[UnitIndex.Second];
        view.ActiveUnit.Editor.CaretPosition = new System.Drawing.Point(0, 0);
        view.ActionService.ExecuteAction<MergeReplaceToRightAction>();
        Assert.Equal("select a\nfrom t", Lf(second.Editor.Text));
      }
    }

    // Replace All copies the whole left text over the right one; both sides are then one identical
    // block that takes in every line, the last one too.
    [Fact]
    public void ReplaceAllCopiesTheWholeTextAndMarksEveryLineIdentical()
    {
      string left = Temp("left.sql", Left), right = Temp("right.sql", Right);
      using (var form = new Form { Size = new System.Drawing.Size(800, 400) })
      {
        TextCompareControl view = OpenView(form, left, right, null);
        CompareUnit first = view.UnitsContainer[UnitIndex.First], second = view.UnitsContainer[UnitIndex.Second];
        view.ActionService.ExecuteAction<MergeReplaceAllToRightAction>();
        Assert.Equal(Left, Lf(second.Editor.Text));
        IComparedBlock block = first.RightResultsContainer.Results.Concat(first.LeftResultsContainer.Results).Single();
        Assert.Equal(ComparisonState.Identical, block.Result.State);
        Assert.Equal(5, block.Scope.EndLine);
      }
    }
  
    static int Changes(TextCompareControl view)
    {
      CompareUnit first = view.UnitsContainer[UnitIndex.First];
      return first.LeftResultsContainer.Results.Concat(first.RightResultsContainer.Results).Count(b => b.Result.State != ComparisonState.Identical);
    }

    // The compare options that the hosts hand to the view (their option group's IgnoreCase and
    // IgnoreWhiteSpace) decide whether a line differing only in case and spaces is a change.
    [Fact]
    public void TheCompareOptionsIgnoreCaseAndWhiteSpace()
    {
      string left = Temp("left.sql", "select a\nFROM  T\nwhere x = 1"), right = Temp("right.sql", "select a\nfrom t\nwhere x = 1");
      foreach (bool ignore in new[] { false, true })
        using (var form = new Form { Size = new System.Drawing.Size(800, 400) })
        {
          var options = new Devart.Shell.Common.OptionGroup.SimpleOptionGroup(new Dictionary<string, object> { { "IgnoreCase", ignore }, { "IgnoreWhiteSpace", ignore } });
          TextCompareControl view = OpenView(form, left, right, options);
          Assert.Equal(ignore ? 0 : 1, Changes(view));
          Assert.Equal(ignore, view.Options.IgnoreCase && view.Options.IgnoreSpaces);
        }
    }
  
    // The command-line compare: the service's command-line engine runs the user's compare program
    // with both files (paths with spaces arrive as single arguments, also where the user quoted them).
    [Theory]
    [InlineData(" {0} {1}")]
    [InlineData(" \"{0}\" \"{1}\"")]
    public void TheCommandLineCompareRunsTheUsersProgramOnBothFiles(string arguments)
    {
      string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "compare " + Guid.NewGuid().ToString("N"))).FullName;
      string left = Path.Combine(dir, "left file.sql"), right = Path.Combine(dir, "right file.sql"), script = Path.Combine(dir.Replace(" ", "-") + ".sh");
      File.WriteAllText(left, Left);
      File.WriteAllText(right, Right);
      File.WriteAllText(script, "#!/bin/sh\ndiff \"$1\" \"$2\" > \"$1.diff\"\n");
      using (var chmod = System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\""))
        chmod.WaitForExit();

      ITextCompareEngine engine = Service().GetEngine(TextCompareEngineType.CommandLine);
      Assert.Equal(TextEngineCaps.CommandLine, engine.Capabilities);
      engine.RunCommandLine(script + arguments, left, right, "Left", "Right");
      for (int i = 0; i < 100 && (!File.Exists(left + ".diff") || new FileInfo(left + ".diff").Length == 0); i++)
        System.Threading.Thread.Sleep(100);
      Assert.Contains("> where x = 2", File.ReadAllText(left + ".diff"));
      Assert.Throws<FileNotFoundException>(() => engine.RunCommandLine(Path.Combine(dir, "none") + " {0} {1}", left, right, "Left", "Right"));
    }
  
    // The service's lookups: the built-in engine stands in for a merge tool that is not installed, and
    // an engine without a view of its own (the command line) is shown in the built-in view.
    [Fact]
    public void TheServiceFallsBackToTheBuiltInEngineAndView()
    {
      ITextCompareService service = Service();
      Assert.Equal(new[] { "Default", "CommandLine" }, service.GetEngines().Select(e => e.Id));
      Assert.Equal("Default", service.GetEngine(TextCompareEngineType.Native).Id);
      using (var view = (Control)service.CreateControl("CommandLine", Guid.Empty))
        Assert.IsAssignableFrom<TextCompareControl>(view);
    }
  }
}
