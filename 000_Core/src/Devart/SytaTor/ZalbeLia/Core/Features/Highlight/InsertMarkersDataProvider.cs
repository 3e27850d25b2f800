using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
  /// <summary>
  /// The insert markers at the caret (IInsertMarkersDataProvider, which Go To Begin/End reads where the caret is on
  /// no BEGIN/END pair): in INSERT ... (columns) VALUES (row), (row)... each column with the values the rows give it
  /// is a group, the column first. Read from the tokens of the source's statement, as the highlight's brackets are.
  /// </summary>
  public class InsertMarkersDataProvider : IInsertMarkersDataProvider
  {
    private readonly IDbEditorSource source;
    private readonly SqlSyntaxSchema schema;

    /// <summary>The lines are the source's own; its tokens carry their places.</summary>
    public InsertMarkersDataProvider(IIocContainer container, IDbEditorSource source, IStringListEx lines)
    {
      this.source = source;
      schema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
    }

    /// <summary>The groups of the INSERT whose columns or values hold the caret; null elsewhere.</summary>
    public HighlightViewModel GetInsertMarkersData(Point caretPosition)
    {
      IScriptContext context = source.GetScriptContext(caretPosition);
      if (context == null)
        return null;
      List<IToken> tokens = source.GetTokenSource(context.TextSpan.Start, context.TextSpan.End).AsEnumerable().Where(t => !t.IsHidden).ToList();
      for (int i = 0; i < tokens.Count; i++)
      {
        if (tokens[i].Type != schema.InsertToken)
          continue;
        int j = i + 1;
        while (j < tokens.Count && !schema.IsOpenParenthesis(tokens[j].Type) && !schema.IsInsertValuesToken(tokens[j].Type))
          j++;
        List<TextSpan> columns = ReadList(tokens, ref j);
        if (columns == null || j >= tokens.Count || !schema.IsInsertValuesToken(tokens[j++].Type))
          continue;
        var rows = new List<List<TextSpan>>();
        for (List<TextSpan> row; (row = ReadList(tokens, ref j)) != null; j++)
        {
          rows.Add(row);
          if (j >= tokens.Count || !schema.IsComma(tokens[j].Type))
            break;
        }
        List<HighlightViewModelGroup> groups = columns.Select((column, c) => new List<TextSpan> { column }.Concat(rows.Where(r => c < r.Count).Select(r => r[c])).ToList())
          .Select(spans => new HighlightViewModelGroup { Items = spans, Span = new TextSpan(spans.First().Start, spans.Last().End), Type = HighlightType.InsertValues }).ToList();
        List<HighlightViewModelItem> items = groups.SelectMany((g, id) => g.Items.Select(span => new HighlightViewModelItem { GroupId = id, Span = span })).ToList();
        if (items.Any(item => item.Span.Contains(caretPosition) == 0))
          return new HighlightViewModel { Items = items, Groups = groups };
      }
      return null;
    }

    /// <summary>The items of the parenthesized list at the index, split by its own commas; the index ends after its ')'. Null where no '(' stands there.</summary>
    private List<TextSpan> ReadList(List<IToken> tokens, ref int index)
    {
      if (index >= tokens.Count || !schema.IsOpenParenthesis(tokens[index].Type))
        return null;
      var items = new List<TextSpan>();
      TextSpan item = null;
      for (int depth = 0; ++index < tokens.Count;)
      {
        IToken token = tokens[index];
        bool end = schema.IsCloseParenthesis(token.Type) && depth-- == 0;
        if (end || schema.IsComma(token.Type) && depth == 0)
        {
          if (item != null)
            items.Add(item);
          item = null;
          if (end)
          {
            index++;
            break;
          }
          continue;
        }
        if (schema.IsOpenParenthesis(token.Type))
          depth++;
        item = new TextSpan(item == null ? token.Start : item.Start, token.End);
      }
      return items;
    }
  }
}
