using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A place in a script: the script's moniker and a span in its text; a nested location is a span inside the same script.
  /// </summary>
  public interface IScriptLocation : ILocation
  {
    TextSpan Span { get; }

    /// <summary>The location this one is nested in, or null.</summary>
    ILocation Parent { get; }

    IScriptLocation CreateNested(TextSpan span);
  }
}
