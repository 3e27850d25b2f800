namespace Devart.SytaTor
{
  /// <summary>
  /// The designer's side of the studio's COM service, handed in when it asks for a SQL editor.
  /// </summary>
  public interface ISytaTorServiceEvents
  {
  }
}
