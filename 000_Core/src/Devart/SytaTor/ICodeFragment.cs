namespace Devart.SytaTor
{
  /// <summary>
  /// A code snippet that the editor inserts, called up by its shortcut.
  /// </summary>
  public interface ICodeFragment
  {
    string Shortcut { get; }
  }
}
