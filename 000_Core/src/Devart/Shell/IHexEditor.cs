namespace Devart.Shell
{
  /// <summary>
  /// An editor that shows binary data as hexadecimal bytes beside their characters (the hex
  /// editors of the code editor and of the studio's data views). Nothing calls through the
  /// interface yet; it holds what all of them answer.
  /// </summary>
  public interface IHexEditor
  {
    /// <summary>True when the editor holds no data.</summary>
    bool IsEmpty { get; }
  }
}
