/*
 * Supplies the data types and helpers behind highlighting the word under the editor caret, plus a
 * few small UI and options records. WordUnderCursorContextHelper indexes the given highlight items
 * into a tree keyed by their token sequences, hands that tree to a caret-word state, and turns the
 * word found there into a WordUnderCursorContext. OccurrencesFinder takes a word and quoted flag,
 * the same pair that context carries, and scans every editor line with a case-insensitive regex,
 * or finds the partner tokens of a construct at the cursor. Both searches return text spans that
 * OccurrenceMarker can paint as background-only markers. The remaining types are plain holders:
 * tree table cell and hit data, typed-character info, options page keys with their help
 * registration, a context-update event, a descending priority comparer and a layout window
 * placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace U3FA
{
  /// <summary>
  /// Event data for a tree table cell: the point plus the row, column and their indexes, all fixed
  /// at construction.
  /// </summary>
  internal class TreeTableCellEventArgs : EventArgs
  {
    private Point location;
    private TreeTableRow row;
    private TreeTableColumn column;
    private int rowIndex;
    private int columnIndex;

    public TreeTableCellEventArgs(Point location, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
    {
      this.location = location;
      this.row = row;
      this.column = column;
      this.rowIndex = rowIndex;
      this.columnIndex = columnIndex;
    }

    public Point Location
    {
      get
      {
        return location;
      }
    }

    public TreeTableRow Row
    {
      get
      {
        return row;
      }
    }

    public TreeTableColumn Column
    {
      get
      {
        return column;
      }
    }

    private int RowIndex
    {
      get
      {
        return rowIndex;
      }
    }

    public int ColumnIndex
    {
      get
      {
        return columnIndex;
      }
    }
  }
}

namespace U3FA
{
  /// <summary>
  /// Result of a hit test on a tree table: the tested point with the row, column and indexes found
  /// there, read-only once built.
  /// </summary>
  internal class TreeTableHitInfo
  {
    private Point location;
    private TreeTableRow row;
    private TreeTableColumn column;
    private int rowIndex;
    private int columnIndex;

    public TreeTableHitInfo(Point location, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
    {
      this.location = location;
      this.row = row;
      this.column = column;
      this.rowIndex = rowIndex;
      this.columnIndex = columnIndex;
    }

    public Point Location
    {
      get
      {
        return location;
      }
    }

    public TreeTableRow Row
    {
      get
      {
        return row;
      }
    }

    public TreeTableColumn Column
    {
      get
      {
        return column;
      }
    }

    public int RowIndex
    {
      get
      {
        return rowIndex;
      }
    }

    public int ColumnIndex
    {
      get
      {
        return columnIndex;
      }
    }
  }
}

namespace U3FA
{
  /// <summary>
  /// Character and kind are fixed by the constructor through private setters. Position and Version
  /// stay at their defaults (an empty point and 0) until a caller sets them.
  /// </summary>
  internal class TypedCharInfo
  {
    private char character;
    private TypedCharKind kind;
    private Point position;
    private uint version;

    public TypedCharInfo(char character, TypedCharKind kind)
    {
      Character = character;
      Kind = kind;
    }

    public char Character
    {
      get
      {
        return character;
      }
      private set
      {
        character = value;
      }
    }

    public TypedCharKind Kind
    {
      get
      {
        return kind;
      }
      private set
      {
        kind = value;
      }
    }

    public Point Position
    {
      get
      {
        return position;
      }
      set
      {
        position = value;
      }
    }

    public uint Version
    {
      get
      {
        return version;
      }
      set
      {
        version = value;
      }
    }
  }
}

namespace U3FA {
    internal sealed class OptionsPageKeys
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated; the keys are reached
        /// only through the static fields.
        /// </summary>
        private OptionsPageKeys()
        {
        }

        public static readonly string General = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";
        public static readonly string Advanced = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";
        public static readonly string ListMembers = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";
        public static readonly string Alias = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";
        public static readonly string Caption = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Caption";
        public static readonly string TabsColor = "Devart.SytaTor.Options.TextEditor.ZalbeLia.TabsColor";
        public static readonly string Notifications = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Notifications";
    }
}

namespace U3FA {
    internal static class HelpKeywordsRegistrar
    {
      /// <summary>
      /// Registers two tables with CommonHelpKeywords: numeric keywords for four option pages here,
      /// then web topic names for six pages in RegisterWebKeywords. Notifications appears in
      /// neither table.
      /// </summary>
      internal static void Register()
      {
        CommonHelpKeywords.AddKeywordTable(new Hashtable
        {
          {
            OptionsPageKeys.General,
            560
          },
          {
            OptionsPageKeys.Advanced,
            581
          },
          {
            OptionsPageKeys.ListMembers,
            559
          },
          {
            OptionsPageKeys.Alias,
            580
          }
        });
        RegisterWebKeywords();
      }

    private static void RegisterWebKeywords()
    {
        CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>
        {
          {
            OptionsPageKeys.Caption,
            "ssms_caption"
          },
          {
            OptionsPageKeys.TabsColor,
            "tabs_color"
          },
          {
            OptionsPageKeys.General,
            "General_Code_Completion_Text_Editor_Options_Dialog_Box"
          },
          {
            OptionsPageKeys.Advanced,
            "Advanced_Code_Completion_Text_Editor_Options"
          },
          {
            OptionsPageKeys.ListMembers,
            "List_Members_Code_Completion_Text_Editor_Options"
          },
          {
            OptionsPageKeys.Alias,
            "Alias_Code_Completion_Text_Editor_Options_Dialog_Box"
          }
        });
    }
  }
}

namespace U3FA
{
  /// <summary>
  /// Context for a single word: the base receives a one-element criteria list holding the word,
  /// with the end point as its position, while the start, quoted flag and highlights are kept here.
  /// </summary>
  internal class WordUnderCursorContext : SyntaxContext
  {
    private bool isQuoted;
    private IList<HighlightItem> highlights;

    public WordUnderCursorContext(string text, bool isQuoted, Point start, Point end, IList<HighlightItem> highlights)
      : base(new List<CriteriaInfo>()
      {
        new CriteriaInfo(text, MemberModifier.None)
      }, end)
    {
      IsQuoted = isQuoted;
      Start = start;
      Highlights = highlights;
    }

    public bool IsQuoted
    {
      get
      {
        return isQuoted;
      }
      private set
      {
        isQuoted = value;
      }
    }

    /// <summary>
    /// Reads back the sole criterion handed to the base constructor.
    /// </summary>
    public string Text
    {
      get
      {
        return SearchCriteria[0].Text;
      }
    }

    public IList<HighlightItem> Highlights
    {
      get
      {
        return highlights;
      }
      private set
      {
        highlights = value;
      }
    }
  }
}

namespace U3FA
{
  internal sealed class WordUnderCursorContextHelper : ContextHelperBase
  {
    private readonly IZalbeLiaWindowHost windowHost;
    private readonly ysxA.OsQn highlightTree;
    private long detectionStart;

    public WordUnderCursorContextHelper(IIocContainer services, IZalbeLiaController controller, IZalbeLiaWindowHost windowHost, IList<HighlightItem> highlights)
      : base(services)
    {
      this.windowHost = windowHost;
      // With null highlights, highlightTree stays null, and that null is what CreateState passes
      // to each CaretWordState.
      if (highlights == null)
        return;
      // Each item's Tokens are walked down from a root built with -1. For every token value zsQ7
      // is asked for a child; on null, a new node for that value is attached through GsQG. Items
      // sharing a token prefix share the path, e.g. items with tokens [5,7] and [5,9] both pass
      // through node 5 and end on different children. The item is added to bssO() of the node its
      // last token reaches.
      highlightTree = new ysxA.OsQn(-1);
      foreach (HighlightItem highlightItem in highlights)
      {
        ysxA.OsQn current = highlightTree;
        foreach (int num in highlightItem.Tokens)
        {
          ysxA.OsQn child = current.zsQ7(num);
          if (child == null)
          {
            child = new ysxA.OsQn(num);
            current.GsQG(child);
          }
          current = child;
        }
        current.bssO().Add(highlightItem);
      }
    }

    public bool IncludeStatementBorders
    {
      get
      {
        return true;
      }
    }

    private bool IsNonWhiteSpace(string line, int position)
    {
      // False for a negative position (cursor at column 0) or one past the line end, so callers
      // need not bound-check.
      return position >= 0 && line.Length > position && !char.IsWhiteSpace(line, position);
    }

    /// <summary>
    /// Detection runs only when the caret touches a word: the character just before or just at the
    /// caret must be non-whitespace. With line "select x" and X=6, index 5 is 't', so the result is
    /// true. A null or empty line gives false.
    /// </summary>
    public bool PreUpdateCheck(Point cursorPosition)
    {
      string line = windowHost.GetLine(cursorPosition.Y);
      int position1 = cursorPosition.X - 1;
      int cursorPosition1 = cursorPosition.X;
      return !string.IsNullOrEmpty(line) && (IsNonWhiteSpace(line, position1) || IsNonWhiteSpace(line, cursorPosition1));
    }

    public override IContextDetectorState CreateState(Devart.SytaTor.ISyntaxSchema syntax)
    {
      // Starts the timer that CreateSyntaxContext reads, so this must be called first for the
      // logged detection time to mean anything.
      detectionStart = MiscUtils.StartTiming();
      Tracer.WriteInfoLine("Detecting word under cursor");
      // Every call builds a fresh state, but all states share the same highlight tree.
      return new ysxA.CaretWordState(syntax, highlightTree);
    }

    protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point cursorPosition, out Point documentCursorPosition)
    {
      ysxA.CaretWordState wordState = (ysxA.CaretWordState) state;
      WordUnderCursorContext context = null;
      // The caret position is reported back unchanged.
      documentCursorPosition = cursorPosition;
      // A quoted word yields a context only when its last character is the closing identifier
      // quote; a word still being typed inside an open quote is ignored. GetToken() returning null
      // means no word was found, and the method returns null.
      if (wordState.GetToken() != null && (!wordState.IsQuoted || wordState.Text.EndsWith(nameConverter.IdentQuoteEnd, StringComparison.Ordinal)))
        context = new WordUnderCursorContext(wordState.Text, wordState.IsQuoted, wordState.GetToken().Start, wordState.GetToken().End, wordState.GetHighlightItems());
      // Timing is logged whether or not a context was produced.
      double ms = MiscUtils.FinishTiming(detectionStart);
      Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", (object) wordState.Text, (object) ms);
      return context;
    }

    public bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
    {
      // Fixed answer: code-context detection is never requested by this helper.
      return false;
    }

    public override bool IsContextChanged(ISyntaxContext syntaxContext, ICodeContext codeContext, ContextStatus status)
    {
      // Every update is reported as a context change.
      return true;
    }
  }
}

namespace U3FA
{
  internal class OccurrencesFinder : OccurrencesFinderBase
  {
    private ISchemaObjectNameConverter nameConverter;
    /// <summary>
    /// Matches a one-character string only when that character is a word character; used by
    /// GetBoundary.
    /// </summary>
    private Regex wordBoundaryRegex = new Regex("\\b");

    public OccurrencesFinder(IZalbeLiaWindowHost host, IDbLanguageService languageService)
      : base(host, languageService)
    {
      nameConverter = languageService.NameConverter;
    }

    /// <summary>
    /// Returns false, leaving the pattern empty, when the text is empty after quotes are removed.
    /// </summary>
    private bool TryBuildSearchPattern(string text, bool isQuoted, out string searchPattern)
    {
      string input = text;
      searchPattern = string.Empty;
      if (isQuoted)
        input = nameConverter.ClearQuotes(text);
      if (string.IsNullOrEmpty(input))
        return false;
      StringBuilder stringBuilder = new StringBuilder(input.Length * 2);
      for (int index = 0; index < input.Length; ++index)
      {
        char ch = input[index];
        // Each listed regex metacharacter gets a backslash so the word's characters are taken
        // literally.
        if (".$^{[(|)*+?\\".IndexOf(ch) >= 0)
          stringBuilder.Append('\\');
        stringBuilder.Append(ch);
      }
      input = stringBuilder.ToString();
      // Boundaries depend on the word's first and last characters.
      string str1 = GetBoundary(input[0]);
      string str2 = GetBoundary(input[input.Length - 1]);
      // For "Name" the pattern is "\B\[Name\]\B|\b(?<!@)Name\b": the first alternative finds the
      // bracketed form, the second the bare word as a whole word not preceded by '@'. For "#tmp"
      // the leading boundary becomes \B, since '#' is not a word character.
      searchPattern = string.Format(CultureInfo.InvariantCulture, "\\B\\[{0}\\]\\B|{1}(?<!@){0}{2}", input, str1, str2);
      return true;
    }

    /// <summary>
    /// Word characters get \b and others \B, because \b beside a non-word character would demand a
    /// word character outside the match.
    /// </summary>
    private string GetBoundary(char ch)
    {
      if (!wordBoundaryRegex.Match(ch.ToString()).Success)
        return "\\B";
      return "\\b";
    }

    /// <summary>
    /// Start-side items compare against the node's StartTokens; every other location, such as
    /// NodeEnd, uses StopTokens.
    /// </summary>
    private ICodeToken[] GetTokens(ICodeNode candidate, HighlightItem item)
    {
      if (item.Location != ItemLocation.NodeStart && item.Location != ItemLocation.SubNodeStart)
        return candidate.StopTokens;
      return candidate.StartTokens;
    }

    private bool MatchesTokens(ICodeNode candidate, HighlightItem item)
    {
      ICodeToken[] cancidateTokens = GetTokens(candidate, item);
      // A null token array never matches. Otherwise lengths must agree and each Type must equal
      // the item's token at the same index, e.g. item tokens [3,8] match only a candidate whose
      // tokens have types 3 then 8.
      bool flag = cancidateTokens != null && cancidateTokens.Length == item.Tokens.Length;
      if (flag)
      {
        for (int index = 0; index < cancidateTokens.Length; ++index)
        {
          if (cancidateTokens[index].Type != item.Tokens[index])
          {
            flag = false;
            break;
          }
        }
      }
      return flag;
    }

    private void AddTokenSpans(ICodeToken[] tokens, List<TextSpan> results)
    {
      foreach (ICodeToken token in tokens)
        results.Add(token.TextSpan);
    }

    private bool TryAddTokenSpans(ICodeNode candidate, HighlightItem item, List<TextSpan> results)
    {
      // A null candidate yields false and adds nothing.
      bool flag = candidate != null && MatchesTokens(candidate, item);
      if (flag)
      {
        ICodeToken[] tokens = GetTokens(candidate, item);
        AddTokenSpans(tokens, results);
      }
      return flag;
    }

    /// <summary>
    /// The cursor counts as on a token when a start token, or failing that a stop token, returns 0
    /// from Contains. A null node or null StartTokens gives false even if stop tokens exist.
    /// </summary>
    private bool IsCursorOnToken(ICodeNode node, Point cursorPosition)
    {
      ICodeToken codeToken = null;
      if (node != null && node.StartTokens != null)
      {
        codeToken = node.StartTokens.FirstOrDefault(token => token.TextSpan.Contains(cursorPosition) == 0);
        if (codeToken == null && node.StopTokens != null)
          codeToken = node.StopTokens.FirstOrDefault(token => token.TextSpan.Contains(cursorPosition) == 0);
      }
      return codeToken != null;
    }

    /// <summary>
    /// Finds the node at the cursor; each item whose tokens match that node names a group, and
    /// every item of the group must be found on the node, its parent or a child. The first group
    /// found complete wins. The list is empty when there is no code source or tree, the cursor is
    /// off a token, or no group is complete.
    /// </summary>
    public List<TextSpan> FindPairedTokens(Point cursorPosition, IList<HighlightItem> items, IDictionary<int, IEnumerable<HighlightItem>> groups)
    {
      List<TextSpan> results = new List<TextSpan>();
      if (RebH().CodeSource != null)
      {
        ICodeSource codeSource = RebH().CodeSource;
        // A source that is not IDbEditorSource, or one without a tree, yields a null node, which
        // IsCursorOnToken rejects.
        ICodeNode node = (RebH().EditorSource as IDbEditorSource)?.Tree?.GetNode(cursorPosition);
        if (IsCursorOnToken(node, cursorPosition))
        {
          foreach (HighlightItem item in items.Where(candidateItem => MatchesTokens(node, candidateItem)))
          {
            IEnumerable<HighlightItem> hightlightItems = null;
            if (item != null && groups.TryGetValue(item.GroupId, out hightlightItems))
            {
              // An item sitting at a sub-node start belongs to a child of the construct, so pairs
              // are looked up from the parent node.
              ICodeNode pairNode = node;
              if (item.Location == ItemLocation.SubNodeStart)
                pairNode = node.ParentNode;
              foreach (HighlightItem pairedItem in hightlightItems)
              {
                bool flag = false;
                // NodeStart and NodeEnd partners are matched on pairNode itself; SubNodeStart
                // partners are looked for among its children, taking the first child that matches.
                // Other locations leave flag false.
                if (pairedItem.Location == ItemLocation.NodeStart || pairedItem.Location == ItemLocation.NodeEnd)
                  flag = TryAddTokenSpans(pairNode, pairedItem, results);
                else if (pairedItem.Location == ItemLocation.SubNodeStart && pairNode.Children != null)
                {
                  ICodeNode candidate = pairNode.Children.FirstOrDefault(child => MatchesTokens(child, pairedItem));
                  flag = TryAddTokenSpans(candidate, pairedItem, results);
                }
                // One missing partner discards all spans of the group, so highlighting is
                // all-or-nothing per group.
                if (!flag)
                {
                  results.Clear();
                  break;
                }
              }
              if (results.Count > 0)
                break;
            }
          }
        }
      }
      return results;
    }

    public List<TextSpan> FindOccurrences(string text, bool isQuoted)
    {
      long timestamp = MiscUtils.StartTiming();
      Tracer.WriteInfoLine("Start search occurrencies");
      List<TextSpan> textSpanList = new List<TextSpan>();
      string searchPattern;
      if (TryBuildSearchPattern(text, isQuoted, out searchPattern))
      {
        Tracer.WriteInfoLine("Search pattern: {0}", (object) searchPattern);
        // IgnoreCase lets "name" and "NAME" both match the same word.
        Regex regex = new Regex(searchPattern, RegexOptions.IgnoreCase);
        int linesCount = RebH().LinesCount;
        for (int lineIndex = 0; lineIndex < linesCount; ++lineIndex)
        {
          string input = RebH().GetLine(lineIndex);
          foreach (Match match in regex.Matches(input))
          {
            Point point = new Point(match.Index, lineIndex);
            textSpanList.Add(new TextSpan(point.X, point.Y, point.X + match.Length, point.Y));
          }
        }
      }
      double ms = MiscUtils.FinishTiming(timestamp);
      Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", (object) ms);
      return textSpanList;
    }
  }
}

namespace U3FA
{
  internal class OccurrenceMarker : HighlightTextMarkerBase
  {
    /// <summary>
    /// Fills the span with the given color and draws no border.
    /// </summary>
    public OccurrenceMarker(TextSpan span, Color color)
      : base("HighlightOccurrencesMarker", span)
    {
      DrawBorder = false;
      DrawBackground = true;
      BackColor = color;
    }
  }
}

namespace U3FA
{
  internal class ContextUpdatedEventArgs : ZalbeLiaEventArgs
  {
    private Dictionary<ZalbeLiaFeature, EntireContext> contexts;

    public ContextUpdatedEventArgs(Dictionary<ZalbeLiaFeature, EntireContext> ctxs)
      : base("ContextUpdated")
    {
      contexts = ctxs;
    }

    public EntireContext GetContext(ZalbeLiaFeature feature)
    {
      // A feature missing from the dictionary makes the indexer throw KeyNotFoundException.
      return contexts[feature];
    }
  }
}

namespace U3FA
{
  internal class PriorityDescendingComparer : IComparer<Pair<int, IZalbeLiaController>>
  {
    public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
    {
      // Compare(10, 3) returns -7, so priority 10 sorts before 3 and sorting yields descending
      // priorities.
      return y.First - x.First;
    }
  }
}

namespace U3FA {
    internal class LayoutWindowPlacement
    {
        public ILayoutWindow Window;
        public Rectangle Bounds;
        public PositionType Position;
        public Point Offset;
        public FreezeMode Freeze;
        /// <summary>
        /// A placement starts visible; Offset and Freeze keep their default values until assigned.
        /// </summary>
        public bool Visible = true;

        public LayoutWindowPlacement(ILayoutWindow window, Rectangle rectangle, PositionType position)
        {
            Window = window;
            Bounds = rectangle;
            Position = position;
        }
    }
}
