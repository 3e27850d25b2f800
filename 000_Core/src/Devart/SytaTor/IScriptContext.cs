using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A statement of a script that the language source found at a position: where it stands in the text.</summary>
  public interface IScriptContext
  {
    TextSpan TextSpan { get; }
  }
}
