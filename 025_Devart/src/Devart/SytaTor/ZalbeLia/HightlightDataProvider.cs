/*
 * Finds the text spans to highlight for the word or construct under the caret, in one of two ways.
 * Text search builds a case-insensitive regular expression from the word and scans every line of
 * the host. Structural search reads the parsed code tree at the caret and finds which highlight
 * item the node's tokens fit. It then collects the tokens of every item in that item's group, and
 * returns nothing unless all of them are found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Shell.Common;
using System.Globalization;

using Antlr.Runtime;
using Devart.Shell.LanguageService;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.SytaTor.Interfaces;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia
{
  internal class HightlightDataProvider
  {
    private const string SpecialCharacters = ".$^{[(|)*+?\\";

    IZalbeLiaWindowHost host;
    Regex regex = new Regex(@"\b");
    ISchemaObjectNameConverter nameConverter;

    public HightlightDataProvider(IZalbeLiaWindowHost host, ISchemaObjectNameConverter nameConverter)
    {
      this.host = host;
      this.nameConverter = nameConverter;
    }

    private bool GetSearchPattern(string name, bool isQuoted, out string pattern)
    {
      string nameWithOutQuotes = name;
      pattern = String.Empty;
      if (isQuoted)
      {
        nameWithOutQuotes = nameConverter.ClearQuotes(name);
      }

      // An empty name after quote removal produces no pattern, so GetSpans returns an empty list.
      if (String.IsNullOrEmpty(nameWithOutQuotes))
        return false;

      StringBuilder sb = new StringBuilder(nameWithOutQuotes.Length * 2);

      for (int i = 0; i < nameWithOutQuotes.Length; i++)
      {
        char ch = nameWithOutQuotes[i];

        if (SpecialCharacters.IndexOf(ch) >= 0)
        {
          sb.Append('\\');
        }
        sb.Append(ch);
      }

      nameWithOutQuotes = sb.ToString();

      // handling borders
      string leftBorder = CheckBorderCharacter(nameWithOutQuotes[0]);
      string rightBorder = CheckBorderCharacter(nameWithOutQuotes[nameWithOutQuotes.Length - 1]);

      // The first alternative matches the word in square brackets. The second requires the chosen
      // borders and no '@' just before the word. For emp this gives \B\[emp\]\B|\b(?<!@)emp\b.
      pattern = String.Format(CultureInfo.InvariantCulture, @"\B\[{0}\]\B|{1}(?<!@){0}{2}", nameWithOutQuotes, leftBorder, rightBorder);

      return true;
    }

    private string CheckBorderCharacter(char ch)
    {
      // Within a one-character string, \b matches only if that character is a word character, and
      // then a word boundary is required. Otherwise \B is used, which for a non-word character
      // needs its neighbour to be a non-word character too.
      if (regex.Match(ch.ToString()).Success)
      {
        return @"\b";
      }
      else
      {
        return @"\B";
      }
    }

    private ICodeToken[] GetNodeTokens(ICodeNode node, HighlightItem item)
    {
      // Node and SubNodeStart items are compared with a node's start tokens, and every other
      // location with its stop tokens.
      return item.Location == ItemLocation.Node || item.Location == ItemLocation.SubNodeStart ? node.StartTokens : node.StopTokens;
    }

    private bool IsNodeCorrect(ICodeNode node, HighlightItem item)
    {
      ICodeToken[] nodeTokens = GetNodeTokens(node, item);

      // A fit needs the same number of tokens, with equal types in order. A node with no tokens of
      // that kind never fits.
      bool isCorrect = nodeTokens != null && nodeTokens.Length == item.Tokens.Length;

      if (isCorrect)
      {
        for (int count = 0; count < nodeTokens.Length; count++)
        {
          if (nodeTokens[count].Type != item.Tokens[count])
          {
            isCorrect = false;
            break;
          }
        }
      }
      return isCorrect;
    }

    private void AddTokensSpan(ICodeToken[] tokens, List<TextSpan> list)
    {
      foreach (ICodeToken token in tokens)
        list.Add(token.TextSpan);
    }

    private bool AddNodeTokens(ICodeNode node, HighlightItem item, List<TextSpan> list)
    {
      bool correct = node != null && IsNodeCorrect(node, item);

      if (correct)
      {
        ICodeToken[] nodeTokens = GetNodeTokens(node, item);
        AddTokensSpan(nodeTokens, list);
      }
      return correct;
    }

    private bool IsOnNodeToken(ICodeNode node, Point position)
    {
      ICodeToken token = null;

      if (node != null && node.StartTokens != null)
      {
        // Contains returning 0 counts as inside. Stop tokens are checked only when the node has
        // start tokens.
        token = Enumerable.FirstOrDefault(node.StartTokens, delegate(ICodeToken token_) { return token_.TextSpan.Contains(position) == 0; });
        if (token == null && node.StopTokens != null)
          token = Enumerable.FirstOrDefault(node.StopTokens, delegate(ICodeToken token_) { return token_.TextSpan.Contains(position) == 0; });
      }

      return token != null;
    }

    public List<TextSpan> GetSpans(Point position, IList<HighlightItem> candidatesList, IDictionary<int, IList<HighlightItem>> itemsByGroups)
    {
      List<TextSpan> list = new List<TextSpan>();

      if (host.CodeSource != null)
      {
        ICodeSource source = host.CodeSource;
        ICodeNode node = source.Tree.GetNode(position);

        if (IsOnNodeToken(node, position))
        {
          bool correct = false;
          // The first candidate that fits this node fixes the group, and every item in that group
          // must then be found.
          HighlightItem currentItem = Enumerable.FirstOrDefault(candidatesList, delegate(HighlightItem item) { return IsNodeCorrect(node, item); });
          IList<HighlightItem> itemList = null;

          if (currentItem != null && itemsByGroups.TryGetValue(currentItem.GroupId, out itemList))
          {
            // A SubNodeStart fit means the caret is on a child node, so the group is resolved
            // against its parent.
            if (currentItem.Location == ItemLocation.SubNodeStart)
              node = node.ParentNode;

            foreach (HighlightItem item in itemList)
            {
              correct = false;

              if (item.Location == ItemLocation.Node || item.Location == ItemLocation.NodeEnd)
              {
                correct = AddNodeTokens(node, item, list);
              }
              else if (item.Location == ItemLocation.SubNodeStart && node.Children != null)
              {
                ICodeNode subNode = Enumerable.FirstOrDefault(node.Children, delegate(ICodeNode candidate) { return IsNodeCorrect(candidate, item); });
                correct = AddNodeTokens(subNode, item, list);
              }
              // One missing item empties the whole result, including an item whose location is
              // none of the handled kinds. Either the full group is highlighted or nothing is.
              if (!correct)
              {
                list.Clear();
                break;
              }
            }
          }
        }
      }

      return list;
    }

    public List<TextSpan> GetSpans(string name, bool isQuoted)
    {
      long i = MiscUtils.StartTiming();
      Tracer.WriteInfoLine("Start search occurrencies");
      List<TextSpan> list = new List<TextSpan>();
      string pattern;
      if (GetSearchPattern(name, isQuoted, out pattern))
      {
        Tracer.WriteInfoLine("Search pattern: {0}", pattern);
        Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);

        int lineCount = host.LinesCount;

        for (int curLineNum = 0; curLineNum < lineCount; curLineNum++)
        {
          string line = host.GetLine(curLineNum);

          foreach (Match match in regex.Matches(line))
          {
            Point pos = new Point(match.Index, curLineNum);
            list.Add(new TextSpan(pos.X, pos.Y, pos.X + match.Length, pos.Y));
          }
        }
      }

      double ms = MiscUtils.FinishTiming(i);
      Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", ms);

      return list;
    }
  }
}
