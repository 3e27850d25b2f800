/*
 * Holds data for one entry: an identifiers-stack state fixed at construction, plus a parameter
 * index and start and end tokens that callers may set and change at any time.
 */
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
  public class CallStackItem
  {
    private IdentifiersStackState state;
    private int parameterIndex;
    private IToken startToken;
    private IToken endToken;

    public CallStackItem(IdentifiersStackState identifierState)
    {
      state = identifierState;
    }

    public IToken EndToken
    {
      get => endToken;
      set => endToken = value;
    }

    public int ParameterIndex
    {
      get => parameterIndex;
      set => parameterIndex = value;
    }

    public IToken StartToken
    {
      get => startToken;
      set => startToken = value;
    }

    /// <summary>
    /// Read-only, so the state can only be supplied through the constructor.
    /// </summary>
    public IdentifiersStackState IdentifierState => state;
  }
}
