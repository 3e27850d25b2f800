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
  }
}
