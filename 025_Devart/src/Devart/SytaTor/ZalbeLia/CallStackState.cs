/*
 * Tracks which function call, and which argument of it, the caret sits in while a token walker
 * feeds tokens in order up to the caret. Update sorts each token: an open parenthesis pushes an
 * entry, a close parenthesis may pop one, a comma bumps the argument index, and a semicolon or end
 * of input unwinds the stack. Each pushed call saves the identifier state that named the function
 * and starts a fresh one for the arguments. Popping restores the saved state. The first time the
 * caret is reached, the innermost real call is recorded as active, and the walk stops once that
 * call is closed.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// One open call: the identifier state that was current when its parenthesis opened, the
  /// zero-based argument index reached so far, and the opening and closing parenthesis tokens.
  /// </summary>
  public class CallStackItem
  {
    #region Fields
    
    private IdentifiersStackState identifierState;
    private int parameterIndex;
    private IToken start;
    private IToken end;

    #endregion

    #region Constructors

    public CallStackItem(IdentifiersStackState identifierState)
    {
      this.identifierState = identifierState;
    }

    #endregion

    #region Properties
    
    public IToken EndToken
    {
      get
      {
        return end;
      }
      set
      {
        end = value;
      }
    }

    public int ParameterIndex 
    { 
      get
      {
        return parameterIndex;
      }
      set
      {
        parameterIndex = value;
      }
    }
         
    public IToken StartToken 
    {  
      get
      {
        return start;
      }
      set
      {
        start = value;
      }
    }   
    
    public IdentifiersStackState IdentifierState
    {
      get
      {
        return identifierState;
      }
    }

    #endregion
  }

  ///<summary>
  /// Contains list of functions and parameter indexes of active statement. 
  ///</summary>
  public class CallStackState : IContextDetectorState
  {
     #region Fields

    /// <summary>
    /// Update compares token types against these two constants to unwind the whole stack at a
    /// statement boundary.
    /// </summary>
    private const int SemicolonTokenType = 22;
    private const int MySqlSemicolonTokenType = 23;

    protected SqlSyntaxSchema syntaxSchema;
    /// <summary>
    /// Entries are null for parentheses that do not follow a callable identifier, so the list depth
    /// still matches parenthesis nesting and a later ")" pops the right entry.
    /// </summary>
    private List<CallStackItem> callStack = new List<CallStackItem>();
    private IdentifiersStackState identifierState;
    /// <summary>
    /// Index into callStack of the call that holds the caret; -1 until the caret is reached and
    /// while no real call encloses it.
    /// </summary>
    private int activeMethodCall = -1;
    /// <summary>
    /// Last token of the identifier restored on the most recent pop; ProcessOpenParenthesis uses it
    /// so a "(" right after a closed call is not pushed as a new call.
    /// </summary>
    private IToken lastFunctionToken;

    #endregion

    #region Constructors

    public CallStackState(SqlSyntaxSchema syntaxSchema)
    {
      this.syntaxSchema = syntaxSchema;
      // CreateStackItem is passed as the factory, so a subclass override also shapes identifier
      // states made later for arguments.
      identifierState = new IdentifiersStackState(syntaxSchema, CreateStackItem);
    }

    #endregion

    #region Properties
    
    public CallStackItem Peek
    {
      get
      {
        int index = PeekIndex;
        return index >= 0 ? callStack[index] : null;
      }
    }
          
    #endregion
      
    #region Support

    /// <summary>
    /// Scans down from the top and skips null entries, so it finds the innermost real call; for
    /// [item, null, null] it yields 0, and for an empty or all-null stack it yields -1.
    /// </summary>
    private int PeekIndex
    {
      get
      {        
        int index = callStack.Count;
        do
        {
          index--;
        } while (index >= 0 && callStack[index] == null); 

        return index;
      }
    }
    
    #endregion

    #region Methods

    protected virtual ComplexIdentifierState CreateStackItem()
    {
      return new ComplexIdentifierState(syntaxSchema);
    }

    /// <summary>
    /// Check whether token is near before caret position
    /// </summary>
    /// <param name="currentPlace">Token place relative to caret place</param>
    private bool IsTokenBeforeCaret(RelativePosition currentPlace)
    {
      return currentPlace == RelativePosition.OnTokenEnd || currentPlace == RelativePosition.AfterToken;
    }

    /// <summary>
    /// Is caret matched
    /// </summary>
    /// <param name="caretPlace">Place of caret</param>
    private bool IsCaretMatched(RelativePosition caretPlace)
    {
      return (caretPlace == RelativePosition.OnTokenStart) || (caretPlace == RelativePosition.OnToken)
        || (caretPlace == RelativePosition.OnTokenEnd) || (caretPlace == RelativePosition.BeforeToken);
    }

    /// <summary>
    /// Close call step
    /// </summary>
    /// <param name="currentToken">Current token</param>
    /// <param name="currentPlace">Current place</param>
    /// <returns>True if active method active</returns>
    private bool CloseMethodCall(IToken currentToken, RelativePosition currentPlace)
    {
      bool result = false;
      // With nothing open, a stray ")" neither pops nor marks a call as active.
      if (callStack.Count == 0)
        return false;

      int stackIndex = callStack.Count - 1;
      CallStackItem currentStackItem = callStack[stackIndex];
      if (currentStackItem != null)
        currentStackItem.EndToken = currentToken;

      // Pops when the ")" lies before the caret and is not end of input, or when an active call is
      // known and this entry is nested deeper than it.
      if ((currentToken.Type != Antlr.Runtime.Token.EOF && IsTokenBeforeCaret(currentPlace)) ||
        (stackIndex > activeMethodCall && activeMethodCall != -1))
      {
        if (currentStackItem != null)
        {
          // Restores the identifier state that named the call, so tokens after ")" continue that
          // identifier, for example a member access on the call's result.
          identifierState = currentStackItem.IdentifierState;
          lastFunctionToken = identifierState.LastState.LastToken;
        }
        callStack.RemoveAt(stackIndex);
      }

      // True when the ")" closes the active call, or when no call is active yet and the caret sits
      // before or at the start of this ")"; Update then stops the walk.
      result = (stackIndex == activeMethodCall) || (activeMethodCall < 0 && 
        (currentPlace == RelativePosition.BeforeToken || currentPlace == RelativePosition.OnTokenStart));
      return result;
    }

    private void CloseStack(IToken currentToken, RelativePosition currentPlace)
    {
      bool result = false;
      // Keeps closing entries from the top until one reports the active call as closed or the
      // stack is empty.
      while (callStack.Count > 0 && !result)
      {
        result = CloseMethodCall(currentToken, currentPlace);
      }
    }

    /// <summary>
    /// Only a comma that lies before the caret moves the index, so in f(a, b|) the top call ends at
    /// index 1, while a comma after the caret is not counted.
    /// </summary>
    private void ProcessComma(RelativePosition currentPlace)
    {
      if (callStack.Count > 0)
      {
        if (IsTokenBeforeCaret(currentPlace))
        {
          CallStackItem item = callStack[callStack.Count - 1];
          // increment index
          if (item != null)
            item.ParameterIndex++;
        }
      }
    }

    /// <summary>
    /// Process open parenthesis token 
    /// </summary>
    /// <param name="currentToken">Current token</param>
    /// <param name="currentPlace">Current place</param>
    private void ProcessOpenParenthesis(IToken currentToken, RelativePosition currentPlace)
    {
      // Skips pushing when the identifier just before "(" is the one restored by the last pop, as
      // in a call followed directly by another argument list.
      if (lastFunctionToken == null || !ReferenceEquals(lastFunctionToken, identifierState.LastState.LastToken))
      {
        // A real entry needs a non-empty identifier that CanBeContinuedAfterArguments allows; any
        // other parenthesis gets a null placeholder.
        CallStackItem item = identifierState.LastState.Tokens.Count > 0 && identifierState.LastState.CanBeContinuedAfterArguments ? new CallStackItem(identifierState) : null;
        if (item != null)
        {
          item.StartToken = currentToken;
          // Arguments are read into a fresh identifier state, and the outer one stays in the item
          // until the call is popped.
          identifierState = new IdentifiersStackState(syntaxSchema, CreateStackItem);
        }
        callStack.Add(item);
      }
    }

    private bool UpdateActiveMethod(IToken currentToken, RelativePosition currentPlace)
    {
      if (activeMethodCall < 0)
      {
        // Runs once: at end of input, or at the first token the caret touches or precedes.
        if ((currentToken.Type == Antlr.Runtime.Token.EOF) || IsCaretMatched(currentPlace))
        {
          int index = PeekIndex;
          // True tells Update that the caret lies outside every real call.
          if (index < 0)
            return true;
          
          // write index of function
          activeMethodCall = index;
        }
      }
      return false;
    }

    #endregion
    
    #region IContextDetectorState Members

    /// <summary>
    /// Move to next token
    /// </summary>
    /// <param name="currentToken">Current token</param>
    /// <param name="currentPlace">Current place</param>
    /// <param name="schema">Syntax schema</param>
    /// <returns>True if need continue walk on tokens</returns>
    public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
    {
      bool skipAddToIdentifierState = false; // updating identifier state
      // check open or close Parenthesis token
      if (syntaxSchema.IsOpenParenthesis(currentToken.Type))
      {
        ProcessOpenParenthesis(currentToken, currentPlace);
      }
      else if (syntaxSchema.IsCloseParenthesis(currentToken.Type))
      {
        // The active call has just closed, so the walk ends here, and the ")" is not added to the
        // identifier state.
        if (CloseMethodCall(currentToken, currentPlace))
          return false;

        skipAddToIdentifierState = true;
      }
      else if (syntaxSchema.IsComma(currentToken.Type))
        ProcessComma(currentPlace);
      else if (currentToken.Type == SemicolonTokenType || currentToken.Type == MySqlSemicolonTokenType)
      {
        // A statement end closes the calls left open; the walk then ends unless the caret lies
        // past this token.
        CloseStack(currentToken, currentPlace);
        if (currentPlace != RelativePosition.AfterToken)
          return false;
      }

      // With the caret outside every call, the walk continues only if the identifier before the
      // caret is the one restored by the last pop.
      if (UpdateActiveMethod(currentToken, currentPlace))
        if (!ReferenceEquals(lastFunctionToken, identifierState.LastState.LastToken))
          return false; 

      if (currentToken.IsEof)
      {
        CloseStack(currentToken, currentPlace);
        return false;
      }

      // The identifier state is always fed the token as if the caret were past it.
      if (!skipAddToIdentifierState)
        identifierState.Update(currentToken, RelativePosition.AfterToken, schema);

      return true;
    }

    /// <summary>
    /// Update if there whitespaces between last and current token
    /// </summary>
    /// <param name="whitespace">Whitespace token</param>
    /// <param name="currentPlace">Current place</param>
    public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
    { }

    #endregion
  }
}
