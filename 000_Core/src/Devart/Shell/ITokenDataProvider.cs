using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A lexer of the editor that knows its tokens' bounds: word navigation and word selection
  /// follow tokens, and buffer updates are bracketed so the lexer rescans once.
  /// </summary>
  public interface ITokenDataProvider
  {
    bool TryNavigateOnToken(Point position, bool backward, out Point result);

    bool TryGetTokenSelection(Point position, out TextSpan selection);

    void BeginBufferUpdate();

    void EndBufferUpdate();
  }
}
