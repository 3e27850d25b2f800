using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Makes the location of a span inside the script of a source connection.
  /// </summary>
  public interface IScriptLocationFactory
  {
    IScriptLocation CreateLocation(TextSpan span);
  }
}
