using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A place in a script: the script's moniker and a span in its text; a nested location is a span inside the same script.
  /// </summary>
  public interface IScriptLocation : ILocation
  {
    TextSpan Span { get; }

    IScriptLocation CreateNested(TextSpan span);
  }
}
