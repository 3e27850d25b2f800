/*
 * Tracks where the caret sits inside nested parentheses of a SQL statement, and provides the small
 * helper types that completion code around it uses. CallStackState receives the statement's tokens
 * one at a time through Update. It pushes a CallStackItem for each opening parenthesis and pops
 * one for each closing parenthesis. Commas are recorded so the item knows the caret's parameter
 * index. The column list of an INSERT is tracked separately. Each nesting level has its own
 * IdentifiersStackState: the item holds the outer state while its contents are read, and that
 * state is restored when the item closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using CoverageMarkers;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Integration.Interfaces;
using Devart.Shell.LanguageService;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Obfuscation
{
	/// <summary>
	/// Each call to SomeMethod adds one to count. count starts at zero, and this class never resets
	/// it.
	/// </summary>
	public class Mark
	{
		internal int count;

		public void SomeMethod()
		{
			count++;
		}
	}
	
}

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// A completion declaration whose text carries its own color runs. Its CanSelectAsBestMatch
	/// override always returns false.
	/// </summary>
	public class ClauseCompleteItem : Declaration, IColorTextDeclaration
	{
		private readonly List<TextColor> textColors;

		public override bool CanSelectAsBestMatch
		{
			get { return false; }
		}

		public List<TextColor> TextColors
		{
			get { return textColors; }
		}

		/// <summary>
		/// The fourth base argument is always null. The color list is stored by reference, so later
		/// changes the caller makes to that list show through TextColors.
		/// </summary>
		public ClauseCompleteItem(string clauseText, string[] filteringParts, List<TextColor> textColors, BitSet type, ImageResource image)
			: base(clauseText, type, image, null)
		{
			base.FilterParts = filteringParts;
			this.textColors = textColors;
		}
	}

  /// <summary>
  /// A mutable bundle of caret position, statement span, syntax context and code context, with one
  /// plain property for each.
  /// </summary>
  public class EntireContext
  {
    private Point position;
    private TextSpan statementSpan;
    private ISyntaxContext syntaxContext;
    private ICodeContext codeContext;

    public EntireContext()
    {
    }

    /// <summary>
    /// The two context interfaces are copied as references, so the copy and the source share the
    /// same context objects. Point is a struct and is copied by value.
    /// </summary>
    public EntireContext(EntireContext entireContext)
    {
      this.Position = entireContext.Position;
      this.StatementSpan = entireContext.StatementSpan;
      this.SyntaxContext = entireContext.SyntaxContext;
      this.CodeContext = entireContext.CodeContext;
    }

    public Point Position
    {
      get
      {
        return this.position;
      }
      set
      {
        this.position = value;
      }
    }

    public TextSpan StatementSpan
    {
      get
      {
        return this.statementSpan;
      }
      set
      {
        this.statementSpan = value;
      }
    }

    public ISyntaxContext SyntaxContext
    {
      get
      {
        return this.syntaxContext;
      }
      set
      {
        this.syntaxContext = value;
      }
    }

    public ICodeContext CodeContext
    {
      get
      {
        return this.codeContext;
      }
      set
      {
        this.codeContext = value;
      }
    }
  }
}

namespace Devart.SytaTor.ZalbeLia.Core
{
  /// <summary>
  /// Yields IocModuleRegistration as its only exported type. The iterator runs lazily, when the
  /// result is enumerated.
  /// </summary>
  public class ExportModule : IExportModule
  {
    public IEnumerable<Type> GetExports()
    {
      yield return typeof (IocModuleRegistration);
    }
  }
}

namespace Devart.SytaTor.ZalbeLia.Core
{
  public class NamePart
  {
    private string name;
    private BitSet type;

    public NamePart()
    {
    }

    /// <summary>
    /// Prefers CompletionAlias and falls back to Name only when the alias is null. An empty alias
    /// is kept as it is.
    /// </summary>
    public NamePart(IDeclaration declaration)
    {
      this.Name = declaration.CompletionAlias ?? declaration.Name;
      this.Type = declaration.Type;
    }

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public BitSet Type
    {
      get
      {
        return this.type;
      }
      set
      {
        this.type = value;
      }
    }
  }
}

namespace Devart.SytaTor.ZalbeLia.Core
{
  [IocRegistration]
  internal class IocModuleRegistration : IIocModuleRegistration
  {
    /// <summary>
    /// In each pair the implementation type comes first and the service type second. The three
    /// types without interfaces are registered under themselves.
    /// </summary>
    public void Register(IIocContainerBuilder builder)
    {
      builder.RegisterSingletone<FGuM, FGuM>();
      builder.RegisterSingletone<SyntaxSchemaWrapper, SyntaxSchemaWrapper>();
      builder.RegisterSingletone<Analysis.TokenSetOrder, Analysis.TokenSetOrder>();
      builder.Register<Features.Common.ContextHelperFactory, Features.Common.IContextHelperFactory>(); // the view model provider resolves it at the first list
      builder.Register<Features.ParameterInfo.ParameterInfoContentGenerator, Features.ParameterInfo.IParameterInfoContentGenerator>(); // the parameter info view model provider resolves it
      builder.RegisterSingletone<Devart.SytaTor.ZalbeLia.TokenStreamProvider, Devart.SytaTor.ZalbeLia.ITokenStreamProvider>(); // the context updater reads the editor's tokens through it
    }
  }
}

namespace Devart.SytaTor.ZalbeLia.Core
{
  /// <summary>
  /// Resolves the syntax schema once and looks up the token number of each keyword when
  /// constructed. Callers can then compare token numbers as ints instead of matching text.
  /// </summary>
  public class SyntaxSchemaWrapper
  {
    private readonly ISyntaxSchema syntaxSchema;
    private readonly int defaultToken;
    private readonly int caseToken;
    private readonly int whenToken;
    private readonly int elseToken;
    private readonly int beginToken;
    private readonly int endToken;
    private readonly int ifToken;
    private readonly int thenToken;
    private readonly int elseIfToken;
    private readonly int elsIfToken;
    private readonly int loopToken;
    private readonly int repeatToken;
    private readonly int whileToken;
    private readonly int forToken;
    private readonly int forEachToken;
    private readonly int tryToken;
    private readonly int catchToken;
    private readonly int timeToken;
    private readonly int timestampToken;
    private readonly int dateToken;
    private readonly int reverseToken;
    private readonly int arrayToken;

    public ISyntaxSchema SyntaxSchema
    {
      get
      {
        return this.syntaxSchema;
      }
    }

    public int DefaultToken
    {
      get
      {
        return this.defaultToken;
      }
    }

    public int CaseToken
    {
      get
      {
        return this.caseToken;
      }
    }

    public int WhenToken
    {
      get
      {
        return this.whenToken;
      }
    }

    public int ElseToken
    {
      get
      {
        return this.elseToken;
      }
    }

    public int BeginToken
    {
      get
      {
        return this.beginToken;
      }
    }

    public int EndToken
    {
      get
      {
        return this.endToken;
      }
    }

    public int IfToken
    {
      get
      {
        return this.ifToken;
      }
    }

    public int ThenToken
    {
      get
      {
        return this.thenToken;
      }
    }

    public int ElseIfToken
    {
      get
      {
        return this.elseIfToken;
      }
    }

    public int ElsIfToken
    {
      get
      {
        return this.elsIfToken;
      }
    }

    public int LoopToken
    {
      get
      {
        return this.loopToken;
      }
    }

    public int RepeatToken
    {
      get
      {
        return this.repeatToken;
      }
    }

    public int WhileToken
    {
      get
      {
        return this.whileToken;
      }
    }

    public int ForToken
    {
      get
      {
        return this.forToken;
      }
    }

    public int ForEachToken
    {
      get
      {
        return this.forEachToken;
      }
    }

    public int TryToken
    {
      get
      {
        return this.tryToken;
      }
    }

    public int CatchToken
    {
      get
      {
        return this.catchToken;
      }
    }

    public int TimeToken
    {
      get
      {
        return this.timeToken;
      }
    }

    public int TimestampToken
    {
      get
      {
        return this.timestampToken;
      }
    }

    public int DateToken
    {
      get
      {
        return this.dateToken;
      }
    }

    public int ReverseToken
    {
      get
      {
        return this.reverseToken;
      }
    }

    public int ArrayToken
    {
      get
      {
        return this.arrayToken;
      }
    }

    /// <summary>
    /// The schema must be resolved first, because GetTokenNumber reads it through SyntaxSchema.
    /// Both "elseif" and "elsif" are looked up and kept in separate fields.
    /// </summary>
    public SyntaxSchemaWrapper(IIocContainer container)
    {
      this.syntaxSchema = container.Resolve<ISyntaxSchema>(new object[0]);
      this.defaultToken = this.GetTokenNumber("default");
      this.caseToken = this.GetTokenNumber("case");
      this.whenToken = this.GetTokenNumber("when");
      this.elseToken = this.GetTokenNumber("else");
      this.beginToken = this.GetTokenNumber("begin");
      this.endToken = this.GetTokenNumber("end");
      this.ifToken = this.GetTokenNumber("if");
      this.thenToken = this.GetTokenNumber("then");
      this.elseIfToken = this.GetTokenNumber("elseif");
      this.elsIfToken = this.GetTokenNumber("elsif");
      this.loopToken = this.GetTokenNumber("loop");
      this.repeatToken = this.GetTokenNumber("repeat");
      this.whileToken = this.GetTokenNumber("while");
      this.forToken = this.GetTokenNumber("for");
      this.forEachToken = this.GetTokenNumber("foreach");
      this.tryToken = this.GetTokenNumber("try");
      this.catchToken = this.GetTokenNumber("catch");
      this.timeToken = this.GetTokenNumber("time");
      this.timestampToken = this.GetTokenNumber("timestamp");
      this.dateToken = this.GetTokenNumber("date");
      this.reverseToken = this.GetTokenNumber("reverse");
      this.arrayToken = this.GetTokenNumber("array");
    }

    public int GetTokenNumber(string tokenStr)
    {
      return this.SyntaxSchema.GetTokenNumber(tokenStr, (ushort) 0);
    }

    /// <summary>
    /// Returns true when the token equals TimeToken, TimestampToken or DateToken. For example, when
    /// token equals TimeToken, the result is true without checking DateToken.
    /// </summary>
    public bool IsDateTimeToken(int token)
    {
      if (token != this.TimeToken && token != this.TimestampToken)
        return token == this.DateToken;
      return true;
    }
  }
}

namespace CoverageMarkers
{
  /// <summary>
  /// A marker attribute with two public flags. The attribute itself is excluded from code coverage.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Constructor | AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Struct)]
  [ExcludeFromCodeCoverage]
  internal sealed class CoverageMarkerAttribute : Attribute
  {
    public bool FirstFlag;
    public bool SecondFlag;
  }
}

namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
  /// <summary>
  /// One open parenthesis level. IdentifierState is the identifier state from outside the
  /// parenthesis, kept so it can be restored when the level closes. ParameterIndex counts the
  /// commas the caret has passed.
  /// </summary>
  public class CallStackItem
  {
    private IToken endToken;
    private int parameterIndex;
    private bool hasParameterDefinition;
    private IToken startToken;
    private readonly IdentifiersStackState identifierState;
    private readonly IList<string> insertColumnNames;
    private readonly bool isInsert;

    public IToken EndToken
    {
      get
      {
        return this.endToken;
      }
      set
      {
        this.endToken = value;
      }
    }

    public int ParameterIndex
    {
      get
      {
        return this.parameterIndex;
      }
      set
      {
        this.parameterIndex = value;
      }
    }

    public bool HasParameterDefinition
    {
      get
      {
        return this.hasParameterDefinition;
      }
      set
      {
        this.hasParameterDefinition = value;
      }
    }

    public IToken StartToken
    {
      get
      {
        return this.startToken;
      }
      set
      {
        this.startToken = value;
      }
    }

    public IdentifiersStackState IdentifierState
    {
      get
      {
        return this.identifierState;
      }
    }

    public IList<Point> Commas { get; private set; }

    public IList<TextSpan> InnerCallStackItemRanges { get; private set; }

    public IList<string> InsertColumnNames
    {
      get
      {
        return this.insertColumnNames;
      }
    }

    public bool IsInsert
    {
      get
      {
        return this.isInsert;
      }
    }

    /// <summary>
    /// The list is stored by reference. CallStackState passes its own insertColumnNames list, so
    /// column names it adds later also appear through InsertColumnNames.
    /// </summary>
    public CallStackItem(IdentifiersStackState identifierState, List<string> insertColumnNames, bool isInsert)
    {
      this.identifierState = identifierState;
      this.insertColumnNames = (IList<string>) insertColumnNames;
      this.isInsert = isInsert;
    }

    /// <summary>
    /// The comma's start is recorded every time. The index moves on, and HasParameterDefinition is
    /// cleared, only when incrementIndex is true. For example, after the first comma of f(a, b),
    /// incrementIndex true makes ParameterIndex go from 0 to 1.
    /// </summary>
    public void AddComma(IToken currentToken, bool incrementIndex)
    {
      if (this.Commas == null)
        Commas = (IList<Point>) new List<Point>();
      this.Commas.Add(currentToken.Start);
      if (!incrementIndex)
        return;
      ++this.ParameterIndex;
      this.HasParameterDefinition = false;
    }

    /// <summary>
    /// The list is created on first use. Each range runs from the nested item's start token start
    /// to its end token end.
    /// </summary>
    public void AddInnerItemRange(Point start, Point end)
    {
      if (this.InnerCallStackItemRanges == null)
        this.InnerCallStackItemRanges = (IList<TextSpan>) new List<TextSpan>();
      this.InnerCallStackItemRanges.Add(new TextSpan(start, end));
    }
  }
}

namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
  /// <summary>
  /// callStack can hold null entries for parentheses that do not start a call. A null entry still
  /// keeps opening and closing parentheses matched. closedItems collects calls that closed before
  /// the caret's item was fixed. currentItemIndex stays -1 until FixCurrentItem pins the caret's
  /// item.
  /// </summary>
  public class CallStackState : IContextDetectorState
  {
    private readonly List<CallStackItem> callStack = new List<CallStackItem>();
    protected readonly SqlSyntaxSchema syntaxSchema;
    private List<CallStackItem> closedItems;
    private IdentifiersStackState identifiersState;
    private IToken firstToken;
    private bool isInsertColumnList;
    private bool insertValuesReached;
    private bool isInsertSelect;
    private IToken closingLastToken;
    private List<string> insertColumnNames;
    private int currentItemIndex;

    /// <summary>
    /// True only when the first token is INSERT, no parenthesis is open, and no SELECT has replaced
    /// VALUES. After "INSERT ... SELECT", isInsertSelect makes this false.
    /// </summary>
    private bool IsInsertStatement
    {
      get
      {
        if (this.firstToken.RealType == this.syntaxSchema.InsertToken && this.callStack.Count < 1)
          return !this.isInsertSelect;
        return false;
      }
    }

    /// <summary>
    /// Returns the topmost non-null item, or null when the stack is empty or holds only nulls.
    /// </summary>
    public CallStackItem Peek
    {
      get
      {
        int index = this.FindLastItemIndex();
        if (index >= 0)
          return this.callStack[index];
        return (CallStackItem) null;
      }
    }

    /// <summary>
    /// Each nesting level gets a fresh IdentifiersStackState built through CreateStackItem.
    /// currentItemIndex -1 means no item is pinned yet.
    /// </summary>
    public CallStackState(SqlSyntaxSchema syntaxSchema)
    {
      this.syntaxSchema = syntaxSchema;
      this.identifiersState = new IdentifiersStackState(syntaxSchema, new NewStackItemDelegate(this.CreateStackItem));
      this.currentItemIndex = -1;
    }

    /// <summary>
    /// Looks only at the last token of the current identifier chain. Returns false when LastState
    /// is null or holds no tokens.
    /// </summary>
    private bool IsLastTokenRowSetFunction()
    {
      IReadOnlyList<Tuple<IToken, MemberModifier>> tokens = this.identifiersState.LastState?.Tokens;
      if (tokens != null && tokens.Count > 0)
        return this.syntaxSchema.IsRowSetFunction(((ICodeToken) tokens[tokens.Count - 1].Item1).Type);
      return false;
    }

    /// <summary>
    /// Returns false to stop the scan and true to take more tokens. flag1 marks a structural token
    /// (parenthesis, comma, or the VALUES or SELECT keyword), and such a token is not passed on to
    /// the identifier state.
    /// </summary>
    public bool Update(IToken currentToken, RelativePosition currentPlace, Point position)
    {
      if (this.firstToken == null)
        this.firstToken = currentToken;
      bool flag1 = false;
      // At top level, an opening parenthesis is pushed only when currentPlace is OnTokenEnd or
      // AfterToken. Once something is on the stack, every opening parenthesis is pushed so
      // closings stay matched.
      if (this.syntaxSchema.IsOpenParenthesis(((ICodeToken) currentToken).Type) && (this.IsTokenPassed(currentPlace) || this.callStack.Count > 0))
        this.PushItem(currentToken);
      else if (this.syntaxSchema.IsCloseParenthesis(((ICodeToken) currentToken).Type))
      {
        // PopItem returns true when the caret's own item closes, or when a top-level closing
        // parenthesis falls at the caret.
        if (this.PopItem(currentToken, currentPlace))
          return false;
        flag1 = true;
        if (this.IsInsertStatement && !this.insertValuesReached)
        {
          this.isInsertColumnList = true;
        }
        else if (this.callStack.Count != 0)
        {
          // A nested parenthesized group has just closed inside this item, so the item is marked
          // as having a parameter definition.
          CallStackItem callStackItem = this.callStack[this.callStack.Count - 1];
          if (callStackItem != null)
            callStackItem.HasParameterDefinition = true;
        }
      }
      else if (this.syntaxSchema.IsComma(((ICodeToken) currentToken).Type))
      {
        this.AddComma(currentToken, currentPlace);
        flag1 = true;
      }
      else if (currentToken.RealType == 16 && this.isInsertColumnList)
      {
        if (this.insertColumnNames != null)
          this.insertColumnNames.Add(((ICodeToken) currentToken).Text);
      }
      else if (!this.insertValuesReached && (this.syntaxSchema.IsInsertValuesToken(currentToken.RealType) || this.syntaxSchema.IsSelectStatement(currentToken.RealType)))
      {
        this.isInsertColumnList = false;
        this.insertValuesReached = true;
        flag1 = true;
        this.isInsertSelect = this.syntaxSchema.IsSelectStatement(currentToken.RealType);
      }
      else
      {
        // Token types 26 and 27 close every open level. The scan goes on only when currentPlace is
        // AfterToken.
        int realType = currentToken.RealType;
        if (realType == 26 || realType == 27)
        {
          this.PopAll(currentToken, currentPlace);
          if (currentPlace != RelativePosition.AfterToken)
            return false;
        }
      }
      // The scan stops when FixCurrentItem finds no open item at the caret. It continues only if
      // the last identifier token is still the one saved at the last closing parenthesis and the
      // token is not an insert-values keyword.
      if (this.FixCurrentItem(currentToken, currentPlace) && (!ReferenceEquals((object) this.closingLastToken, (object) this.identifiersState.LastState.LastToken) || this.syntaxSchema.IsInsertValuesToken(currentToken.RealType)))
        return false;
      if (currentToken.IsEof)
      {
        this.PopAll(currentToken, currentPlace);
        return false;
      }
      // Identifier tracking sees only non-structural tokens outside a column list. It always
      // receives them as AfterToken.
      if (!flag1 && !this.isInsertColumnList)
        this.identifiersState.Update(currentToken, RelativePosition.AfterToken, position);
      return true;
    }

    public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
    {
    }

    /// <summary>
    /// Skips null placeholders from the top down. For example, [A, null, null] gives 0, and an
    /// empty stack gives -1.
    /// </summary>
    private int FindLastItemIndex()
    {
      int index = this.callStack.Count;
      do
      {
        --index;
      }
      while (index >= 0 && this.callStack[index] == null);
      return index;
    }

    /// <summary>
    /// Virtual, so a subclass can supply a different identifier state for each level.
    /// </summary>
    protected virtual ComplexIdentifierState CreateStackItem()
    {
      return new ComplexIdentifierState(this.syntaxSchema);
    }

    private bool IsTokenPassed(RelativePosition place)
    {
      if (place != RelativePosition.OnTokenEnd)
        return place == RelativePosition.AfterToken;
      return true;
    }

    /// <summary>
    /// This relies on the order of the enum: every value up to and including OnTokenEnd counts as
    /// reached.
    /// </summary>
    private bool IsPositionReached(RelativePosition place)
    {
      return place <= RelativePosition.OnTokenEnd;
    }

    /// <summary>
    /// Sets the top item's end token. It removes the item when the token is not EOF and has been
    /// passed, or when the item lies above the pinned item. On removal it restores the outer
    /// identifier state and records the nested range in the pinned item, or in closedItems when
    /// nothing is pinned and this is not an insert.
    /// </summary>
    private bool PopItem(IToken token, RelativePosition place)
    {
      if (this.callStack.Count == 0)
        return false;
      int index = this.callStack.Count - 1;
      CallStackItem callStackItem = this.callStack[index];
      if (callStackItem != null)
        callStackItem.EndToken = token;
      bool flag1 = ((ICodeToken) token).Type != Antlr.Runtime.Token.EOF && this.IsTokenPassed(place);
      bool flag2 = index > this.currentItemIndex && this.currentItemIndex != -1;
      if (flag1 || flag2)
      {
        if (callStackItem != null)
        {
          this.identifiersState = callStackItem.IdentifierState;
          this.closingLastToken = this.identifiersState.LastState.LastToken;
          if (this.currentItemIndex != -1)
            this.callStack[this.currentItemIndex].AddInnerItemRange(callStackItem.StartToken.Start, callStackItem.EndToken.End);
          else if (!this.IsInsertStatement)
            (this.closedItems ?? (this.closedItems = new List<CallStackItem>())).Add(callStackItem);
        }
        this.callStack.RemoveAt(index);
      }
      // Reaching the pinned item's own closing parenthesis ends the scan, whether or not the item
      // was removed.
      if (index == this.currentItemIndex)
        return true;
      if (this.currentItemIndex < 0)
      {
        if (place != default(RelativePosition))
          return place == RelativePosition.OnTokenStart;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Repeats PopItem until the stack is empty or PopItem asks to stop.
    /// </summary>
    private void PopAll(IToken token, RelativePosition place)
    {
      do
        ;
      while (this.callStack.Count > 0 && !this.PopItem(token, place));
    }

    /// <summary>
    /// Commas at top level, or inside a null placeholder level, are ignored.
    /// </summary>
    private void AddComma(IToken token, RelativePosition place)
    {
      CallStackItem callStackItem;
      if (this.callStack.Count <= 0 || (callStackItem = this.callStack[this.callStack.Count - 1]) == null)
        return;
      callStackItem.AddComma(token, this.IsTokenPassed(place));
    }

    /// <summary>
    /// In an INSERT before VALUES, a parenthesis that does not follow a row-set function opens the
    /// column list, and the names list is created on first use.
    /// </summary>
    private void PushItem(IToken token)
    {
      if (this.IsInsertStatement && !this.insertValuesReached)
      {
        this.isInsertColumnList |= !this.IsLastTokenRowSetFunction();
        if (this.isInsertColumnList && this.insertColumnNames == null)
          this.insertColumnNames = new List<string>(1);
      }
      // A parenthesis directly after one that just closed on the same identifier token pushes
      // nothing, except inside an insert.
      if (ReferenceEquals((object) this.closingLastToken, null) || !ReferenceEquals((object) this.closingLastToken, (object) this.identifiersState.LastState.LastToken) || this.IsInsertStatement)
      {
        CallStackItem callStackItem;
        // A null placeholder is pushed when CanStartCall rejects the parenthesis. After VALUES in
        // an insert, the item carries the column names and IsInsert is set.
        if (!this.IsInsertStatement || !this.insertValuesReached || this.IsLastTokenRowSetFunction() && !(this.insertColumnNames?.Count > 0))
        {
          callStackItem = this.CanStartCall() ? new CallStackItem(this.identifiersState, (List<string>) null, false) : (CallStackItem) null;
        }
        else
        {
          callStackItem = new CallStackItem(this.identifiersState, this.insertColumnNames, true);
        }
        if (callStackItem != null)
        {
          callStackItem.StartToken = token;
          // The item keeps the outer state, and a fresh state reads the parenthesis contents.
          this.identifiersState = new IdentifiersStackState(this.syntaxSchema, new NewStackItemDelegate(this.CreateStackItem));
        }
        this.callStack.Add(callStackItem);
      }
    }

    /// <summary>
    /// A call needs a preceding identifier that is not a number literal (type 48 skips that check)
    /// and that IsIdentifierComplete accepts. Inside an insert it must come before VALUES and outside the column
    /// list.
    /// </summary>
    private bool CanStartCall()
    {
      ComplexIdentifierStateBase lastState = this.identifiersState.LastState;
      if (lastState.Tokens.Count > 0)
      {
        if (lastState.LastToken.RealType != 48)
        {
          TokenCategory categories = this.syntaxSchema.GetTokenCategories(((ICodeToken) lastState.LastToken).Type, (IServerInformation) null);
          // A number token that is not also a constant, such as "1 (", cannot start a call.
          if (categories.HasFlag(TokenCategory.Number) && !categories.HasFlag(TokenCategory.Constant))
            return false;
        }
        if (lastState.IsIdentifierComplete())
          return !this.IsInsertStatement || !this.insertValuesReached && !this.isInsertColumnList;
      }
      return false;
    }

    /// <summary>
    /// Runs once, at the first token where the caret is reached or at EOF. It pins the innermost
    /// non-null item and moves the ranges of earlier closed calls into it. Returns true only when
    /// no item is open at that moment.
    /// </summary>
    private bool FixCurrentItem(IToken token, RelativePosition place)
    {
      if (this.currentItemIndex < 0 && (((ICodeToken) token).Type == Antlr.Runtime.Token.EOF || this.IsPositionReached(place)))
      {
        int index = this.FindLastItemIndex();
        if (index < 0)
          return true;
        this.currentItemIndex = index;
        if (this.closedItems != null)
        {
          foreach (CallStackItem callStackItem in this.closedItems)
            this.callStack[this.currentItemIndex].AddInnerItemRange(callStackItem.StartToken.Start, callStackItem.EndToken.End);
          this.closedItems = (List<CallStackItem>) null;
        }
      }
      return false;
    }
  }
}

namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
  /// <summary>
  /// Adds optional acceptance of an asterisk to the shared identifier logic.
  /// </summary>
  public class ComplexIdentifierState : ComplexIdentifierStateBase
  {
    private readonly bool asteriskAllowed;

    public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
      : this(syntaxSchema, false)
    {
    }

    public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema, bool asteriskAllowed)
      : base(syntaxSchema)
    {
      this.asteriskAllowed = asteriskAllowed;
    }

    /// <summary>
    /// Clears the tokens when ResetTokensCondition holds. At a default or OnTokenStart position, or
    /// at EOF, it clears them unless a member access is pending, and returns false.
    /// </summary>
    protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
    {
      if (this.ResetTokensCondition(isMemberAccess, currentToken))
        this.ClearTokens();
      if (currentPlace == default(RelativePosition) || currentPlace == RelativePosition.OnTokenStart || currentToken.IsEof)
      {
        if (this.lastMemberAccess == default(MemberModifier))
          this.ClearTokens();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Accepts what the base accepts, or an asterisk at OnTokenEnd when asterisks are allowed. Any
    /// other token falls back to GetIsSignifier on its text with argument 27.
    /// </summary>
    protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
    {
      if (!base.CanAddToken(token, tokenPosition) && (!this.asteriskAllowed || tokenPosition != RelativePosition.OnTokenEnd || !this.syntaxSchema.IsAsterisk(token)))
        return this.syntaxSchema.GetIsSignifier(((ICodeToken) token).Text, 27);
      return true;
    }
  }
}
