namespace Devart.SytaTor
{
  /// <summary>
  /// A connection of the studio as its COM service lists it to a designer: the name and the
  /// connection string.
  /// </summary>
  public struct ConnectionInfo
  {
    public string Name;

    public string ConnectionString;
  }
}
