/*
 * Support types for the ZalbeLia editor features. Context-detector states receive tokens one at a
 * time through Update, with the caret's position relative to each token, and remember the tokens
 * that match. Syntax contexts such as SchemaObjectOwnerContext and SchemaObjectContext then read
 * those remembered tokens to build search criteria and spans. CompetionStarterInitiator collects
 * pending (controller, location) pairs and arms a timer when StartScheduled is called. On each
 * tick it raises CompletionStarted once for every pending pair and then empties the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;



namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Holds both cases of one character so Matches compares without allocating strings. Position can
  /// be moved by callers while InitialPosition keeps the constructor value. Example: ('a', 3) gives
  /// Lower 'a', Upper 'A' and both positions 3, and Matches('A') is true.
  /// </summary>
  internal struct CaseInsensitiveChar
  {
    public char Lower;
    public char Upper;
    public int Position;
    public int InitialPosition;
    private bool isUpper;

    public CaseInsensitiveChar(char value, int position)
    {
      isUpper = IsUpperChar(value);
      if (isUpper)
      {
        Upper = value;
        Lower = ToLowerChar(value);
      }
      else
      {
        Lower = value;
        Upper = ToUpperChar(value);
      }
      Position = position;
      InitialPosition = position;
    }

    public bool Matches(char value)
    {
      return value == Lower || value == Upper;
    }

    /// <summary>
    /// ASCII letters are decided by range checks and other characters fall back to char.IsUpper.
    /// Digits and punctuation return false, so the constructor treats them as lowercase, and
    /// because upper-casing leaves them unchanged, Lower equals Upper for them.
    /// </summary>
    public static bool IsUpperChar(char value)
    {
      if (value >= 'A' && value <= 'Z')
        return true;
      if (value >= 'a' && value <= 'z')
        return false;
      return char.IsUpper(value);
    }

    private static char ToUpperChar(char value)
    {
      // ASCII lower and upper letters differ by 32, so 'q' (113) becomes 'Q' (81) without a
      // culture lookup. Other characters use the invariant culture, so the result does not depend
      // on the thread's current culture.
      if (value >= 'a' && value <= 'z')
        return (char)(value - 32);
      return char.ToUpper(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static char ToLowerChar(char value)
    {
      // Mirror of ToUpperChar: 'Q' (81) becomes 'q' (113), and non-ASCII characters use the
      // invariant culture.
      if (value >= 'A' && value <= 'Z')
        return (char)(value + 32);
      return char.ToLower(value, System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  #region Options

  /// <summary>
  /// Any exception from the base conversion, including an unparsable font string, is swallowed and
  /// replaced by Tahoma 8.
  /// </summary>
  internal class FontConverter : System.Drawing.FontConverter
  {
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
      try
      {
        return base.ConvertFrom(context, culture, value);
      }
      catch
      {
        return new Font("Tahoma", 8);
      }
    }
  }

  internal class DoubleBufferedTableLayout : TableLayoutPanel
  {
    public DoubleBufferedTableLayout()
    {
      // Painting into an off-screen buffer first reduces flicker when the table relayouts.
      this.DoubleBuffered = true;
    }
  }
  #endregion

  /// <summary>
  /// The search criteria list holds only dotText, and Start is set after the base constructor, so
  /// the context spans contextStart to end.
  /// </summary>
  internal class DotContext : SyntaxContext 
  {
    public DotContext(string dotText, Point contextStart, Point end) : base(end, new List<string> { dotText })
    {
      Start = contextStart;
    }
  }

  

  /// <summary>
  /// Keeps the latest token under the caret whose parameterless TokenInfo() code is 1, 14 or 7. A
  /// later match overwrites an earlier one.
  /// </summary>
  internal class CreateObjectStateMachine : IContextDetectorState
    {
      IToken token = null;
      public IToken GetToken()
      {
        return token;
      }

      public bool Update(IToken value, RelativePosition position, Point point)
      {
        if (position == RelativePosition.OnToken && TypeAllowed(value.TokenInfo()))
        {
          token = value;
        }
        // Returns true only for AfterToken, whether or not the token was stored.
        return position == RelativePosition.AfterToken;
      }

      public void UpdateOnWhitespace(IToken value, RelativePosition position) { }

      private bool TypeAllowed(int type)
      {
        switch (type)
        {
          case 1:
          case 14:
            return true;
          default: return type == 7;
        }
      }
    }

    /// <summary>
    /// Takes the first token the caret touches (start, inside or end) that passes the checks,
    /// returning false once it is stored. Touched tokens that fail the checks return true,
    /// BeforeToken returns false, and every other position returns true.
    /// </summary>
    class SyntaxTokenSearcher : IContextDetectorState
    {
      private IToken token = null;
      private SqlSyntaxSchema schema = null;
      public SyntaxTokenSearcher(Devart.SytaTor.ISyntaxSchema schema)
      {
        this.schema = (SqlSyntaxSchema)schema;
      }

      public IToken GetToken()
      {
        return token;
      }

      public string Text
      {
        get
        {
          return tokenText;
        }
      }

      public bool IsQuoted
      {
        get
        {
          return quoted;
        }
      }

      string tokenText;
      /// <summary>
      /// IsAllowed resets and sets this on every ready-to-search call, so it reflects the last
      /// token examined even when that token was not accepted.
      /// </summary>
      bool quoted = false;

      public bool Update(IToken value, RelativePosition position, Point point)
      {
        if(ReadyToSearch(position))
        {
          // IsIdentifier runs only when IsAllowed fails. It accepts code-7 tokens whose Type the
          // schema does not mark as reserved.
          if(IsAllowed(value.TokenInfo(schema), out quoted) || IsIdentifier(value, schema))
          {
            token = value;
            tokenText = value.Text;
            return false;
          }
          else if(value.TokenInfo() == 6)
          {
            token = value;
            // Tokens with info code 6 keep all but their last character, e.g. a four-character
            // text keeps its first three.
            tokenText = value.Text.Substring(0, value.Text.Length - 1);
            return false;
          }
        }
        else if (position == RelativePosition.BeforeToken)
          return false;
        return true;
      }

      private bool ReadyToSearch(RelativePosition position)
      {
        return position == RelativePosition.OnTokenStart || position == RelativePosition.OnToken || position == RelativePosition.OnTokenEnd;
      }

      /// <summary>
      /// Code 14 is accepted and flagged as quoted, codes 1, 12, 20, 35 and 36 are accepted
      /// unquoted, and 23 is accepted through the default branch.
      /// </summary>
      private bool IsAllowed(int type, out bool isQuoted)
      {
        isQuoted = false;
        switch (type)
        {
          case 1:
          case 12:
          case 20:
          case 35:
          case 36:
            return true;
          case 14:
            isQuoted = true;
            return true;
          default: return type == 23;
        }
      }

      private bool IsIdentifier(IToken token, Devart.SytaTor.ISyntaxSchema schema)
      {
        return token.TokenInfo(schema) == 7 && !((SqlSyntaxSchema)schema).IsReserved(token.Type);
      }

      public void UpdateOnWhitespace(IToken value, RelativePosition position)
      {
      }
    }

    #region SchemaContext
    /// <summary>
    /// A zero-width token at one point: Start and End are equal, Text is empty, every code is 0,
    /// and it reports itself complete, not EOF and not hidden.
    /// </summary>
    class TokenTextToken : IToken
    {
      private Point point;
      public TokenTextToken(Point point)
      {
        this.point = point;
      }
      #region IToken Members

      public Point End
      {
        get { return this.point; }
      }

      public Point Start
      {
        get { return this.point; }
      }

      public string Text
      {
        get { return String.Empty; }
      }

      public int TokenInfo
      {
        get { return 0; }
      }

      public int Type
      {
        get { return 0; }
      }
      public int RealType => 0;
      public TextSpan TextSpan => new TextSpan(point, point);
      public bool IsEof => false;
      public bool IsHidden => false;
      public bool IsComplete => true;

      #endregion
    }
    #endregion

  /// <summary>
  /// Finds which part of a dotted name the caret belongs to. periodIndex stays -1, and
  /// IsFilterExists stays false, until UpdateFilter records an index.
  /// </summary>
  internal class PeriodComplexIdentifierState : ComplexIdentifierStateBase
  {
    private int periodIndex = -1;

    private bool dotFound = false;

    public PeriodComplexIdentifierState(SqlSyntaxSchema schema) : base(schema) 
    {
      syntaxSchema = schema;
    }

    public int GetPeriodIndex()
    {
      return this.periodIndex;
    }

    public override bool IsFilterExists
    {
      get { return this.periodIndex >= 0; }
    }

    protected override bool StartCheck(bool done, IToken token, RelativePosition position)
    {
      // When the base reset condition holds, scanning stops if a caret position was already seen;
      // otherwise the collected tokens are dropped and collection restarts.
      if(ResetTokensCondition(done, token))
      {
        if (dotFound)
              return false;
            ClearTokens();
      }
      if(position == RelativePosition.BeforeToken || position == RelativePosition.OnTokenStart)
      {
        dotFound = true;
      }
      // Reaching the end-of-file token stops the scan.
      if(token.Type == Antlr.Runtime.Token.EOF)
      {
          return false;
      }
      return true;
    }

    protected override bool UpdateFilter(bool done, RelativePosition position)
    {
      // Records the index of the token just collected, e.g. 2 when three tokens are held. The
      // method returns false on every path.
      if ((base.UpdateFilter(done, position) || position == RelativePosition.OnTokenStart) && done)
            {
                periodIndex = Tokens.Count - 1;
                dotFound = true;
            }
            return false;
    }

    protected override bool CanAddToken(IToken token, RelativePosition position)
        {
    // An asterisk is accepted regardless of the base rules. Numeric tokens are rejected, and
    // everything else defers to the base check.
    return (!TokenInfo.IsNumber(token.Type) && base.CanAddToken(token, position)) || syntaxSchema.IsAsterisk(token);
      }
    }

    internal class SchemaObjectOwnerContext : SyntaxContext, IQuickInfoContext
      {
        public SchemaObjectOwnerContext(PeriodComplexIdentifierState detectorState, SqlSyntaxSchema syntaxSchema,ISchemaObjectNameConverter nameConverter, Point end) : base(null, end)
        {
          Prepare(detectorState, syntaxSchema, nameConverter);
        }

        void Prepare(PeriodComplexIdentifierState detectorState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter converter)
        {
          // Without a recorded period index the context keeps only its base state.
          if(!detectorState.IsFilterExists)
            return;
          IList<IToken> tokens = detectorState.Tokens.Select(t => t.Item1).ToList();
          IToken periodToken = tokens[detectorState.GetPeriodIndex()];
          IToken lastToken = tokens[tokens.Count - 1];
          Type = QuickInfoPromptType.Schema;
          // A trailing asterisk is dropped from the criteria. Example: tokens [a, b, *] with
          // period index 2 make the asterisk the period token, so Type is Keys and the criteria
          // are a and b. Period index 0 in the same list gives Schema.
          if(syntaxSchema.IsAsterisk(lastToken))
          {
            tokens.Remove(lastToken);
            Type = ( periodToken == lastToken) ? QuickInfoPromptType.Keys : (tokens.Count > 0)? QuickInfoPromptType.Schema : QuickInfoPromptType.Default;
          }
          // The span covers only the period token. ActiveNamePartIndex indexes the list as it was
          // before the asterisk was removed.
          DisplayStart = Start = periodToken.Start;
          End = periodToken.End;
          ActiveNamePartIndex = detectorState.GetPeriodIndex();
          foreach(IToken token in tokens)
          {
            string text = converter.ClearQuotes(token.Text);
            // Quotes are cleared first, then code-6 tokens lose their last character.
            if(token.TokenInfo() == 6)
            {
              text = text.Substring(0, text.Length - 1);
            }
            SearchCriteria.Add(new CriteriaInfo(text));
          }
        }

        public int ActiveNamePartIndex { get;private set;}
        public bool PossibleFunction => false;

        public QuickInfoPromptType Type { get; private set; }
      }

      /// <summary>
      /// Fills in data only when a filter exists and the last token is an asterisk. Then
      /// AllowedType becomes 1, every token except the asterisk becomes a criterion, and Start
      /// moves to the first token. Otherwise AllowedType stays 0 and nothing is added here.
      /// </summary>
      class SchemaObjectContext : SyntaxContext, ISmartTagContext
      {
        public SchemaObjectContext(ComplexIdentifierStateBase detectorState, Point end, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter) : base(null, end)
        {
          Prepare(detectorState, syntaxSchema, nameConverter);
        }

        public int AllowedType { get;private set;}

        private void Prepare(ComplexIdentifierStateBase detectorState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
        {
          IList<IToken> tokens = detectorState.Tokens.Select(t => t.Item1).ToList();
          if (detectorState.IsFilterExists && syntaxSchema.IsAsterisk(tokens[tokens.Count - 1]))
                {
            AllowedType = 1;
                    for(int i = 0 ; i < (tokens.Count - 1); i++)
                    {
                        SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Text)));
                    }
                    Start = tokens[0].Start;
                }
            }
        }

  /// <summary>
  /// Carries the initiator's own dictionary, not a copy. OnTimeout clears it after the handlers
  /// return, so handlers must copy anything they keep.
  /// </summary>
  class CompletionStartedEventArgs : EventArgs
  {
    public Dictionary<IZalbeLiaController, Point> completeWindows;

    public CompletionStartedEventArgs(Dictionary<IZalbeLiaController, Point> windows)
    {
      completeWindows = windows;
    }
  }

  /// <summary>
  /// Debounces completion requests. Scheduling stops the timer and replaces the controller's entry,
  /// and StartScheduled restarts the timer only if something changed since the last start and
  /// entries remain.
  /// </summary>
  class CompetionStarterInitiator : IDisposable
  {
    Timer starter;
    private bool featureStarting = false;
    private int timeoutInMilliseconds = 0;
    List<ZalbeLiaFeature> featuresRegistered;
    Dictionary<IZalbeLiaController, Point> completeWindows;

    public CompetionStarterInitiator()
    {
      starter = new Timer();
      starter.Tick += OnTimeout;
      featuresRegistered = new List<ZalbeLiaFeature>();
      completeWindows = new Dictionary<IZalbeLiaController, Point>();
    }

    public int Timeout
    {
      get
      {
        return timeoutInMilliseconds;
      }

      set
      {
        // Interval is floored at 10 ms because a WinForms Timer rejects 0, while the getter
        // returns the raw value. Setting 0 gives Interval 10 and Timeout 0.
        starter.Interval = value > 10 ? value : 10;
        timeoutInMilliseconds = value;
      }
    }

    public List<ZalbeLiaFeature> Features
    {
      get
      {
        return featuresRegistered;
      }
    }

    public void ScheduleStartingCompletion(IZalbeLiaController controller, Point location)
    {
      featureStarting = true;
      starter.Stop();
      // Removing first keeps one pending location per controller; Add alone would throw on a
      // duplicate key.
      completeWindows.Remove(controller);
      completeWindows.Add(controller, location);
    }

    public void RemoveScheduledCompletion(IZalbeLiaController controller)
    {
      // Marks a change so the next StartScheduled re-evaluates. If this removed the last entry,
      // the timer stays stopped.
      featureStarting = true;
      completeWindows.Remove(controller);
    }

    public void StartScheduled()
    {
      if (featureStarting)
      {
        featureStarting = false;
        starter.Stop();
        if (completeWindows.Count > 0)
        {
          starter.Start();
        }
      }
    }

    void OnTimeout(object sender, EventArgs e)
    {
      // Stopping first makes each armed timer fire at most once.
      starter.Stop();
      try
      {
        if (CompletionStarted != null)
          CompletionStarted(this, new CompletionStartedEventArgs(completeWindows));
      }
      catch(Exception ex)
      {
        // Handler exceptions go to ServiceManager.HandleException instead of escaping into the
        // timer's message loop. The finally block clears pending entries either way.
        ServiceManager.HandleException(this, ex);
      }
      finally
      {
        completeWindows.Clear();
      }
    }

    public event EventHandler<CompletionStartedEventArgs> CompletionStarted;

  

    #region IDisposable Members

    public void Dispose()
    {
      // Unsubscribing before disposing ensures no tick reaches OnTimeout afterwards.
      this.starter.Tick -= this.OnTimeout;
      this.starter.Dispose();
      this.completeWindows.Clear();
    }

    #endregion
  }
  #region comparers

  /// <summary>
  /// Orders wrappers by the CodeRefactorItem each one holds, using one shared static comparer.
  /// </summary>
  class CommandComparer : IComparer<TextRefactorItem>
  {
    #region IComparer<TextRefactorItem> Members
    public int Compare(TextRefactorItem x, TextRefactorItem y)
    {
      return comparer.Compare(x.Item, y.Item);
    }

    #region Static Members
    private static readonly CodeRefactorItemComparer comparer = new CodeRefactorItemComparer();
    #endregion

    #endregion
  }
  #endregion

  /// <summary>
  /// Adds editor-side state (marker, original text, matched line, replacement text) around a
  /// CodeRefactorItem. PerformRenaming and Address forward to the wrapped item, so setting
  /// PerformRenaming changes that item.
  /// </summary>
  class TextRefactorItem : IRefactorItem
  {
    private CodeRefactorItem item;

    public TextRefactorItem(CodeRefactorItem item)
    {
      Item = item;
       
    }

    public CodeRefactorItem Item
    {
      get { return item; }
      private set { item = value; }
    }

    ITextMarker textMarker;

    public ITextMarker TextMarker
    {
      get { return textMarker; }
      set { textMarker = value; }
    }

    string originalText;
    public string OriginalText
    {
      get { return originalText; }
      set { originalText = value; }
    }

    public bool PerformRenaming
    {
      get { return Item.PerformRenaming; }
      set { Item.PerformRenaming = value; }
    }
    string matchTextLine;
    public string MatchTextLine
    {
      get { return matchTextLine; }
      set { matchTextLine = value; }
    }
    string renameWithText;
    public string RenameWithText
    {
      get { return renameWithText; }
      set { renameWithText = value; }
    }
    public ITextAddress Address
    {
      get { return Item.Address; }
    }
  }

  /// <summary>
  /// Fixed GUID values. Changing one changes the identity any code comparing against it will match.
  /// </summary>
  static class Ids
  {
    public static readonly Guid QuickInfoGuid = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
    public static readonly Guid ParameterGuid = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
    public static readonly Guid AutoCompletionGuid = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
    public static readonly Guid ParameterHintGuid = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
    public static readonly Guid SmartTagGuid = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
    public static readonly Guid RefactorGuid = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
    public static readonly Guid ValidationGuid = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
  }
    
  interface AutoCompletePopupItem : ICommandTarget
  {
    bool IsAvaliable { get;}
    void UpdateCommand(ICommand command, ref CommandStatus status, object obj);
    void InvokeCommand(ICommand command, ref CommandStatus status, object obj);
  }

  interface INavigationItem
  {
    INode Clone(INode parent, IHierarchy owner);
  }
}
