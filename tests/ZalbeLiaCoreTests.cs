using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.DeclarationRepository;
using Moq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The code completion core (023): reading the qualified name at the caret from a SQL text's
  /// tokens, as the member list's context helper does before it searches the repository.
  /// </summary>
  public class ZalbeLiaCoreTests
  {
    private const int DotType = 30;

    // The SQL lexer's identifier kind (Studio's Antlr.Runtime.IdentifierType, a name the
    // Antlr package holds too, so the tests name the number).
    private const int IdentifierType = 15;

    private static LookAheadComplexIdentifierState Read(params (int type, string text, int column, RelativePosition place)[] tokens)
    {
      var schema = new Mock<SqlSyntaxSchema>();
      schema.Setup(s => s.IsDot(DotType)).Returns(true);
      var state = new LookAheadComplexIdentifierState(schema.Object);
      foreach (var t in tokens)
      {
        var token = new SqlToken(t.type, t.text, new Point(t.column, 0), new Point(t.column + t.text.Length, 0));
        state.Update(token, t.place, token.End);
      }
      return state;
    }

    [Fact]
    public void QualifiedNameAtCaretIsReadWithItsTypedPart()
    {
      // select * from dbo.ord|
      var state = Read((IdentifierType, "dbo", 14, RelativePosition.BeforeToken),
        (DotType, ".", 17, RelativePosition.BeforeToken),
        (IdentifierType, "ord", 18, RelativePosition.OnTokenEnd));

      Assert.Equal(new[] { "dbo", "ord" }, state.Tokens.Select(t => t.Item1.Text).ToArray());
      Assert.Equal(MemberModifier.Expression, state.Tokens[0].Item2);
      Assert.True(state.IsFilterExists);
      Assert.Equal(1, state.FilterIndex);
      Assert.False(state.EndsWithSeparator());
    }

    [Fact]
    public void DotsAtCaretWaitForTheNextPartAndEmptyPartsKeepTheirPlace()
    {
      // dbo.| : nothing typed yet after the dot, so the list is not committed on its own
      var afterDot = Read((IdentifierType, "dbo", 0, RelativePosition.BeforeToken),
        (DotType, ".", 3, RelativePosition.OnTokenEnd));
      Assert.True(afterDot.EndsWithSeparator());
      Assert.False(afterDot.IsFilterExists);

      // db..t| : the schema left out between two dots stays an empty part
      var twoDots = Read((IdentifierType, "db", 0, RelativePosition.BeforeToken),
        (DotType, ".", 2, RelativePosition.BeforeToken),
        (DotType, ".", 3, RelativePosition.BeforeToken),
        (IdentifierType, "t", 4, RelativePosition.OnTokenEnd));
      Assert.Equal(3, twoDots.Tokens.Count);
      Assert.Equal("t", twoDots.LastToken.Text);

      // dbo ord| : a word after a word with no dot between starts a new name
      var twoWords = Read((IdentifierType, "dbo", 0, RelativePosition.BeforeToken),
        (IdentifierType, "ord", 4, RelativePosition.OnTokenEnd));
      Assert.Equal(new[] { "ord" }, twoWords.Tokens.Select(t => t.Item1.Text).ToArray());
    }

    [Fact]
    public void ALeadingDotStandsForAnEmptyPartThatTheDotFollows()
    {
      // .t| : the part left out before the dot is empty, and the dot that follows it marks it as an owner
      var state = Read((DotType, ".", 0, RelativePosition.BeforeToken),
        (IdentifierType, "t", 1, RelativePosition.OnTokenEnd));
      Assert.Equal(2, state.Tokens.Count);
      Assert.Equal(MemberModifier.Expression, state.Tokens[0].Item2);
      Assert.Equal("t", state.LastToken.Text);
    }

    [Fact]
    public void FunctionPlaceHidesOneWordFunctionKeywordsOnly()
    {
      var container = new Mock<IIocContainer>();
      container.Setup(c => c.Resolve<IComparer<ICompletionItem>>(It.IsAny<object[]>()))
        .Returns(Comparer<ICompletionItem>.Create((a, b) => string.CompareOrdinal(a.Text, b.Text)));
      Type studio = typeof(KeywordItem).Assembly.GetType("Devart.SytaTor.ZalbeLia.Core.KeywordList");
      var keywords = (List<KeywordItem>)Activator.CreateInstance(studio, container.Object, new ZalbeLiaOptionGroup(container.Object), null);
      keywords.Add(new KeywordItem(1, "count", TokenCategory.Function));
      keywords.Add((KeywordItem)Activator.CreateInstance(typeof(KeywordItem).Assembly.GetType("Devart.SytaTor.ZalbeLia.Core.MultiKeywordItem"),
        2, new[] { "current", "date" }, TokenCategory.Function));
      keywords.Add(new KeywordItem(3, "distinct", TokenCategory.Keyword));

      // the context of a built-in function's name (select | from t) takes its keyword list
      var context = new BuiltInFunctionContext(CodeContexts.BuiltInFunction) { Keywords = (IKeywordList)keywords };

      Assert.Equal(new[] { "current date", "distinct" }, keywords.Select(k => k.Text).ToArray());
      Assert.Same(keywords, context.Keywords);
    }

    [Fact]
    public void AliasPageExcludeListsStandAsAliasMapRules()
    {
      // 022's alias page sets its two switches, then its two lists, on the option group
      var group = new ZalbeLiaOptionGroup(new Mock<IIocContainer>().Object);
      group.ExcludeNames = new List<string> { "sysobjects" };
      group.ExcludeNamePrefixes = new List<string> { "tbl" };
      Assert.Equal(new[] { "<sysobjects>", "<tbl*>" }, group.AliasMap.Actions.Select(a => a.Condition).ToArray());
      Assert.Equal(new[] { AliasActionType.NoAlias, AliasActionType.Custom }, group.AliasMap.Actions.Select(a => a.Type).ToArray());
      Assert.Equal("<[tbl]1>", group.AliasMap.Actions[1].Alias);

      // a switch turned off takes its list's rules out, the other list stays
      group.UseExcludeNamesList = false;
      group.ExcludeNames = new List<string> { "sysobjects" };
      Assert.Empty(group.ExcludeNames);
      Assert.Equal(new[] { "tbl" }, group.ExcludeNamePrefixes.ToArray());
    }

    // An excluded prefix holding a character that regular expressions give a meaning to (v$ of Oracle's views): the
    // rule made of it matches the names that start with it and the alias drops it.
    [Fact]
    public void AnExcludedPrefixMatchesItsCharactersLiterally()
    {
      var group = new ZalbeLiaOptionGroup(new Mock<IIocContainer>().Object);
      group.ExcludeNamePrefixes = new List<string> { "v$" };
      AliasAction rule = group.AliasMap.Actions.Single();
      var view = new Mock<IDeclaration>();
      view.Setup(d => d.Name).Returns("V$SESSION");
      Assert.True(rule.Match(view.Object));
      Assert.Equal("SESSION", rule.GetSignificantPart("V$SESSION", 1));
    }

    // The ignored databases of the suggestions page, where no name converter is given: a name is one whatever its
    // letter case, so it is kept once and found in any case.
    [Fact]
    public void IgnoredDatabasesAreOneWhateverTheirLetterCase()
    {
      IgnoreDatabasesGroup ignored = new ZalbeLiaOptionGroup(new Mock<IIocContainer>().Object).IgnoreDatabases;
      ignored.Enabled = true;
      ignored.Databases = "Sales;SALES;master";
      Assert.Equal("Sales;master", ignored.Databases);
      Assert.True(ignored.Contains("MASTER"));
    }

    // The snippet folder the code snippet service sets (SetRootPath) on the SQL Server provider: with the shell's
    // registry key missing the path can't be stored and the setter gives up (it called itself without end); once the
    // key is there, the provider's key is made and the path read back.
    [Fact]
    public void ASnippetFolderIsStoredOnceTheShellsKeyIsThere()
    {
      string root = @"Software\StudioTests-" + Guid.NewGuid().ToString("N");
      var shell = new Mock<IShell> { DefaultValue = DefaultValue.Mock };
      shell.Setup(s => s.GetRegistryRoot(It.IsAny<Microsoft.Win32.RegistryHive>())).Returns(root);
      shell.Setup(s => s.ProductInfo.GetString(It.IsAny<ProductInfoString>())).Returns("Studio");
      Guid[] ids = { typeof(IShell).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(ids);
      try
      {
        ServiceManager.AddService(ids[0], shell.Object);
        var provider = (ISnippetLocationProvider)Activator.CreateInstance(typeof(ISnippetLocationProvider).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.SqlSnippetLocationProvider", true), true);
        provider.Path = "/tmp/snippets";
        Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(root));

        Microsoft.Win32.Registry.CurrentUser.CreateSubKey(root).Dispose();
        provider.Path = "/tmp/snippets";
        Assert.Equal("/tmp/snippets", provider.Path);
      }
      finally
      {
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(root, false);
        ServiceRegistrations.Restore(ids, previous);
      }
    }

    // A snippet file cut off after its title and code (an edit left unfinished): its placeholders were never read, so
    // the snippet is not valid and the service's lookups pass it over (it was offered, and inserted with its $x$).
    [Fact]
    public void ASnippetFileCutOffAfterItsCodeIsNotValid()
    {
      string path = System.IO.Path.GetTempFileName();
      try
      {
        System.IO.File.WriteAllText(path, "<CodeSnippets><CodeSnippet><Header><Title>t</Title><Shortcut>s</Shortcut></Header><Snippet><Code Language=\"SQL\">SELECT $x$</Code>");
        var snippet = new Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet(path);
        Assert.Equal("t", snippet.Title);
        Assert.False(snippet.IsValid);
      }
      finally
      {
        System.IO.File.Delete(path);
      }
    }

    // The brace pair marked as the caret moves (022's highlight controller): once brace matching is turned off in the
    // text options, the next caret move takes the pair's marks away (it was skipped while highlighting was off, and
    // the marks stayed).
    [Fact]
    public void TurningBraceMatchingOffClearsThePairsMarksAtTheNextCaretMove()
    {
      bool bracketMatching = true;
      var text = new Mock<IOptionGroup>();
      text.Setup(g => g.GetValue<bool>("BracketMatching")).Returns(() => bracketMatching);
      text.Setup(g => g.GetValue("FontColorsOptions")).Returns(new SortedList<string, Devart.Shell.Common.ColoredElement>
      {
        { "BraceMatching", new Devart.Shell.Common.ColoredElement(Color.Black, Color.LightBlue, "BraceMatching") },
        { "HighlightReferences", new Devart.Shell.Common.ColoredElement(Color.Black, Color.LightGray, "HighlightReferences") },
      });
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new ZalbeLiaOptionGroup(new Mock<IIocContainer>().Object));
      options.Setup(o => o.GetOptionGroup("Text")).Returns(text.Object);
      Guid[] ids = { typeof(IOptionService).GUID, typeof(IFeaturesService).GUID, typeof(IVisualStyleService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(ids);
      try
      {
        ServiceManager.AddService(ids[0], options.Object);
        ServiceManager.AddService(ids[1], new Mock<IFeaturesService>().Object);
        ServiceManager.AddService(ids[2], new Mock<IVisualStyleService>().Object);
        var container = new Mock<IIocContainer>();
        container.Setup(c => c.Resolve<ISyntaxSchema>(It.IsAny<object[]>())).Returns(new Mock<ISyntaxSchema>().Object);
        var host = new Mock<IZalbeLiaWindowHost>();
        var highlighter = new Highlighter(host.Object);
        host.Setup(h => h.TextHighlighter).Returns(highlighter);
        host.Setup(h => h.CaretPosition).Returns(new Point(14, 0));
        var hostManager = new Mock<IHostManager>();
        var controller = new Devart.SytaTor.ZalbeLia.Highlight.HighlightController(container.Object, host.Object, hostManager.Object);
        // SELECT (1 + 2) with the caret after ): the pair's marks
        foreach (int column in new[] { 7, 13 })
          highlighter.AddMarker((IHighlightTextMarker)Activator.CreateInstance(typeof(IHostManager).Assembly.GetType("Devart.SytaTor.ZalbeLia.Highlight.SpanHighlightMarker", true),
            "HighlightSyntaxMarker", new TextSpan(new Point(column, 0), new Point(column + 1, 0)), Color.LightBlue));

        bracketMatching = false;
        options.Raise(o => o.OptionsChanged += null, new OptionsChangedEventArgs("Text", text.Object));
        host.Setup(h => h.CaretPosition).Returns(new Point(6, 0));
        controller.ProcessEvent(new CaretPosChangedZalbeLiaArgs("CaretPositionChanged", new Point(6, 0), false));

        Assert.Empty(highlighter.GetMarkers("HighlightSyntaxMarker"));
        controller.Dispose();
      }
      finally
      {
        ServiceRegistrations.Restore(ids, previous);
      }
    }

    private class Highlighter : TextHighlighterBase
    {
      public Highlighter(IZalbeLiaWindowHost host) : base(host) { }
      protected override void UpdateUI() { }
      protected override bool TextToWindow(Point textPoint, out Point clientPoint) { clientPoint = textPoint; return true; }
      protected override bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle textRect) { return true; }
    }

    [Fact]
    public void TheOriginalOfATableIsFoundUnderTheSecondOfTwoSameNamedSchemas()
    {
      // Two schemas "dbo" in one scope; only the second holds the table "orders".
      var first = new CompositeDeclaration("dbo", DeclarationType.Schema);
      first.Members.Add(new CompositeDeclaration("customers", DeclarationType.Table) { Parent = first });
      var second = new CompositeDeclaration("dbo", DeclarationType.Schema);
      var orders = new CompositeDeclaration("orders", DeclarationType.Table) { Parent = second };
      second.Members.Add(orders);
      var scope = new Mock<IScope>();
      scope.Setup(s => s.GetAllDeclarations()).Returns(new List<IDeclaration> { first, second });

      // The known declaration is dbo.orders of another copy of the tree.
      var known = new CompositeDeclaration("orders", DeclarationType.Table) { Parent = new CompositeDeclaration("dbo", DeclarationType.Schema) };
      var found = new OriginalDeclarationSearchStrategy(known, new SearchStrategyParameters()).Search(new[] { scope.Object }, new IncompletesStorage(1));

      Assert.Same(orders, found);
    }

    [Fact]
    public void TheOriginalOfATableFoundUnderTheFirstOfTwoSameNamedSchemasIsKept()
    {
      // Two schemas "dbo" in one scope; only the first holds the table "orders".
      var first = new CompositeDeclaration("dbo", DeclarationType.Schema);
      var orders = new CompositeDeclaration("orders", DeclarationType.Table) { Parent = first };
      first.Members.Add(orders);
      var second = new CompositeDeclaration("dbo", DeclarationType.Schema);
      second.Members.Add(new CompositeDeclaration("customers", DeclarationType.Table) { Parent = second });
      var scope = new Mock<IScope>();
      scope.Setup(s => s.GetAllDeclarations()).Returns(new List<IDeclaration> { first, second });

      var known = new CompositeDeclaration("orders", DeclarationType.Table) { Parent = new CompositeDeclaration("dbo", DeclarationType.Schema) };
      var found = new OriginalDeclarationSearchStrategy(known, new SearchStrategyParameters()).Search(new[] { scope.Object }, new IncompletesStorage(1));

      Assert.Same(orders, found);
    }
  }
}
