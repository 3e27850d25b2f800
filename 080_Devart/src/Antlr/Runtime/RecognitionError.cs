/*
 * Base for MismatchedSetError, MismatchedTokenException and NoViableAltError. It takes a snapshot
 * of where the recognizer stood when the error was built, so handlers can later read line, column,
 * token, node or symbol without touching the stream again. Every constructor funnels into the
 * three-argument one, which checks what kind of stream it got; the get and set pairs only expose
 * or overwrite those snapshots.
 */
using System;
using Antlr.Runtime.Tree;

namespace Antlr.Runtime
{
  [Serializable]
  internal class RecognitionError : Exception
  {
    protected int Symbol;
    protected int charPosition;
    protected int TokenType;
    /// <summary>
    /// Recognizer is not serialized, so a deserialized error has a null Recognizer and
    /// GetOffendingSymbol then falls back to Symbol.
    /// </summary>
    [NonSerialized]
    protected IIntStream Recognizer;
    protected int Line;
    protected object Node;
    protected IToken Token;
    private IToken lastToken;

    public RecognitionError()
      : this((string) null, (Exception) null, (IIntStream) null)
    {
    }

    public RecognitionError(IIntStream input)
      : this((string) null, (Exception) null, input)
    {
    }

    public RecognitionError(string message)
      : this(message, (Exception) null, (IIntStream) null)
    {
    }

    public RecognitionError(string message, IIntStream input)
      : this(message, (Exception) null, input)
    {
    }

    public RecognitionError(string message, Exception inner)
      : this(message, inner, (IIntStream) null)
    {
    }

    public RecognitionError(string message, Exception inner, IIntStream input)
      : base(message, inner)
    {
      this.Recognizer = input;
      // With no stream, every position field keeps its default of zero or null.
      if (input == null)
        return;
      this.TokenType = input.Mark();
      // A token stream that is neither a tree input nor a char stream falls through to the last
      // line, so Symbol is also set from LA(1).
      if (input is ITokenStream)
      {
        this.lastToken = ((ITokenStream) input).LastToken;
        this.Token = ((ITokenStream) input).LT(1);
        this.Line = this.Token.Line;
        this.charPosition = this.Token.CharPositionInLine;
      }
      if (input is ITreeInput)
      {
        this.Node = ((ITreeInput) input).LT(1);
        // A node that is not ITree2 leaves Token, Line and charPosition as they already were.
        if (!(this.Node is ITree2))
          return;
        this.Token = ((ITree2) this.Node).GetToken();
        this.Line = this.Token.Line;
        this.charPosition = this.Token.CharPositionInLine;
        return;
      }
      if (input is ICharStream)
      {
        this.Symbol = input.LA(1);
        this.Line = ((ICharStream) input).Line;
        this.charPosition = ((ICharStream) input).CharPositionInLine;
        return;
      }
      this.Symbol = input.LA(1);
    }

    public int GetSymbol() => this.Symbol;

    public void SetSymbol(int value) => this.Symbol = value;

    public int GetCharPosition() => this.charPosition;

    public void SetCharPosition(int value) => this.charPosition = value;

    public IToken GetStream() => this.lastToken;

    public int GetTokenType() => this.TokenType;

    public void SetTokenType(int value) => this.TokenType = value;

    public IIntStream GetRecognizer() => this.Recognizer;

    public void SetRecognizer(IIntStream value) => this.Recognizer = value;

    public int GetLine() => this.Line;

    public void SetLine(int value) => this.Line = value;

    public object GetNode() => this.Node;

    public void SetNode(object value) => this.Node = value;

    public IToken GetToken() => this.Token;

    public void SetToken(IToken value) => this.Token = value;

    /// <summary>
    /// For token streams the offending symbol is the token's index in the stream, not its type;
    /// otherwise it is the LA(1) value captured at construction.
    /// </summary>
    public virtual int GetOffendingSymbol()
    {
      if (this.Recognizer is ITokenStream)
        return this.Token.TokenIndex;
      return this.Symbol;
    }
  }
}
